using System;
using System.IO;
using System.Linq;
using DragonFireHost;
using DragonFireServer;
using Newtonsoft.Json.Linq;
using PrivoTro.DragonFire;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace DragonFire.Tests
{
	/// <summary>
	/// The store's rules as the running game meets them: the player logged in from the start and
	/// on the map, the catalog loaded as the store screens load it, purchases asked of
	/// Store.Purchase.
	/// </summary>
	public class StoreTests : BehindTheLicenceTest
	{
		private const uint CoinPack = 301;
		private const uint CashPack = 201;

		private static StoreProduct LoadProduct(StoreConstants.Category category, uint offerId)
		{
			RunUntil(() => Store.Instance.LoadCategory(category));
			return Store.Instance.products.GetProducts()[offerId];
		}

		private static int Coins()
		{
			return ClientMetaGame.MetaPlayer.inventory.GetItemAmount(ItemId.SoftCurrency);
		}

		private static JObject ServerInventory()
		{
			return (JObject)Game.Server.Backend.GetPlayerData(Email)["inventory"];
		}

		/// <summary>
		/// The player's cards as "id x copies", the same on both sides when they agree.
		/// </summary>
		private static string ClientCards()
		{
			return string.Join(" ", ClientMetaGame.MetaPlayer.Cards.OrderBy(c => c.config.Id).Select(c => c.config.Id + "x" + c.duplicateCount));
		}

		private static string ServerCards()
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

		[Fact]
		public void CoinPriceLeavesTheWalletAndThePackArrives()
		{
			LogInToTheMap();
			StoreProduct pack = LoadProduct(StoreConstants.Category.CardPacks, CoinPack);
			int coins = Coins();
			int copies = ClientMetaGame.MetaPlayer.Cards.Sum(c => c.duplicateCount);
			ItemList received = null;
			Messenger<ItemList>.AddListener("StorePurchased", items => received = items);

			Assert.Equal(ItemId.SoftCurrency, pack.GetCurrencyItemId());
			Assert.Equal(RDVService.Error.NoError, Store.Instance.Purchase(pack));
			RunUntil(() => received != null);

			Assert.Equal(coins - pack.price.currency.value, Coins());
			Assert.Equal(Coins(), StoreServices.Balance(Game.Server.Backend.GetPlayerData(Email), "SC"));
			Assert.Equal(3, received.GetAsCardPack().cards.Sum(c => c.amount));
			Assert.Equal(copies + 3, ClientMetaGame.MetaPlayer.Cards.Sum(c => c.duplicateCount));
			Assert.Equal(ServerCards(), ClientCards());
		}

		[Fact]
		public void NotEnoughCoinsIsRefusedWithTheGamesMessage()
		{
			LogInToTheMap();
			StoreProduct pack = LoadProduct(StoreConstants.Category.CardPacks, CoinPack);
			bool bought = false;
			Messenger<ItemList>.AddListener("StorePurchased", items => bought = true);
			while (Coins() >= pack.price.currency.value)
			{
				bought = false;
				Assert.Equal(RDVService.Error.NoError, Store.Instance.Purchase(pack));
				RunUntil(() => bought);
			}
			string inventory = ClientInventory();
			string serverInventory = ServerInventory().ToString();
			bought = false;

			Assert.Equal(RDVService.Error.NotEnoughCurrency, Store.Instance.Purchase(pack));
			Assert.Equal("You don't have enough coins.", Store.GetNotEnoughCurrencyForProductMessage(pack));
			RunFrames(100);

			Assert.False(bought);
			Assert.Equal(inventory, ClientInventory());
			Assert.Equal(serverInventory, ServerInventory().ToString());
		}

		[Fact]
		public void UnpaidInAppPurchaseLeavesTheInventoryAsItWas()
		{
			LogInToTheMap();
			StoreProduct cash = LoadProduct(StoreConstants.Category.HardCurrency, CashPack);
			RunUntil(() => Store.Instance.iap.iapReady);
			string inventory = ClientInventory();
			string serverInventory = ServerInventory().ToString();
			RDVService.Error? failed = null;
			Messenger<RDVService.Error>.AddListener("StorePurchaseFailed", error => failed = error);

			Assert.True(cash.IsInAppPurchse());
			Assert.Equal(RDVService.Error.NoError, Store.Instance.Purchase(cash));
			RunUntil(() => failed != null);
			RunFrames(100);

			Assert.Equal(RDVService.Error.Cancelled, failed);
			Assert.Equal(inventory, ClientInventory());
			Assert.Equal(serverInventory, ServerInventory().ToString());
		}
	}
}
