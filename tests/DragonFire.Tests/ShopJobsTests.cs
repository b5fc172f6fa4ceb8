using System.Linq;
using DragonFireHost;
using DragonFireServer;
using Newtonsoft.Json.Linq;
using PrivoTro.DragonFire;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using Xunit;

namespace DragonFire.Tests
{
	/// <summary>
	/// The card pack store's ad pack and wallet, the daily shop's refresh, the PvP card pack's paid
	/// unlock and the season's rewards, played from the map.
	/// </summary>
	public class ShopJobsTests : BehindTheLicenceTest
	{
		private static void OpenTheShop()
		{
			RunUntil(() => !MenuManager.IsDoingTransition(false));
			Press("DailyShopButton");
			RunUntil(() => SceneManager.GetActiveScene().name == "DailyShopScene" && !MenuManager.IsDoingTransition(false), 6000);
		}

		private static CardPackStoreHandler OpenTheCardPackStore()
		{
			Press("CardPackStoreButton");
			RunUntil(() => MenuManager.instance.GetTopmostState() is CardPackStoreHandler && Touch.FindButton("CoinPriceButton") != null);
			return (CardPackStoreHandler)MenuManager.instance.GetTopmostState();
		}

		private static T Shown<T>() where T : MenuState
		{
			RunUntil(() => MenuManager.instance.GetTopmostState() is T && !MenuManager.IsDoingTransition(false), 6000);
			return (T)MenuManager.instance.GetTopmostState();
		}

		private static string Message(UserConfirmationPopup popup)
		{
			return popup.GetComponentsInChildren<DragonFireText>().First(t => t.name == "Message").Text;
		}

		private static JObject ServerData()
		{
			return Game.Server.Backend.GetPlayerData(Email);
		}

		/// <summary>
		/// The card pack store's ad pack asks the ads for a video; none loads, so no pack comes and
		/// the button stays for another try.
		/// </summary>
		[Fact]
		public void TheAdPackIsRefusedWhenNoVideoLoads()
		{
			LogInToTheMap();
			OpenTheShop();
			CardPackStoreHandler store = OpenTheCardPackStore();
			Assert.Null(Object.FindObjectOfType<RewardedAdsManager>());
			string inventory = StoreTests.ServerInventory().ToString();

			Press("WatchAdButton");
			RunFrames(100);

			RewardedAdsManager ads = Object.FindObjectOfType<RewardedAdsManager>();
			Assert.NotNull(ads);
			Assert.False(ads.isAdAvailable);
			Assert.Same(store, MenuManager.instance.GetTopmostState());
			Assert.True(store.watchAdButton.activeSelf);
			Assert.Equal(0, (int)ServerData()["common"]["ad_card_pack_counter"]);
			Assert.Equal(inventory, StoreTests.ServerInventory().ToString());
		}

		/// <summary>
		/// The in-app price shows once the billing store has answered it. The first in-app price
		/// touched tells of the wallet's limit; from then on the store shows the wallet's button,
		/// which tells what is left and when it is topped up.
		/// </summary>
		[Fact]
		public void TheWalletIsShownOnceItsLimitWasToldOf()
		{
			LogInToTheMap();
			OpenTheShop();
			OpenTheCardPackStore();
			RunUntil(() => Store.Instance.iap.iapReady && Object.FindObjectsOfType<DragonFireButton>().Any(b => b.name == "InAppPriceButton" && b.text == "$0.99"));
			Assert.Null(Touch.FindButton("WalletInfoButton"));

			Press("InAppPriceButton");
			string told = null;
			RunUntil(() => (told = (MenuManager.instance.GetTopmostState() as UserConfirmationPopup)?.GetComponentsInChildren<DragonFireText>().First(t => t.name == "Title").Text) != null);
			Assert.Equal("Spending limit", told);
			Shown<ErrorScenePopup>();
			Press("CloseButton");
			Shown<CardPackStoreHandler>();
			Assert.Null(Touch.FindButton("WalletInfoButton"));
			Press("StoreBackButton");
			Shown<DailyShopUIMenuState>();
			OpenTheCardPackStore();

			Press("WalletInfoButton");
			UserConfirmationPopup wallet = Shown<UserConfirmationPopup>();
			Assert.Equal("Wallet", wallet.GetComponentsInChildren<DragonFireText>().First(t => t.name == "Title").Text);
			Assert.StartsWith("Your spending limit refills by ", Message(wallet));
			Assert.Contains("\nLeft to spend: $0.00\nNext refill in: ", Message(wallet));
		}

		private static DailyShopItem Tile(uint offerId)
		{
			return Object.FindObjectsOfType<DailyShopItem>().SingleOrDefault(i => i.product != null && i.product.offerId == offerId);
		}

		/// <summary>
		/// The daily shop's offer of cash, sold out once bought, is back with the others after
		/// the shop is refreshed, each holding what it sells once.
		/// </summary>
		[Fact]
		public void TheRefreshedDailyShopHasItsItemsBack()
		{
			LogInToTheMap();
			OpenTheShop();
			RunUntil(() => Tile(506) != null);
			RunFrames(5);
			Assert.Matches("^New items in 23:5[0-9]:[0-9][0-9]$", GameObject.Find("DailyShopItemTimer").GetComponentInChildren<TMPro.TMP_Text>().text);
			int cash = ClientMetaGame.MetaPlayer.HardCurrency;
			Touch.Press(((Component)Tile(506).transform.Find("Price/CoinButton").GetComponentInChildren<IPointerClickHandler>()).gameObject);
			Shown<DailyShopBuyPopup>();
			Press("BuyOneCoinButton");
			RunUntil(() => Tile(506) == null && MenuManager.instance.GetTopmostState() is DailyShopUIMenuState);
			Assert.Equal(cash + 5, ClientMetaGame.MetaPlayer.HardCurrency);
			Assert.Equal(cash + 5, StoreServices.Balance(ServerData(), "HC"));

			Press("DailyShopRefreshButton");
			RunUntil(() => MenuManager.instance.GetTopmostState() is UserConfirmationPopup);
			Shown<DailyShopUIMenuState>();
			RunUntil(() => Tile(506) != null);

			Assert.Equal(new uint[] { 501, 502, 503, 504, 505, 506 }, Object.FindObjectsOfType<DailyShopItem>().Select(i => i.product.offerId).OrderBy(id => id));
			Assert.Equal("214x5", string.Join(" ", Tile(506).product.items.Select(i => (int)i.id + "x" + i.amount)));
			Assert.Equal("3x1", string.Join(" ", Tile(501).product.cards.Select(c => c.cardId + "x" + c.amount)));
			Assert.Equal(0, (int)ServerData()["store"]["offers"]["506"]["purchased"]);
		}

		/// <summary>
		/// Once its pack is opened the PvP card pack's timer runs; the cash its unlock offer asks
		/// ends the timer at once, and the pack waits for its wins again.
		/// </summary>
		[Fact]
		public void ThePvPCardPackIsUnlockedWithCashWhileItsTimerRuns()
		{
			PvpRewardTests.PlayMatches(false, true, true, true);
			Press("OpenPackButton");
			CardPackPopup pack = Shown<CardPackPopup>();
			RunUntil(() => pack.packController.state == PackOpeningController.State.Done);
			StoreTests.TurnAndCollectTheCards(pack);
			BoardGameStorePVPPackUI packUI = Object.FindObjectOfType<BoardGameStorePVPPackUI>();
			RunUntil(() => packUI.state == PVPPackUI.State.TimerIsRunning && Touch.FindButton("UnlockPackButton") != null);
			Assert.Equal("10", Touch.FindButton("UnlockPackButton").GetComponentInParent<DragonFireButton>().text);
			int cash = ClientMetaGame.MetaPlayer.HardCurrency;

			Press("UnlockPackButton");
			RunUntil(() => packUI.state == PVPPackUI.State.NotEnoughWins && Touch.FindButton("UnlockPackButton") == null);

			Assert.Equal(cash - 10, ClientMetaGame.MetaPlayer.HardCurrency);
			Assert.Equal(cash - 10, StoreServices.Balance(ServerData(), "HC"));
			Assert.Equal(0, (long)PvpRewardTests.ServerPvp()["cardpack"]["unlock_time"]);
		}

		/// <summary>
		/// The PvP hub's season rewards: the list of each rank's reward under its heading.
		/// </summary>
		[Fact]
		public void TheSeasonsRewardsAreListedByRank()
		{
			LogInToTheMap();
			RunUntil(() => !MenuManager.IsDoingTransition(false));
			Press("BoardGameStoreButton");
			RunUntil(() => SceneManager.GetActiveScene().name == "BoardGameStoreScene" && !MenuManager.IsDoingTransition(false), 6000);
			RunUntil(() => PVP.Instance.Init());

			Press("SeasonRewardsButton");
			PvPSeasonRewardsPopup popup = Shown<PvPSeasonRewardsPopup>();
			string[] rows = popup.rewards.rewardsList.membersObject.transform.Cast<Transform>().Select(r => string.Join(" ", r.GetComponentsInChildren<DragonFireText>().Where(t => t.name != "CardPackAmount").Select(t => t.Text))).ToArray();

			Assert.Equal("Season rewards", popup.rewards.titleText.Text);
			Assert.Equal(new[] { "Next rewards", "3 Card pack", "2 Card pack" }, rows);
			Press("CloseRewardsButton");
			Shown<DailyShopUIMenuState>();
			RunFrames(1);
			Assert.Equal(0, popup.rewards.rewardsList.Count);
		}
	}
}
