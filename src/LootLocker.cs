using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace PrivoTro.DragonFire
{
	/// <summary>
	/// Class to assist content visualization and animation of loot locker items on the loot screen after battle.
	/// </summary>
	public class LootLocker : LootItemBase
	{
		#region Properties

		/// <summary>
		/// Get the locker index
		/// </summary>
		public int lockerIndex { get; private set; }

		#endregion

		#region Members

		private LootSceneHandler handler;

		public Transform door;
		public DragonFireText lootItemText;
		public Image highlightImage;
		public Image lootImage;
		public Animator glow;
		public GameObject lockerContent;
		public Animator locker;

		private LootManager.RewardInfo activeRewardInfo;
		private bool opened;

		#endregion

		/// <summary>
		/// Init the locker.
		/// </summary>
		/// <param name="handler">LootSceneHandler controlling the loot screen</param>
		/// <param name="index">Locker Index</param>
		public void Init(LootSceneHandler handler, int index)
		{
			this.handler = handler;
			lockerIndex = index;

			// check if the loot has already been opened
			opened = OnDemandSingletonMonoBehaviour<LootManager>.Instance.IsLockerOpen(lockerIndex);

			if (opened)
			{
				// A locker already open when the screen loads skips the open animation and shows
				// no content or glow, so a re-entered screen cannot replay a reward.
				locker.SetTrigger("OpenImmediately");

				lockerContent.SetActive(false);
				glow.gameObject.SetActive(false);
			}

			// The reward image stays hidden until a reward is assigned in OpenLockerAnimation.
			lootImage.enabled = false;
		}

		#region Unity

		/// <summary>
		/// Register listener for locker specific events
		/// </summary>
		private void OnEnable()
		{
			// Listeners are tied to enable and disable, so a disabled locker ignores open events
			// and is never left registered after it is disabled.
			Messenger<int>.AddListener("RewardLockerOpened", OnLockerOpened);
			Messenger.AddListener("LockersToOpenChanged", OnLockersToOpenChanged);
		}

		/// <summary>
		/// Remove listeners
		/// </summary>
		private void OnDisable()
		{
			Messenger<int>.RemoveListener("RewardLockerOpened", OnLockerOpened);
			Messenger.RemoveListener("LockersToOpenChanged", OnLockersToOpenChanged);
		}

		/// <summary>
		/// Opened one more locker, available lockers decrease.
		/// </summary>
		private void OnLockersToOpenChanged()
		{
			// With no free lockers left, every glow turns off; once free lockers return, only
			// unopened lockers light up again.
			if(OnDemandSingletonMonoBehaviour<LootManager>.Instance.numFreeLockersToOpen <= 0)
			{
				//Deactivate glow if there no free lockers left
				glow.gameObject.SetActive(false);
			}
			else
			{
				bool wasActive = glow.gameObject.activeInHierarchy;

				if (!opened && !wasActive)
				{
					glow.gameObject.SetActive(true);
				}
			}
		}

		/// <summary>
		/// Locker opened from Loot Manager
		/// </summary>
		/// <param name="openedLockerIndex">Locker index to open</param>
		private void OnLockerOpened(int openedLockerIndex)
		{
			// The event is broadcast to every locker; only the one with the matching index reacts.
			if(openedLockerIndex == lockerIndex)
			{
				// Set before the animation, so a click that arrives while it is playing is ignored
				// by OnClick.
				opened = true;

				OpenLockerAnimation();
			}
		}

		#endregion

		/// <summary>
		/// Opens locker and animates locker 
		/// </summary>
		private void OpenLockerAnimation()
		{
			// A null reward leaves the locker closed with no sound and no trigger, even though it
			// is already marked opened.
			activeRewardInfo = OnDemandSingletonMonoBehaviour<LootManager>.Instance.GetRewardForLocker(lockerIndex);

			if (activeRewardInfo != null)
			{
				UpdateRewardVisualization(activeRewardInfo, lootImage, lootItemText);

				glow.gameObject.SetActive(false);

				// Input is blocked for 2.5 seconds so the card or pack popup that follows is not
				// skipped by stray taps.
				if (LootSceneHandler.RewardRequiresPopup(activeRewardInfo, OnDemandSingletonMonoBehaviour<LootManager>.Instance))
				{
					handler.DisableInput(2.5f);
				}

				// Main rewards set a Wwise switch on this object before the shared special event,
				// so one event plays a variant per item type; other rewards post their own event
				// directly.
				if (OnDemandSingletonMonoBehaviour<LootManager>.Instance.IsMainReward(activeRewardInfo.loot))
				{
					switch (activeRewardInfo.loot.type)
					{
						case ItemType.SoftCurrency:
							DragonFireSound.SetSwitch("ItemType", "Coins", this.gameObject);
							break;
						case ItemType.HardCurrency:
							DragonFireSound.SetSwitch("ItemType", "Hard", this.gameObject);
							break;
						case ItemType.PVPCurrency:
							DragonFireSound.SetSwitch("ItemType", "PvP", this.gameObject);
							break;
						case ItemType.Card:
							DragonFireSound.SetSwitch("ItemType", "Card", this.gameObject);
							break;
						case ItemType.Gear:
							DragonFireSound.SetSwitch("ItemType", "Cloth", this.gameObject);
							break;
						case ItemType.RandomCardPack:
							DragonFireSound.SetSwitch("ItemType", "Cardpack", this.gameObject);

							// Card packs from lockers are counted here, once for each opening of a
							// main-reward pack.
							Singleton<PhoneUIData>.Instance.statistics.AddCardPack(PhoneUIStatistics.CardPackType.Loot);
							break;
						default:
							DragonFireSound.SetSwitch("ItemType", "Item", this.gameObject);
							break;
					}

					DragonFireSound.PostEvent("Play_LOOT_LOCKER_ITEM_SPECIAL", this.gameObject);

					AnimateBigItemOpen();
				}
				else
				{
					switch (activeRewardInfo.loot.type)
					{
						case ItemType.SoftCurrency:
							DragonFireSound.PostEvent("Play_LOOT_LOCKER_ITEM_COINS", this.gameObject);
							break;
						case ItemType.HardCurrency:
							DragonFireSound.PostEvent("Play_LOOT_LOCKER_ITEM_HARD", this.gameObject);
							break;
						case ItemType.PVPCurrency:
							DragonFireSound.PostEvent("Play_LOOT_LOCKER_ITEM_PVP", this.gameObject);
							break;
						case ItemType.Card:
							DragonFireSound.PostEvent("Play_LOOT_LOCKER_ITEM_CARD", this.gameObject);
							break;
						case ItemType.Gear:
							DragonFireSound.PostEvent("Play_LOOT_LOCKER_ITEM_CLOTH", this.gameObject);
							break;
						case ItemType.RandomCardPack:
							DragonFireSound.PostEvent("Play_LOOT_LOCKER_ITEM_SPECIAL", this.gameObject);
							break;
						default:
							DragonFireSound.PostEvent("Play_LOOT_LOCKER_ITEM_ITEM", this.gameObject);
							break;
					}

					locker.SetTrigger("Open");
				}
			}
		}

		/// <summary>
		/// Animate locker content around
		/// </summary>
		public void AnimateLockerContent()
		{
			// Called from the animation, so its timing follows the locker clip.
			AnimationUtility.PunchScale(lockerContent.transform, 0f, 0.5f, 1f, null);
		}

		/// <summary>
		/// Event called after locker open animation to show actual reward
		/// </summary>
		public void ShowBigItem()
		{
			// Called by an animation event at the end of the open clip; the popup starts from the
			// locker's screen position.
			handler.ShowBigReward(lockerIndex, RectTransformExtensions.InScreenSpacePosition(transform as RectTransform));
			OnLockerOpenFinished();
		}

		/// <summary>
		/// Event called at latest point after locker open animation to re-enable opening games
		/// </summary>
		public void OnLockerOpenFinished()
		{
			// Called at the latest point after opening so the handler re-enables the phone button
			// even when no popup follows.
			Messenger.Broadcast("LockerOpeningFinished");
		}

		/// <summary>
		/// Animate a card/item opening from the locker.
		/// </summary>
		private void AnimateBigItemOpen()
		{			
			// Main rewards add a rumble sound before the same open trigger that regular rewards
			// use.
			DragonFireSound.PostEvent("Play_LOOT_LOCKER_RUMBLE", this.gameObject);
			locker.SetTrigger("Open");
		}

		private void OnBigItemShakeComplete()
		{
			locker.SetTrigger("Open");
		}

		/// <summary>
		/// Event for the OnClick PointerUp
		/// </summary>
		public void OnClick()
		{
			// Clicks on an opened locker are ignored; LootSceneHandler checks again against
			// LootManager.
			if (!opened)
			{
				handler.OpenLocker(this);
			}
		}
	}
}
