using PrivoTro.DragonFire;
using UnityEngine;
using UnityEngine.UI;

namespace DragonFireHost
{
	public static partial class Scenes
	{
		private static void RegisterShop()
		{
			foreach (string effect in new[] { "CardRevealAdvFXUI", "CardRevealFanFXUI", "CardRevealGenFXUI", "CardRevealMysFXUI", "CardRevealSciFXUI", "CardReveal_LightBurstSecFXUI", "NewKidLevelUp_SmallFlashFXUI" })
			{
				// Each name gets a bare object with only a Transform, so playing any of these
				// reveal and flash effects draws nothing.
				EngineHost.RegisterAsset(effect, () => new GameObject("Effect"));
			}
			EngineHost.RegisterScene("PvPRewardPopup", BuildPvPRewardPopup);
			EngineHost.RegisterAsset("NumericTextAnimatorData", BuildNumericTextAnimatorData);
		}

		/// <summary>
		/// The pace and pulses of a count shown counting up (copies, owned amounts).
		/// </summary>
		private static Object BuildNumericTextAnimatorData()
		{
			NumericTextAnimatorData data = ScriptableObject.CreateInstance<NumericTextAnimatorData>();
			data.maxSubIntervalDuration = 0.3f;
			AnimationCurve linear = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f));
			// All five curves share this one AnimationCurve object, so editing the keys of any of
			// them changes every one. Each maps 0 to 0 and 1 to 1, so halfway through a step gives
			// half the value.
			data.animateToCurve = data.fillCurve = data.pulseCurve = data.firstPulseCurve = data.lastPulseCurve = linear;
			data.pulseScaleSize = 1.2f;
			return data;
		}

		/// <summary>
		/// The PvP rank rewards: either one reward won by a promotion, with the new rank's badge
		/// and the button that claims it, or the season's list of rewards by rank beside the
		/// player's rank, and the button that closes it.
		/// </summary>
		private static void BuildPvPRewardPopup()
		{
			EventSystemObject();
			PvPSeasonRewardsPopup popup = Popup<PvPSeasonRewardsPopup>("PvPRewardPopup");
			GameObject canvas = popup.gameObject;
			popup.reward = Child<PvPSeasonReward>(canvas, "Reward");
			popup.reward.lootItem = Child<RewardItem>(popup.reward.gameObject, "RewardItem");
			popup.reward.lootItem.rewardIcon = Child<Image>(popup.reward.lootItem.gameObject, "RewardIcon");
			popup.rewardRanksUI = Badge(popup.reward.gameObject, "RankBadge");
			GameButton(popup.reward.gameObject, "ClaimRewardButton", popup.reward.Claim);

			popup.rewards = Child<PvPSeasonRewards>(canvas, "SeasonRewards");
			GameObject list = popup.rewards.gameObject;
			list.AddComponent<LootItemBase>();
			popup.rewards.titleText = Child<DragonFireText>(list, "Title");
			ScrollRect scroll = Child<ScrollRect>(list, "RewardsList");
			popup.rewards.rewardsList = scroll.gameObject.AddComponent<ScrollList>();
			popup.rewards.rewardsList.membersObject = Child(scroll.gameObject, "Members");
			scroll.viewport = (RectTransform)scroll.transform;
			// Members is the scrolled content, and the ScrollRect's own rect is its viewport.
			scroll.content = (RectTransform)popup.rewards.rewardsList.membersObject.transform;
			// Resources.Load gives null when nothing answers to the path, and GetComponent on that
			// null then throws, so both row prefabs must be loadable when this scene is built.
			popup.rewards.rewardsList.listEntryObj = Resources.Load<GameObject>("UI/PvPSeasonRewardEntry").GetComponent<PvPSeasonRewardEntry>();
			popup.rewards.rewardsList.listTitleObj = Resources.Load<GameObject>("UI/PvPSeasonRewardTitle").GetComponent<PvPSeasonRewardTitle>();
			scroll.gameObject.AddComponent<ScrollRectTool>();
			popup.rewards.finalRewadRank = Badge(list, "FinalRewardRank");
			popup.rewards.topRewardImage = Child<Image>(list, "TopRewardImage");
			popup.rewards.topRewardTex = Child<DragonFireText>(list, "TopRewardText");
			popup.rewards.currentRankObj = Child(list, "CurrentRank");
			popup.ranksUI = Child<BoardGameStorePVPRanksUI>(canvas, "Ranks");
			// The ranks panel starts hidden; its children are still built and wired below while it
			// is inactive.
			popup.ranksUI.gameObject.SetActive(false);
			popup.ranksUI.ranksUI = Child<PVPRanksUI>(popup.ranksUI.gameObject, "Rank");
			popup.ranksUI.ranksUI.rankNumber = Child<DragonFireText>(popup.ranksUI.ranksUI.gameObject, "RankNumber");
			popup.ranksUI.ranksUI.rankBanner = (RectTransform)Child(popup.ranksUI.ranksUI.gameObject, "RankBanner").transform;
			GameButton(list, "CloseRewardsButton", popup.Close);
		}

		private static RankBadge Badge(GameObject parent, string name)
		{
			RankBadge badge = Child<RankBadge>(parent, name);
			badge.rankNumber = Child<DragonFireText>(badge.gameObject, "RankNumber");
			GameObject stars = Child(badge.gameObject, "Stars3");
			for (int i = 0; i < 3; i++)
			{
				Child<Image>(stars, "Star" + i);
			}
			// The list holds the single Stars3 group, not the three stars; Star0 to Star2 can be
			// reached only as its children.
			badge.starsList = new System.Collections.Generic.List<GameObject> { stars };
			return badge;
		}

		/// <summary>
		/// A shop's buy popup, held inactive in the shop's scene until a tile pushes it: the
		/// product's picture and title, the copies owned and left, and the buttons that buy one
		/// or all of them.
		/// </summary>
		private static DailyShopBuyPopup BuyPopup(GameObject canvas)
		{
			GameObject go = Child(canvas, "DailyShopBuyPopup");
			go.SetActive(false);
			go.AddComponent<Canvas>();
			// A nested Canvas takes its graphics away from the parent's raycaster, so it needs its
			// own GraphicRaycaster for its buttons to be hit.
			go.AddComponent<GraphicRaycaster>();
			DailyShopBuyPopup popup = go.AddComponent<DailyShopBuyPopup>();
			popup.id = "DailyShopBuyPopup";
			popup.parentStatesVisible = true;
			popup.image = Child<Image>(go, "ProductImage");
			popup.infoPanelContainer = (RectTransform)Child(go, "InfoPanel").transform;
			popup.ownedText = Child<DragonFireText>(popup.infoPanelContainer.gameObject, "OwnedText");
			popup.amountAvailableText = Child<DragonFireText>(popup.infoPanelContainer.gameObject, "AmountAvailableText");
			DailyShopPopupTitle title = Child<DailyShopPopupTitle>(go, "Title");
			title.productTitleText = Child<DragonFireText>(title.gameObject, "ProductTitle");
			title.rarityContainer = (RectTransform)Child(title.gameObject, "Rarity").transform;
			title.rarityText = Child<DragonFireText>(title.rarityContainer.gameObject, "RarityText");
			title.rarityImage1 = Child<Image>(title.rarityContainer.gameObject, "RarityImage1");
			title.rarityImage2 = Child<Image>(title.rarityContainer.gameObject, "RarityImage2");
			popup.dailyShopCardTitle = title;
			popup.buySingleProductComponent = BuyButtons(go, "BuyOne");
			popup.buyMultipleProductComponent = BuyButtons(go, "BuyAll");
			GameButton(go, "CloseBuyPopupButton", popup.Close);
			return popup;
		}

		private static ProductPriceComponent BuyButtons(GameObject popup, string name)
		{
			ProductPriceComponent price = Child<ProductPriceComponent>(popup, name);
			// Child names carry the group's name, so BuyOne and BuyAll get distinct buttons, such
			// as BuyOneCoinButton and BuyAllCoinButton.
			price.coinButton = PriceButton(price.gameObject, name + "CoinButton");
			price.hardCurrencyButton = PriceButton(price.gameObject, name + "HardCurrencyButton");
			price.pvpButton = PriceButton(price.gameObject, name + "PvPCurrencyButton");
			return price;
		}
	}
}
