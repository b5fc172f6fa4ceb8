using PrivoTro.DragonFire;
using UnityEngine;
using UnityEngine.UI;

namespace DragonFireHost
{
	public static partial class Scenes
	{
		private static void RegisterLoot()
		{
			EngineHost.RegisterScene("LootScene", BuildLootScene);
			EngineHost.RegisterAsset("Reward", BuildLootReward);
			EngineHost.RegisterAsset("CardItemUI", BuildCardItem);
			EngineHost.RegisterAsset("lockerLightsOnceOpenFX", () => new GameObject("Effect"));
		}

		/// <summary>
		/// The loot after a won level: the level's rewards, a row of lockers that each open on a
		/// touch to give one, and the button on to the card upgrades or the map. The loot view
		/// and the upgrade view lie side by side in a snapping scroll view.
		/// </summary>
		private static void BuildLootScene()
		{
			EventSystemObject();
			GameObject canvas = Canvas("LootCanvas");
			canvas.SetActive(false);
			canvas.GetComponent<Canvas>().worldCamera = new GameObject("LootCamera").AddComponent<Camera>();
			LootSceneHandler loot = canvas.AddComponent<LootSceneHandler>();
			loot.id = "LootScene";
			TopMenuConfig top = canvas.AddComponent<TopMenuConfig>();
			top.topMenu = BuildTopMenu(canvas);

			ScrollRect scroll = Child<ScrollRect>(canvas, "Views");
			scroll.viewport = (RectTransform)scroll.transform;
			scroll.viewport.sizeDelta = new Vector2(1080f, 1920f);
			scroll.content = (RectTransform)Child(scroll.gameObject, "Content").transform;
			scroll.content.sizeDelta = new Vector2(2160f, 1920f);
			loot.scrollViewSnap = scroll.gameObject.AddComponent<ScrollViewSnap>();
			loot.scrollViewSnap.ScrollTargets = scroll.content;
			loot.LootView = (RectTransform)Child(scroll.content.gameObject, "LootView").transform;
			loot.LootView.anchoredPosition = new Vector2(-540f, 0f);
			loot.UpgradeView = (RectTransform)Child(scroll.content.gameObject, "UpgradeView").transform;
			loot.UpgradeView.anchoredPosition = new Vector2(540f, 0f);
			loot.scrollViewSnap.initialTarget = loot.LootView;

			GameObject view = loot.LootView.gameObject;
			loot.rewardList = Child<RewardListHandler>(view, "RewardList");
			loot.rewardList.rewardsRoot = (RectTransform)Child(loot.rewardList.gameObject, "Rewards").transform;
			loot.rewardList.itemList = (RectTransform)Child(loot.rewardList.rewardsRoot.gameObject, "Items").transform;
			loot.rewardList.loadingRoot = (RectTransform)Child(loot.rewardList.gameObject, "Loading").transform;
			loot.rewardList.loadingText = Child<DragonFireText>(loot.rewardList.loadingRoot.gameObject, "LoadingText");
			loot.rewardList.collectedAllMarker = Child(loot.rewardList.gameObject, "CollectedAll");
			loot.lockers = new LootLocker[LootManager.NumLockers];
			for (int i = 0; i < loot.lockers.Length; i++)
			{
				loot.lockers[i] = Locker(view, "Locker" + (i + 1));
			}
			loot.openNLockersBadge = Child<Image>(view, "OpenLockersBadge");
			loot.openNLockersText = Child<DragonFireText>(loot.openNLockersBadge.gameObject, "OpenLockersText");
			loot.bottomMenu = Child(view, "BottomMenu");
			loot.openOneLockerButton = GameButton(loot.bottomMenu, "VideoLockerButton", loot.ShowVideo);
			loot.LockerAdsTimer = Child<DragonFireText>(loot.bottomMenu, "LockerAdsTimer");
			loot.openAdditionalLocker = Child<ProductPriceComponent>(loot.bottomMenu, "BuyLocker");
			loot.openAdditionalLocker.coinButton = GameButton(loot.openAdditionalLocker.gameObject, "BuyLockerButton", loot.PayToOpenAdditionalLocker);
			loot.nextButton = GameButton(canvas, "NextButton", loot.Continue).gameObject;

			loot.upgradeHandler = Child<CardUpgradeHandler>(loot.UpgradeView.gameObject, "CardUpgrades");
			loot.upgradeHandler.cardList = (RectTransform)Child(loot.upgradeHandler.gameObject, "CardList").transform;
			loot.upgradeHandler.cardReparentList = (RectTransform)Child(loot.upgradeHandler.gameObject, "CardReparentList").transform;
			UpgradeList(loot.upgradeHandler);
			canvas.SetActive(true);
		}

		/// <summary>
		/// A locker: its door, its content shown when it opens with the reward's picture and
		/// text, its glow while it can be opened. Its animation opens it on "Open" (moving the
		/// content, then showing the reward at the end) or at once on "OpenImmediately".
		/// </summary>
		private static LootLocker Locker(GameObject parent, string name)
		{
			Button button = Button(parent, name, null);
			LootLocker locker = button.gameObject.AddComponent<LootLocker>();
			button.onClick.AddListener(locker.OnClick);
			locker.door = Child(button.gameObject, "Door").transform;
			locker.highlightImage = Child<Image>(button.gameObject, "Highlight");
			locker.lockerContent = Child(button.gameObject, "Content");
			locker.lootImage = Child<Image>(locker.lockerContent, "LootImage");
			locker.lootItemText = Child<DragonFireText>(locker.lockerContent, "LootText");
			locker.glow = Child<Animator>(button.gameObject, "Glow");
			RuntimeAnimatorController controller = new RuntimeAnimatorController();
			controller.AddParameter("Open", AnimatorControllerParameterType.Trigger);
			controller.AddParameter("OpenImmediately", AnimatorControllerParameterType.Trigger);
			controller.AddState("Closed", 0f);
			controller.AddState("Opening", 1f, "Opened");
			controller.AddEvent("Opening", 0.2f, "AnimateLockerContent");
			controller.AddEvent("Opening", 1f, "ShowBigItem");
			controller.AddState("Opened", 0f);
			controller.AddTransition("Closed", "Open", 0f, "Opening");
			controller.AddTransition("Closed", "OpenImmediately", 0f, "Opened");
			locker.locker = button.gameObject.AddComponent<Animator>();
			locker.locker.runtimeAnimatorController = controller;
			return locker;
		}

		/// <summary>
		/// A row of the loot's reward list: the reward's picture and text, and the check shown
		/// once it is collected.
		/// </summary>
		private static GameObject BuildLootReward()
		{
			GameObject go = new GameObject("Reward", typeof(RectTransform));
			RewardItemLoot reward = go.AddComponent<RewardItemLoot>();
			reward.container = (RectTransform)Child(go, "Container").transform;
			reward.rewardIcon = Child<Image>(reward.container.gameObject, "RewardIcon");
			((RectTransform)reward.rewardIcon.transform).sizeDelta = new Vector2(200f, 280f);
			reward.rewardText = Child<DragonFireText>(reward.container.gameObject, "RewardText");
			reward.collectedCheck = (RectTransform)Child(go, "CollectedCheck").transform;
			return go;
		}

		/// <summary>
		/// A card that shows an item (coins, cash, a sticker, gear, a color, a pack): its name,
		/// picture, and the amount in the look of its currency.
		/// </summary>
		private static GameObject BuildCardItem()
		{
			GameObject go = new GameObject("CardItemUI", typeof(RectTransform));
			((RectTransform)go.transform).sizeDelta = new Vector2(200f, 280f);
			CardItemUI item = go.AddComponent<CardItemUI>();
			item.front = (RectTransform)Child(go, "Front").transform;
			item.cardName = Child<DragonFireText>(item.front.gameObject, "CardName");
			item.image = Child<Image>(item.front.gameObject, "Image");
			item.description = Child<DragonFireText>(item.front.gameObject, "Description");
			item.softCurrencyAmount = Amount(item.front.gameObject, "SoftCurrencyAmount");
			item.pvpCurrencyAmount = Amount(item.front.gameObject, "PvpCurrencyAmount");
			item.hardCurrencyAmount = Amount(item.front.gameObject, "HardCurrencyAmount");
			item.genericAmount = Amount(item.front.gameObject, "GenericAmount");
			item.cardPack = (RectTransform)Child(go, "CardPack").transform;
			item.cardPackImage = Child<Image>(item.cardPack.gameObject, "CardPackImage");
			item.cardPackAmount = Child<DragonFireText>(item.cardPack.gameObject, "CardPackAmount");
			return go;
		}

		private static CardUIAmount Amount(GameObject parent, string name)
		{
			GameObject go = Child(parent, name);
			go.SetActive(false);
			go.AddComponent<HorizontalLayoutGroup>();
			SmartLayoutGroup layout = go.AddComponent<SmartLayoutGroup>();
			CardUIAmount amount = go.AddComponent<CardUIAmount>();
			amount.strechedAmount = Child<DragonFireText>(amount.gameObject, "StretchedAmount");
			amount.extendedAmount = Child<DragonFireText>(amount.gameObject, "ExtendedAmount");
			layout.stretchedContent = (RectTransform)amount.strechedAmount.transform;
			layout.extendedContent = (RectTransform)amount.extendedAmount.transform;
			return amount;
		}
	}
}
