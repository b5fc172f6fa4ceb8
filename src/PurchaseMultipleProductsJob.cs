/*
 * Buys a set of store products as one purchase, optionally after the player confirms in a
 * ConfirmPurchasePopup. Init subscribes to the store's success and failure messages before Run
 * starts the purchase, so a result broadcast at any point during Run reaches the flags; Cleanup
 * unsubscribes. Run then either broadcasts PurchaseMultipleJobSucceeded or shows a message or
 * error popup.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace PrivoTro.DragonFire
{
    public class PurchaseMultipleProductsJob : JobBase
    {
        IEnumerable<StoreProduct> products;
        bool confirmationRequired;

        bool purchaseDone = false;
        bool purchaseFailed = false;
        /// <summary>
        /// Stays false unless the popup callback reports true, so closing the popup without
        /// confirming ends the job with no purchase.
        /// </summary>
        bool purchaseConfirmed = false;
        RDVService.Error purchaseError;

        public PurchaseMultipleProductsJob(IEnumerable<StoreProduct> product, bool requireConfirmation = false)
        {
            this.products = product;
            this.confirmationRequired = requireConfirmation;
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

        void OnConfirmedPurchase(bool confirmed)
        {
            purchaseConfirmed = confirmed;
        }

        public override IEnumerator Run()
        {
            // Confirm the purchase
            if (confirmationRequired)
            {
                yield return ConfirmPurchase();

                if (!purchaseConfirmed)
                {
                    yield break;
                }
            }

            // Start purchasing
            purchaseError = Store.Instance.Purchase(products.ToList());

            // When Store.Purchase returns an error synchronously, no result message is awaited.
            // The flags are set here so the outcome checks below treat the purchase as a failure.
            if (purchaseError != RDVService.Error.NoError)
            {
                purchaseDone = true;
                purchaseFailed = true;
            }
            else
            {
                yield return ShowAsyncMessagePopup("Connecting");

                // Polled once per frame until OnPurchaseSucceeded or OnPurchaseFailed sets the
                // flag.
                while (!purchaseDone)
                {
                    yield return null;
                }

                yield return CloseAsyncMessagePopup();
            }

            if (purchaseDone && !purchaseFailed)
            {
                // Success
                Messenger<IEnumerable<StoreProduct>>.Broadcast("PurchaseMultipleJobSucceeded", products);
            }
            else if (purchaseError == RDVService.Error.NotEnoughCurrency)
            {
                // Lacking currency is explained to the player, and the job waits until that popup
                // is closed.
                yield return ShowMessagePopup(LocalizationManager.Instance.GetText("DF_PURCHASE_NOT_ENOUGH_CURRENCY"));
            }
            else if (purchaseError != RDVService.Error.Cancelled)
            {
                // Report failure
                UIUtils.ShowErrorPopup(ErrorScenePopup.GetConnectionErrorConfig("DF_BASE_ERROR_UNABLE_TO_CONNECT", true, null));
            }
        }

        IEnumerator ConfirmPurchase()
        {
            MenuState topMenuState = MenuManager.instance.GetTopmostState();
            string popUpString = "ConfirmPurchasePopup";
            ConfirmPurchasePopup.PurchaseInfo purchase = new ConfirmPurchasePopup.PurchaseInfo();
            purchase.products = products;
            purchase.callback = OnConfirmedPurchase;

            // The popup is pushed as a child of whatever state is topmost. It receives the
            // products and uses OnConfirmedPurchase as its callback.
            yield return topMenuState.PushChildAndWait(popUpString, purchase, false);

            ConfirmPurchasePopup popup = MenuManager.instance.GetTopmostState() as ConfirmPurchasePopup;

            // The job waits on the popup only if the pushed popup ended up topmost. Otherwise it
            // continues with purchaseConfirmed as it stands.
            if (popup != null)
            {
                yield return popup.YieldUntilClosed();
            }
        }

        private void OnPurchaseFailed(RDVService.Error error)
        {
            purchaseDone = true;
            purchaseFailed = true;

            // Overwrites any earlier error, so the branch chosen after the wait reflects the
            // reason the store reported.
            purchaseError = error;
        }
        private void OnPurchaseSucceeded(ItemList purchasedItems)
        {
            purchaseDone = true;
            purchaseFailed = false;
        }
    }
}
