using System.Collections.Generic;
using FullSerializer;

namespace PrivoTro.DragonFire
{
	/// <summary>
	/// One offer of the store catalog: what it grants (the ItemList part), its price and its
	/// limits. Filled by RDVStore.ParseCatalog; kept by offerId in Store.products.
	/// </summary>
	public class StoreProduct : ItemList
	{
		public struct Currency
		{
			public string code;
			public int value;
		}

		/// <summary>
		/// An amount in one currency. startTime and endTime are online times; 0 leaves that end
		/// open.
		/// </summary>
		public struct ProductPrice
		{
			public Currency currency;
			public uint startTime;
			public uint endTime;

			public ItemId GetCurrencyItemId()
			{
				return OnlineConstants.CurrencyCodeToItemID(currency.code);
			}

			/// <summary>
			/// The localization key naming the currency, e.g. DF_COIN for soft currency.
			/// </summary>
			public string GetLocalizedCurrencyName()
			{
				switch (GetCurrencyItemId())
				{
					case ItemId.SoftCurrency:
						return "DF_COIN";
					case ItemId.HardCurrency:
						return "DF_CASH";
					case ItemId.PVPCurrency:
						return "DF_PVPCOIN";
					default:
						return string.IsNullOrEmpty(currency.code) ? string.Empty : currency.code;
				}
			}
		}

		public uint offerId;
		public StoreConstants.Category category;
		public StoreConstants.SubCategory subCategory;
		public string name = string.Empty;
		public string iapId = string.Empty;
		public int revision;
		public int priority;
		public int slot;
		public bool valid;

		public ProductPrice price;
		/// <summary>
		/// Price per copy bought, by purchase count; when set, its size is how many copies there
		/// are, so an empty list means sold out.
		/// </summary>
		public PriceList priceList;

		public uint startTime;
		public uint endTime;

		public int purchasedCount;
		/// <summary>
		/// 0 means no limit.
		/// </summary>
		public int purchaseLimit = 1;
		public int popUpFrequency;
		public string customization = string.Empty;
		public List<ConditionChecker.Condition> conditions;
		public uint trackingId;

		public bool IsConsumable { get; set; }

		private ProductPlayerData playerData = new ProductPlayerData();

		public string uniqueId
		{
			get { return (int)category + "_" + offerId; }
		}

		/// <summary>
		/// Read from the customization JSON's "tier" value; products without one use ColorNone.
		/// </summary>
		public StoreConstants.ProductTierOverride productTierOverride
		{
			get
			{
				if (string.IsNullOrEmpty(customization) || !customization.TrimStart().StartsWith("{"))
				{
					return StoreConstants.ProductTierOverride.ColorNone;
				}
				fsData data = fsJsonParser.Parse(customization);
				return (StoreConstants.ProductTierOverride)JSONUtils.ParseInt("tier", data.AsDictionary, (int)StoreConstants.ProductTierOverride.ColorNone);
			}
		}

		public ProductPlayerData GetPlayerData()
		{
			return playerData;
		}

		public bool IsInCategory(StoreConstants.Category category)
		{
			return this.category == category;
		}

		public bool IsInAppPurchse()
		{
			return !string.IsNullOrEmpty(iapId);
		}

		public IAPManager.IAPInformation GetIAPInformation()
		{
			return IsInAppPurchse() ? Store.Instance.iap.GetIAPInformation(iapId) : null;
		}

		/// <summary>
		/// The store's price in cents once it has answered, else the catalog's own value.
		/// </summary>
		public int GetDollarCentPrice()
		{
			IAPManager.IAPInformation info = GetIAPInformation();
			return info != null && info.IsReady() ? info.price : price.currency.value;
		}

		public ProductPrice GetActivePrice()
		{
			return GetActivePrice(purchasedCount);
		}

		/// <summary>
		/// The price of the copy after the given number already bought: from the price list when
		/// there is one (its last entry repeats), else the single price.
		/// </summary>
		public ProductPrice GetActivePrice(int purchased)
		{
			if (priceList != null && priceList.GetSize() > 0)
			{
				int index = purchased < 0 ? 0 : purchased;
				return priceList.GetPrice(index < priceList.GetSize() ? index : priceList.GetSize() - 1);
			}
			return price;
		}

		/// <summary>
		/// The sum of the next amount copies' prices. Example: price list {10, 20, 30} with one
		/// bought gives 50 for two.
		/// </summary>
		public ProductPrice GetActivePriceForAmount(int amount)
		{
			ProductPrice total = GetActivePrice();
			total.currency.value = 0;
			for (int i = 0; i < amount; i++)
			{
				total.currency.value += GetActivePrice(purchasedCount + i).currency.value;
			}
			return total;
		}

		public ItemId GetCurrencyItemId()
		{
			return GetActivePrice().GetCurrencyItemId();
		}

		/// <summary>
		/// Copies left to buy: what the price list has beyond those bought, else up to the
		/// purchase limit; a product without a limit always has one.
		/// </summary>
		public int AvailableAmount
		{
			get
			{
				int left;
				if (priceList != null)
				{
					left = priceList.GetSize() - purchasedCount;
				}
				else if (purchaseLimit == 0)
				{
					left = 1;
				}
				else
				{
					left = purchaseLimit - purchasedCount;
				}
				return left > 0 ? left : 0;
			}
		}

		public bool IsSoldOut()
		{
			return AvailableAmount == 0;
		}

		public void IncrementPurchaseCount(int amount)
		{
			purchasedCount += amount;
			playerData.purchaseCounter += amount;
		}

		/// <summary>
		/// Valid in the catalog and inside its purchase period.
		/// </summary>
		public bool IsAvailable()
		{
			uint now = OnDemandSingletonMonoBehaviour<Online>.Instance.GetTime();
			return valid && (startTime == 0 || startTime <= now) && (endTime == 0 || now < endTime);
		}

		/// <summary>
		/// A product sold at a price that runs out is shown as an offer.
		/// </summary>
		public bool isOffer()
		{
			return GetActivePrice().endTime != 0;
		}

		/// <summary>
		/// The name from the localization when the product's name is a key there, else the name
		/// of what it grants.
		/// </summary>
		public string GetLocalizedName()
		{
			if (!string.IsNullOrEmpty(name) && LocalizationManager.Instance.HasText(name))
			{
				return LocalizationManager.Instance.GetText(name);
			}
			return GetItemLocalization();
		}

		/// <summary>
		/// For tracking: a single card or item gives its id (its name when asName), anything else
		/// the product's name.
		/// </summary>
		public string GetItemIdOrName(bool asName)
		{
			if (!IsPackItem())
			{
				if (cards.Count == 1)
				{
					return asName ? CardConfigs.GetCardById(cards[0].cardId).NameKey : cards[0].cardId.ToString();
				}
				if (items.Count == 1)
				{
					return asName ? items[0].id.ToString() : ((int)items[0].id).ToString();
				}
			}
			return name;
		}
	}
}
