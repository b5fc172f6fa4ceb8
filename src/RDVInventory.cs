/*
 * Client for the inventory service. Each request method builds a GET or POST against
 * GetServiceURL() and hands it to the shared Online request runner, passing the caller's delegate
 * as the untyped requestData that the matching handler casts back and invokes. Inventory responses
 * go through ParseInventoryInternal into ParseInventory, which sends each section present (items,
 * cards, decks, balance, gear, pieces) to a parser that writes into ClientMetaGame.MetaPlayer.
 * Order matters there: items are parsed before gear, because gear colors are checked against item
 * amounts, and cards before decks, because decks look up card ids through FindCard. Every cheat
 * endpoint except the sticker write re-requests the whole inventory on success so local state
 * follows the server.
 */
using System.Collections.Generic;
using FullSerializer;
using UnityEngine;
using UnityEngine.Networking;

namespace PrivoTro.DragonFire
{
	public class RDVInventory : RDVService
	{
		public RDVInventory() : base("inventory") {}

		public delegate void OnInventoryReceivedDelegate(Error error);

		public OnlineError RequestInventory(OnInventoryReceivedDelegate callback)
		{
			// Fetches the full inventory; the callback travels as requestData and comes back in
			// OnInventoryReceived.
			string endpoint = GetServiceURL() + "/inventory";
			// The true argument is passed to CreateVallaraGETRequest on every call in these services.
			UnityWebRequest request = OnlineRequestManager.CreateVallaraGETRequest(endpoint, true);
			// retry:false disables retrying for this request.
			return OnDemandSingletonMonoBehaviour<Online>.Instance.request.RunWebRequestRDV(request, OnInventoryReceived, callback,retry:false);
		}
		public void OnInventoryReceived(UnityWebRequest request, object requestData)
		{
			// ParseInventoryInternal is handed to ParseResponse as the parser for the body; only
			// the resulting error reaches the caller.
			Error error = ParseResponse(request, requestData, ParseInventoryInternal);
			// Callers such as the cheat handlers pass null only to refresh local state, so the
			// callback is optional.
			if (requestData != null)
			{
				((OnInventoryReceivedDelegate)requestData)(error);
			}
		}
		public delegate void OnItemReceivedDelegate(Error error, int item, int count);

		/// <summary>
		/// Requests a single item's amount by numeric id.
		/// </summary>
		public OnlineError RequestItem(OnItemReceivedDelegate callback, int itemId)
		{
			string endpoint = GetServiceURL() + "/items/" + itemId;
			UnityWebRequest request = OnlineRequestManager.CreateVallaraGETRequest(endpoint, true);
			return OnDemandSingletonMonoBehaviour<Online>.Instance.request.RunWebRequestRDV(request, OnItemReceived, callback, retry:false);
		}
		public void OnItemReceived(UnityWebRequest request, object requestData)
		{
			Error error = GetServiceErrorFromResponse(request);
			// Both stay 0 when the request fails, so callers must check the error before using
			// them.
			int item = 0, count = 0;
			if (error == Error.NoError)
			{
				// The body is a two-element JSON array, item id then count, e.g. [215, 3] gives
				// item 215 and count 3.
				fsData data = fsJsonParser.Parse(request.downloadHandler.text);
				List<fsData> root = data.AsList;
				item = (int)root[0].AsInt64;
				count = (int)root[1].AsInt64;
			}
			if (requestData != null)
			{
				((OnItemReceivedDelegate)requestData)(error, item, count);
			}
		}

		public OnlineError RequestCheatWriteStickers()
		{
		    // Sends the player's local sticker amounts to the server, grouped by theme.
		    string endpoint = GetServiceURL() + "/cheat/stickers";

		    fsData data = fsData.CreateList();

		    int s,i;
		    // Five themes of four stickers each; ids are 215 + i + 4*s, so theme 0 reads 215 to
		    // 218 and theme 4 reads 231 to 234, twenty consecutive ids in all.
		    for (s = 0; s < 5; s++)
		    {
		        fsData theme = fsData.CreateDictionary();
		        fsData values = fsData.CreateList();
		        for (i = 0; i < 4; i++)
		            values.AsList.Add(new fsData(ClientMetaGame.MetaPlayer.inventory.GetItemAmount((ItemId)(215 + i + 4 * s))));

		        // Each list entry is an object such as {"theme_id":0,"values":[a,b,c,d]}.
		        theme.AsDictionary.Add("theme_id", new fsData(s));
		        theme.AsDictionary.Add("values", values);
		        data.AsList.Add(theme);
		    }

		    string postData = fsJsonPrinter.CompressedJson(data);
		    UnityWebRequest request = OnlineRequestManager.CreateVallaraPOSTRequest(endpoint, true, postData);
			// Unlike the other cheats, this one does not refresh the inventory on success.
			return OnDemandSingletonMonoBehaviour<Online>.Instance.request.RunWebRequestRDV(request, new Online.OnWebRequestResponse(DefaultResponseHandler));
		}

		public OnlineError RequestCheatAllGear()
		{
		    string endpoint = GetServiceURL() + "/cheat/gear";
		    UnityWebRequest request = OnlineRequestManager.CreateVallaraPOSTRequest(endpoint, true, "{}");
			return OnDemandSingletonMonoBehaviour<Online>.Instance.request.RunWebRequestRDV(request, OnCheatWriteGearReceived);
		}

		public void OnCheatWriteGearReceived(UnityWebRequest request, object requestData)
		{
		    Error error = GetServiceErrorFromResponse(request);
		    if (error == Error.NoError)
		    {
		        // A null callback is allowed because OnInventoryReceived checks requestData for
		        // null.
		        RequestInventory(null);
		        Debug.Log("Unlocked all gear");
		    }
		}

		public OnlineError RequestCheatAllCards(CallBackDelegate callback = null)
		{
			string endpoint = GetServiceURL() + "/cheat/all_cards";
			UnityWebRequest request = OnlineRequestManager.CreateVallaraPOSTRequest(endpoint, true, "{}");
			// The optional callback rides as requestData and is invoked from
			// OnCheatAllCardsReceived with the error.
			return OnDemandSingletonMonoBehaviour<Online>.Instance.request.RunWebRequestRDV(request, OnCheatAllCardsReceived, callback);
		}

		public void OnCheatAllCardsReceived(UnityWebRequest request, object requestData)
		{
			Error error = GetServiceErrorFromResponse(request);
			if (error == Error.NoError)
			{
				Debug.Log("Unlocked all cards");
				RequestInventory(null);
			}
			else
			{
				Debug.Log ("Failed to unlock all cards");
			}
			// The callback runs after the refresh has been sent, not after it has completed, and
			// also runs on failure.
			if (requestData != null)
			{
				((CallBackDelegate)requestData)(error);
			}
		}

		public OnlineError RequestCheatAllCardsToMaxLevel()
		{
		    string endpoint = GetServiceURL() + "/cheat/cards_max_level";
		    UnityWebRequest request = OnlineRequestManager.CreateVallaraPOSTRequest(endpoint, true, "{}");
			return OnDemandSingletonMonoBehaviour<Online>.Instance.request.RunWebRequestRDV(request, OnInventoryCheated);
		}

		public void RequestCheatCardStarLevel(int cardId, int starLevel)
		{
			// Posts {"star_level":n} to a per-card path; the OnlineError from the runner is
			// dropped.
			string endpoint = this.GetServiceURL() + "/cheat/" + cardId + "/level";
			fsData data = fsData.CreateDictionary();
			data.AsDictionary.Add("star_level", new fsData(starLevel));
			string postData = fsJsonPrinter.CompressedJson(data);
			UnityWebRequest request = OnlineRequestManager.CreateVallaraPOSTRequest(endpoint, true, postData);
			OnDemandSingletonMonoBehaviour<Online>.Instance.request.RunWebRequestRDV(request, OnInventoryCheated);
		}

		public void RequestCheatItem(ItemId itemId, int value)
		{
			// The item id goes into the path as its integer value and the new amount goes in the
			// body.
			string endpoint = GetServiceURL() + "/cheat/items/" + (int)itemId;
			fsData data = fsData.CreateDictionary();
			data.AsDictionary.Add("value", new fsData(value));
			string postData = fsJsonPrinter.CompressedJson(data);
			UnityWebRequest request = OnlineRequestManager.CreateVallaraPOSTRequest(endpoint, true, postData);
			OnDemandSingletonMonoBehaviour<Online>.Instance.request.RunWebRequestRDV(request, OnInventoryCheated);
		}

		public void RequestCheatCardDuplicates(List<int> cardIds, List<int> quantities)
		{
		    string endpoint = GetServiceURL() + "/cheat/card_duplicates";

		    fsData data = fsData.CreateList();

		    // cardIds and quantities are read in parallel by index, so quantities must be at least
		    // as long as cardIds.
		    for (int i = 0; i < cardIds.Count; i++)
		    {
		        fsData duplicate = fsData.CreateDictionary();
		        duplicate.AsDictionary.Add("id", new fsData(cardIds[i]));
		        duplicate.AsDictionary.Add("quantity", new fsData(quantities[i]));
		        data.AsList.Add(duplicate);
		    }

		    string postData = fsJsonPrinter.CompressedJson(data);
		    UnityWebRequest request = OnlineRequestManager.CreateVallaraPOSTRequest(endpoint, true, postData);
			OnDemandSingletonMonoBehaviour<Online>.Instance.request.RunWebRequestRDV(request, OnInventoryCheated);
		}

		public void OnInventoryCheated(UnityWebRequest request, object requestData)
		{
			// Shared success handler for the cheat endpoints: on success it logs and re-requests
			// the full inventory.
			Error error = GetServiceErrorFromResponse(request);
			if (error == Error.NoError)
			{
				Debug.Log ("Inventory cheated");
				RequestInventory(null);
			}
			else
			{
				Debug.Log("Failed to cheat inventory");
			}
		}

		#region Parsing

		void ParseInventoryInternal(Dictionary<string, fsData> dict)
		{
			// A full inventory response always replaces local state, so Reset mode is used here.
			if (JSONUtils.ContainsNotNull("inventory", dict))
			{
				Dictionary<string, fsData> inventory = dict["inventory"].AsDictionary;
				ParseInventory(inventory, DataParseMode.Reset);
			}
		}

		public void ParseInventory(Dictionary<string, fsData> inventory, DataParseMode mode)
		{
			if (JSONUtils.ContainsNotNull("items", inventory))
			{
				List<fsData> items = inventory["items"].AsList;
				ParseItemList(items, mode);
			}
			if (JSONUtils.ContainsNotNull("cards", inventory))
			{
				List<fsData> cards = inventory["cards"].AsList;
				ParseCardList(cards, mode);
			}
			// "decks" wins over "deck"; when both are present the single "deck" list is ignored.
			if (JSONUtils.ContainsNotNull("decks", inventory))
			{
				Dictionary<string, fsData> decks = inventory["decks"].AsDictionary;
				ParseDecks(decks);
			}
			else if (JSONUtils.ContainsNotNull("deck", inventory))
			{
				List<fsData> deck = inventory["deck"].AsList;
				ParseDeck(deck);
			}
			if (JSONUtils.ContainsNotNull("balance", inventory))
			{
				// The balance list goes to the wallet client with the same parse mode.
				List<fsData> balance = inventory["balance"].AsList;
				OnDemandSingletonMonoBehaviour<Online>.Instance.rdvWalletClient.ParseWallet(balance, mode);
			}
			if (JSONUtils.ContainsNotNull("gear", inventory))
			{
				List<fsData> gear = inventory["gear"].AsList;
				ParseGear(gear);
			}
			if (JSONUtils.ContainsNotNull("pieces", inventory))
			{
				Dictionary<string, fsData> pieces = inventory["pieces"].AsDictionary;
				ParseParts(pieces, mode);
			}
		}

		public void ParseItemList(List<fsData> itemList, DataParseMode mode)
		{
			// Reset empties the whole item inventory before the list is applied, so items absent
			// from the list end at zero.
			if (mode == DataParseMode.Reset)
			{
				ClientMetaGame.MetaPlayer.inventory.Reset();
			}
			// The list is flat, alternating id and count, so it must have even length; [10, 2, 11,
			// 5] sets item 10 to 2 and item 11 to 5.
			for (int i = 0; i < itemList.Count; i += 2)
			{
				UpdateItem((ItemId)itemList[i].AsInt64, (int)itemList[i + 1].AsInt64, mode);
			}
			ClientMetaGame.MetaPlayer.UpdateCollectedExperience(-1);
		}

		public void ParseCardList(List<fsData> cardList, DataParseMode mode)
		{
			// Reset clears every card first; in the other modes UpdateCard leaves existing cards
			// unchanged except for one added duplicate in Append.
			if (mode == DataParseMode.Reset)
			{
				ClientMetaGame.MetaPlayer.Cards.Clear();
			}
			foreach (fsData card in cardList)
			{
				UpdateCard(card.AsDictionary, mode);
			}

			// Only logs when card id 1 is absent; parsing continues.
			if (ClientMetaGame.MetaPlayer.FindCard(1) == null)
			{
				Debug.LogError("Missing hero card");
			}

			// Rebuilds deck links after the card list may have been replaced by new Card objects.
			ClientMetaGame.MetaPlayer.UpdateDeckReferences();
		}

		public void ParseDeck(List<fsData> deck)
		{
			// The deck is cleared first; entries whose "id" matches no owned card are dropped
			// silently.
			ClientMetaGame.MetaPlayer.Deck.Clear();
			foreach (fsData item in deck)
			{
				Dictionary<string, fsData> cardData = item.AsDictionary;
				Card card = ClientMetaGame.MetaPlayer.FindCard(JSONUtils.ParseInt("id", cardData));
				if(card != null)
					ClientMetaGame.MetaPlayer.Deck.Add(card);
			}
		}

		void ParseDecks(Dictionary<string, fsData> decks)
		{
			// Keys are deck indices as strings; a key that is not an integer skips its whole deck.
			foreach (KeyValuePair<string, fsData> deckEntry in decks)
			{
				int deckIndex = 0;
				if (int.TryParse(deckEntry.Key, out deckIndex))
				{
					List<fsData> deckData = deckEntry.Value.AsList;
					List<Card> deck = new List<Card>();

					foreach (fsData item in deckData)
					{
						// Unlike ParseDeck, entries here are bare card ids, not objects.
						int cardId = (int)item.AsInt64;
						Card card = ClientMetaGame.MetaPlayer.FindCard(cardId);
						if (card != null)
						{
							// Unknown ids do not count toward the limit; once
							// PlayerConfig.DeckSize cards are found the rest of the list is
							// ignored.
							if (deck.Count < PlayerConfig.DeckSize)
							{
								deck.Add(card);
							}
							else
							{
								break;
							}
						}
					}
					ClientMetaGame.MetaPlayer.SetDeck(deckIndex, deck);
				}
			}
		}
		
		public void ParseGear(List<fsData> gearList)
		{
			foreach (fsData itemData in gearList)
			{
				Dictionary<string, fsData> data = itemData.AsDictionary;
				int itemId = JSONUtils.ParseInt("id", data);

				// Zero marks an absent color, used both when "custom" is missing and when the
				// player holds none of that color item.
				ItemId colorA = (ItemId)0;
				ItemId colorB = (ItemId)0;

				if (JSONUtils.ContainsNotNull("custom", data))
				{
					Dictionary<string, fsData> custom = data["custom"].AsDictionary;
					colorA = (ItemId)JSONUtils.ParseInt("a", custom);
					colorB = (ItemId)JSONUtils.ParseInt("b", custom);

					//The server might indicate that gear is fully colored even if player doens't know both color items.
					if (ClientMetaGame.MetaPlayer.inventory.GetItemAmount(colorA) == 0)
					{
						colorA = 0;
					}
					if (ClientMetaGame.MetaPlayer.inventory.GetItemAmount(colorB) == 0)
					{
						colorB = 0;
					}
				}

				// Gear ids unknown to HeroEquippableItemConfigs are skipped inside UpdateGear.
				UpdateGear((ItemId)itemId, colorA, colorB);
			}
		}

		public void ParseParts(Dictionary<string, fsData> pieces, DataParseMode mode)
		{
			if (JSONUtils.ContainsNotNull("cards", pieces))
			{
				List<fsData> cardsData = pieces["cards"].AsList;
				// Same flat pair layout as the item list: card id then part count, so [5, 3] gives
				// card 5 a part count of 3.
				for (int i = 0; i < cardsData.Count; i += 2)
				{
					int cardId = (int)cardsData[i].AsInt64;
					int partNum = (int)cardsData[i + 1].AsInt64;

					UpdateCardParts(cardId, partNum, mode);
				}
			}
		}

		void UpdateGear(ItemId gearId, ItemId colorA, ItemId colorB)
		{
			if (HeroEquippableItemConfigs.Items.ContainsKey(gearId))
			{
				// Owning gear is stored as an item amount of 1 through the OverWrite default.
				UpdateItem(gearId, 1);

				GearCustomizationData customizationData = new GearCustomizationData(gearId, colorA, colorB);
				ClientMetaGame.MetaPlayer.SetGearCustomizationData(gearId, customizationData);
			}
		}

		void UpdateItem(ItemId itemId, int count, DataParseMode mode = DataParseMode.OverWrite)
		{
			// Append adds to the current amount; Reset and OverWrite both set it outright.
			if (mode == DataParseMode.Append)
			{
				ClientMetaGame.MetaPlayer.inventory.Add(itemId, count);
			}
			else
			{
				ClientMetaGame.MetaPlayer.inventory.SetItemAmount(itemId, count);
			}
		}

		void UpdateCardParts(int cardId, int partNum, DataParseMode mode)
		{
			CardConfig config = CardConfigs.GetCardById(cardId);
			Card card = ClientMetaGame.MetaPlayer.Cards.Find(s => s != null && s.config.Id == cardId);
			if (card == null)
			{
				card = new Card(config);
			}
			// Append adds parts to the current duplicate count; the other modes replace it.
			if (mode == DataParseMode.Append)
			{
				card.AddDuplicates(partNum);
			}
			else
			{
				card.duplicateCount = partNum;
			}
		}

		void UpdateCard(Dictionary<string, fsData> card, DataParseMode mode)
		{
			// The id is taken from "id", falling back to "card_id" and then to "card_name".
			int id = JSONUtils.ParseInt("id", card, JSONUtils.ParseInt("card_id", card, JSONUtils.ParseInt("card_name", card)));
			// "c" is the copy count, defaulting to 1; "s" is the star level, defaulting to 0.
			int cardAmount = JSONUtils.ParseInt("c", card, 1);
			int quantity = cardAmount;
			int starLevel = JSONUtils.ParseInt("s", card, 0);

			// Only one active circle value is carried, read from the optional "x" key.
			int[] activeCircles = new[] { 0 };

			try
			{
				CardConfig config = CardConfigs.GetCardById(id);


				if (config != null)
				{
					if (config.Visible || config.NameKey == "Hero") //hide all cards that should not be shown to user, but do not hide Hero card
					{
                        Card usercard = ClientMetaGame.MetaPlayer.Cards.Find(s => s != null && s.config.Id == id);
						// In Append mode an owned card gains exactly one duplicate, whatever "c"
						// says.
						if (usercard != null && mode == DataParseMode.Append)
						{
							usercard.AddDuplicate();
							return;
						}
						
						//we didn't find the user-card, so lets create the instance now...
						if (config != null && usercard == null)
						{
							// New cards start with "c" as their duplicate count and get their tech
							// tree rows from the star level before being applied.
							usercard = new Card(config);
							usercard.duplicateCount = quantity;

							if (usercard.techTree != null)
							{
								if (card.ContainsKey("x"))
								{
									activeCircles[0] = JSONUtils.ParseInt("x", card, 0);
								}
								usercard.techTree.SetRows(starLevel, activeCircles);
                                usercard.techTree.Apply(0);
							}

							ClientMetaGame.MetaPlayer.Cards.Add(usercard);
						}
					}
				}
			}
			catch (System.Exception)
			{
				// Any exception while building a card is logged with its id and that card is
				// skipped; parsing of the remaining cards continues.
				Debug.LogError("couldnt update card " + id);
			}
		}
		#endregion
	}
}
