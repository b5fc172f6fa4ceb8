/*
 * Popup type with no behaviour beyond the base Popup.
 */
namespace PrivoTro.DragonFire
{
    public class PurchasePopup : Popup
    {
    }
}
