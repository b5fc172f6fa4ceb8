using System.Collections.Generic;
using UnityEngine;

namespace PrivoTro.DragonFire
{
	/// <summary>
	/// The store: its products and catalog, the daily, card pack and avatar shops, offers and
	/// in-app purchases. Buying with a game currency asks the server first and takes the price
	/// from the inventory once it agrees; the outcome is broadcast as "StorePurchased" (the items
	/// received) or "StorePurchaseFailed" (the error).
	/// </summary>
	public class Store : OnDemandSingletonMonoBehaviour<Store>
	{
		/// <summary>
		/// Seconds between retries of categories whose loading failed.
		/// </summary>
		private const float CatalogRetryInterval = 5f;

		public ProductManager products = new ProductManager();
		public CatalogManager catalog = new CatalogManager();
		public DailyShopManager dailyShop = new DailyShopManager();
		public CardPackShopManager cardPackShop = new CardPackShopManager();
		public AvatarShopManager avatarShop = new AvatarShopManager();
		public OfferManager offerManager;
		public IAPManager iap = new IAPManager();

		private float catalogRetryTime;

		protected override bool DestroyOnLoad
		{
			get { return false; }
		}

		protected override void OnAwake()
		{
			offerManager = new OfferManager();
			iap.openIAB = gameObject.AddComponent<OpenIABManager>();
			iap.Init();
		}

		private void Update()
		{
			iap.Update();
			if (Time.realtimeSinceStartup >= catalogRetryTime)
			{
				catalogRetryTime = Time.realtimeSinceStartup + CatalogRetryInterval;
				if (OnDemandSingletonMonoBehaviour<Online>.Instance.onlineSession.HasStarted())
				{
					LoadCategory(StoreConstants.Category.DailyShop);
					LoadCategory(StoreConstants.Category.PVPShop);
					LoadCategory(StoreConstants.Category.Avatar);
				}
				catalog.Update();
			}
		}

		/// <summary>
		/// True when the category is ready; otherwise its loading is started (once) and false is
		/// returned, and "StoreCategoryLoaded" tells when it is.
		/// </summary>
		public bool LoadCategory(StoreConstants.Category category)
		{
			if (catalog.GetCategory(category).IsReady())
			{
				return true;
			}
			catalog.LoadCategory(category);
			return false;
		}

		/// <summary>
		/// A category parsed outside a catalog request (e.g. with the session) counts as loaded.
		/// </summary>
		public void FinishProductQuery(StoreConstants.Category category)
		{
			if (catalog.GetCategory(category).state != CatalogManager.CategoryState.Loading)
			{
				catalog.SetCategoryLoaded(category);
				Messenger<StoreConstants.Category>.Broadcast("StoreCategoryLoaded", category);
			}
		}

		public void QueryInAppPurchases()
		{
			iap.QueryInAppPurchases();
		}

		public void DailyShopUpdate()
		{
			dailyShop.Update();
		}

		public bool HasEnoughCurrency(StoreProduct.ProductPrice price)
		{
			return ClientMetaGame.MetaPlayer.inventory.GetItemAmount(price.GetCurrencyItemId()) >= price.currency.value;
		}

		/// <summary>
		/// Starts buying amount copies. NoError means the request is on its way; a product the
		/// player cannot pay for is refused at once with NotEnoughCurrency.
		/// </summary>
		public RDVService.Error Purchase(StoreProduct product, int amount = 1)
		{
			if (product == null || product.IsSoldOut())
			{
				return RDVService.Error.NotFound;
			}
			if (product.IsInAppPurchse())
			{
				if (!iap.iapReady)
				{
					return RDVService.Error.FeatureNotAvailable;
				}
				iap.Purchase(product);
				return RDVService.Error.NoError;
			}
			if (!HasEnoughCurrency(GetPrice(product, amount)))
			{
				return RDVService.Error.NotEnoughCurrency;
			}
			OnDemandSingletonMonoBehaviour<Online>.Instance.rdvStoreClient.RequestPurchases(OnProductsPurchased, new List<StoreProduct> { product }, false, amount);
			return RDVService.Error.NoError;
		}

		/// <summary>
		/// Buys one of each in one request; in-app products cannot be bought this way. The prices
		/// are added up per currency before asking.
		/// </summary>
		public RDVService.Error Purchase(List<StoreProduct> productList)
		{
			Dictionary<ItemId, int> totals = new Dictionary<ItemId, int>();
			foreach (StoreProduct product in productList)
			{
				if (product == null || product.IsSoldOut() || product.IsInAppPurchse())
				{
					return RDVService.Error.IllegalOperation;
				}
				StoreProduct.ProductPrice price = product.GetActivePrice();
				ItemId currency = price.GetCurrencyItemId();
				totals[currency] = (totals.ContainsKey(currency) ? totals[currency] : 0) + price.currency.value;
			}
			foreach (KeyValuePair<ItemId, int> total in totals)
			{
				if (ClientMetaGame.MetaPlayer.inventory.GetItemAmount(total.Key) < total.Value)
				{
					return RDVService.Error.NotEnoughCurrency;
				}
			}
			OnDemandSingletonMonoBehaviour<Online>.Instance.rdvStoreClient.RequestPurchases(OnProductsPurchased, productList, false, 1);
			return RDVService.Error.NoError;
		}

		/// <summary>
		/// The tutorial's free pack, asked for like any purchase.
		/// </summary>
		public void ClaimTutorialPack(StoreProduct product)
		{
			OnDemandSingletonMonoBehaviour<Online>.Instance.rdvStoreClient.RequestPurchases(OnProductsPurchased, new List<StoreProduct> { product }, true, 1);
		}

		private void OnProductsPurchased(RDVService.Error error, List<StoreProduct> purchased, List<ItemList> receivedItems, int count)
		{
			for (int i = 0; i < purchased.Count; i++)
			{
				ItemList received = error == RDVService.Error.NoError && i < receivedItems.Count ? receivedItems[i] : null;
				OnProductPurchased(error, purchased[i], received, count);
			}
		}

		/// <summary>
		/// The outcome of a purchase, from the store service or from billing. On success a game
		/// currency price is taken from the inventory and the received items are added to it.
		/// </summary>
		public void OnProductPurchased(RDVService.Error error, StoreProduct product, ItemList receivedItems, int count)
		{
			if (error != RDVService.Error.NoError)
			{
				Messenger<RDVService.Error>.Broadcast("StorePurchaseFailed", error);
				return;
			}
			if (!product.IsInAppPurchse())
			{
				UseCurrency(product, count);
			}
			product.IncrementPurchaseCount(count);
			if (receivedItems == null)
			{
				receivedItems = new ItemList();
			}
			receivedItems.AddItemsToInventory(Utilities.GetProductSource(product), 1);
			Messenger<StoreConstants.Category, ItemPile>.Broadcast("PurchaseItemOnStore", product.category, new ItemPile(product.GetCurrencyItemId(), count));
			Messenger<ItemList>.Broadcast("StorePurchased", receivedItems);
		}

		/// <summary>
		/// Takes the price of count copies, at the product's current purchase count, from the
		/// inventory.
		/// </summary>
		public void UseCurrency(StoreProduct product, int count = 1)
		{
			StoreProduct.ProductPrice price = GetPrice(product, count);
			ClientMetaGame.MetaPlayer.inventory.Remove(price.GetCurrencyItemId(), price.currency.value);
		}

		/// <summary>
		/// Tells the player about in-app purchases that were completed after they had given up
		/// waiting, one popup each.
		/// </summary>
		public void CheckRecoveredPurchases()
		{
			IAPManager.PendingPurchase recovered = iap.GetRecoveredPurchase();
			while (recovered != null)
			{
				UserConfirmationPopup.Confirmation confirmation = new UserConfirmationPopup.Confirmation();
				confirmation.Message = string.Format(LocalizationManager.Instance.GetText("DF_SHOP_CONFIRMATION"), recovered.product.GetLocalizedName());
				confirmation.ButtonOneName = LocalizationManager.Instance.GetText("DF_COMMON_OK");
				UIUtils.ShowUserConfirmationPopup(confirmation);
				recovered = iap.GetRecoveredPurchase();
			}
		}

		/// <summary>
		/// The text shown when the player lacks the product's currency.
		/// </summary>
		public static string GetNotEnoughCurrencyForProductMessage(StoreProduct product)
		{
			switch (product.GetCurrencyItemId())
			{
				case ItemId.SoftCurrency:
					return LocalizationManager.Instance.GetText("DF_SHOP_NOT_ENOUGH_SOFT_CURRENCY_TEXT");
				case ItemId.HardCurrency:
					return LocalizationManager.Instance.GetText("DF_SHOP_NOT_ENOUGH_HARD_CURRENCY_TEXT");
				case ItemId.PVPCurrency:
					return LocalizationManager.Instance.GetText("DF_SHOP_NOT_ENOUGH_PVP_CURRENCY_TEXT");
				default:
					return LocalizationManager.Instance.GetText("DF_PURCHASE_NOT_ENOUGH_CURRENCY");
			}
		}

		private static StoreProduct.ProductPrice GetPrice(StoreProduct product, int count)
		{
			return count == 1 ? product.GetActivePrice() : product.GetActivePriceForAmount(count);
		}
	}
}
