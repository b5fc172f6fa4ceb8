/*
 * Shows a purchase popup for one daily-shop entry and lets the player buy one unit or all
 * remaining units. OnActivate takes an IPurchaseableItem, clears the old visual and calls Init.
 * Init builds either a card view with a level bar or an item icon, then fills the title, the
 * counts and the two price buttons. Buy and BuyMultiple pass the request to the item's Buy and
 * lock input through DisableInputCoroutine; while that lock runs, back presses are ignored.
 * Refresh runs after a purchase: it rebuilds the view in place and animates any gained card
 * copies, or closes the popup once nothing is left.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using System;

namespace PrivoTro.DragonFire
{
    public class DailyShopBuyPopup : Popup 
    {
        public AnimationCurve cardAnimInCurve;
        public ProductPriceComponent buySingleProductComponent;
        public ProductPriceComponent buyMultipleProductComponent;
        public DragonFireText ownedText;
        public DragonFireText amountAvailableText;
        public DailyShopPopupTitle dailyShopCardTitle;

        public RectTransform infoPanelContainer;
        public Image image;
        /// <summary>
        /// The entry being shown. It is set in OnActivate and cleared on Pop, so Buy, BuyMultiple
        /// and Refresh do nothing while it is null.
        /// </summary>
        private IPurchaseableItem shopItem;
        /// <summary>
        /// True while the post-purchase input lock runs. It blocks closing by the back key and is
        /// cleared by the coroutine or by Refresh.
        /// </summary>
        private bool buyingJobActive = false;
        /// <summary>
        /// Card view from the last Init, or null when the product is not a card pile. Refresh uses
        /// it to detect gained copies.
        /// </summary>
        private CardUI cardUI;
        private CardItemUI cardItemUI;
        /// <summary>
        /// Copy count of the card when Init last ran, before a purchase lands. Refresh subtracts it
        /// from the new count.
        /// </summary>
        private int previousAmountOfCardCopies;
        public virtual void Close()
        {
            OnBackKeyPressed();
        }

        public override void OnBackKeyPressed() 
        {
            // Closing is refused while the purchase lock is active, so the popup stays open until
            // the buy result can refresh it.
            if (this.isActiveAndEnabled && !buyingJobActive)
            {
                Pop();
            }
        }

        protected void HideChilds()
        {
            // Children of the image are the previous product's visual. They are destroyed with a
            // delay so the next product starts from an empty holder.
            foreach (Transform child in image.transform)
            {
                child.gameObject.DestroyDelayed();
            }
        }

        public override void OnActivate(object param) 
        {
            shopItem = null;

            HideChilds();

            DragonFireSound.PlaySoundEvent(this, "Play_SHOP_POPUP");
            shopItem = null;
            // Any other parameter leaves shopItem null, so nothing is built and the buy handlers
            // do nothing.
            if ( param is IPurchaseableItem)
            {
                shopItem = param as IPurchaseableItem;
                Init();
            }
            else
            {
                Debug.LogError("Unknown parameter " + param);
            }
        }

        private void Init(bool refreshing=false)
        {
            // Only the first item of the product decides the layout; a bundle is shown as its
            // first item.
            var shopProductItem = shopItem.product.getItems().First();
            var displayInfo = false;
            var showOwnedCount = false;
    
            if (shopProductItem is ItemList.CardPile)
            {
                var cardPile = (ItemList.CardPile) shopProductItem;
                var cardConfig = CardConfigs.GetCardById(cardPile.cardId);
                var card = ClientMetaGame.MetaPlayer.FindCard(cardPile.cardId);
                // A card the player does not own yet gets a fresh instance with zero copies, so
                // the level bar starts empty.
                if (card == null)
                {
                    card = new Card(cardConfig);
                    card.duplicateCount = 0;
                }
                previousAmountOfCardCopies = card.duplicateCount;

                dailyShopCardTitle.Init(card);

                // The card prefab is rebuilt only when the card changes. On a refresh of the same
                // card the existing view is reused, so its level bar can animate.
                if (cardUI == null || cardUI.Card.config.Id != card.config.Id)
                {
                    DailyShopIcons.SetVisualization(shopItem.product, image);
                }
                cardUI = image.GetComponentInChildren<CardUI>();

                cardUI.SetCardData( card, cardConfig, false );
                cardUI.levelBarVisible = true;

                amountAvailableText.Text = CardItemUtil.AmountString(shopItem.product.AvailableAmount);
                ownedText.Text = shopItem.product.AvailableAmount.ToString();

                displayInfo = true;
                showOwnedCount = false;
            }
            else
            {
                GameObject vis;
                // On refresh the existing item visual is kept; only a first Init builds a new one.
                if (!refreshing)
                {
                    vis = DailyShopIcons.SetVisualization(shopItem.product, image);
                    if (vis != null)
                    {
                        cardItemUI = vis.GetComponentInChildren<CardItemUI>();
                        cardItemUI.LoadHighResolutionImage();
                    }
                }

                dailyShopCardTitle.Init(shopItem.product, shopProductItem);

                if (shopProductItem is ItemPile)
                {
                    var iPile = (ItemPile)shopProductItem;

                    // Non-currency items hide the amounts drawn on the item card.
                    if (iPile.id != ItemId.SoftCurrency && iPile.id != ItemId.HardCurrency && iPile.id != ItemId.PVPCurrency)
                    {
                        cardItemUI = image.GetComponentInChildren<CardItemUI>();
                        cardItemUI.HideAmounts();
                    }

                    if (iPile.id == ItemId.SoftCurrency || iPile.id == ItemId.HardCurrency || iPile.id == ItemId.PVPCurrency || iPile.id.IsSticker())
                    {
                        // Currencies and stickers show the info panel and owned count only while
                        // some amount is left; for example, an AvailableAmount of 0 hides both.
                        displayInfo = showOwnedCount = !(shopItem.product.AvailableAmount == 0);
                        ownedText.Text = string.Format(LocalizationManager.Instance.GetText("DF_SHOP_POPUP_OWNED"), ClientMetaGame.MetaPlayer.inventory.GetItemAmount(iPile.id) ) ;
                        amountAvailableText.Text = CardItemUtil.AmountString(shopItem.product.AvailableAmount);
                    }
                }

                // Clearing cardUI makes Refresh skip the copy animation and forces a rebuild if a
                // card is shown later.
                cardUI = null;
            }


            infoPanelContainer.gameObject.SetActive(displayInfo);
            ownedText.gameObject.SetActive(showOwnedCount);
            buySingleProductComponent.InitFromProduct(shopItem.product, String.Empty);
            // Unsubscribing first keeps a single Buy handler even though Init runs again on every
            // refresh.
            buySingleProductComponent.OnProductButtonClicked -= Buy;
            buySingleProductComponent.OnProductButtonClicked += Buy;
            buySingleProductComponent.activeButton.SetInteractable(true);

            
            // The bulk button appears only when more than one unit remains, and it is priced for
            // all of them; for example, 3 left gives a button for 3 at the price for 3.
            if (shopItem.product.AvailableAmount > 1)
            {
                buyMultipleProductComponent.activeButton.SetInteractable(true);
                buyMultipleProductComponent.gameObject.SetActive(true);
                StoreProduct.ProductPrice priceFor = shopItem.product.GetActivePriceForAmount(shopItem.product.AvailableAmount);
                buyMultipleProductComponent.InitFromPrice(priceFor, String.Empty, EventTrackingManager.CoinsSpentTarget.DailyShop);
                buyMultipleProductComponent.activeButton.text = string.Format(LocalizationManager.Instance.GetText("DF_BUY_N_ITEMS"), shopItem.product.AvailableAmount);
                buyMultipleProductComponent.OnProductButtonClicked -= BuyMultiple;
                buyMultipleProductComponent.OnProductButtonClicked += BuyMultiple;
            }
            else
            {
                buyMultipleProductComponent.gameObject.SetActive(false);
            }
        }


        public override void Pop(object param)
        {
            base.Pop(param);
            // Clearing the entry on close makes later Refresh calls from a purchase result do
            // nothing.
            HideChilds();
            shopItem = null;
            DragonFireSound.PlaySoundEvent(this, "Play_SHOP_BACK");
        }

        public void Buy()
        {
            if (shopItem != null)
            {
                // Locks both buttons and the back key until the purchase result arrives or the
                // lock runs out.
                DisableInput(5f);
                shopItem.Buy(1);
            }
        }

        public void BuyMultiple()
        {
            if (shopItem != null)
            {
                DisableInput(5f);
                // Buys every remaining unit in one call.
                shopItem.Buy(shopItem.product.AvailableAmount);
            }
        }

        protected override IEnumerator DisableInputCoroutine(float duration = 1.5f) 
        {
            buySingleProductComponent.activeButton.SetInteractable(false);
            buyMultipleProductComponent.activeButton.SetInteractable(false);
            buyingJobActive = true;
            // Unscaled time keeps the lock counting while the game time scale is paused. The loop
            // waits five seconds of real time.
            float startingTime = Time.unscaledTime;
            while (startingTime + 5f > Time.unscaledTime)
            {
                yield return null;
            }
            buyingJobActive = false;
        }


        public void Refresh()
        {
            if (this.gameObject.activeSelf && shopItem != null)
            {
                // The purchase result has arrived, so the input lock is lifted early; Init then
                // re-enables the buttons.
                buyingJobActive = false;
                if (shopItem.product.AvailableAmount > 0)
                {
                    // Saved before Init, which overwrites previousAmountOfCardCopies with the new
                    // count.
                    int previousAmount = previousAmountOfCardCopies;
                    
                    Init(true);
                    if (cardUI != null)
                    {
                        // Example: owning 2 copies before and 5 after gives a diff of 3, so the
                        // level bar animates three added copies.
                        int diff = cardUI.Card.duplicateCount - previousAmount;
                        if (diff > 0)
                        {
                            StartCoroutine(cardUI.levelBar.AddCardCopies(diff));
                        }
                    }
                }
                else
                {
                    // A sold-out entry closes the popup.
                    Pop();
                }
            }
        }
    }
}
