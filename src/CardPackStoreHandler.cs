/*
 * Runs the main shop menu. On activation it clears old rows and shows a loading view until the
 * card pack, soft currency and hard currency store categories have all loaded. It then builds one
 * row per category, prepares asset bundles for every product and scrolls to the requested
 * category. Each StoreCategoryLoaded message repeats the same load check, and returning from a
 * child menu prepares the bundles again. It also runs the rewarded video ad flow that grants a
 * card pack, shows a wallet status popup, and exposes the active handler through a static instance
 * so tiles can push child scenes on it.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

namespace PrivoTro.DragonFire
{
    public class CardPackStoreHandler : MenuState
    {
        public RectTransform cardRowsRoot;
        public RectTransform loadingRoot;
        
        public DailyShopBuyPopup BuyPopup;
  
        private List<CardPackStoreRow> rows;
        
        /// <summary>
        /// Set once the three rows are built, so repeated load checks do not add duplicate rows;
        /// OnActivate and Reset clear it.
        /// </summary>
        private bool inited;
        /// <summary>
        /// The category scrolled to after loading; OnActivate replaces it when given
        /// InitializationData.
        /// </summary>
        public StoreConstants.Category focusOn = StoreConstants.Category.CardPacks;
        
        private CardPackAdsData cardPackAdsMetadata;
        public DragonFireText cardPackAdsTimer;
        public GameObject watchAdButton;
        public GameObject walletInfoButton;
        
        public ScrollRectTool scroller;
        
        /// <summary>
        /// Set on each activation; purchase tiles and the ad callback push child scenes through it.
        /// </summary>
        public static CardPackStoreHandler instance { get; private set; }

        public class InitializationData
        {
            public StoreConstants.Category focusOn = StoreConstants.Category.CardPacks;
        }

        public override void OnActivate(object data)
        {
            // Any other data, including null, keeps the current focusOn value.
            if (data != null && data is InitializationData)
            {
                focusOn = ((InitializationData)data).focusOn;
            }   

            instance = this;
            
            // Ad settings are read again from the player data on every activation.
            cardPackAdsMetadata = ClientMetaGame.MetaPlayer.rewardedAdsData.cardPackAdsData;
            
            // Destroy takes effect only at the end of the frame, so each child is detached first;
            // otherwise childCount would never drop and this loop would not end.
            while (cardRowsRoot.childCount > 0)
            {
                Transform child = cardRowsRoot.GetChild(0);
                child.SetParent(null);
                Destroy(child.gameObject);
            }

            // The rows are rebuilt by the load check below, since the old ones were just
            // destroyed.
            inited = false;
            OnDemandSingletonMonoBehaviour<EventTrackingManager>.Instance.LogPlayerShopEnterEvent("MainShop");
            
            CheckLoadStatus();
            
            // When wallet support is off, the wallet button is left as it is.
            if (walletInfoButton != null && OnlineConfiguration.walletEnabled)
            {
                walletInfoButton.SetActive(ClientMetaGame.MetaPlayer.gameValues.GetMiscValue(MiscGameValueData.WalletExposure));
            }
        }

        public override void OnChildClosed(object param)
        {
            // Bundles are prepared again only once all three categories report loaded.
            if (HasLoaded())
            {
                StartCoroutine(UpdateStoreCardsState());
            }
        }

        private void OnEnable()
        {
            // The listener exists only while the handler is enabled, and each loaded category
            // triggers a full load check, which replaces the loading view once the last category
            // arrives.
            Messenger<StoreConstants.Category>.AddListener("StoreCategoryLoaded", OnStoreCategoryLoaded);
        }

        private void OnDisable()
        {
            Messenger<StoreConstants.Category>.RemoveListener("StoreCategoryLoaded", OnStoreCategoryLoaded);
        }

        private void OnStoreCategoryLoaded(StoreConstants.Category category)
        {
            CheckLoadStatus();
        }
        
        public void Reset()
        {
            foreach (var r in rows)
            {
                Destroy(r.gameObject);
            }
            
            inited = false;

            CheckLoadStatus();
        }
        
        [ContextMenu("DoFocus")]
        public void TestFocus()
        {
            DoFocus(focusOn);
        }
        
        /// <summary>
        /// Scrolls smoothly to the first row with a matching category and does nothing when no row
        /// has it.
        /// </summary>
        public void DoFocus(StoreConstants.Category category)
        {
            CardPackStoreRow foundRow = rows.FirstOrDefault(x => x.category == category);

            if (foundRow == null)
            {
                return;
            }

            scroller.CenterToItem(foundRow.itemsRoot.gameObject, smooth: true);
        }

        private void CheckLoadStatus()
        {
            if (HasLoaded())
            {
                loadingRoot.gameObject.SetActive(false);
                cardRowsRoot.gameObject.SetActive(true);

                // Rows are built in a fixed order: card packs, soft currency, hard currency.
                if (!inited)
                {
                    rows = new List<CardPackStoreRow>();
                    AddRow(StoreConstants.Category.CardPacks, "DF_CPS_PREMIUM_CARD");
                    AddRow(StoreConstants.Category.SoftCurrency, "DF_CPS_SOFT_CURRENCY");
                    AddRow(StoreConstants.Category.HardCurrency, "DF_CPS_PREMIUM_CURRENCY");
                    inited = true;
                }
                
                // This runs on every successful check, including repeats caused by later category
                // messages, and so does the refocus below.
                StartCoroutine(UpdateStoreCardsState());
                Messenger.Broadcast("CardPackStoreItemsUpdated");

                DoFocus(focusOn);
            }
            else
            {
                loadingRoot.gameObject.SetActive(true);
                cardRowsRoot.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// &amp;&amp; stops at the first false result, so a later category is asked only after each
        /// earlier one reports true.
        /// </summary>
        private bool HasLoaded()
        {
            return
                Store.Instance.LoadCategory(StoreConstants.Category.CardPacks) &&
                Store.Instance.LoadCategory(StoreConstants.Category.SoftCurrency) &&
                Store.Instance.LoadCategory(StoreConstants.Category.HardCurrency);
                
        }

        private void AddRow(StoreConstants.Category category, string nameKey)
        {
            // The row prefab is looked up through its asset config entry and taken from the asset
            // cache.
            AssetConfig assetConfig = OnDemandSingletonMonoBehaviour<GameManagers>.Instance.AssetConfigs.FindAssetConfig("CardPackStoreRow");
            GameObject rowPrefab = OnDemandSingletonMonoBehaviour<AssetManagement>.Instance.AssetCache.GetAsset<GameObject>(assetConfig.Bundle, assetConfig.Name);
            GameObject row = Instantiate(rowPrefab);
            // Passing false keeps the prefab's local layout values instead of its world position.
            row.transform.SetParent(cardRowsRoot, false);

            CardPackStoreRow rowComp = row.GetComponent<CardPackStoreRow>();
            rows.Add(rowComp);
            // The row is added to the list before Init fills it with product tiles.
            rowComp.Init(category, nameKey);
        }

        /// <summary>
        /// Prepares bundles one product at a time, waiting for each to finish before starting the
        /// next, and tags them with this scene's name.
        /// </summary>
        public IEnumerator UpdateStoreCardsState()
        {
            foreach (CardPackStoreRow r in rows)
            {
                foreach (CardPackStoreProduct p in r.GetCardsInRow())
                {
                    yield return StartCoroutine(OnDemandSingletonMonoBehaviour<AssetManagement>.Instance.AssetCache.PrepareBundlesForAssets(p.GetStoreProduct().GetRequiredAssets(), gameObject.scene.name));
                }
            }
        }

        public void HandleBack()
        {
            Pop();
        }

        #region MenuState

        public override void OnBackKeyPressed()
        {
            HandleBack();
        }

        #endregion

        #region Rewarded Ads

        public void OnWatchVideoAdClick()
        {
            if (!CanShowVideoAd())
            {
                return;
            }

            // The ad result comes back through OnRewardedAdClosed.
            OnDemandSingletonMonoBehaviour<RewardedAdsManager>.Instance.ShowMoPubRewardedAd(OnRewardedAdClosed);
        }

        private void OnRewardedAdClosed(bool success)
        {
            // Only a successful view requests the card pack and logs the ad; in both cases the ad
            // button and timer are refreshed.
            if (success)
            {
                OnDemandSingletonMonoBehaviour<Online>.Instance.rdvCardPackClient.RequestStoreAdCardPack(OnCardPackReceivedDelegate);
                OnDemandSingletonMonoBehaviour<EventTrackingManager>.Instance.LogAdvertisementSeenEvent("CardPackStore", "MoPub");
            }
            
            UpdateVideoAd();
        }

        private void OnCardPackReceivedDelegate(RDVService.Error error, ItemList list)
        {
            if (error == RDVService.Error.NoError)
            {
                CardPackPopup.InitData opcData = new CardPackPopup.InitData();
                // The popup starts from this menu's screen position.
                opcData.initialPosition = (transform as RectTransform).InScreenSpacePosition();
                opcData.product = list;
                opcData.source = "MainShop";
                instance.PushChild("CardPackPopupScene", opcData);
            }
            else
            {
                // Any error is shown as a connection failure.
                UIUtils.ShowErrorPopup(ErrorScenePopup.GetConnectionErrorConfig("DF_BASE_ERROR_UNABLE_TO_CONNECT"));
            }
        }

        private bool CanShowVideoAd()
        {
            // The ad is offered only when ads are enabled and the cooldown has reached zero.
            return cardPackAdsMetadata.isEnabled && cardPackAdsMetadata.TimeUntilCardPackAdsAvailable() == 0;
        }

        private void UpdateVideoAd()
        {
            if (watchAdButton != null)
            {
                watchAdButton.gameObject.SetActive(CanShowVideoAd());
            }

            // While the cooldown runs, the button is hidden and the timer shows the time left; the
            // timer text is not touched when ads are off or already available.
            if (cardPackAdsMetadata.isEnabled && cardPackAdsMetadata.TimeUntilCardPackAdsAvailable() > 0)
            {
                if (watchAdButton != null)
                {
                    watchAdButton.gameObject.SetActive(false);
                }
                    
                if (cardPackAdsTimer != null)
                {                
                    cardPackAdsTimer.Text = GetTime();
                }
            }
        }

        private string GetTime()
        {
            StringBuilder timeSb = new StringBuilder();

            timeSb.Append(TimeUtil.TimeStampToString(cardPackAdsMetadata.TimeUntilCardPackAdsAvailable()));
            
            return timeSb.ToString();
        }

        #endregion

        public void OnWalletInfoPressed()
        {
            // Time until the wallet recharges, formatted as days, hours, minutes and seconds.
            string rechargingIn = TimeUtil.TimeStampToStringDHMS(Store.Instance.iap.GetRemainingTimeTillRecharge());

            // The wallet balance is stored as an inventory amount in US cents and converted to
            // local currency for display.
            int walletInCents = ClientMetaGame.MetaPlayer.inventory.GetItemAmount(ItemId.USDCentCurrency);

            string rechargeAmount = StoreUtil.FormatInLocalCurrency(StoreUtil.GetInLocalCurrency(OnlineConfiguration.walletRechargeCents));
            string walletMaxLimit = StoreUtil.FormatInLocalCurrency(StoreUtil.GetInLocalCurrency(OnlineConfiguration.walletLimitCents));

            string balanceLeft = StoreUtil.FormatInLocalCurrency(StoreUtil.GetInLocalCurrency(walletInCents));

            // The status template takes the recharge amount as its first argument and the wallet
            // limit as its second.
            string infoText = string.Format(LocalizationManager.Instance.GetText("DF_WALLET_STATUS_TEXT"), rechargeAmount, walletMaxLimit);
            
            UserConfirmationPopup.Confirmation confirmation = new UserConfirmationPopup.Confirmation();
            confirmation.Title = LocalizationManager.Instance.GetText("DF_WALLET_STATUS_HEADER");
            // The message has three lines: the status text, the remaining balance and the time
            // until the next recharge.
            confirmation.Message = infoText + "\n" + LocalizationManager.Instance.GetText("DF_WALLET_STATUS_REMAINING") + " " + balanceLeft + "\n" + LocalizationManager.Instance.GetText("DF_WALLET_STATUS_TIMER") + " " + rechargingIn;
            confirmation.ButtonOneName = LocalizationManager.Instance.GetText("DF_COMMON_OK");

            UIUtils.ShowUserConfirmationPopup(confirmation);
        }
    }
}
