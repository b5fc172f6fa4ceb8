// Stand-in for the backend's store, daily shop, card pack and loot services: catalogs from data/Server/store.json (offers with the conditions the client checks); purchases paid from the wallet in the player's data and refused when it is short; in-app receipts whose status the client polls; free and ad card packs on their timers; loot lockers.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace DragonFireServer
{
	/// <summary>
	/// Works on the player data the backend keeps (its "inventory" and "common" parts, and a
	/// "store" part of per-offer purchase counts and receipts still waiting to be fetched). Handle
	/// answers a request of one of its services with the reply body, or sets error to the game's
	/// error code (NotEnoughCurrency 2, IllegalOperation 5, InvalidData 7, NotFound 8).
	/// </summary>
	public sealed class StoreServices
	{
		public const int NotEnoughCurrency = 2;
		public const int IllegalOperation = 5;
		public const int InvalidData = 7;
		public const int NotFound = 8;

		private const int GoogleStore = 1;
		private const int DailyShopCategory = 5;
		private const int PvPShopCategory = 6;
		private const int ExpenseCategory = 9;
		private const long DailyShopPeriod = 86400;

		// The currency items (SoftCurrency, HardCurrency, PVPCurrency) by their balance codes.
		private static readonly Dictionary<int, string> CurrencyCodes = new Dictionary<int, string> { [213] = "SC", [214] = "HC", [253] = "PC" };

		private enum ReceiptStatus
		{
			Validating = 0,
			Ready = 1,
			Rejected = 2,
			Duplicate = 3,
		}

		private sealed class Receipt
		{
			public JObject data;
			public int offerId;
			public ReceiptStatus status;
		}

		private readonly JObject config;
		private readonly long freePackInterval;
		private readonly Random random = new Random(1);
		private readonly Dictionary<long, Receipt> receipts = new Dictionary<long, Receipt>();
		private readonly HashSet<string> orders = new HashSet<string>();

		public StoreServices(string dataFolder)
		{
			config = JObject.Parse(File.ReadAllText(Path.Combine(dataFolder, "store.json")));
			freePackInterval = (long)JObject.Parse(File.ReadAllText(Path.Combine(dataFolder, "settings.json")))["configuration"]["cardpack.free_card_pack_interval"];
		}

		public static bool Handles(string service)
		{
			return service == "store" || service == "dailyshop" || service == "cardpack" || service == "loot";
		}

		public JToken Handle(JObject data, string service, string[] route, string method, JToken body, out int error)
		{
			error = 0;
			long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
			string action = service + "/" + (route.Length > 0 ? route[0] : string.Empty);
			switch (action)
			{
				case "store/catalogs":
					return new JObject { ["store"] = Catalog(data, int.Parse(route[1]), now) };
				case "store/offers":
					JObject offer = FindOffer(int.Parse(route[1]));
					if (offer == null)
					{
						error = NotFound;
						return null;
					}
					return new JObject { ["offer"] = new JObject { ["offer"] = new JObject { ["revision"] = Revision(offer) } } };
				case "store/purchases":
					return Purchase(data, (JArray)body["offers"], out error);
				case "store/iap":
					return route.Length > 1 && route[1] == "status" ? ReceiptState(data, long.Parse(route[2]), out error) : AddReceipt(data, body, out error);
				case "store/popup":
					OfferData(data, (int)body["offer_id"])["pop_up"] = now;
					return new JObject();
				case "dailyshop/refresh":
					int category = route.Length > 1 && route[1] == "1" ? PvPShopCategory : DailyShopCategory;
					RestartDailyShop(data, category, now);
					return Catalog(data, category, now);
				case "cardpack/cardpacks":
					return route.Length > 1 && route[1] == "ad_pack" ? AdPack(data, now, out error) : FreePack(data, now, out error);
				case "loot/loot":
					return route.Length > 1 && route[1] == "unlock" ? UnlockLocker(data, out error) : new JObject { ["rewards"] = LootRewards(data, 1) };
			}
			error = NotFound;
			return null;
		}

		/// <summary>
		/// The session reply's "store" part: the expense offers (locker and pack unlock prices).
		/// </summary>
		public JObject SessionStore(JObject data)
		{
			return Catalog(data, ExpenseCategory, DateTimeOffset.UtcNow.ToUnixTimeSeconds());
		}

		private IEnumerable<JObject> Offers(int category)
		{
			return ((JArray)config["categories"][category.ToString()] ?? new JArray()).OfType<JObject>();
		}

		private JObject FindOffer(int offerId)
		{
			return ((JObject)config["categories"]).Properties().SelectMany(p => ((JArray)p.Value).OfType<JObject>()).FirstOrDefault(o => (int)o["id"] == offerId);
		}

		internal JObject FindOffer(string name)
		{
			return ((JObject)config["categories"]).Properties().SelectMany(p => ((JArray)p.Value).OfType<JObject>()).FirstOrDefault(o => (string)o["name"] == name);
		}

		private static int Revision(JObject offer)
		{
			return (int?)offer["revision"] ?? 1;
		}

		private static JObject OfferData(JObject data, int offerId)
		{
			JObject store = Part(data, "store");
			JObject offers = Part(store, "offers");
			JObject entry = (JObject)offers[offerId.ToString()];
			if (entry == null)
			{
				entry = new JObject { ["purchased"] = 0, ["pop_up"] = 0 };
				offers[offerId.ToString()] = entry;
			}
			return entry;
		}

		private static JObject Part(JObject data, string name)
		{
			JObject part = (JObject)data[name];
			if (part == null)
			{
				part = new JObject();
				data[name] = part;
			}
			return part;
		}

		private JObject Catalog(JObject data, int category, long now)
		{
			JObject store = new JObject { ["price_lists"] = config["price_lists"].DeepClone() };
			if (category == DailyShopCategory || category == PvPShopCategory)
			{
				JObject shops = Part(Part(data, "store"), "daily_shops");
				if ((long?)shops[category.ToString()] == null || (long)shops[category.ToString()] <= now)
				{
					RestartDailyShop(data, category, now);
				}
				store["daily_shop"] = new JObject { ["valid_until"] = shops[category.ToString()] };
			}
			JArray catalog = new JArray();
			foreach (JObject offer in Offers(category))
			{
				JObject entry = new JObject
				{
					["offer"] = new JObject
					{
						["id"] = offer["id"],
						["revision"] = Revision(offer),
						["priority"] = offer["priority"] ?? 0,
						["customization"] = offer["customization"] ?? string.Empty,
						["pop_up_frequency"] = offer["pop_up_frequency"] ?? 0,
						["purchase_limit"] = offer["purchase_limit"] ?? 1
					},
					["name"] = offer["name"] ?? string.Empty,
					["subcategory"] = offer["subcategory"] ?? 0,
					["purchased"] = OfferData(data, (int)offer["id"])["purchased"],
					["player_data"] = ShownContents(offer)
				};
				if (offer["price"] != null)
				{
					entry["offer"]["price"] = new JArray(offer["price"].DeepClone());
				}
				if (offer["iap"] != null)
				{
					entry["offer"]["iap"] = new JObject { ["id"] = offer["iap"], ["prices"] = new JArray(new JObject { ["store"] = GoogleStore, ["price"] = offer["iap_price"] }) };
				}
				if (offer["price_list"] != null)
				{
					entry["offer"]["price_category_id"] = offer["price_list"];
				}
				if (offer["conditions"] != null)
				{
					entry["offer"]["conditions"] = offer["conditions"].DeepClone();
				}
				catalog.Add(entry);
			}
			store["catalog"] = catalog;
			return store;
		}

		/// <summary>
		/// What the catalog shows an offer grants: a pack shows as one random card pack item.
		/// </summary>
		private static JObject ShownContents(JObject offer)
		{
			JObject shown = (JObject)offer["contents"]?.DeepClone() ?? new JObject();
			if (offer["pack"] != null)
			{
				JArray items = (JArray)shown["items"] ?? new JArray();
				items.Add(254);
				items.Add(1);
				shown["items"] = items;
			}
			return shown;
		}

		/// <summary>
		/// A new daily period: the shop's purchase counts start again.
		/// </summary>
		private void RestartDailyShop(JObject data, int category, long now)
		{
			foreach (JObject offer in Offers(category))
			{
				OfferData(data, (int)offer["id"])["purchased"] = 0;
			}
			Part(Part(data, "store"), "daily_shops")[category.ToString()] = now + DailyShopPeriod;
		}

		/// <summary>
		/// The price of count copies after those bought: the offer's price list entries (its last
		/// one repeating), else its single price times count.
		/// </summary>
		private JObject PriceOf(JObject offer, int purchased, int count)
		{
			if (offer["price_list"] != null)
			{
				JArray prices = (JArray)config["price_lists"].First(l => (int)l["id"] == (int)offer["price_list"])["prices"];
				int value = 0;
				for (int i = 0; i < count; i++)
				{
					value += (int)prices[Math.Min(purchased + i, prices.Count - 1)]["value"];
				}
				return new JObject { ["code"] = prices[0]["code"], ["value"] = value };
			}
			JToken price = offer["price"];
			return price == null ? null : new JObject { ["code"] = price["code"], ["value"] = (int)price["value"] * count };
		}

		private static int Available(JObject offer, JArray priceList, int purchased)
		{
			int limit = priceList != null ? priceList.Count : (int?)offer["purchase_limit"] ?? 1;
			return limit == 0 ? int.MaxValue : limit - purchased;
		}

		/// <summary>
		/// All offers are checked before anything is paid: each must be known, of the revision and
		/// price the client shows, not sold out, and the wallet must hold their total.
		/// </summary>
		private JToken Purchase(JObject data, JArray requested, out int error)
		{
			error = 0;
			Dictionary<string, int> totals = new Dictionary<string, int>();
			List<KeyValuePair<JObject, int>> bought = new List<KeyValuePair<JObject, int>>();
			foreach (JToken request in requested ?? new JArray())
			{
				JObject offer = FindOffer((int)request["offer_id"]);
				if (offer == null || offer["iap"] != null)
				{
					error = NotFound;
					return null;
				}
				int count = (int?)request["count"] ?? 1;
				int purchased = (int)OfferData(data, (int)offer["id"])["purchased"];
				JArray priceList = offer["price_list"] == null ? null : (JArray)config["price_lists"].First(l => (int)l["id"] == (int)offer["price_list"])["prices"];
				JObject price = PriceOf(offer, purchased, count);
				if ((int?)request["revision"] != Revision(offer) || price == null || (string)request["currency_code"] != (string)price["code"] || (int?)request["price"] != (int)price["value"])
				{
					error = InvalidData;
					return null;
				}
				if (count < 1 || Available(offer, priceList, purchased) < count)
				{
					error = IllegalOperation;
					return null;
				}
				string code = (string)price["code"];
				totals[code] = (totals.ContainsKey(code) ? totals[code] : 0) + (int)price["value"];
				bought.Add(new KeyValuePair<JObject, int>(offer, count));
			}
			if (totals.Any(t => Balance(data, t.Key) < t.Value))
			{
				error = NotEnoughCurrency;
				return null;
			}
			foreach (KeyValuePair<string, int> total in totals)
			{
				SetBalance(data, total.Key, Balance(data, total.Key) - total.Value);
			}
			JArray answer = new JArray();
			foreach (KeyValuePair<JObject, int> purchase in bought)
			{
				JObject entry = OfferData(data, (int)purchase.Key["id"]);
				entry["purchased"] = (int)entry["purchased"] + purchase.Value;
				JObject granted = new JObject();
				for (int i = 0; i < purchase.Value; i++)
				{
					Merge(granted, Grant(data, purchase.Key));
				}
				answer.Add(new JObject { ["player_data"] = granted });
			}
			return answer;
		}

		/// <summary>
		/// A store receipt for an in-app offer. Its product must be the offer's; an order seen
		/// before is kept as a duplicate and grants nothing.
		/// </summary>
		private JToken AddReceipt(JObject data, JToken body, out int error)
		{
			error = 0;
			JObject offer = FindOffer((int?)body["offer_id"] ?? -1);
			JObject receipt;
			try
			{
				receipt = JObject.Parse((string)body["receipt_data"] ?? string.Empty);
			}
			catch (Newtonsoft.Json.JsonException)
			{
				receipt = null;
			}
			if (offer == null || offer["iap"] == null || receipt == null || (string)receipt["productId"] != (string)offer["iap"] || (int?)body["store_id"] != GoogleStore)
			{
				error = InvalidData;
				return null;
			}
			long receiptId = receipts.Count + 1;
			receipts[receiptId] = new Receipt { data = data, offerId = (int)offer["id"], status = orders.Add((string)receipt["orderId"] ?? string.Empty) ? ReceiptStatus.Ready : ReceiptStatus.Duplicate };
			JObject store = Part(data, "store");
			if (store["pending_iap"] == null)
			{
				store["pending_iap"] = new JArray();
			}
			((JArray)store["pending_iap"]).Add(new JObject { ["receipt_id"] = receiptId, ["offer_id"] = offer["id"] });
			return new JObject { ["receipt_id"] = receiptId };
		}

		/// <summary>
		/// A ready receipt grants its offer when first fetched; later fetches find it delivered.
		/// </summary>
		private JToken ReceiptState(JObject data, long receiptId, out int error)
		{
			error = 0;
			Receipt receipt;
			if (!receipts.TryGetValue(receiptId, out receipt) || receipt.data != data)
			{
				error = NotFound;
				return null;
			}
			JObject answer = new JObject { ["status"] = (int)receipt.status };
			JArray pending = (JArray)Part(data, "store")["pending_iap"];
			JToken waiting = pending == null ? null : pending.FirstOrDefault(p => (long)p["receipt_id"] == receiptId);
			if (waiting != null)
			{
				waiting.Remove();
				if (receipt.status == ReceiptStatus.Ready)
				{
					JObject entry = OfferData(data, receipt.offerId);
					entry["purchased"] = (int)entry["purchased"] + 1;
					answer["player_data"] = Grant(data, FindOffer(receipt.offerId));
				}
			}
			else if (receipt.status == ReceiptStatus.Ready)
			{
				answer["status"] = (int)ReceiptStatus.Duplicate;
			}
			return answer;
		}

		/// <summary>
		/// Free packs come one per interval (the settings' cardpack.free_card_pack_interval), at
		/// most two waiting; a claim moves the timer on by one interval from the older waiting pack.
		/// </summary>
		private JToken FreePack(JObject data, long now, out int error)
		{
			error = 0;
			JObject common = Part(data, "common");
			long due = (long?)common["card_pack_timestamp"] ?? 0;
			long interval = freePackInterval;
			if (due > now)
			{
				error = IllegalOperation;
				return null;
			}
			long next = due == 0 ? now + interval : Math.Max(due, now - interval) + interval;
			common["card_pack_timestamp"] = next;
			PhoneServices.CountPack(data, "free");
			return new JObject { ["contents"] = GrantPack(data, (string)config["free_pack"]), ["next_timestamp"] = next };
		}

		private JToken AdPack(JObject data, long now, out int error)
		{
			error = 0;
			JObject common = Part(data, "common");
			if (((long?)common["ad_card_pack_cool_down"] ?? 0) > now)
			{
				error = IllegalOperation;
				return null;
			}
			long next = now + (long)config["ad_pack_interval"];
			long counter = ((long?)common["ad_card_pack_counter"] ?? 0) + 1;
			common["ad_card_pack_cool_down"] = next;
			common["ad_card_pack_counter"] = counter;
			PhoneServices.CountPack(data, "pack_shop");
			return new JObject { ["contents"] = GrantPack(data, (string)config["ad_pack"]), ["next_timestamp"] = next, ["counter"] = counter };
		}

		/// <summary>
		/// One more locker, paid at the locker offer's next price.
		/// </summary>
		private JToken UnlockLocker(JObject data, out int error)
		{
			error = 0;
			JObject offer = FindOffer((int)config["loot"]["locker_offer"]);
			JObject entry = OfferData(data, (int)offer["id"]);
			JObject price = PriceOf(offer, (int)entry["purchased"], 1);
			if (Balance(data, (string)price["code"]) < (int)price["value"])
			{
				error = NotEnoughCurrency;
				return null;
			}
			SetBalance(data, (string)price["code"], Balance(data, (string)price["code"]) - (int)price["value"]);
			entry["purchased"] = (int)entry["purchased"] + 1;
			return new JObject { ["rewards"] = LootRewards(data, 1) };
		}

		/// <summary>
		/// A won level's loot (the loot "levels" of store.json): granted at once, and answered as
		/// the level's rewards with a locker for each; null for a level without loot.
		/// </summary>
		public JObject LevelLoot(JObject data, int levelId)
		{
			JArray rewards = (JArray)config["loot"]["levels"]?[levelId.ToString()];
			if (rewards == null)
			{
				return null;
			}
			JArray lockers = new JArray();
			for (int i = 0; i < rewards.Count; i++)
			{
				AddToInventory(data, (JObject)rewards[i]);
				PhoneServices.CountLocker(data, (JObject)rewards[i]);
				lockers.Add(new JObject { ["id"] = i, ["contents"] = rewards[i].DeepClone() });
			}
			return new JObject { ["available"] = new JObject { ["claimed"] = 0, ["rewards"] = rewards.DeepClone() }, ["rewards"] = lockers };
		}

		/// <summary>
		/// Rewards drawn from the loot table and granted at once; each is answered with the id -1,
		/// which the game reads as a reward given by its contents, not one of the level's loot.
		/// </summary>
		private JArray LootRewards(JObject data, int count)
		{
			JArray table = (JArray)config["loot"]["rewards"];
			JArray rewards = new JArray();
			for (int i = 0; i < count; i++)
			{
				JObject drawn = (JObject)table[random.Next(table.Count)];
				AddToInventory(data, drawn);
				PhoneServices.CountLocker(data, drawn);
				rewards.Add(new JObject { ["id"] = -1, ["contents"] = drawn.DeepClone() });
			}
			return rewards;
		}

		/// <summary>
		/// Adds the offer's contents (and a rolled pack) to the player's inventory and returns them.
		/// </summary>
		private JObject Grant(JObject data, JObject offer)
		{
			JObject granted = (JObject)offer["contents"]?.DeepClone() ?? new JObject();
			AddToInventory(data, granted);
			if (offer["pack"] != null)
			{
				granted["card_packs"] = new JArray(GrantPack(data, (string)offer["pack"]));
				PhoneServices.CountPack(data, "pack_shop");
			}
			return granted;
		}

		private JObject GrantPack(JObject data, string packName)
		{
			JObject pack = (JObject)config["packs"][packName];
			JArray pool = (JArray)pack["pool"];
			JArray cards = new JArray();
			for (int i = 0; i < (int)pack["cards"]; i++)
			{
				cards.Add(new JObject { ["card_id"] = pool[random.Next(pool.Count)], ["quantity"] = 1 });
			}
			JObject contents = new JObject { ["cards"] = cards };
			AddToInventory(data, contents);
			return contents;
		}

		private static void Merge(JObject into, JObject more)
		{
			foreach (JProperty list in more.Properties())
			{
				if (into[list.Name] == null)
				{
					into[list.Name] = new JArray();
				}
				foreach (JToken t in (JArray)list.Value)
				{
					((JArray)into[list.Name]).Add(t.DeepClone());
				}
			}
		}

		internal static JObject Inventory(JObject data)
		{
			JObject inventory = Part(data, "inventory");
			foreach (string list in new[] { "items", "cards", "balance" })
			{
				if (inventory[list] == null)
				{
					inventory[list] = new JArray();
				}
			}
			if (inventory["decks"] == null)
			{
				inventory["decks"] = new JObject();
			}
			return inventory;
		}

		internal static void AddToInventory(JObject data, JObject contents)
		{
			JObject inventory = Inventory(data);
			JArray granted = (JArray)contents["items"] ?? new JArray();
			JArray items = (JArray)inventory["items"];
			for (int i = 0; i + 1 < granted.Count; i += 2)
			{
				if (CurrencyCodes.TryGetValue((int)granted[i], out string code))
				{
					SetBalance(data, code, Balance(data, code) + (int)granted[i + 1]);
					continue;
				}
				int at = -1;
				for (int j = 0; j + 1 < items.Count; j += 2)
				{
					if ((int)items[j] == (int)granted[i])
					{
						at = j;
					}
				}
				if (at < 0)
				{
					items.Add((int)granted[i]);
					items.Add((int)granted[i + 1]);
				}
				else
				{
					items[at + 1] = (int)items[at + 1] + (int)granted[i + 1];
				}
			}
			foreach (JToken card in (JArray)contents["cards"] ?? new JArray())
			{
				int id = (int)card["card_id"];
				int quantity = (int?)card["quantity"] ?? 1;
				JToken kept = ((JArray)inventory["cards"]).FirstOrDefault(c => (int)c["id"] == id);
				if (kept == null)
				{
					((JArray)inventory["cards"]).Add(new JObject { ["id"] = id, ["c"] = quantity });
				}
				else
				{
					kept["c"] = ((int?)kept["c"] ?? 1) + quantity;
				}
			}
			foreach (JToken currency in (JArray)contents["balance"] ?? new JArray())
			{
				SetBalance(data, (string)currency["code"], Balance(data, (string)currency["code"]) + (int)currency["value"]);
			}
		}

		public static int Balance(JObject data, string code)
		{
			JToken entry = ((JArray)Inventory(data)["balance"]).FirstOrDefault(b => (string)b["code"] == code);
			return entry == null ? 0 : (int)entry["value"];
		}

		internal static void SetBalance(JObject data, string code, int value)
		{
			JArray balance = (JArray)Inventory(data)["balance"];
			JToken entry = balance.FirstOrDefault(b => (string)b["code"] == code);
			if (entry == null)
			{
				balance.Add(new JObject { ["code"] = code, ["value"] = value });
			}
			else
			{
				entry["value"] = value;
			}
		}
	}
}
