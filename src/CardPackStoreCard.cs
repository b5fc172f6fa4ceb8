/*
 * When a purchase succeeds for this tile's product, shows a confirmation popup with a single OK
 * button and a localized message formatted with the product's localized name.
 */
using UnityEngine;
using UnityEngine.UI;

namespace PrivoTro.DragonFire
{
    public class CardPackStoreCard : CardPackStoreProduct
    {
        protected override void OnPurchaseJobSucceeded(StoreProduct purchasedProduct, ItemList receivedItems)
        {
            // Every enabled tile receives each purchase result, so results for other products are
            // ignored here.
            if (purchasedProduct != product)
            {
                return;
            }
            
            UserConfirmationPopup.Confirmation confirmation = new UserConfirmationPopup.Confirmation();
            string desc = LocalizationManager.Instance.GetText("DF_SHOP_CONFIRMATION");
            string cardName = LocalizationManager.Instance.GetText(product.name);
            
            confirmation.Message = string.Format(desc, cardName);
            confirmation.ButtonOneName = LocalizationManager.Instance.GetText("DF_COMMON_OK");
            
            UIUtils.ShowUserConfirmationPopup(confirmation);
        }
    }
}
