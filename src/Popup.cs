/*
 * A MenuState that also makes Unity require a Canvas on its object.
 */
namespace PrivoTro.DragonFire
{
    using UnityEngine;

    [RequireComponent(typeof(Canvas))]
    public class Popup : MenuState
    {
    }
}
