/*
 * Holds the client's meta player and card price, both loaded by FromJSON, which must run before
 * any other member touches MetaPlayer. Buying checks soft currency against the card price, deducts
 * and logs the spend, then hands off to GiveCard. GiveCard either creates and registers a new
 * Card, with unlock events and deck insertion, or adds a duplicate to an existing one. It
 * broadcasts "CardBought" in both cases.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using FullSerializer;
using System.Linq;


namespace PrivoTro.DragonFire
{
	public static class ClientMetaGame
	{
		public static ClientMetaPlayer MetaPlayer { get; private set; }	// Meta player data
		
		public static int cardPrice { get; private set; }
		
		#region JSON
		public static void FromJSON(string json)
		{
			FromJSON(fsJsonParser.Parse(json));
		}
		
		public static void FromJSON(fsData json)
		{
			var dict = json.AsDictionary;
			
			// The price is read before MetaPlayer is replaced, and the same JSON feeds both.
			cardPrice = (int)dict["CardPrice"].AsInt64;
			
			MetaPlayer = new ClientMetaPlayer();
			
			MetaPlayer.FromJSON(json);
			
			// The player name comes from the OS user name, overriding anything read from JSON, and
			// is set before Init.
			MetaPlayer.name = System.Environment.UserName;
			
			MetaPlayer.Init();
		}
		#endregion
		
		public static CardConfig[] GetUnboughtCards()
		{
			return CardConfigs.GetCardConfigs().Values.Filter(delegate(CardConfig config)
			{
				// Unbought means visible and not owned by MetaPlayer.
				return !MetaPlayer.HasCard(config.NameKey) && config.Visible;
			}).ToArray();
		}
		
		public static CardConfig GetRandomUnboughtCard()
		{
			var unboughtCards = GetUnboughtCards();
			// Random.Range with integers excludes the upper bound, so every index is valid; an
			// empty list gives null.
			return unboughtCards.Length > 0 ? unboughtCards[UnityEngine.Random.Range(0, unboughtCards.Length)] : null;
		}
		
		static Func<CardConfig, bool> are;
		
		public static bool BuyCard(CardConfig cardConfig, float priceMultiplier = 1)
		{
			// Rounds to the nearest coin: a price of 99 with multiplier 0.5 gives 49.5 + 0.5 = 50.
			var currentPrice = (int)(cardPrice * priceMultiplier + 0.5f);
			var canBuyCard = ClientMetaGame.MetaPlayer.inventory.GetItemAmount(ItemId.SoftCurrency) >= currentPrice;
			
			// A null or invisible card returns false without spending anything.
			if (cardConfig != null)
			{
				if (canBuyCard && cardConfig.Visible)
				{
					ClientMetaGame.MetaPlayer.inventory.Remove(ItemId.SoftCurrency, currentPrice);
					
					// Event
					EventTrackingManager.Instance.LogPlayerCoinsSpentEvent(Utilities.getBuyCardLocation(), EventTrackingManager.CoinSinkType.BuyCard, ""+cardConfig.Id, EventTrackingManager.CoinType.Coins, currentPrice, ClientMetaGame.MetaPlayer.inventory.GetItemAmount(ItemId.SoftCurrency));
					
					GiveCard(cardConfig);
					
					return true;
				}
			}
			
			return false;
		}
		
		public static void GiveCard(CardConfig cardConfig)
		{
			var card = MetaPlayer.FindCard(cardConfig.Id);
			if (card == null)
			{
				card = new Card(cardConfig);
				// The new card is added to the player's list before the visible count is taken, so
				// the count includes it.
				MetaPlayer.Cards.Add(card);
				
				DeckBuilder.TryAddingCardToDeck(card);
				
				var visibleCardCount = MetaPlayer.GetVisibleCards().Length;
				EventTrackingManager.Instance.LogPlayerCardUnlockedEvent(cardConfig.Id, visibleCardCount);
				
				// events only on round numbers: every 10 up to 100, every 100 up to 1000
				var isLogicalNumberOfCards = visibleCardCount <= 100 && visibleCardCount % (10) == 0 ||
					visibleCardCount > 100 && visibleCardCount <= 1000 && visibleCardCount % 100 == 0;
				
				if (isLogicalNumberOfCards)
				{
					var userAttrs = new Dictionary<string, object>();
					userAttrs.AddRange(EventTrackingManager.Instance.GetDNAUserAttributes());
					
					EventTrackingManager.Instance.LogPlayerProgressionEvent("player.progression.cards", visibleCardCount.ToString(), userAttrs);
				}
				
				Messenger<Card>.Broadcast("NewCardBought", card);
			}
			else
			{
				card.AddDuplicate();
			}
			
			Messenger<Card>.Broadcast("CardBought", card);
		}
	}
}
