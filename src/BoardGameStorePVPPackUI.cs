/*
 * Drives the PvP card-pack panel through a small state machine. Once the PVP singleton's Init
 * returns true, CheckState picks TimerIsRunning, Ready or NotEnoughWins from the unlock time and
 * the win count, and UpdateState shows the matching refresh, open-pack or progress section. Update
 * redraws the countdown and reruns UpdateState whenever state differs from the previous frame.
 * OpenPack and BuyPack switch to Loading or Unlocking while a request is in flight, and the
 * PVPCardPackClaimed message or the unlock callback recompute the state. The unlock price is
 * polled into the static price on BoardGameStoreManager.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace PrivoTro.DragonFire
{
    public class BoardGameStorePVPPackUI : PVPPackUI
    {
        [HeaderAttribute("Refresh")]
        public RectTransform refresh;
        public DragonFireText timerText;
        public DragonFireText refreshPriceText;
        public ProductPriceComponent refreshButton;

        [HeaderAttribute("Ready")]
        public RectTransform openPack;
        public RectTransform rewardImage;
        public bool blockedByTutorial = false;

        private string _textPrefix;

        private const string PvPCardPackCountKey = "PVP_CARD_PACK_COUNT";

        /// <summary>
        /// Looks up the localized timer prefix on first use and caches it; because the check is
        /// IsNullOrEmpty, an empty lookup result is fetched again on the next access.
        /// </summary>
        private string textPrefix
        {
            get
            {
                if (string.IsNullOrEmpty(_textPrefix))
                {
                    _textPrefix = LocalizationManager.Instance.GetText("DF_PVP_PACK_TIMER", false);
                }

                return _textPrefix;
            }
        }

        private void Awake()
        {
            // Loading and online-time updates both rerun the state check. OnDestroy removes the
            // same three handlers so the messenger stops calling into a destroyed component.
            Messenger.AddListener("PVPLoaded", OnPVPLoaded);
            Messenger<bool>.AddListener("PVPCardPackClaimed", OnPVPCardPackClaimed);
            Messenger.AddListener("OnOnLineTimeUpdated", OnPVPLoaded);
        }

        private void OnDestroy()
        {
            Messenger.RemoveListener("PVPLoaded", OnPVPLoaded);
            Messenger<bool>.RemoveListener("PVPCardPackClaimed", OnPVPCardPackClaimed);
            Messenger.RemoveListener("OnOnLineTimeUpdated", OnPVPLoaded);
        }

        IEnumerator Start()
        {
            // Polls once per frame until the PVP singleton reports it is initialized, since
            // CheckState reads its player data and reward.
            while(!OnDemandSingletonMonoBehaviour<PVP>.Instance.Init())
			{
                yield return null;
            }

            OnPVPLoaded();
            // Setting the shared price to -1 makes the next UpdateUnlockPrice see a difference and
            // push the price to the refresh button, even if an earlier screen left the same value
            // there, unless the player's price is itself -1.
            BoardGameStoreManager.cardPackUnlockPrice.currency.value = -1;
            UpdateUnlockPrice();

            // After the first call, the price is read again one second later and then every ten
            // seconds. InvokeRepeating finds the method by its name string, so renaming
            // UpdateUnlockPrice silently stops the polling.
            InvokeRepeating("UpdateUnlockPrice", 1f, 10f);
		}

        void OnPVPLoaded()
        {
            CheckState();
            UpdateState();
        }

        /// <summary>
        /// Handles the result of a claim started by OpenPack. On success it opens the card pack
        /// popup from the reward image's screen position and adds the reward to the inventory
        /// locally; on failure it shows a connection error. Both paths end in OnPVPLoaded, which
        /// recomputes state from the timer and win count and replaces the Loading state set by
        /// OpenPack.
        /// </summary>
        void OnPVPCardPackClaimed(bool successful)
        {
            if(successful)
            {
                CardPackPopup.InitData popupInitData = new CardPackPopup.InitData {
                    initialPosition = rewardImage.InScreenSpacePosition(),
                    product = OnDemandSingletonMonoBehaviour<PVP>.Instance.cardPackReward.GetAsCardPack(),
                    packColor = StoreConstants.ProductTierOverride.ColorPvp1,
                    source = "CardPack-pvpFreePack",
                    OnCardPackPopupCloseAction = OnPvPCardPackPopupClose
                };
            
                // The popup is pushed as a child of the nearest MenuState above this object, and
                // OnPvPCardPackPopupClose runs when it closes.
                MenuState menuState = GetComponentInParent<MenuState>();
                menuState.PushChild("CardPackPopupScene", popupInitData);

                // This is a temporary solution until the server is able to give
                // card pack rewards.
                Debug.LogWarning("Functionality not implemented in the server");
                // Inventory amount updates are switched off before AddItemsToInventory and back on
                // right after it; keep these three calls together and in this order.
                Messenger<bool>.Broadcast("SetInventoryAmountUpdatesAllowed", false);

                OnDemandSingletonMonoBehaviour<PVP>.Instance.cardPackReward.AddItemsToInventory(EventTrackingManager.InventorySource.PvPCardPack);

                Messenger<bool>.Broadcast("SetInventoryAmountUpdatesAllowed", true);

                Singleton<PhoneUIData>.Instance.statistics.AddCardPack(PhoneUIStatistics.CardPackType.PVP);
            }
            else
            {
                UIUtils.ShowErrorPopup(ErrorScenePopup.GetConnectionErrorConfig("DF_BASE_ERROR_UNABLE_TO_CONNECT"));
                state = State.Ready;
            }

            OnPVPLoaded();
        }
        /// <summary>
        /// Re-initializes the refresh button only when the player's unlock price differs from the
        /// shared static price, so the ten-second poll does not rebuild the button on every tick.
        /// </summary>
        void UpdateUnlockPrice()
        {
            int unlockPrice = OnDemandSingletonMonoBehaviour<PVP>.Instance.player.GetCardPackUnlockPrice();
            if(BoardGameStoreManager.cardPackUnlockPrice.currency.value != unlockPrice)
            {
                BoardGameStoreManager.cardPackUnlockPrice.currency.value = unlockPrice;
                refreshButton.InitFromPrice(BoardGameStoreManager.cardPackUnlockPrice, string.Empty, EventTrackingManager.CoinsSpentTarget.Unknown);
            }
        }

        /// <summary>
        /// A running timer takes priority: any remaining seconds give TimerIsRunning even when
        /// enough wins exist. Otherwise the pack is Ready once winCount reaches the reward's
        /// required count (3 wins against a requirement of 3 is Ready, 2 is NotEnoughWins).
        /// </summary>
        protected override void CheckState()
        {
            if(GetRemainingTime() > 0)
            {
                state = State.TimerIsRunning;
            }
            else if(OnDemandSingletonMonoBehaviour<PVP>.Instance.player.data.winCount >= OnDemandSingletonMonoBehaviour<PVP>.Instance.cardPackReward.GetWinCount())
            {
                state = State.Ready;
            }
            else
            {
                state = State.NotEnoughWins;
            }
        }

        /// <summary>
        /// Shows exactly one of the refresh, open-pack and progress sections, or none while Loading
        /// or Unlocking. NotEnoughWins also fills the progress bar with current wins over the
        /// required count.
        /// </summary>
        protected override void UpdateState()
        {
            switch(state)
            {
                case State.Loading:
                case State.Unlocking:
                    refresh.gameObject.SetActive(false);
                    openPack.gameObject.SetActive(false);
                    packState.gameObject.SetActive(false);
                    break;
                case State.TimerIsRunning:
                    refresh.gameObject.SetActive(true);
                    openPack.gameObject.SetActive(false);
                    packState.gameObject.SetActive(false);
                    break;
                case State.Ready:
                    refresh.gameObject.SetActive(false);
                    openPack.gameObject.SetActive(true);
                    packState.gameObject.SetActive(false);
                    break;
                case State.NotEnoughWins:
                    refresh.gameObject.SetActive(false);
                    openPack.gameObject.SetActive(false);
                    packState.gameObject.SetActive(true);
                    PVPPlayer blob = OnDemandSingletonMonoBehaviour<PVP>.Instance.player.data;
                    packbarfill.Init(blob.winCount, OnDemandSingletonMonoBehaviour<PVP>.Instance.cardPackReward.GetWinCount());
                    break;
            }
        }

        /// <summary>
        /// Only TimerIsRunning needs work every frame. Because remainingTime is unsigned, the &lt;=
        /// 0 test holds only at zero, when CheckState moves to Ready or NotEnoughWins; the change
        /// check below then refreshes the sections on the same frame.
        /// </summary>
        protected override void Update()
        {
			switch(state)
            {
                case State.TimerIsRunning:
                    {
                        uint remainingTime = GetRemainingTime();
                        string timeText = textPrefix + " " + TimeUtil.TimeStampToString(remainingTime);
                        timerText.Text = timeText;

                        if(remainingTime <= 0)
                        {
                            CheckState();
                        }
                    }
                    break;
			}

			// Update the UI state on change.
			if( lastState != state )
			{
				UpdateState();
			}

			// Recording this frame's state makes UpdateState run once per change, including
			// changes made outside Update.
			lastState = state;
        }

        /// <summary>
        /// Opens the pack when it is ready and not blocked by the tutorial.
        /// </summary>
        public void OpenPack()
        {
            if(state == State.Ready && !blockedByTutorial)
            {
                // Switching to Loading hides every section until the PVPCardPackClaimed message
                // arrives, which also keeps a second tap from claiming again.
                OnDemandSingletonMonoBehaviour<PVP>.Instance.player.ClaimCardPack();
                state = State.Loading;
                UpdateState();
            }
        }

        /// <summary>
        /// Counts opened PvP packs in PlayerPrefs. While notifications are disabled, it offers to
        /// enable them on the 1st, 11th, 21st and later openings, since count % 10 == 1 holds only
        /// for those.
        /// </summary>
        private void OnPvPCardPackPopupClose()
        {
            int openedPackCount = PlayerPrefs.GetInt(PvPCardPackCountKey, 0);
            openedPackCount++;
            PlayerPrefs.SetInt(PvPCardPackCountKey, openedPackCount);
            if (!OnDemandSingletonMonoBehaviour<LocalNotificationManager>.Instance.isNotificationEnabled && (openedPackCount % 10) == 1)
            {
                UIUtils.ShowUserConfirmationPopup(
                    UserConfirmationPopup.GetNotificationEnablePopupConfig(
                        "DF_NOTIF_TITLE",
                        "DF_NOTIF_PVPPACKS",
                        OnEnableNotificationOkClick,
                        OnNotificationRequestDenied,
                        OnNotificationRequestDenied
                        )
                    );
            }
        }

        /// <summary>
        /// Stores 1 under the PvPCardPackAvailable notification id before asking the manager to
        /// enable notifications; the deny and cancel callbacks store 0 under the same key.
        /// </summary>
        private void OnEnableNotificationOkClick()
        {
            PlayerPrefs.SetInt(LocalNotificationManager.NotificationId.PvPCardPackAvailable.ToString(), 1);
            OnDemandSingletonMonoBehaviour<LocalNotificationManager>.Instance.RequestForEnableNotification();
        }

        private void OnNotificationRequestDenied()
        {
            PlayerPrefs.SetInt(LocalNotificationManager.NotificationId.PvPCardPackAvailable.ToString(), 0);
        }

        /// <summary>
        /// Acts only while the timer is running and the UnlockPvPCardPack product exists. The
        /// request sends the player's current unlock price, and the state stays Unlocking until
        /// OnCardPackUnlocked.
        /// </summary>
        public void BuyPack()
        {
            if(state != State.TimerIsRunning)
            {
                return;
            }

            StoreProduct unlockProduct = Store.Instance.products.GetProductByName("UnlockPvPCardPack");
            if(unlockProduct != null)
            {
                OnDemandSingletonMonoBehaviour<Online>.Instance.rdvPvPClient.RequestUnlockCardPack(OnCardPackUnlocked, OnDemandSingletonMonoBehaviour<PVP>.Instance.player.GetCardPackUnlockPrice());
                state = State.Unlocking;
                UpdateState();
            }
        }

        /// <summary>
        /// State is recomputed before the error is checked, so the panel leaves Unlocking on both
        /// success and failure. On success the product's price is spent locally and a coins-spent
        /// event is logged.
        /// </summary>
        void OnCardPackUnlocked(RDVService.Error error)
        {
            CheckState();
            UpdateState();
            if(error == RDVService.Error.NoError)
            {
                StoreProduct unlockProduct = Store.Instance.products.GetProductByName("UnlockPvPCardPack");
                Store.Instance.UseCurrency(unlockProduct);
                LogCoinsSpentEvent(unlockProduct);
            }
            else
            { 
                UIUtils.ShowErrorPopup(ErrorScenePopup.GetConnectionErrorConfig("DF_BASE_ERROR_UNABLE_TO_CONNECT"));
            }
        }

        /// <summary>
        /// Falls back to "Unknown" when the product has no item id or name. The inventory amount of
        /// the currency item is read at logging time, which comes after UseCurrency in
        /// OnCardPackUnlocked.
        /// </summary>
        private void LogCoinsSpentEvent(StoreProduct product)
        {
            ItemId itemId = product.GetCurrencyItemId();
            string anotherItemId = product.GetItemIdOrName(true);
            anotherItemId = (!string.IsNullOrEmpty(anotherItemId)) ? anotherItemId : "Unknown";
            OnDemandSingletonMonoBehaviour<EventTrackingManager>.Instance.LogPlayerCoinsSpentEvent(Utilities.getProductLocation(product), Utilities.GetProductSinkType(product), anotherItemId, Utilities.getCurrencyType(itemId), product.price.currency.value, ClientMetaGame.MetaPlayer.inventory.GetItemAmount(itemId));
        }

        /// <summary>
        /// Unsigned seconds left until the player's nextRewardUnlockTime, measured against online
        /// time.
        /// </summary>
        uint GetRemainingTime()
        {
            return TimeUtil.RemainingSecondsToOnlineTime(OnDemandSingletonMonoBehaviour<PVP>.Instance.player.data.nextRewardUnlockTime);
        }
	}
}
