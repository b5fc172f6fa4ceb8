using System;
using UnityEngine;
using System.Collections;
using DG.Tweening;

namespace PrivoTro.DragonFire
{
	/// <summary>
	/// Handles loot screen flow and views. Shown to the player after battle for player to open all rewards of the achieved levels before
	/// proceeding to upgrade cards part or main menu.
	/// </summary>
	public class LootSceneHandler : MenuState
	{
		/// <summary>
		/// Order matters: Continue moves to the next state by adding one to the current value.
		/// </summary>
		public enum State
		{
			LootScreen,
			UpgradeScreen,
			GoToMain
		}

		public ScrollViewSnap scrollViewSnap;
		public RectTransform LootView;
		public RectTransform UpgradeView;

		public CardUpgradeHandler upgradeHandler;

		[Header("Loot screen references")]
		public UnityEngine.UI.Image openNLockersBadge;
		public DragonFireText openNLockersText;
		public GameObject bottomMenu;
		public DragonFireButton openOneLockerButton;
		public RewardListHandler rewardList;
		public LootLocker[] lockers;
		public GameObject nextButton;
		public ProductPriceComponent openAdditionalLocker;
		public DragonFireText LockerAdsTimer;

		private State state;
		private LevelConfig _levelConfig;
		private Coroutine updater;
		private UnityEngine.UI.Button phoneButton;
		private bool resetUpdateInventory;

		/// <summary>
		/// Get the current level config
		/// </summary>
		private LevelConfig levelConfig
		{
			get
			{
				// Resolved once and cached; it needs activeBattleData to be set before first
				// access.
				return _levelConfig ?? (_levelConfig = LevelConfigs.GetLevel(ClientMetaGame.MetaPlayer.activeBattleData.levelId));
			}
		}

		/// <summary>
		/// Initialize loot screen
		/// </summary>
		private void Start()
		{
			rewardList.Init(levelConfig.IntId);

			int i = 0;

			foreach (LootLocker locker in lockers)
			{
				// Locker indexes follow array order, so the scene order of lockers must match
				// LootManager's locker indexes.
				locker.Init(this, i++);
			}

			UpdateLockerBadges();

			Messenger.AddListener("LockersToOpenChanged", OnLockersToOpenChanged);
			Messenger.AddListener("LockerOpeningFinished", OnLockerOpeningFinished);

			DragonFireSound.PostEvent("PlayAmbMenuLoot");

			// check if pvp menu should be shown
			TopMenuConfig config = GetComponent<TopMenuConfig>();

			if (ClientMetaGame.MetaPlayer.activeBattleData != null)
			{
				if (ClientMetaGame.MetaPlayer.activeBattleData.gameMode == GameMode.MultiPlayer
					|| ClientMetaGame.MetaPlayer.activeBattleData.gameMode == GameMode.LocalPvp)
				{
					// PvP modes add the PvP currency to the top menu and rebuild it.
					config.config |= TopMenu.State.PVPCurrency;
					config.Init();
				}
			}

			// Read after the top menu config is set up; other handlers use it to lock and unlock
			// leaving the screen.
			phoneButton = config.topMenu.phoneButton.GetComponent<UnityEngine.UI.Button>();
		}

		/// <summary>
		/// All Lockers have been opened, re-enable phone button to exit loot screen
		/// </summary>
		private void OnLockerOpeningFinished()
		{
			// Raised each time a locker animation finishes, including the first, not only when all
			// lockers are open.
			phoneButton.interactable = true;

			// Enable amount updates when the menu is ready
			if (resetUpdateInventory)
			{
				// Inventory counts were frozen while the locker opened so the amounts do not
				// change before the reward is shown; they are released only here.
				Messenger<bool>.Broadcast("SetInventoryAmountUpdatesAllowed", true);
				Messenger.Broadcast("RefreshTopMenu");
				resetUpdateInventory = false;
			}
		}

		public override void OnDestroy()
		{
			base.OnDestroy();

			Messenger.RemoveListener("LockersToOpenChanged", OnLockersToOpenChanged);
			Messenger.RemoveListener("LockerOpeningFinished", OnLockerOpeningFinished);

			DragonFireSound.PostEvent("StopAmbMenuLoot");

			// The ad countdown coroutine must not outlive the screen.
			if(updater != null)
			{
				StopCoroutine(updater);
				updater = null;
			}		
		}

		public override void OnFocus(bool focus)
		{
			base.OnFocus(focus);

			if (focus)
			{
				raycaster.enabled = true;
				OnDemandSingletonMonoBehaviour<Music>.Instance.SetState("Loot");
			}
		}

		private void OnLockersToOpenChanged()
		{
			UpdateLockerBadges();
		}

		/// <summary>
		/// Update locker item badges and related UI elements based on availability and price. Open 'n' lockers
		/// gets disabled as soon as lockers run out.
		/// </summary>
		private void UpdateLockerBadges()
		{
			// With free lockers left, the badge counts them; with none left, the bottom menu
			// offers bought or ad lockers.
			int lockerCount = OnDemandSingletonMonoBehaviour<LootManager>.Instance.GetNumFreeLockers();
			bool hasLockers = lockerCount > 0;

			openNLockersBadge.gameObject.SetActive(hasLockers);
			bottomMenu.SetActive(!hasLockers);

			openOneLockerButton.gameObject.SetActive(!hasLockers && OnDemandSingletonMonoBehaviour<LootManager>.Instance.CanShowVideoAds() && OnDemandSingletonMonoBehaviour<RewardedAdsManager>.Instance.isAdAvailable);

			// While the ad cooldown runs, the button is shown but disabled, and a once-a-second
			// updater counts down; it starts only once.
			if (OnDemandSingletonMonoBehaviour<LootManager>.Instance.lockerAdsMetadata.isEnabled && OnDemandSingletonMonoBehaviour<LootManager>.Instance.lockerAdsMetadata.TimeUntilLockerAdsAvailable() > 0)
			{
				openOneLockerButton.gameObject.SetActive(true);
				openOneLockerButton.SetInteractable(false);

				if (updater == null)
				{
					updater = StartCoroutine(UpdateVideoAdUI());
				}
			}
			else
			{
				if (updater != null)
				{
					StopCoroutine(updater);
					updater = null;
				}
			}

			if (hasLockers)
			{
				string openText = LocalizationManager.Instance.GetText("DF_LOOT_OPEN_LOCKERS");

				// Singular text for exactly one locker; the count is inserted as orange rich text
				// into the localized format.
				if (lockerCount == 1)
				{
					openText = LocalizationManager.Instance.GetText("DF_LOOT_OPEN_LOCKER");
				}

				openNLockersText.Text = string.Format(openText, "<color=#ff8000>" + lockerCount + "</color>");
			}
			else
			{
				// Read before the null check of priceNextLocker in the next line, so a missing
				// price object fails here rather than hiding the offer.
				StoreProduct.ProductPrice price = OnDemandSingletonMonoBehaviour<LootManager>.Instance.priceNextLocker.GetActivePrice(OnDemandSingletonMonoBehaviour<LootManager>.Instance.purchasedLockers);
				bool show = OnDemandSingletonMonoBehaviour<LootManager>.Instance.priceNextLocker != null && OnDemandSingletonMonoBehaviour<LootManager>.Instance.GetRemainingLockers() > 0;

				openAdditionalLocker.gameObject.SetActive(show);

				if (show)
				{
					EventTrackingManager.CoinsSpentTarget target = EventTrackingManager.CoinsSpentTarget.LootPvE;

					// Spending is tracked as PvP only for MultiPlayer; LocalPvp counts as PvE
					// here.
					if (LevelLoader.gameSettings.Mode == GameMode.MultiPlayer)
					{
						target = EventTrackingManager.CoinsSpentTarget.LootPvP;
					}

					openAdditionalLocker.InitFromPrice(price, string.Empty, target);
				}
			}
		}

		private IEnumerator UpdateVideoAdUI()
		{
			while (true)
			{
				// Refreshes once a second; when the cooldown reaches zero, the badges are rebuilt
				// and the updater stops.
				yield return new WaitForSeconds(1.0f);
				RefreshVideoAdUI();
			}
		}

		private void RefreshVideoAdUI()
		{
			if (!openOneLockerButton.button.IsInteractable())
			{
				openOneLockerButton.text = GetTime();
			}

			if (OnDemandSingletonMonoBehaviour<LootManager>.Instance.lockerAdsMetadata.TimeUntilLockerAdsAvailable() <= 0)
			{
				UpdateLockerBadges();
			}
		}

		private string GetTime()
		{
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			sb.Append(TimeUtil.TimeStampToString(OnDemandSingletonMonoBehaviour<LootManager>.Instance.lockerAdsMetadata.TimeUntilLockerAdsAvailable()));
			return sb.ToString();
		}

		/// <summary>
		/// Animate view change to given state.
		/// </summary>
		/// <param name="state">Loot screen state to change to</param>
		private void SetView(State state)
		{
			switch (state)
			{
				case State.LootScreen:

					LootView.gameObject.SetActive(true);

					scrollViewSnap.GoTo(0);
					break;

				case State.UpgradeScreen:

					DragonFireSound.PlaySoundEvent(this, "Play_LOOT_RIGHT_01");
					DragonFireSound.PlaySoundEvent(this, "Play_CARDS_AVAILABLE_LEVELUP");

					// With no cards to upgrade, the upgrade view is skipped and the flow leaves
					// the screen at once.
					if(upgradeHandler.SortedCards().Count > 0)
					{
						UpgradeView.gameObject.SetActive(true);

						// Animate upgrade screen into view
						scrollViewSnap.GoTo(1, () =>
						{
							// Disable loot screen After animation completion.
							LootView.gameObject.SetActive(false);
						});

						// activate card upgrade view
						upgradeHandler.Activate();
					}
					else
					{
						// Player had no cards to upgrade, go directly to main menu or card pack shop, if
						// it is multiplayer game the player has just finished.
						if (LevelLoader.gameSettings.Mode == GameMode.MultiPlayer ||
							LevelLoader.gameSettings.Mode == GameMode.LocalPvp)
						{
							GotoCardPackShop();
						}
						else
						{
							GoToMainMenu();
						}
					}
					break;

				case State.GoToMain:

					DragonFireSound.PlaySoundEvent(this, "Play_LOOT_RIGHT_02");
					canvas.worldCamera.enabled = false;

					// Proceed to main menu or card pack shop, if
					// it is multiplayer game the player has just finished.
					if (LevelLoader.gameSettings.Mode == GameMode.MultiPlayer ||
						LevelLoader.gameSettings.Mode == GameMode.LocalPvp)
					{
						GotoCardPackShop();
					}
					else
					{
						GoToMainMenu();
					}
					break;
			}

			// The state is stored even when the flow has already loaded another scene.
			this.state = state;
		}

		public void Continue()
		{
			Messenger.Broadcast("OnLootSceneContinue");
			// Moving from GoToMain would go past the enum; only nextButton's visibility guards
			// repeat calls from the back key.
			SetView(state + 1);
		}

		private void GoToMainMenu()
		{
			LevelLoader.LoadMainMenu(true);
		}

		private void GotoCardPackShop()
		{
			// Check for cheat scene
			if (AutoBuilderVersion.EnableCheats && MenuManager.instance.IsStateInMenuStack("CheatScene"))
			{
				MenuManager.instance.Pop(this);
			}
			else
			{
				LevelLoader.LoadScene("BoardGameStoreScene");
			}
		}

		public void OpenLocker(LootLocker locker)
		{
			DragonFireSound.PostEvent("Play_LOOT_LOCKER_TOUCH", this.gameObject);

			//Disable menu updating inventory amounts while locker is open (play audio)
			Messenger<bool>.Broadcast("SetInventoryAmountUpdatesAllowed", false);

			// Cleared again in OnLockerOpeningFinished, which unfreezes inventory counts.
			resetUpdateInventory = true;

			if (!OnDemandSingletonMonoBehaviour<LootManager>.Instance.HasOpenedLocker(locker.lockerIndex))
			{
				Debug.Log("Open " + locker.lockerIndex);

				// LootManager decides whether a locker can open, for example when free lockers run
				// out; on failure the counts stay frozen until a later finish event.
				if (OnDemandSingletonMonoBehaviour<LootManager>.Instance.OpenLocker(locker.lockerIndex))
				{
					DragonFireSound.PlaySoundEvent(locker, "Play_LOOT_LOCKER_OPEN");

					LootManager.RewardInfo reward = OnDemandSingletonMonoBehaviour<LootManager>.Instance.GetRewardForLocker(locker.lockerIndex);
					if (reward != null)
					{
						if (OnDemandSingletonMonoBehaviour<LootManager>.Instance.IsMainReward(reward.loot))
						{
							ShowParticleEffect("lockerLightsOnceOpenFX", locker.transform);

							if (reward.loot.type == ItemType.RandomCardPack)
							{
								// Resume updating amounts for packs as they are used in popup
								resetUpdateInventory = false;
							}
						}
					}

					// Disable phone button until all lockers are open (prevent leaving loot screen by accident)
					phoneButton.interactable = false;
				}
			}
		}

		/// <summary>
		/// Buy an additional locker (if available via LootManager).
		/// </summary>
		public void PayToOpenAdditionalLocker()
		{
			// The menu is hidden during the purchase and shown again only if it fails at once.
			bottomMenu.SetActive(false);

			if(!OnDemandSingletonMonoBehaviour<LootManager>.Instance.PayToOpenAdditionalLocker())
			{
				bottomMenu.SetActive(true);
			}
		}

		public void ShowVideo()
		{
			bottomMenu.SetActive(false);

			if(!OnDemandSingletonMonoBehaviour<LootManager>.Instance.ShowVideo())
			{
				bottomMenu.SetActive(true);
			}
		}
		
		/// <summary>
		/// Show the big reward of an opened locker.
		/// </summary>
		/// <param name="lockerIndex">Index of the opened locker</param>
		/// <param name="fromPosition">Screen position the reward popup starts from</param>
		public void ShowBigReward(int lockerIndex, Vector3 fromPosition)
		{
			LootManager.RewardInfo reward = OnDemandSingletonMonoBehaviour<LootManager>.Instance.GetRewardForLocker(lockerIndex);

			if (reward != null)
			{
				if (OnDemandSingletonMonoBehaviour<LootManager>.Instance.IsMainReward(reward.loot))
				{
					if (reward.loot.type == ItemType.Card)
					{
						CardConfig cardConfig = CardConfigs.GetCardById(reward.loot.itemList[0]);

						if (cardConfig != null)
						{
							Card cardInHand = ClientMetaGame.MetaPlayer.FindCard(cardConfig.Id);

							// Only new cards, or cards at star level 0 with one copy at most, get
							// a popup; this must match RewardRequiresPopup.
							if(cardInHand == null || cardInHand.starLevel == 0 && cardInHand.duplicateCount <= 1)
							{
								DisableInput(2.5f);
								CardPopupUtility.ShowSimpleCardPopup(MenuManager.instance.GetTopmostState(), cardConfig, fromPosition);
                                Messenger.Broadcast("OnStartShowingCard");
                            }
						}
					}
				}

				// Pack rewards open a popup whether or not they are the main reward.
				if (reward.loot.type == ItemType.RandomCardPack)
				{
					ReceiveCardPack(reward.loot);
				}
			}
		}

        /// <summary>
        /// Get info if a specific loot reward requires a popup
        /// </summary>
        /// <param name="reward">Loot data</param>
        /// <param name="lootManager">Optional loot manager reference to check for main reward</param>
        /// <returns>Wheter the reward causes a popup</returns>
        public static bool RewardRequiresPopup(LootManager.RewardInfo reward, LootManager lootManager = null)
        {
			// Without a lootManager every reward is checked; with one, only main rewards can need
			// a popup.
			bool result = false;

			if(lootManager == null || lootManager.IsMainReward(reward.loot))
			{
				// check only rarities which are shown
				if (reward.loot.type == ItemType.Card)
				{
					CardConfig cardConfig = CardConfigs.GetCardById(reward.loot.itemList[0]);

					Card cardInHand = ClientMetaGame.MetaPlayer.FindCard(cardConfig.Id);

					if (cardInHand == null || cardInHand.starLevel == 0 && cardInHand.duplicateCount <= 1)
					{
						result = true;
					}
				}

				if (reward.loot.type == ItemType.RandomCardPack)
				{
					result = true;
				}
			}

			return result;
        }

        private void ReceiveCardPack(LootConfig config)
		{
            // count & save event of receiving cardpack
            EventTrackingManager.InventorySource source = EventTrackingManager.InventorySource.Loot;

			// Every mode other than Player is logged as a PvP card pack.
			if (LevelLoader.gameSettings.Mode == GameMode.SinglePlayer)
			{
				source = EventTrackingManager.InventorySource.LootPvECardPack;
			}
			else
			{
				source = EventTrackingManager.InventorySource.LootPvPCardPack;
			}

			// Show popup
			CardPackPopup.InitData data = new CardPackPopup.InitData();
			Vector3 position = Vector3.zero;

			data.initialPosition = position;
			data.product = config.packItems;
			data.source = source.ToString();
			// The pack's amount field is passed on as its category id.
			data.cardPackCategoryID = config.amount;

			// add items
			config.packItems.AddItemsToInventory(source, 1);

			DisableInput(2.5f);

			MenuManager.instance.GetTopmostState().PushChild("CardPackPopupScene", data, false);

            Messenger.Broadcast("OnStartShowingCard");
		}

		public override void OnBackKeyPressed()
		{
			// The back key works only while the next button is shown, so it cannot skip unopened
			// lockers.
			if(nextButton.GetActive())
			{
				Continue();
			}
		}
	}
}
