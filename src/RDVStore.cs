/*
 * Talks to the "store" service: it fetches catalogs, checks an offer's revision, buys offers with
 * in-game currency, submits and polls in-app purchase receipts, and reports shown popups. Each
 * public Request method builds a URL and sometimes a JSON body, packs the caller's callback and
 * context into a small request object, and passes both to Online.Instance.request. The matching
 * private handler casts that object back, reads the JSON response through fsData, and calls the
 * callback if it is set. Catalog parsing rebuilds the products of one category in Store.Instance.
 * ParseItemListData turns reward blobs of items, cards, gear, currency and card packs into
 * ItemList objects.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

using FullSerializer;

using OnePF;

namespace PrivoTro.DragonFire
{
	public class RDVStore : RDVService
	{
		/// <summary>
		/// Receives the error and the category that was asked for; the parsed catalog itself is
		/// stored in Store.Instance, not passed here.
		/// </summary>
		public delegate void OnCategoryDelegate ( RDVService.Error error, StoreConstants.Category category );
		public delegate void OnProducValidatedDelegate ( RDVService.Error error, StoreProduct product );
		/// <summary>
		/// count is the purchase multiplier sent with the request, handed back so the caller can
		/// match the granted items to the order.
		/// </summary>
		public delegate void OnProductsPurchasedDelegate ( RDVService.Error error, List<StoreProduct> products, List<ItemList> receivedItems, int count );
		/// <summary>
		/// receiptId is 0 whenever the server call failed or returned no body.
		/// </summary>
		public delegate void OnProductPurchasedIAPDelegate ( RDVService.Error error, StoreProduct product, uint receiptId, Purchase purchase = null );
		/// <summary>
		/// status carries a StoreConstants.IAPPurchaseStatus cast to int, and receivedItems may be
		/// null.
		/// </summary>
		public delegate void OnProductStatusIAPDelegate ( RDVService.Error error, uint receiptId, int status, ItemList receivedItems );

		// Wrap extra data to be passed through processing chain
		class RDVStorePurchaseRequest
		{
			/// <summary>
			/// Only invoked if not null, so fire-and-forget purchases may leave it unset.
			/// </summary>
			public OnProductsPurchasedDelegate callback;
			public List<StoreProduct> products = new List<StoreProduct>();
			public int count = 1;
		}

		/// <summary>
		/// Keeps the product and platform Purchase so OnProductPurchasedIAP can return them with
		/// the server's receipt id.
		/// </summary>
		class RDVStorePurchaseIAPRequest
		{
			public OnProductPurchasedIAPDelegate callback;
			public StoreProduct product;
			public Purchase purchase;
		}

		/// <summary>
		/// Holds the receipt id so OnProductStatusIAP can report which receipt the status belongs
		/// to.
		/// </summary>
		class RDVStoreStatusIAPRequest
		{
			public OnProductStatusIAPDelegate callback;
			public uint receiptId;
		}

		/// <summary>
		/// Keeps the product so OnOfferDetalisReceived can compare its local revision with the
		/// server's.
		/// </summary>
		class RDVStoreProductValidationRequest
		{
			public OnProducValidatedDelegate callback;
			public StoreProduct product;
		}
		
		/// <summary>
		/// Keeps the category so both ParseStoreDelegate and the callback know which category the
		/// response fills.
		/// </summary>
		class RDVStoreCatalogRequest
		{
			public OnCategoryDelegate callback;
			public StoreConstants.Category category;
		}

		/// <summary>
		/// Registers under the service name "store"; every URL below is built from GetServiceURL().
		/// </summary>
		public RDVStore ( ) : base ( "store" ) { }

		public void RequestCategory ( OnCategoryDelegate callback, StoreConstants.Category category )
		{
			// The category enum goes into the path as its integer value, so a category whose value
			// is 3 requests ".../catalogs/3".
			string url = GetServiceURL ( ) + "/catalogs/" + (int) category;
			RDVStoreCatalogRequest requestData = new RDVStoreCatalogRequest ( );
			requestData.callback = callback;
			requestData.category = category;
			Online.Instance.request.RunServiceRequestRDV ( OnlineRequestManager.CreateVallaraGETRequest ( url, true ), OnCategoryReceived, requestData, true );
		}

		void OnCategoryReceived ( UnityWebRequest request, object requestData )
		{
			// The base parser is given ParseStoreDelegate and this same requestData, so catalog
			// parsing uses the stored category; the callback runs afterwards with whatever error
			// came back.
			RDVService.Error error = ParseResponseWithData ( request, requestData, ParseStoreDelegate );
			RDVStoreCatalogRequest originalRequestData = (RDVStoreCatalogRequest) requestData;
			if ( originalRequestData.callback != null ) originalRequestData.callback ( error, originalRequestData.category );
		}

		public void RequestValidateProduct ( OnProducValidatedDelegate callback, StoreConstants.Category category, StoreProduct product )
		{
			// The request targets the single offer by id; only its revision is checked in the
			// response.
			string url = GetServiceURL ( ) + "/offers/" + (int) product.offerId;
			RDVStoreProductValidationRequest requestData = new RDVStoreProductValidationRequest ( );
			requestData.callback = callback;
			requestData.product = product;
			Online.Instance.request.RunWebRequestRDV(OnlineRequestManager.CreateVallaraGETRequest(url, true), OnOfferDetalisReceived, requestData, false);
		}

		void OnOfferDetalisReceived ( UnityWebRequest request, object requestData )
		{
			// The error starts as the transport or service status. It changes only when the nested
			// revision differs.
			RDVService.Error error = RDVService.GetServiceErrorFromResponse ( request );
			RDVStoreProductValidationRequest originalRequestData = (RDVStoreProductValidationRequest) requestData;
			if ( error == RDVService.Error.NoError )
			{
				Dictionary<string, fsData> root = ParseAsDictionary ( request.downloadHandler.text );
				// The revision sits at response["offer"]["offer"]. If either level is missing the
				// check is skipped and NoError is reported.
				if (root.ContainsKey("offer"))
				{
					Dictionary<string, fsData> store = root["offer"].AsDictionary;
					if (store.ContainsKey("offer"))
					{
						Dictionary<string, fsData> offer = store["offer"].AsDictionary;
						// A missing remote revision reads as -1, so it counts as a mismatch unless
						// the local revision is also -1.
						int revision = JSONUtils.ParseInt("revision", offer, -1);
						// For example, local revision 4 and remote revision 5 turn a successful
						// response into Error.InvalidData, which tells the caller the cached offer
						// is stale.
						if(revision != originalRequestData.product.revision) error = Error.InvalidData;
						Debug.Log ( "Local revision: " + originalRequestData.product.revision + " Remote revision: " + revision );
					}
				}
			}
			if ( originalRequestData.callback != null ) originalRequestData.callback ( error, originalRequestData.product );
		}

		/// <summary>
		/// Sends every product in one POST body of the form {"offers":[{currency_code, price,
		/// offer_id, revision, purchased, count}, ...]}. The same count applies to each product,
		/// and retry is passed to the request manager.
		/// </summary>
		public void RequestPurchases ( OnProductsPurchasedDelegate callback, List<StoreProduct> products, bool retry = false, int count = 1 )
		{
			string url = GetServiceURL ( ) + "/purchases";
			RDVStorePurchaseRequest requestData = new RDVStorePurchaseRequest ( );
			requestData.callback = callback;
			requestData.products = products;
			requestData.count = count;
			fsData dataList = fsData.CreateList ( );
			foreach ( StoreProduct product in products )
			{
				fsData offerRequest = fsData.CreateDictionary ( );
				// currency_id is deprecated, not needed. Purchase with the currency code the client has stored, i.e. the currency that the price is localized to.
				offerRequest.AsDictionary.Add ( "currency_code", new fsData ( product.GetActivePrice ( ).currency.code ) );
				// A single unit uses the plain active price. Larger counts ask the product for the
				// price of that amount, which may differ from count times the unit price.
				if ( count == 1 ) offerRequest.AsDictionary.Add ( "price", new fsData ( product.GetActivePrice ( ).currency.value ) );
				else offerRequest.AsDictionary.Add ( "price", new fsData ( product.GetActivePriceForAmount ( count ).currency.value ) );
				offerRequest.AsDictionary.Add ( "offer_id", new fsData ( product.offerId ) );
				offerRequest.AsDictionary.Add ( "revision", new fsData ( product.revision ) );
				// The client's own purchase count is sent along with offer_id and revision, giving
				// the server the state the client priced against.
				offerRequest.AsDictionary.Add ( "purchased", new fsData ( product.purchasedCount ) );
				offerRequest.AsDictionary.Add ( "count", new fsData ( count ) );
				dataList.AsList.Add ( offerRequest );
			}
			fsData dataRoot = fsData.CreateDictionary ( );
			dataRoot.AsDictionary.Add ( "offers", dataList );
			string json = fsJsonPrinter.CompressedJson ( dataRoot );
			Debug.Log ( "purchase: " + json );
			Online.Instance.request.RunServiceRequestRDV ( OnlineRequestManager.CreateVallaraPOSTRequest ( url, true, json ), OnProductsPurchased, requestData, retry );
		}

		/// <summary>
		/// Builds one ItemList per entry of the response array, in response order. On error the
		/// callback gets an empty list, and entries without player_data add null.
		/// </summary>
		void OnProductsPurchased ( UnityWebRequest request, object requestData )
		{
			RDVService.Error error = RDVService.GetServiceErrorFromResponse ( request );
			RDVStorePurchaseRequest originalRequestData = (RDVStorePurchaseRequest) requestData;
			List<ItemList> receivedItems = new List<ItemList> ( );
			if ( error == RDVService.Error.NoError )
			{
				// The purchase response is a top-level JSON array, unlike the other endpoints,
				// which return objects.
				List<fsData> offers = ParseAsList ( request.downloadHandler.text );
				if ( offers != null )
				{
					foreach ( fsData offer in offers )
					{
						ItemList product = null;
						product = ParseReceivedItemList ( offer.AsDictionary );
						receivedItems.Add ( product );
					}
				}
			}
			if ( originalRequestData.callback != null ) originalRequestData.callback ( error, originalRequestData.products, receivedItems, originalRequestData.count );
		}

		/// <summary>
		/// Returns the OnlineError from starting the request right away; the server result arrives
		/// later through OnProductPurchasedIAP. No retry is requested.
		/// </summary>
		public OnlineError RequestPurchaseIAP ( OnProductPurchasedIAPDelegate callback, StoreProduct product, string receipt, Purchase purchase )
		{
			string url = GetServiceURL ( ) + "/iap/purchases";
			RDVStorePurchaseIAPRequest requestData = new RDVStorePurchaseIAPRequest ( );
			requestData.callback = callback;
			requestData.product = product;
			requestData.purchase = purchase;
			fsData root = fsData.CreateDictionary ( );
			// Store id 1 identifies the Google Play store entry; ParseCatalog matches IAP prices
			// against the same value.
			int googlePlayForPackageVariantSupportStore = 1;
			root.AsDictionary.Add ( "store_id", new fsData ( googlePlayForPackageVariantSupportStore ) );
			root.AsDictionary.Add ( "offer_id", new fsData ( product.offerId ) );
			// The raw platform receipt is sent unchanged for server-side validation.
			root.AsDictionary.Add ( "receipt_data", new fsData ( receipt ) );
			root.AsDictionary.Add ( "revision", new fsData ( product.revision ) );
			string data = fsJsonPrinter.CompressedJson ( root );
			OnlineError error = Online.Instance.request.RunWebRequestRDV ( OnlineRequestManager.CreateVallaraPOSTRequest ( url, true, data ), OnProductPurchasedIAP, requestData, false );
			return error;
		}

		void OnProductPurchasedIAP ( UnityWebRequest request, object requestData )
		{
			RDVService.Error error = RDVService.GetServiceErrorFromResponse ( request );
			RDVStorePurchaseIAPRequest originalRequestData = (RDVStorePurchaseIAPRequest) requestData;
			uint receiptId = 0;
			if ( error == RDVService.Error.NoError )
			{
				Dictionary<string, fsData> data = ParseAsDictionary ( request.downloadHandler.text );
				if ( data != null )
				{
					// The receipt id comes back as a 64-bit number and is narrowed to uint; the
					// caller uses it with RequestStatusIAP.
					receiptId = (uint) data["receipt_id"].AsInt64;
				}
			}
			if ( originalRequestData.callback != null ) originalRequestData.callback ( error, originalRequestData.product, receiptId, originalRequestData.purchase );
		}

		/// <summary>
		/// Polls the validation state of a receipt returned by RequestPurchaseIAP or queued from
		/// pending_iap in ParsePlayerStoreData.
		/// </summary>
		public void RequestStatusIAP ( OnProductStatusIAPDelegate callback, uint receiptId )
		{
			string url = GetServiceURL ( ) + "/iap/status/" + receiptId;
			RDVStoreStatusIAPRequest requestData = new RDVStoreStatusIAPRequest ( );
			requestData.callback = callback;
			requestData.receiptId = receiptId;
			Online.Instance.request.RunServiceRequestRDV ( OnlineRequestManager.CreateVallaraGETRequest ( url, true ), OnProductStatusIAP, requestData, false );
		}

		void OnProductStatusIAP ( UnityWebRequest request, object requestData )
		{
			RDVService.Error error = RDVService.GetServiceErrorFromResponse ( request );
			RDVStoreStatusIAPRequest originalRequestData = (RDVStoreStatusIAPRequest) requestData;
			// Defaults to Validating, so a failed poll reads as still pending rather than as a
			// final state.
			StoreConstants.IAPPurchaseStatus status = StoreConstants.IAPPurchaseStatus.Validating;
			ItemList receivedItems = null;
			if ( error == RDVService.Error.NoError )
			{
				Dictionary<string, fsData> data = ParseAsDictionary ( request.downloadHandler.text );
				if ( data != null )
				{
					status = (StoreConstants.IAPPurchaseStatus) data["status"].AsInt64;
					// Items are parsed from the same object as status; they stay null when
					// player_data is absent.
					receivedItems = ParseReceivedItemList ( data );
				}
			}
			if ( originalRequestData.callback != null ) originalRequestData.callback ( error, originalRequestData.receiptId, (int) status, receivedItems );
		}

		/// <summary>
		/// Tells the server an offer's popup was shown. The raw callback is passed as requestData
		/// to DefaultResponseHandler, and retry is enabled.
		/// </summary>
		public void RequestPopupDisplayed ( CallBackDelegate callback, uint offerId )
		{
			string url = GetServiceURL ( ) + "/popup";
			// The body is built by concatenation; an offerId of 42 gives {"offer_id":42}.
			string data = "{\"offer_id\":" + offerId + "}";
			Online.Instance.request.RunServiceRequestRDV ( OnlineRequestManager.CreateVallaraPOSTRequest ( url, true, data ), DefaultResponseHandler, callback, true );
		}

		/// <summary>
		/// Returns null unless "player_data" is present and non-null. Callers therefore get null,
		/// not an empty list, when nothing was granted.
		/// </summary>
		ItemList ParseReceivedItemList ( Dictionary<string, fsData> dict )
		{
			ItemList itemList = null;
			if ( JSONUtils.ContainsNotNull ( "player_data", dict ) )
			{
				// handle player data received
				itemList = new ItemList ( );
				ParseItemListData ( dict["player_data"].AsDictionary, itemList );
			}
			return itemList;
		}

		/// <summary>
		/// Matches the parse-callback shape that ParseResponseWithData expects, and recovers the
		/// category from the request object.
		/// </summary>
		void ParseStoreDelegate ( Dictionary<string, fsData> root, object requestData )
		{
			RDVStoreCatalogRequest request = (RDVStoreCatalogRequest) requestData;
			ParseStore ( root, request.category );
		}

		/// <summary>
		/// Appends the player_data inventory through rdvInventoryClient instead of replacing it.
		/// Data that is not a dictionary is ignored.
		/// </summary>
		void ParsePurchaseResponse ( Dictionary<string, fsData> dict )
		{
			if ( JSONUtils.ContainsNotNull ( "player_data", dict ) && dict["player_data"].IsDictionary )
			{
				Dictionary<string, fsData> player_data = dict["player_data"].AsDictionary;
				Online.Instance.rdvInventoryClient.ParseInventory ( player_data, DataParseMode.Append );
			}
		}

		/// <summary>
		/// Products are marked invalid first, and the parse marks each one it sees as valid.
		/// Products missing from the response are then cleared. Without a "store" key nothing
		/// changes and FinishProductQuery is not called.
		/// </summary>
		public void ParseStore ( Dictionary<string, fsData> root, StoreConstants.Category category )
		{
			if ( JSONUtils.ContainsNotNull ( "store", root ) )
			{
				// Set all products as invalid
				Store.Instance.products.InvalidateProductsInCategory ( category );

				// Parse response
				ParseCatalog ( root["store"].AsDictionary, category );
				// The daily shop section is read from the same "store" object as the catalog.
				ParseDailyShop ( root["store"].AsDictionary, category );

				// Clear invalid products
				Store.Instance.products.ClearInvalidProducts ( category );

				// Store finished product query
				Store.Instance.FinishProductQuery ( category );
			}
		}

		/// <summary>
		/// Sets the expiry of the daily shop state that matches this category.
		/// </summary>
		void ParseDailyShop ( Dictionary<string, fsData> store, StoreConstants.Category category )
		{
			if ( JSONUtils.ContainsNotNull ( "daily_shop", store ) )
			{
				Dictionary<string, fsData> dailyShop = store["daily_shop"].AsDictionary;
				DailyShopManager.ShopState shopState = Store.Instance.dailyShop.GetShopState ( DailyShopManager.GetShopTypeByCategory ( category ) );
				shopState.itemsValidUntil = (uint) JSONUtils.ParseLong ( "valid_until", dailyShop );
			}
		}

		/// <summary>
		/// Price lists are parsed before offers so that price_category_id lookups below find lists
		/// that are already filled. Every entry that has an "offer" becomes or updates a product in
		/// this category.
		/// </summary>
		public void ParseCatalog ( Dictionary<string, fsData> store, StoreConstants.Category category )
		{
			// Parse price lists
			if ( JSONUtils.ContainsNotNull ( "price_lists", store ) )
			{
				// Each referenced price list is reset and refilled.
				ParsePriceLists ( store["price_lists"].AsList, category ); ;
			}

			// Parse available offers
			if ( JSONUtils.ContainsNotNull ( "catalog", store ) )
			{
				List<fsData> catalog = store["catalog"].AsList;
				// Only entries that contain an offer advance the slot. Skipped entries leave no
				// gap, so slots number the products that were added in order.
				int slotCounter = 0;
				foreach ( fsData offerListItem in catalog )
				{
					Dictionary<string, fsData> offerListDict = offerListItem.AsDictionary;
					if ( !JSONUtils.ContainsNotNull ( "offer", offerListDict ) ) continue;
					Dictionary<string, fsData> offerData = offerListDict["offer"].AsDictionary;
					uint offerId = (uint) JSONUtils.ParseLong ( "id", offerData );
					// AddProduct returns the product to fill in, and setting valid keeps it from
					// being cleared by ClearInvalidProducts.
					StoreProduct product = Store.Instance.products.AddProduct ( offerId, category );
					product.valid = true;

					if ( JSONUtils.ContainsNotNull ( "price", offerData ) )
					{
						List<fsData> priceList = offerData["price"].AsList;
						// Each price entry overwrites product.price, so the last entry in the list
						// is the one kept.
						foreach ( fsData priceListItem in priceList )
						{
							StoreProduct.ProductPrice price = new StoreProduct.ProductPrice ( );
							Dictionary<string, fsData> priceData = priceListItem.AsDictionary;
							price.currency.value = JSONUtils.ParseInt ( "value", priceData );
							price.startTime = (uint) JSONUtils.ParseLong ( "valid_from", priceData );
							price.endTime = (uint) JSONUtils.ParseLong ( "valid_until", priceData );
							price.currency.code = JSONUtils.ParseString ( "code", priceData ); // pick the activated currency
							product.price = price;
						}
					}

					// Handle IAP data
					if ( offerData.ContainsKey ( "iap" ) )
					{
						Dictionary<string, fsData> iapData = offerData["iap"].AsDictionary;
						product.iapId = JSONUtils.ParseString ( "id", iapData );
						// prices: list of price
						if ( iapData.ContainsKey ( "prices" ) )
						{
							List<fsData> prices = iapData["prices"].AsList;
							foreach ( fsData price in prices )
							{
								int googlePlayForPackageVariantSupportStore = 1;
								// The -1 default keeps entries without a store id from matching
								// store 1. Only store 1 prices are applied, and the last match
								// wins.
								if ( JSONUtils.ParseInt ( "store", price.AsDictionary, -1 ) == googlePlayForPackageVariantSupportStore )
								{
									// Check store blob
									StoreProduct.ProductPrice iapPrice = new StoreProduct.ProductPrice ( );
									iapPrice.currency.value = JSONUtils.ParseInt ( "price", price.AsDictionary );
									// IAP prices are always labelled USD, whatever currency the
									// server means.
									iapPrice.currency.code = "USD";
									product.price = iapPrice;
								}
							}
						}
						product.IsConsumable = true;
					}
					
					// Price list
					if ( JSONUtils.ContainsNotNull ( "price_category_id", offerData ) )
					{
						int priceListId = JSONUtils.ParseInt ( "price_category_id", offerData, -1 );
						// A missing or null price_category_id leaves the product's current
						// priceList unchanged.
						product.priceList = Store.Instance.products.GetPriceList ( priceListId, category );
					}

					// Purchase time
					if ( JSONUtils.ContainsNotNull ( "time", offerListDict ) )
					{
						Dictionary<string, fsData> valid_period = offerListDict["time"].AsDictionary;
						// Purchase windows come from the catalog entry, not from the offer object.
						product.startTime = (uint) JSONUtils.ParseLong ( "valid_from", valid_period );
						product.endTime = (uint) JSONUtils.ParseLong ( "valid_until", valid_period );
					}

					// Parse instant purchase items
					if ( JSONUtils.ContainsNotNull ( "player_data", offerListDict ) )
					{
						Dictionary<string, fsData> playerData = offerListDict["player_data"].AsDictionary;
						// The StoreProduct itself is passed as the ItemList to fill with the items
						// an instant purchase grants.
						ParseItemListData ( playerData, product );
					}

					product.name = JSONUtils.ParseString ( "name", offerListDict );
					product.priority = JSONUtils.ParseInt ( "priority", offerData, 0 );

					// Extra information
					product.subCategory = (StoreConstants.SubCategory) JSONUtils.ParseInt ( "subcategory", offerListDict );
					// The slot records the product's position among the valid catalog entries.
					product.slot = slotCounter;

					// player cards
					if ( Store.Instance.products.HasProductPlayerData ( offerId ) )
					{
						ProductPlayerData pd = Store.Instance.products.GetProductPlayerData ( offerId );
						product.GetPlayerData ( ).popupTime = pd.popupTime;
						product.GetPlayerData ( ).purchaseCounter = pd.purchaseCounter;
					}

					// Falls back to the current value, so a response without "purchased" keeps the
					// known count.
					product.purchasedCount = JSONUtils.ParseInt ( "purchased", offerListDict, product.purchasedCount );

					product.revision = JSONUtils.ParseInt ( "revision", offerData, 0 );
					product.customization = JSONUtils.ParseString ( "customization", offerData, string.Empty );
					product.popUpFrequency = JSONUtils.ParseInt ( "pop_up_frequency", offerData, 0 );
					// Defaults to one purchase when the server sends no limit.
					product.purchaseLimit = JSONUtils.ParseInt ( "purchase_limit", offerData, 1 );

					if ( JSONUtils.ContainsNotNull ( "conditions", offerData ) )
					{
						product.conditions = ConditionChecker.Instance.FromJSON ( offerData["conditions"] );
					}

					slotCounter++;
				}
			}

			// Query IAPs from the googleplay store
			Store.Instance.QueryInAppPurchases ( );
		}

		/// <summary>
		/// Adds to itemList without clearing it first. The parsed sections are items, cards, gear,
		/// balance and card_packs, in that order.
		/// </summary>
		public void ParseItemListData ( Dictionary<string, fsData> data, ItemList itemList )
		{
			if ( JSONUtils.ContainsNotNull ( "items", data ) )
			{
				List<fsData> items = data["items"].AsList;
				// Items come as a flat list of id and quantity pairs. [5, 10, 7, 0] gives one pile
				// of item 5 × 10, and item 7 is dropped because its quantity is 0.
				for ( int i = 0; i < items.Count; i += 2 )
				{
					ItemId itemId = (ItemId) items[i].AsInt64;
					int quantity = (int) items[i + 1].AsInt64;
					if ( quantity > 0 ) itemList.items.Add ( new ItemPile ( itemId, quantity ) );
				}
			}
			if ( JSONUtils.ContainsNotNull ( "cards", data ) )
			{
				// Raw list from the server
				List<fsData> cards = data["cards"].AsList;

				// Packed dictionary of data, card can appear many times
				Dictionary<int, int> packedCards = new Dictionary<int, int> ( );

				// Pack all data
				foreach ( fsData card in cards )
				{
					Dictionary<string, fsData> cardData = card.AsDictionary;
					// Reads "card_id" and falls back to "id". Ids that are not cards are skipped.
					int cardId = JSONUtils.ParseInt ( "card_id", cardData, (int) JSONUtils.ParseInt ( "id", cardData ) ); // support for "id"
					if ( !CardConfigs.IsCard ( (ItemId) cardId ) ) continue;
					// A card entry without quantity counts as one.
					int count = JSONUtils.ParseInt ( "quantity", cardData, 1 );

					// Repeated ids are summed: entries {card 12, qty 1} and {card 12, qty 3}
					// become one CardPile of 12 × 4.
					if ( !packedCards.ContainsKey ( cardId ) ) packedCards.Add ( cardId, count );
					else packedCards[cardId] += count;
				}

				// Transfer packed data to readable list
				foreach (var thisItemOrder in packedCards)
				{
					itemList.cards.Add (new ItemList.CardPile (thisItemOrder.Key, thisItemOrder.Value));
				}
			}
			if ( JSONUtils.ContainsNotNull ( "gear", data ) )
			{
				List<fsData> listGear = data["gear"].AsList;
				foreach ( fsData gearData in listGear )
				{
					Dictionary<string, fsData> itemData = gearData.AsDictionary;
					ItemId itemId = (ItemId) JSONUtils.ParseInt ( "id", itemData );
					// Only known equippable ids other than None are kept, each as a single item.
					if ( HeroEquippableItemConfigs.Items.ContainsKey ( itemId ) && itemId != ItemId.None )
					{
						// item itemId, amount == 1
						itemList.items.Add ( new ItemPile ( itemId, 1 ) );
					}
				}
			}
			if ( JSONUtils.ContainsNotNull ( "balance", data ) )
			{
				List<fsData> balance = data["balance"].AsList;
				foreach ( fsData balanceData in balance )
				{
					Dictionary<string, fsData> currecySlot = balanceData.AsDictionary;
					string code = JSONUtils.ParseString ( "code", currecySlot );
					int value = JSONUtils.ParseInt ( "value", currecySlot );
					// Currency codes are mapped to item ids. Values are added as they come, with
					// no check for zero or negative amounts.
					ItemId id = OnlineConstants.CurrencyCodeToItemID ( code );
					itemList.items.Add ( new ItemPile ( id, value ) );
				}
			}
			if ( JSONUtils.ContainsNotNull ( "card_packs", data ) )
			{
				List<fsData> cardPacks = data["card_packs"].AsList;
				foreach ( fsData cardPackData in cardPacks)
				{
					Dictionary<string, fsData> cardPackDict = cardPackData.AsDictionary;
					ItemList cardPackItemList = new ItemList();
					// Each pack is parsed recursively into its own ItemList, so packs keep their
					// contents separate from the outer list.
					ParseItemListData ( cardPackDict, cardPackItemList );
					itemList.cardPacks.Add ( cardPackItemList );
				}
			}
		}

		/// <summary>
		/// For each server price list in this category, the existing list is reset and then filled
		/// with its prices in the order received.
		/// </summary>
		void ParsePriceLists ( List<fsData> list, StoreConstants.Category category )
		{
			foreach ( fsData priceListData in list )
			{
				int id = JSONUtils.ParseInt ( "id", priceListData.AsDictionary );
				PriceList priceList = Store.Instance.products.GetPriceList ( id, category );
				priceList.Reset ( );
				// Every price list entry is expected to carry a "prices" array.
				List<fsData> list_prices = priceListData.AsDictionary["prices"].AsList;
				foreach ( fsData list_price in list_prices )
				{
					StoreProduct.ProductPrice productPrice = new StoreProduct.ProductPrice ();
					Dictionary<string, fsData> priceData = list_price.AsDictionary;
					productPrice.currency.value = JSONUtils.ParseInt ( "value", priceData );
					productPrice.currency.code = JSONUtils.ParseString ( "code", priceData );
					priceList.Add ( productPrice );
				}
			}
		}

		/// <summary>
		/// Reads per-offer player state keyed by offer id strings, then queues pending IAP receipts
		/// for status polling.
		/// </summary>
		public void ParsePlayerStoreData ( Dictionary<string, fsData> data )
		{
			if (data.ContainsKey ("offers") )
			{
				Dictionary<string, fsData> dictOffers = data["offers"].AsDictionary;
				foreach ( KeyValuePair<string, fsData> offerKeyData in dictOffers )
				{
					int offerId = 0;
					// Keys that do not parse as integers are skipped.
					if (int.TryParse (offerKeyData.Key, out offerId) )
					{
						// Stores purchase count and popup time where ParseCatalog later copies
						// them onto the matching product.
						ProductPlayerData pd = Store.Instance.products.GetProductPlayerData ( (uint) offerId );
						pd.purchaseCounter = JSONUtils.ParseInt ( "purchased", offerKeyData.Value.AsDictionary );
						pd.popupTime = (uint) JSONUtils.ParseLong ( "pop_up", offerKeyData.Value.AsDictionary );
					}
				}
			}

			if ( JSONUtils.ContainsNotNull ( "pending_iap", data ) )
			{
				List<fsData> receipts = data["pending_iap"].AsList;
				foreach ( fsData receipt in receipts )
				{
					Dictionary<string, fsData> receiptDict = receipt.AsDictionary;
					uint receiptId = (uint) JSONUtils.ParseLong ( "receipt_id", receiptDict );
					uint offerId = (uint) JSONUtils.ParseLong ( "offer_id", receiptDict );
					// Each pending receipt is queued with its offer id so its status can be
					// checked again.
					Store.Instance.iap.AddReceiptToQueue ( receiptId, offerId );
				}
			}
		}
	}
}
