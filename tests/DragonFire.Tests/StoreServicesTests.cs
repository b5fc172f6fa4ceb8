using System;
using System.IO;
using DragonFireServer;
using Newtonsoft.Json.Linq;
using Xunit;

namespace DragonFire.Tests
{
	public class StoreServicesTests
	{
		private static StoreServices NewServices()
		{
			string dir = AppContext.BaseDirectory;
			while (!Directory.Exists(Path.Combine(dir, "data", "Server")))
			{
				dir = Path.GetDirectoryName(dir);
			}
			return new StoreServices(Path.Combine(dir, "data", "Server"));
		}

		private static JObject Player(int coins)
		{
			return JObject.Parse("{\"inventory\":{\"items\":[],\"cards\":[],\"balance\":[{\"code\":\"SC\",\"value\":" + coins + "}]}}");
		}

		private static JToken BuyPack(StoreServices services, JObject player, int price, out int error)
		{
			JObject request = JObject.Parse("{\"offers\":[{\"currency_code\":\"SC\",\"price\":" + price + ",\"offer_id\":301,\"revision\":1,\"purchased\":0,\"count\":1}]}");
			return services.Handle(player, "store", new[] { "purchases" }, "POST", request, out error);
		}

		[Fact]
		public void CoinPurchaseTakesThePriceFromTheWalletAndGrantsThePack()
		{
			JObject player = Player(500);
			int error;
			JToken answer = BuyPack(NewServices(), player, 100, out error);

			Assert.Equal(0, error);
			Assert.Equal(400, StoreServices.Balance(player, "SC"));
			Assert.Equal(3, ((JArray)answer[0]["player_data"]["card_packs"][0]["cards"]).Count);
			Assert.Equal(1, (int)player["store"]["offers"]["301"]["purchased"]);
		}

		[Fact]
		public void PurchaseBeyondTheWalletIsRefusedAndChangesNothing()
		{
			JObject player = Player(50);
			int error;
			BuyPack(NewServices(), player, 100, out error);

			Assert.Equal(StoreServices.NotEnoughCurrency, error);
			Assert.Equal(50, StoreServices.Balance(player, "SC"));
			Assert.Empty((JArray)player["inventory"]["cards"]);
		}

		[Fact]
		public void PurchaseAtAnotherPriceThanTheCatalogsIsRefused()
		{
			JObject player = Player(500);
			int error;
			BuyPack(NewServices(), player, 1, out error);

			Assert.Equal(StoreServices.InvalidData, error);
			Assert.Equal(500, StoreServices.Balance(player, "SC"));
		}

		[Fact]
		public void ReceiptOfAnotherProductIsRefused()
		{
			JObject request = new JObject { ["store_id"] = 1, ["offer_id"] = 201, ["revision"] = 1, ["receipt_data"] = "{\"orderId\":\"1\",\"productId\":\"other\"}" };
			int error;
			NewServices().Handle(Player(0), "store", new[] { "iap", "purchases" }, "POST", request, out error);

			Assert.Equal(StoreServices.InvalidData, error);
		}

		[Fact]
		public void SecondReceiptOfAnOrderGrantsNothing()
		{
			StoreServices services = NewServices();
			JObject player = Player(0);
			JObject request = new JObject { ["store_id"] = 1, ["offer_id"] = 201, ["revision"] = 1, ["receipt_data"] = "{\"orderId\":\"1\",\"productId\":\"cash_pack_1\"}" };
			int error;
			long first = (long)services.Handle(player, "store", new[] { "iap", "purchases" }, "POST", request, out error)["receipt_id"];
			long second = (long)services.Handle(player, "store", new[] { "iap", "purchases" }, "POST", request, out error)["receipt_id"];

			Assert.Equal(1, (int)services.Handle(player, "store", new[] { "iap", "status", first.ToString() }, "GET", null, out error)["status"]);
			Assert.Equal(3, (int)services.Handle(player, "store", new[] { "iap", "status", second.ToString() }, "GET", null, out error)["status"]);
			Assert.Equal(100, StoreServices.Balance(player, "HC"));
		}
	}
}
