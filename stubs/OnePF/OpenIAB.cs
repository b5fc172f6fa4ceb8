// Stand-in for the billing plugin (OpenIAB): the store answers init and inventory queries, but a purchase is never paid unless a test has called OpenIAB.testMarkNextPurchasePaid(); answers arrive through OpenIABEventManager on a later frame.
using System;
using System.Collections.Generic;
using System.Globalization;
using Newtonsoft.Json;
using UnityEngine;

namespace OnePF
{
	public class Options
	{
		public Dictionary<string, string> storeKeys = new Dictionary<string, string>();
	}

	public static class OpenIAB_Android
	{
		public const string STORE_GOOGLE = "com.google.play";
	}

	public class SkuDetails
	{
		public string Sku { get; internal set; }
		public string Title { get; internal set; }
		public string Description { get; internal set; }
		public string Price { get; internal set; }
		public string PriceValue { get; internal set; }
		public string CurrencyCode { get; internal set; }
	}

	public class Purchase
	{
		public string OrderId { get; internal set; }
		public string Sku { get; internal set; }
		public long PurchaseTime { get; internal set; }
		public string DeveloperPayload { get; internal set; }
		public string Token { get; internal set; }
		public string OriginalJson { get; internal set; }
		public string Signature { get; internal set; }
		public string AppstoreName { get; internal set; }
		public string HoustonTransactionId { get; set; }
	}

	public class Inventory
	{
		private readonly Dictionary<string, SkuDetails> details = new Dictionary<string, SkuDetails>();
		private readonly List<Purchase> purchases;

		internal Inventory(IEnumerable<SkuDetails> skus, List<Purchase> owned)
		{
			foreach (SkuDetails d in skus)
			{
				details[d.Sku] = d;
			}
			purchases = new List<Purchase>(owned);
		}

		public SkuDetails GetSkuDetails(string sku)
		{
			SkuDetails d;
			details.TryGetValue(sku, out d);
			return d;
		}

		public List<SkuDetails> GetAllAvailableSkus()
		{
			return new List<SkuDetails>(details.Values);
		}

		public List<Purchase> GetAllPurchases()
		{
			return new List<Purchase>(purchases);
		}
	}

	/// <summary>
	/// Receives the store's answers. One is created when the scene has none.
	/// </summary>
	public class OpenIABEventManager : MonoBehaviour
	{
		public static event Action billingSupportedEvent;
		public static event Action<Inventory> queryInventorySucceededEvent;
		public static event Action<Purchase> purchaseSucceededEvent;
		public static event Action<int, string> purchaseFailedEvent;
		public static event Action<Purchase> consumePurchaseSucceededEvent;
		public static event Action<string> consumePurchaseFailedEvent;

		private static readonly List<KeyValuePair<int, Action>> messages = new List<KeyValuePair<int, Action>>();
		private static OpenIABEventManager instance;

		internal static void Send(Action message)
		{
			if (instance == null)
			{
				messages.Clear();
				instance = FindObjectOfType<OpenIABEventManager>();
				if (instance == null)
				{
					GameObject go = new GameObject("OpenIABEventManager");
					DontDestroyOnLoad(go);
					instance = go.AddComponent<OpenIABEventManager>();
				}
			}
			messages.Add(new KeyValuePair<int, Action>(Time.frameCount, message));
		}

		private void Update()
		{
			foreach (KeyValuePair<int, Action> m in messages.ToArray())
			{
				if (m.Key < Time.frameCount)
				{
					messages.Remove(m);
					m.Value();
				}
			}
		}

		internal static void BillingSupported()
		{
			billingSupportedEvent?.Invoke();
		}

		internal static void InventoryQueried(Inventory inventory)
		{
			queryInventorySucceededEvent?.Invoke(inventory);
		}

		internal static void PurchaseSucceeded(Purchase purchase)
		{
			purchaseSucceededEvent?.Invoke(purchase);
		}

		internal static void PurchaseFailed(int code, string message)
		{
			purchaseFailedEvent?.Invoke(code, message);
		}

		internal static void ConsumeSucceeded(Purchase purchase)
		{
			consumePurchaseSucceededEvent?.Invoke(purchase);
		}

		internal static void ConsumeFailed(string error)
		{
			consumePurchaseFailedEvent?.Invoke(error);
		}
	}

	public static class OpenIAB
	{
		/// <summary>
		/// The store's error code for a purchase the user did not pay for.
		/// </summary>
		public const int UserCancelled = -1005;
		private const decimal DefaultPrice = 0.99m;

		/// <summary>
		/// The store's price list in US dollars; a sku not listed costs the lowest price tier.
		/// </summary>
		public static readonly Dictionary<string, decimal> prices = new Dictionary<string, decimal>();

		/// <summary>
		/// Owned purchases last only for this run, where the store keeps unconsumed ones across
		/// launches.
		/// </summary>
		private static readonly List<Purchase> owned = new List<Purchase>();
		private static bool nextPurchasePaid;
		private static int orderCounter;

		/// <summary>
		/// Test hook: the next purchase is paid. Nothing in the game or its start calls this.
		/// </summary>
		public static void testMarkNextPurchasePaid()
		{
			nextPurchasePaid = true;
		}

		/// <summary>
		/// The options are ignored and billing is always reported supported; the plugin connects to
		/// the store and can report it unsupported.
		/// </summary>
		public static void init(Options options)
		{
			OpenIABEventManager.Send(OpenIABEventManager.BillingSupported);
		}

		public static void queryInventory(string[] skus)
		{
			List<SkuDetails> details = new List<SkuDetails>();
			foreach (string sku in skus ?? new string[0])
			{
				decimal price;
				if (!prices.TryGetValue(sku, out price))
				{
					price = DefaultPrice;
				}
				string value = price.ToString("0.00", CultureInfo.InvariantCulture);
				details.Add(new SkuDetails { Sku = sku, Title = sku, Description = "", Price = "$" + value, PriceValue = value, CurrencyCode = "USD" });
			}
			Inventory inventory = new Inventory(details, owned);
			OpenIABEventManager.Send(() => OpenIABEventManager.InventoryQueried(inventory));
		}

		public static void purchaseProduct(string sku, string developerPayload = "")
		{
			bool paid = nextPurchasePaid;
			nextPurchasePaid = false;
			if (!paid)
			{
				OpenIABEventManager.Send(() => OpenIABEventManager.PurchaseFailed(UserCancelled, "User canceled."));
				return;
			}
			// Order ids count up from 1 in each run instead of coming from Google Play.
			string orderId = "GPA.0000-0000-0000-" + (++orderCounter).ToString("00000");
			string token = "token-" + orderId;
			long time = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
			Dictionary<string, object> json = new Dictionary<string, object>
			{
				{ "orderId", orderId }, { "packageName", Application.bundleIdentifier }, { "productId", sku }, { "purchaseTime", time },
				{ "purchaseState", 0 }, { "developerPayload", developerPayload }, { "purchaseToken", token }
			};
			// Signature stays empty, where Google Play signs OriginalJson.
			Purchase purchase = new Purchase
			{
				OrderId = orderId, Sku = sku, PurchaseTime = time, DeveloperPayload = developerPayload, Token = token,
				OriginalJson = JsonConvert.SerializeObject(json), Signature = "", AppstoreName = OpenIAB_Android.STORE_GOOGLE
			};
			owned.Add(purchase);
			OpenIABEventManager.Send(() => OpenIABEventManager.PurchaseSucceeded(purchase));
		}

		public static void consumeProduct(Purchase purchase)
		{
			if (purchase != null && owned.Remove(purchase))
			{
				OpenIABEventManager.Send(() => OpenIABEventManager.ConsumeSucceeded(purchase));
			}
			else
			{
				OpenIABEventManager.Send(() => OpenIABEventManager.ConsumeFailed("Item not owned"));
			}
		}
	}
}
