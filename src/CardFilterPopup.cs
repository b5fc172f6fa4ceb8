/*
 * Declares two types that have no members of their own.
 */
using UnityEngine;

namespace PrivoTro.DragonFire
{
    public class CardFilterInterface : MonoBehaviour
    {

    }
}

namespace PrivoTro.DragonFire
{
    public class CardFilterPopup : Popup
    {
        
    }
}
