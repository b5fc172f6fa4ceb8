/*
 * Buys one store product in a given amount, then reacts to the store's success or failure message.
 * On success it plays a purchase sound and broadcasts PurchaseJobSucceeded with the product and
 * the items the store reported. On failure it picks a popup by error code, and logs the currency
 * shortfall first when currency is lacking. Input on the calling menu is disabled at the start and
 * re-enabled at the end, whichever branch ran.
 */
using UnityEngine;
using System.Collections;
using PrivoTro.DragonFire;

namespace PrivoTro.DragonFire
{
    public class PurchaseProductJob : JobBase
    {
        StoreProduct product;
        ItemList receivedItems;

        bool purchaseDone = false;
        bool purchaseFailed = false;
        RDVService.Error purchaseError;
        MenuState menuState;
        /// <summary>
        /// When false, no Connecting popup is shown while the job waits for the store; the wait
        /// itself still happens.
        /// </summary>
        bool showPopup;
        int amount;

        public PurchaseProductJob(StoreProduct product, MenuState menuState, bool showPopup = true, int amount = 1)
        {
            this.product = product;
            this.menuState = menuState;
            this.showPopup = showPopup;
            this.amount = amount;
        }

        public override void Init()
        {
            Messenger<ItemList>.AddListener("StorePurchased", OnPurchaseSucceeded);
            Messenger<RDVService.Error>.AddListener("StorePurchaseFailed", OnPurchaseFailed);
        }

        public override void Cleanup()
        {
            Messenger<ItemList>.RemoveListener("StorePurchased", OnPurchaseSucceeded);
            Messenger<RDVService.Error>.RemoveListener("StorePurchaseFailed", OnPurchaseFailed);
        }

        public override IEnumerator Run()
        {
            // DisableInput is given a duration of 2.5. The EnableInput call at the end of Run is
            // reached on every branch.
            menuState.DisableInput(2.5f);
            purchaseError = Store.Instance.Purchase(product, amount);

            // Errors returned synchronously skip the wait entirely, because no result message is
            // expected for them.
            if (purchaseError != RDVService.Error.NoError)
            {
                purchaseDone = true;
                purchaseFailed = true;
            }
            else
            {
                if (showPopup)
                {
                    yield return ShowAsyncMessagePopup("Connecting");
                }

                while (!purchaseDone)
                {
                    yield return null;
                }

                if (showPopup)
                {
                    yield return CloseAsyncMessagePopup();
                }
            }

            if (purchaseDone && !purchaseFailed)
            {
                DragonFireSound.PostEvent("Play_SHOP_ITEM_BUY_SUCCESS");
                // Success
                Messenger<StoreProduct, ItemList>.Broadcast("PurchaseJobSucceeded", product, receivedItems);
            }
            else if (purchaseError == RDVService.Error.NotEnoughCurrency)
            {
                ItemId currency = product.GetCurrencyItemId();
                var instance = OnDemandSingletonMonoBehaviour<EventTrackingManager>.Instance;
                EventTrackingManager.CoinsSpentTarget coinsSpentTarged = Utilities.getProductLocation(product);
                EventTrackingManager.CoinType currencyType = Utilities.getCurrencyType(product.GetCurrencyItemId());
                StoreProduct.ProductPrice productPrice = product.GetActivePrice();

                // The logged amount is the shortfall: for a price of 500 with 320 held, 180 is
                // logged.
                instance.LogNotEnoughCreditsEvent(coinsSpentTarged, currencyType, productPrice.currency.value - ClientMetaGame.MetaPlayer.inventory.GetItemAmount(currency));

                string message = Store.GetNotEnoughCurrencyForProductMessage(product);
                yield return ShowMessagePopup(message);
            }
            else if (purchaseError == RDVService.Error.Cancelled)
            {
                // Cancelled and timed-out purchases get attention popups rather than connection
                // errors. The job does not wait for these popups to close.
                UIUtils.ShowErrorPopup(ErrorScenePopup.GetAttentionConfig("DF_BASE_ERROR_PURCHASE_CANCELLED", true, null, null, true));
            }
            else if (purchaseError == RDVService.Error.StoreValidationTimeOut)
            {
                UIUtils.ShowErrorPopup(ErrorScenePopup.GetAttentionConfig("DF_POPUP_IAP_TIMEOUT", true, null, null, true));
            }
            else
            {
                // Report failure
                UIUtils.ShowErrorPopup(ErrorScenePopup.GetConnectionErrorConfig("DF_BASE_ERROR_UNABLE_TO_CONNECT", true, "DF_COMMON_OK"));
            }

            if (menuState != null) menuState.EnableInput();
        }

        private void OnPurchaseFailed(RDVService.Error error)
        {
            purchaseDone = true;
            purchaseFailed = true;

            purchaseError = error;
        }
        private void OnPurchaseSucceeded(ItemList purchasedItems)
        {
            purchaseDone = true;
            purchaseFailed = false;
            // Kept so the success broadcast can pass on exactly what the store granted.
            receivedItems = purchasedItems;
        }
    }
}
