using System.Collections.Generic;

namespace PrivoTro.DragonFire
{
	/// <summary>
	/// The store's products by offerId, the price lists of each category and the player's
	/// per-offer data. An offer belongs to the category it was last parsed in.
	/// </summary>
	public class ProductManager
	{
		private Dictionary<uint, StoreProduct> products = new Dictionary<uint, StoreProduct>();
		private Dictionary<StoreConstants.Category, Dictionary<int, PriceList>> priceLists = new Dictionary<StoreConstants.Category, Dictionary<int, PriceList>>();
		private Dictionary<uint, ProductPlayerData> playerData = new Dictionary<uint, ProductPlayerData>();

		public Dictionary<uint, StoreProduct> GetProducts()
		{
			return products;
		}

		/// <summary>
		/// Returns the product already kept for the offer, moved to this category with its
		/// contents emptied for the catalog to fill again, or a new one.
		/// </summary>
		public StoreProduct AddProduct(uint offerId, StoreConstants.Category category)
		{
			StoreProduct product;
			if (!products.TryGetValue(offerId, out product))
			{
				product = new StoreProduct();
				product.offerId = offerId;
				products.Add(offerId, product);
			}
			product.Reset();
			product.category = category;
			return product;
		}

		/// <summary>
		/// The valid products of the category in catalog order.
		/// </summary>
		public List<StoreProduct> GetProductsByCategory(StoreConstants.Category category)
		{
			List<StoreProduct> result = new List<StoreProduct>();
			foreach (StoreProduct product in products.Values)
			{
				if (product.valid && product.IsInCategory(category))
				{
					result.Add(product);
				}
			}
			result.Sort((a, b) => a.slot.CompareTo(b.slot));
			return result;
		}

		public StoreProduct GetProductByName(string name)
		{
			foreach (StoreProduct product in products.Values)
			{
				if (product.valid && product.name == name)
				{
					return product;
				}
			}
			return null;
		}

		public StoreProduct GetProductByIAPIdentifier(string iapId)
		{
			foreach (StoreProduct product in products.Values)
			{
				if (product.valid && product.iapId == iapId)
				{
					return product;
				}
			}
			return null;
		}

		public void InvalidateProductsInCategory(StoreConstants.Category category)
		{
			foreach (StoreProduct product in products.Values)
			{
				if (product.IsInCategory(category))
				{
					product.valid = false;
				}
			}
		}

		public void ClearInvalidProducts(StoreConstants.Category category)
		{
			List<uint> invalid = new List<uint>();
			foreach (StoreProduct product in products.Values)
			{
				if (!product.valid && product.IsInCategory(category))
				{
					invalid.Add(product.offerId);
				}
			}
			foreach (uint offerId in invalid)
			{
				products.Remove(offerId);
			}
		}

		/// <summary>
		/// Get-or-create, so an offer may name a list the same response fills later.
		/// </summary>
		public PriceList GetPriceList(int id, StoreConstants.Category category)
		{
			Dictionary<int, PriceList> lists;
			if (!priceLists.TryGetValue(category, out lists))
			{
				lists = new Dictionary<int, PriceList>();
				priceLists.Add(category, lists);
			}
			PriceList list;
			if (!lists.TryGetValue(id, out list))
			{
				list = new PriceList();
				lists.Add(id, list);
			}
			return list;
		}

		public bool HasProductPlayerData(uint offerId)
		{
			return playerData.ContainsKey(offerId);
		}

		/// <summary>
		/// Get-or-create.
		/// </summary>
		public ProductPlayerData GetProductPlayerData(uint offerId)
		{
			ProductPlayerData data;
			if (!playerData.TryGetValue(offerId, out data))
			{
				data = new ProductPlayerData();
				playerData.Add(offerId, data);
			}
			return data;
		}
	}
}
