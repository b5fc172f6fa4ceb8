using PrivoTro.DragonFire;
using UnityEngine;
using UnityEngine.UI;

namespace DragonFireHost
{
	public static partial class Scenes
	{
		private static void RegisterStore()
		{
			EngineHost.RegisterScene("DailyShopScene", BuildDailyShopScene);
			EngineHost.RegisterScene("CardPackStoreScene", BuildCardPackStoreScene);
			EngineHost.RegisterAsset("CardPackStoreRow", BuildCardPackStoreRow);
		}

		/// <summary>
		/// The village's shop: the top bar, the daily offers and the button on to the card pack
		/// store.
		/// </summary>
		private static void BuildDailyShopScene()
		{
			EventSystemObject();
			GameObject canvas = Canvas("DailyShopScene");
			DailyShopUIMenuState state = canvas.AddComponent<DailyShopUIMenuState>();
			state.id = "DailyShopState";
			canvas.AddComponent<TopMenuConfig>().topMenu = BuildTopMenu(canvas);
			DailyShop shop = Child<DailyShop>(canvas, "DailyShop");
			shop.menuState = state;
			Serialized(shop, "itemList", Child(shop.gameObject, "ItemList").transform);
			Serialized(shop, "itemPrefab", Resources.Load<GameObject>("UI/DailyShopItem").GetComponent<DailyShopItem>());
			state.packShopButton = GameButton(canvas, "CardPackStoreButton", shop.OpenPackStore);
		}

		/// <summary>
		/// The card pack store over the shop: a row for each of its categories (packs, coins,
		/// cash) in a scroll view, shown once the three are loaded, and the button back.
		/// </summary>
		private static void BuildCardPackStoreScene()
		{
			EventSystemObject();
			GameObject canvas = Canvas("CardPackStoreScene");
			CardPackStoreHandler store = canvas.AddComponent<CardPackStoreHandler>();
			store.id = "CardPackStoreScene";
			canvas.AddComponent<TopMenuConfig>().topMenu = BuildTopMenu(canvas);
			ScrollRect scroll = Child<ScrollRect>(canvas, "Rows");
			scroll.viewport = (RectTransform)scroll.transform;
			scroll.content = (RectTransform)Child(scroll.gameObject, "Content").transform;
			store.cardRowsRoot = scroll.content;
			store.scroller = scroll.gameObject.AddComponent<ScrollRectTool>();
			store.loadingRoot = (RectTransform)Child(canvas, "Loading").transform;
			GameButton(canvas, "StoreBackButton", store.HandleBack);
		}

		/// <summary>
		/// A row of the card pack store: its name and its tiles, a pack tile for packs and a
		/// card tile for coins and cash.
		/// </summary>
		private static GameObject BuildCardPackStoreRow()
		{
			GameObject go = new GameObject("CardPackStoreRow", typeof(RectTransform));
			CardPackStoreRow row = go.AddComponent<CardPackStoreRow>();
			row.rowName = Child<DragonFireText>(go, "RowName");
			row.itemsRoot = (RectTransform)Child(go, "Items").transform;
			CardPackStorePack pack = StoreTile<CardPackStorePack>("CardPackStorePack");
			pack.productName = Child<DragonFireText>(pack.gameObject, "ProductName");
			CardPackStoreCard card = StoreTile<CardPackStoreCard>("CardPackStoreCard");
			row.productMappings = new[]
			{
				new CardPackStoreRow.StoreProductMapping { category = StoreConstants.Category.CardPacks, productTemplate = pack },
				new CardPackStoreRow.StoreProductMapping { category = StoreConstants.Category.SoftCurrency, productTemplate = card },
				new CardPackStoreRow.StoreProductMapping { category = StoreConstants.Category.HardCurrency, productTemplate = card },
			};
			return go;
		}

		/// <summary>
		/// A store tile: its picture, description and price button.
		/// </summary>
		private static T StoreTile<T>(string name) where T : CardPackStoreProduct
		{
			GameObject go = new GameObject(name, typeof(RectTransform));
			T tile = go.AddComponent<T>();
			tile.productImage = Child<Image>(go, "ProductImage");
			tile.productDescription = Child<DragonFireText>(go, "ProductDescription");
			tile.priceObj = Child<ProductPriceComponent>(go, "Price");
			tile.priceObj.coinButton = PriceButton(tile.priceObj.gameObject, "CoinPriceButton");
			tile.priceObj.hardCurrencyButton = PriceButton(tile.priceObj.gameObject, "CashPriceButton");
			tile.priceObj.iapButton = PriceButton(tile.priceObj.gameObject, "InAppPriceButton");
			go.AddComponent<BuyOnPriceClick>().tile = tile;
			return tile;
		}

		/// <summary>
		/// The tile's price component, on its click, buys the tile's product: the call the
		/// inspector sets, so that each copy of the tile buys its own.
		/// </summary>
		public class BuyOnPriceClick : MonoBehaviour
		{
			public CardPackStoreProduct tile;

			private void Awake()
			{
				tile.priceObj.OnButtonClicked.AddListener(() => tile.Buy());
			}
		}
	}
}
