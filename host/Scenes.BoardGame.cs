using System.Reflection;
using PrivoTro.DragonFire;
using UnityEngine;
using UnityEngine.UI;

namespace DragonFireHost
{
	public static partial class Scenes
	{
		private static void RegisterBoardGame()
		{
			EngineHost.RegisterScene("BoardGameStoreScene", BuildBoardGameStoreScene);
			// These names are also the Resources paths this scene loads below.
			EngineHost.RegisterAsset("UI/PVPRankStar", BuildPvpRankStar);
			EngineHost.RegisterAsset("UI/DailyShopItem", BuildDailyShopItem);
		}

		/// <summary>
		/// The PvP hub a match returns to: a scroller between the PvP view (the player's rank and
		/// stars, the season's time left, the card pack won by wins, the battle button) and the PvP
		/// shop, and the button back to the map.
		/// </summary>
		private static void BuildBoardGameStoreScene()
		{
			EventSystemObject();
			GameObject canvas = Canvas("BoardGameStoreScene");
			DailyShopUIMenuState state = canvas.AddComponent<DailyShopUIMenuState>();
			// The state id is not the same as the scene name registered above.
			state.id = "BoardGameStoreState";
			BoardGameStoreManager manager = canvas.AddComponent<BoardGameStoreManager>();
			GameButton(canvas, "ReturnButton", manager.Return);

			GameObject scroll = Child(canvas, "Scroll");
			((RectTransform)scroll.transform).sizeDelta = new Vector2(1080f, 1920f);
			ScrollRect scrollRect = scroll.AddComponent<ScrollRect>();
			scrollRect.viewport = (RectTransform)scroll.transform;
			scrollRect.content = (RectTransform)Child(scroll, "Content").transform;
			scrollRect.content.sizeDelta = new Vector2(2160f, 1920f);
			GameObject pvpView = Child(scrollRect.content.gameObject, "PvPView");
			// At -540 and +540 each view is centred in its own half of the 2160-wide content.
			pvpView.transform.localPosition = new Vector3(-540f, 0f, 0f);
			GameObject shopView = Child(scrollRect.content.gameObject, "ShopView");
			shopView.transform.localPosition = new Vector3(540f, 0f, 0f);
			TeamsPage(scrollRect.content);
			ScrollViewSnap snap = scroll.AddComponent<ScrollViewSnap>();
			snap.ScrollTargets = scrollRect.content;
			// The snap starts on the PvP view, not the shop.
			snap.initialTarget = pvpView.transform;
			snap.nextButton = Button(canvas, "NextButton", snap.next).gameObject;
			snap.prewButton = Button(canvas, "PrevButton", snap.prev).gameObject;
			manager.pvpVisibleTarget = pvpView.transform;

			// The rank and its layouts come before the panel that reads them on its first enable.
			PVPRanksUI ranksUI = Child<PVPRanksUI>(pvpView, "Rank");
			ranksUI.rankNumber = Child<DragonFireText>(ranksUI.gameObject, "RankNumber");
			ranksUI.rankBanner = (RectTransform)Child(ranksUI.gameObject, "RankBanner").transform;
			ranksUI.pvpRankStarPrefab = Resources.Load<GameObject>("UI/PVPRankStar").GetComponent<PVPRankStar>();
			PVPRankUI stars = Child<PVPRankUI>(ranksUI.rankBanner.gameObject, "Stars3");
			// Three stars are placed 60 apart, at x = 0, 60 and 120.
			stars.stars = new PVPRankStarContainer[3];
			for (int i = 0; i < stars.stars.Length; i++)
			{
				stars.stars[i] = Child<PVPRankStarContainer>(stars.gameObject, "Star" + i);
				stars.stars[i].transform.localPosition = new Vector3(60f * i, 0f, 0f);
			}
			Child<BoardGameStorePVPRanksUI>(pvpView, "PVPRanks").ranksUI = ranksUI;
			GameButton(pvpView, "SeasonRewardsButton", ranksUI.ShowSeasonRewards);

			// timerText is private to BoardGameStoreSeason, so it is set through reflection.
			Serialized(Child<BoardGameStoreSeason>(pvpView, "Season"), "timerText", Child<DragonFireText>(pvpView, "SeasonTimerText"));

			BoardGameStorePVPPackUI pack = Child<BoardGameStorePVPPackUI>(pvpView, "PVPPack");
			pack.packState = (RectTransform)Child(pack.gameObject, "PackState").transform;
			pack.packbarfill = pack.packState.gameObject.AddComponent<PVPPackFillBarUI>();
			pack.packbarfill.bar = (RectTransform)Child(pack.packState.gameObject, "Bar").transform;
			pack.packbarfill.packbarfillText = Child<DragonFireText>(pack.packState.gameObject, "WinsText");
			pack.refresh = (RectTransform)Child(pack.gameObject, "Refresh").transform;
			pack.timerText = Child<DragonFireText>(pack.refresh.gameObject, "TimerText");
			pack.refreshPriceText = Child<DragonFireText>(pack.refresh.gameObject, "RefreshPriceText");
			pack.refreshButton = Child<ProductPriceComponent>(pack.refresh.gameObject, "RefreshButton");
			pack.refreshButton.hardCurrencyButton = PriceButton(pack.refreshButton.gameObject, "UnlockPackButton");
			// The fresh event replaces any listeners already there, so BuyPack is the only one.
			pack.refreshButton.OnButtonClicked = new UnityEngine.Events.UnityEvent();
			pack.refreshButton.OnButtonClicked.AddListener(pack.BuyPack);
			pack.openPack = (RectTransform)Child(pack.gameObject, "OpenPack").transform;
			GameButton(pack.openPack.gameObject, "OpenPackButton", pack.OpenPack);
			pack.rewardImage = (RectTransform)Picture(pack.openPack.gameObject, "PackRewardImage").transform;
			GameButton(pvpView, "StartPVPBattleButton", manager.StartPVPBattle);

			DailyShop shop = Child<DailyShop>(shopView, "PVPShop");
			shop.shopCategory = StoreConstants.Category.PVPShop;
			shop.menuState = state;
			shop.buyPopup = BuyPopup(canvas);
			shop.shopTarget = shopView.transform;
			shop.inputBlocker = Child(shopView, "InputBlocker");
			GameObject list = Child(shop.gameObject, "ItemList");
			Serialized(shop, "itemList", list.transform);
			// The item prefab is loaded through the path registered as UI/DailyShopItem.
			Serialized(shop, "itemPrefab", Resources.Load<GameObject>("UI/DailyShopItem").GetComponent<DailyShopItem>());
		}

		/// <summary>
		/// A daily shop's offer: its name and its price button.
		/// </summary>
		private static GameObject BuildDailyShopItem()
		{
			GameObject go = new GameObject("DailyShopItem", typeof(RectTransform));
			DailyShopItem item = go.AddComponent<DailyShopItem>();
			Serialized(item, "itemNameText", Child<DragonFireText>(go, "ItemName"));
			ProductPriceComponent price = Child<ProductPriceComponent>(go, "Price");
			price.coinButton = PriceButton(price.gameObject, "CoinButton");
			price.hardCurrencyButton = PriceButton(price.gameObject, "HardCurrencyButton");
			price.pvpButton = PriceButton(price.gameObject, "PvPCurrencyButton");
			Serialized(item, "priceComponent", price);
			// The method is named by a string, so the compiler does not catch a rename of
			// ShowPopup.
			price.OnButtonClicked.AddPersistentListener(item, "ShowPopup");
			return go;
		}

		/// <summary>
		/// A price component's button: the component adds its own click handler.
		/// </summary>
		private static DragonFireButton PriceButton(GameObject parent, string name)
		{
			DragonFireButton button = Child<DragonFireButton>(parent, name);
			button.referenceTemplate = Resources.Load<GameObject>("UI/ButtonTemplate").GetComponent<DragonFireButtonTemplate>();
			return button;
		}

		private static GameObject BuildPvpRankStar()
		{
			GameObject go = new GameObject("PVPRankStar", typeof(RectTransform));
			go.AddComponent<PVPRankStar>();
			go.AddComponent<Animator>();
			return go;
		}

		/// <summary>
		/// A field the inspector sets though the script keeps it private.
		/// </summary>
		private static void Serialized(Component target, string field, object value)
		{
			// GetField looks only at private and protected fields declared on the runtime type,
			// not private fields of a base class. An unknown name gives null and throws here. A
			// value of the wrong type throws from SetValue.
			target.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(target, value);
		}
	}
}
