/*
 * Spell cards use CardUI unchanged and add no members.
 */
using UnityEngine;

namespace PrivoTro.DragonFire
{
    public class SpellCardUI : CardUI
    {

    }
}
