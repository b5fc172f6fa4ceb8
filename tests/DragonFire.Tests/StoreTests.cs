using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DragonFireHost;
using DragonFireServer;
using Newtonsoft.Json.Linq;
using PrivoTro.DragonFire;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace DragonFire.Tests
{
	/// <summary>
	/// The store as the player meets it: logged in and on the map, the shop opened from the map,
	/// the card pack store from the shop, and its products bought by touching their prices.
	/// </summary>
	public class StoreTests : BehindTheLicenceTest
	{
		private const uint CoinPack = 301;

		private static void OpenTheCardPackStore()
		{
			RunUntil(() => !MenuManager.IsDoingTransition(false));
			Press("DailyShopButton");
			RunUntil(() => SceneManager.GetActiveScene().name == "DailyShopScene" && !MenuManager.IsDoingTransition(false), 6000);
			Press("CardPackStoreButton");
			RunUntil(() => MenuManager.instance.GetTopmostState() is CardPackStoreHandler && Touch.FindButton("CoinPriceButton") != null);
		}

		private static int Coins()
		{
			return ClientMetaGame.MetaPlayer.inventory.GetItemAmount(ItemId.SoftCurrency);
		}

		internal static JObject ServerInventory()
		{
			return (JObject)Game.Server.Backend.GetPlayerData(Email)["inventory"];
		}

		/// <summary>
		/// The player's cards as "id x copies", the same on both sides when they agree.
		/// </summary>
		internal static string ClientCards()
		{
			return string.Join(" ", ClientMetaGame.MetaPlayer.Cards.OrderBy(c => c.config.Id).Select(c => c.config.Id + "x" + c.duplicateCount));
		}

		internal static string ServerCards()
		{
			return string.Join(" ", ServerInventory()["cards"].OrderBy(c => (int)c["id"]).Select(c => (int)c["id"] + "x" + ((int?)c["c"] ?? 1)));
		}

		/// <summary>
		/// The client's amounts of the currencies and of the items the server lists, and its cards.
		/// </summary>
		private static string ClientInventory()
		{
			JArray items = (JArray)ServerInventory()["items"];
			ItemId[] ids = new[] { ItemId.SoftCurrency, ItemId.HardCurrency, ItemId.PVPCurrency }.Concat(items.Where((t, i) => i % 2 == 0).Select(t => (ItemId)(int)t)).ToArray();
			return string.Join(" ", ids.Select(id => id + "x" + ClientMetaGame.MetaPlayer.inventory.GetItemAmount(id))) + " | " + ClientCards();
		}

		/// <summary>
		/// A touch on the named button of one tile among copies.
		/// </summary>
		private static void PressIn(Component tile, string button)
		{
			Touch.Press(((Component)tile.GetComponentsInChildren<Transform>().First(t => t.name == button).GetComponentInChildren<IPointerClickHandler>()).gameObject);
		}

		/// <summary>
		/// Each touch of the background turns the next card, showing the copies owned; once all
		/// are turned, a touch collects them and the popup closes.
		/// </summary>
		internal static void TurnAndCollectTheCards(CardPackPopup popup)
		{
			List<CardFlipController> cards = popup.packController.realCards;
			GameObject background = popup.transform.Find("Background").gameObject;
			for (int touch = 0; touch < 20 && cards.Any(c => !c.flipped); touch++)
			{
				int flipped = cards.Count(c => c.flipped);
				Touch.Press(background);
				RunFrames(150);
				Assert.InRange(cards.Count(c => c.flipped), flipped, flipped + 1);
			}
			RunFrames(200);
			Assert.All(cards.Select(c => c.GetComponentInChildren<CardUI>()).Where(c => c != null), c => Assert.Equal(ClientMetaGame.MetaPlayer.FindCard(c.Card.config.Id).duplicateCount + "/" + c.Card.duplicatesForEvolving, c.levelBar.levelBarText.Text));
			Touch.Press(background);
			RunUntil(() => !popup.gameObject.activeInHierarchy);
		}

		[Fact]
		public void ACoinPricedPackIsPaidFromTheWalletAndOpensShowingItsCards()
		{
			LogInToTheMap();
			OpenTheCardPackStore();
			int coins = Coins();
			var before = ClientMetaGame.MetaPlayer.Cards.ToDictionary(c => c.config.Id, c => c.duplicateCount);
			int copies = before.Values.Sum();

			Press("CoinPriceButton");
			RunUntil(() => MenuManager.instance.GetTopmostState() is CardPackPopup);
			CardPackPopup popup = (CardPackPopup)MenuManager.instance.GetTopmostState();
			RunUntil(() => popup.packController.state == PackOpeningController.State.Done);

			Assert.Equal(coins - 100, Coins());
			Assert.Equal(Coins(), StoreServices.Balance(Game.Server.Backend.GetPlayerData(Email), "SC"));
			Assert.Equal(copies + 3, ClientMetaGame.MetaPlayer.Cards.Sum(c => c.duplicateCount));
			Assert.Equal(ServerCards(), ClientCards());
			int[] gained = ClientMetaGame.MetaPlayer.Cards.Where(c => c.duplicateCount > before.GetValueOrDefault(c.config.Id)).Select(c => c.config.Id).OrderBy(id => id).ToArray();
			Assert.Equal(gained, popup.packController.realCards.Select(c => c.GetComponentInChildren<CardUI>().Card.config.Id).OrderBy(id => id));
			Assert.All(popup.packController.realCards, c => Assert.True(c.gameObject.activeInHierarchy));
			Assert.Contains(popup.packController.realCards, c => c.GetComponentInChildren<CardUI>().Card.isCharacter);

			TurnAndCollectTheCards(popup);
			Assert.IsType<CardPackStoreHandler>(MenuManager.instance.GetTopmostState());
		}

		[Fact]
		public void ADailyShopCardIsBoughtWithCoinsThroughItsBuyPopup()
		{
			List<string> missing = MissingAssets();
			LogInToTheMap();
			RunUntil(() => !MenuManager.IsDoingTransition(false));
			Press("DailyShopButton");
			RunUntil(() => SceneManager.GetActiveScene().name == "DailyShopScene" && !MenuManager.IsDoingTransition(false), 6000);
			RunUntil(() => UnityEngine.Object.FindObjectsOfType<DailyShopItem>().Any(i => i.product != null && i.product.offerId == 501));
			DailyShopItem tile = UnityEngine.Object.FindObjectsOfType<DailyShopItem>().Single(i => i.product != null && i.product.offerId == 501);
			int coins = Coins();
			int copies = ClientMetaGame.MetaPlayer.Cards.Where(c => c.config.Id == 3).Sum(c => c.duplicateCount);

			PressIn(tile, "CoinButton");
			RunUntil(() => MenuManager.instance.GetTopmostState() is DailyShopBuyPopup);
			DailyShopBuyPopup popup = (DailyShopBuyPopup)MenuManager.instance.GetTopmostState();
			Assert.Equal("<size=80%>x</size>3", popup.amountAvailableText.Text);
			Assert.Equal("50", popup.buySingleProductComponent.activeButton.text);
			Press("BuyOneCoinButton");
			RunUntil(() => popup.amountAvailableText.Text == "<size=80%>x</size>2");

			Assert.Equal(coins - 50, Coins());
			Assert.Equal(Coins(), StoreServices.Balance(Game.Server.Backend.GetPlayerData(Email), "SC"));
			Assert.Equal(copies + 1, ClientMetaGame.MetaPlayer.Cards.Where(c => c.config.Id == 3).Sum(c => c.duplicateCount));
			Assert.Equal(ServerCards(), ClientCards());
			Assert.Equal("75", popup.buySingleProductComponent.activeButton.text);
			Assert.Equal("75", tile.transform.Find("Price/CoinButton").GetComponent<DragonFireButton>().text);
			// The card's level bar takes the copy in, with its effect.
			RunFrames(60);
			Assert.Empty(missing);
		}

		[Fact]
		public void TooFewCoinsAreRefusedWithTheGamesMessage()
		{
			LogInToTheMap();
			RunUntil(() => Store.Instance.LoadCategory(StoreConstants.Category.CardPacks));
			StoreProduct pack = Store.Instance.products.GetProducts()[CoinPack];
			bool bought = false;
			Messenger<ItemList>.AddListener("StorePurchased", items => bought = true);
			while (Coins() >= pack.price.currency.value)
			{
				bought = false;
				Assert.Equal(RDVService.Error.NoError, Store.Instance.Purchase(pack));
				RunUntil(() => bought);
			}
			OpenTheCardPackStore();
			string inventory = ClientInventory();
			string serverInventory = ServerInventory().ToString();
			bought = false;

			Press("CoinPriceButton");
			RunUntil(() => MenuManager.instance.GetTopmostState() is UserConfirmationPopup);
			RunFrames(100);

			Assert.Contains(UnityEngine.Object.FindObjectsOfType<ConfirmationPopupLayout>(), l => l.gameObject.activeInHierarchy && l.Message.Text == "You don't have enough coins.");
			Assert.False(bought);
			Assert.Equal(inventory, ClientInventory());
			Assert.Equal(serverInventory, ServerInventory().ToString());
		}

		[Fact]
		public void AnInAppPurchaseAnsweredUnpaidLeavesTheInventoryAsItWas()
		{
			LogInToTheMap();
			OpenTheCardPackStore();
			RunUntil(() => Store.Instance.iap.iapReady);
			string inventory = ClientInventory();
			string serverInventory = ServerInventory().ToString();
			RDVService.Error? failed = null;
			Messenger<RDVService.Error>.AddListener("StorePurchaseFailed", error => failed = error);

			Press("InAppPriceButton");
			RunUntil(() => failed != null);
			RunUntil(() => MenuManager.instance.GetTopmostState() is ErrorScenePopup);
			RunFrames(100);

			Assert.Equal(RDVService.Error.Cancelled, failed);
			Assert.Equal(inventory, ClientInventory());
			Assert.Equal(serverInventory, ServerInventory().ToString());
		}

		/// <summary>
		/// Coins and cash at or above every level of the game's settings get the top level's card.
		/// </summary>
		[Fact]
		public void CurrencyCardsOfTheLargestAmountsShowTheTopLevelsArt()
		{
			LogInToTheMap();
			Assert.Equal("DollarsLvl4CardDetailedFrame", CardItemUtil.GetHardCurrencyCardName(500));
			Assert.Equal("CoinsLvl4CardDetailedFrameLowRes", CardItemUtil.GetCoinCardName(5000, true));
		}
	}
}
