/*
 * Shows a product's price on one of several currency-specific buttons and decides what happens
 * when the player presses it. A caller picks a price through InitFromProduct, InitFromPrice or
 * Init; these hide every button, store the price, item name and currency category, and show just
 * the one button that matches the currency. Inventory change messages re-run Init for currency
 * prices so the button's "Unavailable" animator state tracks what the player can afford. A press
 * goes through a wallet check for in-app purchases, then either a not-enough-currency popup, a
 * yes/no confirmation, or straight to firing both purchase events.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace PrivoTro.DragonFire
{
    /// <summary>
    /// Show product pricing on a UI button, and
    /// asks user to confirm (if enabled) before emitting a OnButtonClicked event
    /// Event can be used by
    ///   - Store
    ///   - CardPackStore
    ///   - CardEvolution to show how much an evolution costs and to confirm with the user,
    ///   - etc. whatever that has similar pricing UI as the Store.
    /// </summary>
    public class ProductPriceComponent : MonoBehaviour
    {
        /// <summary>
        /// Bit flags, so confirmPurchase can hold several categories at once; for example
        /// SoftCurrency | IAP is 2 | 16 = 18, and CheckFlag then asks for confirmation on coin and
        /// in-app purchases only.
        /// </summary>
        [System.Flags]
        public enum ConfirmSettings
        {
            Free = 1,
            SoftCurrency = 1 << 1,
            HardCurrency = 1 << 2,
            PVPCurrency = 1 << 3,
            IAP = 1 << 4,
        }

        /// <summary>
        /// Chooses which text slot of the button gets the price; SetupButton falls back to the
        /// other slot when the chosen one is missing, and None writes no price text.
        /// </summary>
        public enum PriceLabel
        {
            None,
            Text1,
            Text2
        }
        public PriceLabel setPriceOnTemplate = PriceLabel.Text1;
        public DragonFireButton coinButton;
        public DragonFireButton hardCurrencyButton;
        public DragonFireButton pvpButton;
        public DragonFireButton iapButton;
        public DragonFireButton freeButton;
        public bool buyMorePopup = false;
        [EnumFlag]
        public ConfirmSettings confirmPurchase;
        /// <summary>
        /// The category of the price currently shown, set by every Init path and matched against
        /// confirmPurchase when the button is pressed.
        /// </summary>
        private ConfirmSettings itemCurrency;
        public UnityEvent OnButtonClicked;
        private System.Action productButtonClicked;

        /// <summary>
        /// Explicit accessors over the private delegate, so code subscribing from C# is invoked by
        /// PurchaseItem just before the serialized OnButtonClicked UnityEvent.
        /// </summary>
        public event System.Action OnProductButtonClicked
        {
            add
            {
                productButtonClicked += value;
            }
            remove
            {
                productButtonClicked -= value;
            }
        }

        private string itemName = string.Empty;
        private ItemPile price;
        /// <summary>
        /// Price text placed in the "are you sure" message, built as amount, space, currency glyph
        /// for currency prices, or the store's formatted price for in-app products.
        /// </summary>
        private string itemPriceUnicode;
        /// <summary>
        /// Compared directly against the wallet's USDCentCurrency amount in CanContinueToPurchase.
        /// </summary>
        private int iapPrice;
        /// <summary>
        /// Reported with the not-enough-credits tracking event; the Init methods overwrite it only
        /// when given a value other than Unknown.
        /// </summary>
        private EventTrackingManager.CoinsSpentTarget source = EventTrackingManager.CoinsSpentTarget.Unknown;

        void Awake()
        {
            // Both messages route to the same handler; OnDestroy removes the same method group so
            // the messenger keeps no reference to a destroyed component.
            Messenger<ItemPile>.AddListener("ItemReceived", RefreshInventoryAmount);
            Messenger<ItemPile>.AddListener("RemovedItems", RefreshInventoryAmount);
        }

        void OnDestroy()
        {
            Messenger<ItemPile>.RemoveListener("ItemReceived", RefreshInventoryAmount);
            Messenger<ItemPile>.RemoveListener("RemovedItems", RefreshInventoryAmount);
        }

        //Called from store with StoreProduct data
        public void InitFromProduct(StoreProduct product, string productName = "")
        {
            source = Utilities.getProductLocation(product);

            HideButtons();
            // In-app products skip Init: the price becomes a zero-amount USDCentCurrency pile, so
            // the affordability check in SetupButton never marks the button unavailable, and the
            // real price is kept in iapPrice.
            if (product.IsInAppPurchse())
            {
                IAPManager.IAPInformation iapInfo = Store.Instance.iap.GetIAPInformation(product.iapId);
                price = new ItemPile(ItemId.USDCentCurrency, 0);
                // price is assigned on the line before because SetupButton reads it to set the
                // animator state.
                SetupButton(iapButton, iapInfo.formattedPrice);
                itemName = string.IsNullOrEmpty(productName) ? LocalizationManager.Instance.GetText("DF_SHOP_DEFAUL_ITEM_NAME") : productName;
                itemCurrency = ConfirmSettings.IAP;
                iapPrice = iapInfo.price;
                itemPriceUnicode = iapInfo.formattedPrice;
            }
            else
            {
                StoreProduct.ProductPrice activePrice = product.GetActivePrice();
                // The explicit source set above survives, because InitFromPrice is called with the
                // default Unknown source and so keeps the current value.
                InitFromPrice(activePrice, productName);
                // Overrides the text Init just wrote, so it also covers currencies that reach
                // Init's final branch, which sets no price text.
                itemPriceUnicode = activePrice.currency.value + " " + Utilities.GetItemUnicode(activePrice.GetCurrencyItemId());
            }
        }

        //called from store with ProductPrice data
        //CardPackStore: this is called from CardPackDisplay with the price on a CardPackerProduct
        //CardEvolution: this is called from CardEvolutionScene with the price of a card evolution.
        public void InitFromPrice(StoreProduct.ProductPrice price, string productName = "", EventTrackingManager.CoinsSpentTarget source = EventTrackingManager.CoinsSpentTarget.Unknown)
        {
            // Unknown means "keep the current source", so a caller that already set a source is
            // not reset by a later call without one.
            this.source = source == EventTrackingManager.CoinsSpentTarget.Unknown ? this.source : source;

            Init(new ItemPile(price), productName);
        }

        //called from Board store with an ItemPile
        //called from CardStore with the ItemPile being a special case containing a normal productPrice- discovered in CardPackDisplay.
        public void Init(ItemPile product, string productName = "", EventTrackingManager.CoinsSpentTarget source = EventTrackingManager.CoinsSpentTarget.Unknown)
        {
            this.source = source == EventTrackingManager.CoinsSpentTarget.Unknown ? this.source : source;
            // Every button is hidden first, so at most one matching button is visible after the
            // branches below run.
            HideButtons();            
            price = product;
            itemName = string.IsNullOrEmpty(productName) ? LocalizationManager.Instance.GetText("DF_SHOP_DEFAUL_ITEM_NAME") : productName;

            // The free button is used only when one is assigned; without it a zero amount falls
            // through to its currency's button, where PriceOrFree still shows the "Free" text.
            if (freeButton != null && product.amount == 0)
            {
                SetupButton(freeButton, PriceOrFree(product.amount));
                itemPriceUnicode = PriceOrFree(product.amount);
                itemCurrency = ConfirmSettings.Free;

            }
            else if (product.id == ItemId.PVPCurrency)
            {
                SetupButton(pvpButton, PriceOrFree(product.amount));
                itemPriceUnicode = product.amount + " " + Utilities.GetItemUnicode(product.id);
                itemCurrency = ConfirmSettings.PVPCurrency;
            }
            else if (product.id == ItemId.SoftCurrency)
            {
                SetupButton(coinButton, PriceOrFree(product.amount));
                itemPriceUnicode = product.amount + " " + Utilities.GetItemUnicode(product.id);
                itemCurrency = ConfirmSettings.SoftCurrency;
            }
            else if (product.id == ItemId.HardCurrency)
            {
                SetupButton(hardCurrencyButton, PriceOrFree(product.amount));
                itemPriceUnicode = product.amount + " " + Utilities.GetItemUnicode(product.id);
                itemCurrency = ConfirmSettings.HardCurrency;
            }
            else
            {
                // Any other item id is shown on the in-app button and, unlike the branches above,
                // sets no itemPriceUnicode.
                SetupButton(iapButton, PriceOrFree(product.amount));
                itemCurrency = ConfirmSettings.IAP;
            }
        }

        private void HideButtons()
        {
            ShowButton(coinButton, false);
            ShowButton(pvpButton, false);
            ShowButton(iapButton, false);
            ShowButton(hardCurrencyButton, false);
            ShowButton(freeButton, false);
        }

        private void RefreshInventoryAmount(ItemPile item)
        {
            // Only currency prices depend on inventory; re-running Init with the stored price,
            // name and source redraws the same button and recomputes whether it is affordable.
            var isCurrency = price.id == ItemId.SoftCurrency || price.id == ItemId.PVPCurrency || price.id == ItemId.HardCurrency;
            if (isCurrency)
            {
                // The info is always correct, it's just the animation states of the button that needs updating
                Init(price, itemName, source);
            }
        }


        /// <summary>
        /// Hiding leaves listeners attached; showing removes then re-adds the click handler so
        /// repeated Init calls never stack duplicate subscriptions.
        /// </summary>
        private void ShowButton(DragonFireButton button, bool show)
        {
            if (button != null && button.gameObject != null)
            {
                button.gameObject.SetActive(show);
                if (show)
                {
                    button.onClick.RemoveListener(OnProductButtonClickedHandler);
                    button.onClick.AddListener(OnProductButtonClickedHandler);
                }
            }
        }

        private void SetupButton(DragonFireButton button, string text)
        {
            if (button != null && button.gameObject != null)
            {
                ShowButton(button, true);

                if (!string.IsNullOrEmpty(text))
                {
                    // Same remove-then-add as ShowButton, keeping a single subscription even
                    // though the handler was just attached there.
                    button.onClick.RemoveListener(OnProductButtonClickedHandler);
                    button.onClick.AddListener(OnProductButtonClickedHandler);

                    switch (setPriceOnTemplate)
                    {
                        case PriceLabel.Text1:
                            if (button.HasTextObj()) button.text = text;
                            else if (button.HasText2Obj()) button.text2 = text;
                            break;
                        case PriceLabel.Text2:
                            if (button.HasText2Obj()) button.text2 = text;
                            else if (button.HasTextObj()) button.text = text;
                            break;
                    }
                }

                // Reads the stored price field, not the button, so the price must be set before
                // SetupButton runs.
                bool isCurrency = price.id == ItemId.SoftCurrency || price.id == ItemId.PVPCurrency || price.id == ItemId.HardCurrency;
                // For example, with a 500 coin price and 320 coins owned the check fails, and the
                // animator's "Unavailable" is set for currency prices.
                bool isNotEnough = !price.CheckAmountInInventory(ClientMetaGame.MetaPlayer.inventory);

                var animator = button.GetOrAddComponent<DragonFireComponentAnimator>();
                animator.SetBool("Unavailable", isCurrency && isNotEnough);
            }
        }

        /// <summary>
        /// Amounts of zero or below show the localized free text; positive amounts show plain
        /// digits, such as 250 becoming "250".
        /// </summary>
        private string PriceOrFree(int value)
        {
            // show "Free" if 0, otherwise show value
            return value > 0 ? value.ToString() : LocalizationManager.Instance.GetText("DF_SHOP_FREE");
        }

        #region Button logic

        /// <summary>
        /// Returns the first visible button in the fixed order coin, hard currency, PVP, in-app,
        /// free, or null when none is active.
        /// </summary>
        public DragonFireButton activeButton
        {
            get
            {
                if (coinButton != null && coinButton.gameObject.activeSelf)
                {
                    return coinButton;
                }
                else if (hardCurrencyButton != null && hardCurrencyButton.gameObject.activeSelf)
                {
                    return hardCurrencyButton;
                }
                else if (pvpButton != null && pvpButton.gameObject.activeSelf)
                {
                    return pvpButton;
                }
                else if (iapButton != null && iapButton.gameObject.activeSelf)
                {
                    return iapButton;
                }
                else if (freeButton != null && freeButton.gameObject.activeSelf)
                {
                    return freeButton;
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// All buttons call this, setup action for sure yes, which calls PurchaseItem.
        /// </summary>
        public void OnProductButtonClickedHandler()
        {
            // Affordability is computed again at press time, so it reflects the inventory at the
            // moment of the press.
            var isCurrency = price.id == ItemId.SoftCurrency || price.id == ItemId.PVPCurrency || price.id == ItemId.HardCurrency;
            var isNotEnough = !price.CheckAmountInInventory(ClientMetaGame.MetaPlayer.inventory);

            //which category is this
            object sceneInitData = null;
            string goToScene = GetGoToScene(out sceneInitData);

            // CanContinueToPurchase returns true on every path; any wallet popup it opens is shown
            // and the flow below still runs.
            if (CanContinueToPurchase())
            {
                // The buy-more popup needs buyMorePopup set, a currency price that cannot be
                // afforded, and the target store scene not already in the menu stack; it takes
                // precedence over confirmPurchase.
                if (buyMorePopup && isCurrency && isNotEnough && !MenuManager.instance.IsStateInMenuStack(goToScene))
                {
                    // if not enough, always, ignoring confirm settings
                    ShowNotEnoughtCurrencyPopup(goToScene, sceneInitData);
                }
                // Get confirmation:
                else if (CheckFlag(confirmPurchase, itemCurrency))
                {
                    ShowConfirmationPopup();
                }
                else
                {
                    PurchaseItem();
                }
            }
        }

        private bool CanContinueToPurchase()
        {
            //check for iap purchase to a purchase for play game coins that a user is trying to do.
            if (itemCurrency == ConfirmSettings.IAP && OnlineConfiguration.walletEnabled)
            {
                int wallet = ClientMetaGame.MetaPlayer.inventory.GetItemAmount(ItemId.USDCentCurrency);
                // A one-time notice: the stored flag is set before the popup is shown, so later
                // presses skip this branch and reach the balance check instead.
                if (!ClientMetaGame.MetaPlayer.gameValues.GetMiscValue(MiscGameValueData.WalletExposure) && wallet < OnlineConfiguration.walletExposureLimit)
                {
                    ClientMetaGame.MetaPlayer.gameValues.SetMiscValue(MiscGameValueData.WalletExposure, true);
                    UserConfirmationPopup.Confirmation conf = new UserConfirmationPopup.Confirmation();
                    conf.Title = LocalizationManager.Instance.GetText("DF_WALLET_EXPOSURE_HEADER");
                    string wRecharge = StoreUtil.FormatInLocalCurrency(StoreUtil.GetInLocalCurrency(OnlineConfiguration.walletRechargeCents));
                    string wLimit = StoreUtil.FormatInLocalCurrency(StoreUtil.GetInLocalCurrency(OnlineConfiguration.walletLimitCents));
                    // The template gets the limit as arguments 0 and 2 and the recharge amount as
                    // argument 1.
                    conf.Message = string.Format(LocalizationManager.Instance.GetText("DF_WALLET_EXPOSURE_TEXT"), wLimit, wRecharge, wLimit);
                    conf.ButtonOneName = LocalizationManager.Instance.GetText("DF_COMMON_OK");
                    UIUtils.ShowUserConfirmationPopup(conf);
                }
                else if (iapPrice > wallet)
                {
                    //cannot buy popup for the iap.
                    string cd = TimeUtil.TimeStampToStringDHMS(Store.Instance.iap.GetRemainingTimeTillRecharge());
                    // Formats the cent amount with two decimals: 5 pads to "005" and becomes
                    // "0.05", while 1234 becomes "12.34".
                    string walletValue = wallet.ToString().PadLeft(3, '0');
                    walletValue = walletValue.Substring(0, walletValue.Length - 2) + "." + walletValue.Substring(walletValue.Length - 2);
                    UserConfirmationPopup.Confirmation conf = new UserConfirmationPopup.Confirmation();
                    conf.Title = LocalizationManager.Instance.GetText("DF_WALLET_INSIFFICIENT_HEADER");
                    conf.Message = LocalizationManager.Instance.GetText("DF_WALLET_INSIFFICIENT_TEXT") +
                                                        "\n" + LocalizationManager.Instance.GetText("DF_WALLET_STATUS_REMAINING") + " " + walletValue
                                                        + "\n" + LocalizationManager.Instance.GetText("DF_WALLET_STATUS_TIMER") + " " + cd;
                    conf.ButtonOneName = LocalizationManager.Instance.GetText("DF_COMMON_OK");
                    UIUtils.ShowUserConfirmationPopup(conf);

                }
            }
            return true;
        }

        private void ShowNotEnoughtCurrencyPopup(string goToScene, object sceneInitData)
        {
            var conf = new UserConfirmationPopup.Confirmation();

            // Item ids outside the three currencies leave the popup texts unset; the caller only
            // reaches this for currency prices.
            switch (price.id)
            {
                case ItemId.SoftCurrency:
                    conf.Title = LocalizationManager.Instance.GetText("DF_SHOP_NOT_ENOUGH_SOFT_CURRENCY_TITLE");
                    conf.Message = LocalizationManager.Instance.GetText("DF_SHOP_NOT_ENOUGH_SOFT_CURRENCY_TEXT");
                    conf.ButtonOneName = LocalizationManager.Instance.GetText("DF_SHOP_NOT_ENOUGH_GET_MORE_SC");
                    break;
                case ItemId.PVPCurrency:
                    conf.Title = LocalizationManager.Instance.GetText("DF_SHOP_NOT_ENOUGH_PVP_CURRENCY_TITLE");
                    conf.Message = LocalizationManager.Instance.GetText("DF_SHOP_NOT_ENOUGH_PVP_CURRENCY_TEXT");
                    conf.ButtonOneName = LocalizationManager.Instance.GetText("DF_SHOP_NOT_ENOUGH_GET_MORE_PVPC");
                    break;
                case ItemId.HardCurrency:
                    conf.Title = LocalizationManager.Instance.GetText("DF_SHOP_NOT_ENOUGH_HARD_CURRENCY_TITLE");
                    conf.Message = LocalizationManager.Instance.GetText("DF_SHOP_NOT_ENOUGH_HARD_CURRENCY_TEXT");
                    conf.ButtonOneName = LocalizationManager.Instance.GetText("DF_SHOP_NOT_ENOUGH_GET_MORE_HC");
                    break;
            }

            conf.DisablePopButtonOne = true;
            conf.ButtonOneClickAction = () =>
            {
                // Pressing the button switches the current top menu state to the store scene
                // chosen by GetGoToScene, carrying its focus data.
                MenuManager.instance.GetTopmostState().SwitchTo(goToScene, sceneInitData);
            };

            UIUtils.ShowUserConfirmationPopup(conf);
            // Logs the shortfall: a 500 price with 320 owned reports 180.
            OnDemandSingletonMonoBehaviour<EventTrackingManager>.Instance.LogNotEnoughCreditsEvent(source, Utilities.getCurrencyType(price.id), price.amount - ClientMetaGame.MetaPlayer.inventory.GetItemAmount(price.id));
        }

        /// <summary>
        /// Soft and hard currency go to the card pack store focused on that currency's category,
        /// PVP currency to the board game store with no init data, and every other id gives null
        /// with null data.
        /// </summary>
        private string GetGoToScene(out object sceneInitData)
        {
            switch (price.id)
            {
                case ItemId.SoftCurrency:
                    sceneInitData = new CardPackStoreHandler.InitializationData { focusOn = StoreConstants.Category.SoftCurrency };
                    return "CardPackStoreScene";
                case ItemId.HardCurrency:
                    sceneInitData = new CardPackStoreHandler.InitializationData { focusOn = StoreConstants.Category.HardCurrency };
                    return "CardPackStoreScene";
                case ItemId.PVPCurrency:
                    sceneInitData = null;
                    return "BoardGameStoreScene";
            }
            sceneInitData = null;
            return null;
        }

        private void ShowConfirmationPopup()
        {
            var conf = new UserConfirmationPopup.Confirmation();

            var template = LocalizationManager.Instance.GetText("DF_SHOP_ARE_YOU_SURE");

            conf.Message = string.Format(template, itemName, itemPriceUnicode);
            conf.ButtonOneName = LocalizationManager.Instance.GetText("DF_COMMON_NO");
            conf.ButtonTwoName = LocalizationManager.Instance.GetText("DF_COMMON_YES");
            // Only the "yes" button, the second one, triggers the purchase; "no" has no action
            // attached.
            conf.ButtonTwoClickAction = PurchaseItem;

            UIUtils.ShowUserConfirmationPopup(conf);
        }

        /// <summary>
        /// Subscribers to the C# event run before the UnityEvent; this is the only place either one
        /// fires.
        /// </summary>
        private void PurchaseItem()
        {
            if (productButtonClicked != null)
            {
                productButtonClicked();
            }
            OnButtonClicked.Invoke();
        }

        #endregion

        #region Helpers

        /// <summary>
        /// True when every bit of flag is set in state; SoftCurrency (2) against settings 18 gives
        /// 18 &amp; 2 = 2, a match.
        /// </summary>
        private bool CheckFlag(ConfirmSettings state, ConfirmSettings flag)
        {
            return (state & flag) == flag;
        }

        #endregion        
    }
}
