/*
 * Popup that shows one timed store offer, records when it was shown, and lets the player buy it.
 * OnActivate fills the view from an OfferProduct parameter and subscribes to the
 * PurchaseJobSucceeded message, which OnClosed unsubscribes. BuyOffer queues a purchase job whose
 * success comes back through that message. A coroutine refreshes the countdown, and after a
 * purchase the popup closes or hands over to a card pack popup.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Assertions;

namespace PrivoTro.DragonFire
{
    public class OfferPopup : Popup
    {
        public DragonFireText debugText;
        public DragonFireText title;
        public ProductPriceComponent priceComponent;

        public TextTimer textTimer;

        public OfferPopupContent offerContent;

        Coroutine updater;
        OfferProduct offer;

        public override void  OnActivate(object param)
        {
            base.OnActivate(param);

            // With any other parameter offer keeps its previous value, which may be null;
            // LogOfferEvent handles null.
            if (param is OfferProduct) {
                SetupPopup(param as OfferProduct);
            }

            Messenger<StoreProduct, ItemList>.AddListener("PurchaseJobSucceeded", OnPurchaseJobSucceeded);

            LogOfferEvent();

            DragonFireSound.PlaySoundEvent(this, "Play_VILLAGE_POPUP");

            // The debug line is visible only in cheat-enabled builds and shows the offer id,
            // purchase counts, unique id and whether the offer is active.
            debugText.SetActive(AutoBuilderVersion.EnableCheats);
            if (offer != null)
            debugText.Text = offer.product.offerId + " - "
                + offer.product.purchasedCount + " - "
                + offer.product.GetPlayerData().purchaseCounter + " - "
                + offer.product.uniqueId + " - " + offer.IsOfferActive();              

        }

        public override void OnClosed()
        {
            base.OnClosed();

            Messenger<StoreProduct, ItemList>.RemoveListener("PurchaseJobSucceeded", OnPurchaseJobSucceeded);
        }


        public void SetupPopup(OfferProduct offerProduct)
        {
            offer = offerProduct;

            title.Text = offer.title;

            offerContent.SetupContent(offer.layout, offer.itemsOrder, 
                offer.product, offer.description);

            priceComponent.InitFromProduct(offer.product, offer.title);

            // A stored shown time of 0 means this offer was never displayed: the display is
            // reported to the store client, and the current time is saved in player data and as
            // the shown time.
            uint offerTime = OfferPopupNotification.GetOfferShownTime(offer.product.offerId);

            if (offerTime == 0) { //First time offer being shown
                OnDemandSingletonMonoBehaviour<Online>.Instance.rdvStoreClient.RequestPopupDisplayed
                    (null, offer.product.offerId);
                offerProduct.product.GetPlayerData().popupTime = OnDemandSingletonMonoBehaviour<Online>.Instance.GetTime();
                OfferPopupNotification.SaveOfferShownTime(offer.product.offerId, OnDemandSingletonMonoBehaviour<Online>.Instance.GetTime());
            }
            else {
                // When a non-zero frequency has passed since the stored time, the stored time
                // steps forward by whole frequencies until it reaches or passes now. Example:
                // stored 100, frequency 50, now 230 gives 150, 200, 250, and 250 is saved.
                if (offer.product.popUpFrequency != 0 && offerTime + offer.product.popUpFrequency < OnDemandSingletonMonoBehaviour<Online>.Instance.GetTime()) {
                    while (offerTime < OnDemandSingletonMonoBehaviour<Online>.Instance.GetTime()) {
                        offerTime += (uint)offer.product.popUpFrequency;
                    }
                    OfferPopupNotification.SaveOfferShownTime(offer.product.offerId, offerTime);
                }
            }

            // The handle is kept so OnDestroy can stop the coroutine.
            updater = StartCoroutine(UpdateUI());
        }

        public override void OnDestroy()
        {
            if (updater != null) {
                StopCoroutine(updater);
                updater = null;
            }
            base.OnDestroy();
        }

        /// <summary>
        /// Does nothing when no offer is set; the purchase result arrives later through
        /// OnPurchaseJobSucceeded.
        /// </summary>
        public void BuyOffer()
        {
            if (offer != null)
            {
                DragonFireSound.PlaySoundEvent(this, "Play_SHOP_ITEM_SELECT");
                OnDemandSingletonMonoBehaviour<JobManager>.Instance.QueueJob(new PurchaseProductJob(offer.product, GetComponentInParent<MenuState>(), true, 1));
            }
        }

        void OnPurchaseJobSucceeded(StoreProduct purchasedProduct, ItemList receivedItems)
        {
            // Purchases of any other product are ignored; the check compares references.
            if (purchasedProduct == offer.product)
            {
                DragonFireSound.PlaySoundEvent(this, "Play_POPUP_BUY_SUCCESS");
                // In-app and hard-currency purchases first close this popup, then show a
                // confirmation with its close button disabled, whose OK button runs
                // HandlePurchasedOffer; other purchases are handled at once.
                if (purchasedProduct.IsInAppPurchse() || purchasedProduct.GetActivePrice().GetCurrencyItemId() == ItemId.HardCurrency) {
                    UserConfirmationPopup.Confirmation confirmation = new UserConfirmationPopup.Confirmation();
                    var message = LocalizationManager.Instance.GetText("DF_SHOP_CONFIRMATION");
                    confirmation.Message = string.Format(message, offer.title);
                    confirmation.ButtonOneName = LocalizationManager.Instance.GetText("DF_COMMON_OK");
                    confirmation.ButtonOneClickAction = () => HandlePurchasedOffer(receivedItems);
                    confirmation.DisableCloseButton = true;
                    confirmation.DisablePopButtonOne = true;
                    Pop();
                    UIUtils.ShowUserConfirmationPopup(confirmation);
                }
                else {
                    HandlePurchasedOffer(receivedItems);
                }
            }
        }

        void HandlePurchasedOffer(ItemList receivedItems) {
            // Card pack offers pop the topmost menu state and, if the init data is valid, push
            // CardPackPopupScene onto whatever state is topmost afterwards, starting from the old
            // state's screen position; any other offer just pops the topmost state.
            if (offer.product.ContainsItem(ItemId.RandomCardPack)) {
                CardPackPopup.InitData initData = new CardPackPopup.InitData();
                MenuState ts = MenuManager.instance.GetTopmostState();
                Vector2 position = (((Component)ts).transform as RectTransform).InScreenSpacePosition();
                initData.initialPosition = position;
                initData.product = receivedItems.GetAsCardPack();
                initData.packColor = offer.product.GetOverrideTier();
                initData.source = "OfferPopup";
                if (offer.product.items != null && offer.product.items.Count > 0) {
                    // The first item's amount is passed as the pack category id.
                    initData.cardPackCategoryID = offer.product.items[0].amount;
                }
                ts.Pop();

                if (CardPackPopup.IsValidCardPack(initData)) {
                    MenuManager.instance.GetTopmostState().PushChild("CardPackPopupScene", initData);
                }
            }
            else {
                MenuManager.instance.GetTopmostState().Pop();
            }
        }

        /// <summary>
        /// Waits one second before each refresh, so the timer first updates a second after setup;
        /// the loop ends once the remaining time reaches 0 or offer becomes null.
        /// </summary>
        IEnumerator UpdateUI() {
            while (offer != null) {
                yield return new WaitForSeconds(1f);
                uint time = offer.GetRemainingTime();
                textTimer.Update(time);
                if (time == 0) {
                    break;
                }
            }
        }

        void LogOfferEvent()
        {
            // Each field falls back to Not Available when offer, or for the currency its product,
            // is null, so an impression is logged even without an offer.
            string productId = offer == null ? "Not Available" : offer.product.trackingId.ToString();
            string productName = offer == null ? "Not Available" : offer.title;
            string currency = offer == null || offer.product == null ? "Not Available" : offer.product.GetCurrencyItemId().ToString();

            OnDemandSingletonMonoBehaviour<EventTrackingManager>.Instance.LogOfferImpressionEvent(productId, productName, currency);
        }
    }

}
