using System.Collections.Generic;
using UnityEngine;

namespace PrivoTro.DragonFire
{
	/// <summary>
	/// The game's analytics events. Each is handed to the DNA manager, which sends them to the
	/// profile's event service; the user attributes are kept here and added to events on request.
	/// </summary>
	public class EventTrackingManager : OnDemandSingletonMonoBehaviour<EventTrackingManager>
	{
		/// <summary>
		/// These enums are sent by their names through ToString, so renaming a member changes the
		/// reported value.
		/// </summary>
		public enum CoinsSpentTarget
		{
			Unknown,
			MainShop,
			DailyShop,
			PvPShop,
			SpecialOffer,
			DeckEditor,
			PostBattleScreen,
			AvatarEditor,
			LootPvE,
			LootPvP
		}

		public enum CoinType
		{
			Unknown,
			Coins,
			Hard,
			PVP,
			Real
		}

		public enum CoinSinkType
		{
			Expense,
			Coins,
			HardCurrency,
			PvPCoins,
			CardPacks,
			BuyCard,
			CardUpgrade,
			Stickers,
			AvatarItem,
			Outfit,
			SpecialOffer,
			Lockers,
			OtherItems
		}

		public enum InventorySource
		{
			Unknown,
			Loot,
			LootPvE,
			LootPvP,
			LootPvECardPack,
			LootPvPCardPack,
			MainShop,
			CardPackMainShop,
			BuyitemdailyShop,
			BuyitempvpShop,
			SpecialOffer,
			IAP,
			IAPCardPack,
			FreeCardPack,
			AdsCardPack,
			TutorialPack,
			PvPCardPack,
			RankReward,
			PromoCode,
			Achievement,
			AvatarEditor
		}

		/// <summary>
		/// Where the shop being tracked was entered from and which currency it sells for.
		/// </summary>
		public static class ShopTrackedData
		{
			/// <summary>
			/// These are static and shared by every shop screen. They must be set before
			/// LogStoreOpen, which otherwise sends empty strings.
			/// </summary>
			public static string Currency = string.Empty;
			public static string Source = string.Empty;

			public static void ResetValues()
			{
				Currency = string.Empty;
				Source = string.Empty;
			}
		}

		private const string IntAttributePrefKey = "EventTracking_";
		private const string TrackedVersionPrefKey = "EventTracking_Version";

		private readonly Dictionary<string, object> userAttributes = new Dictionary<string, object>();
		private ulong downloadedBytes;

		/// <summary>
		/// The instance survives scene loads, so attributes and the byte count last for the whole
		/// run.
		/// </summary>
		protected override bool DestroyOnLoad { get { return false; } }

		public void SetUserAttributesString(string key, string value)
		{
			// String attributes live only in memory and are gone after a restart.
			userAttributes[key] = value;
		}

		/// <summary>
		/// Integer attributes are counters and are kept between runs.
		/// </summary>
		public void SetUserAttributesInt(string key, int value)
		{
			userAttributes[key] = value;
			// Saved at once so the counter survives the app being killed.
			PlayerPrefs.SetInt(IntAttributePrefKey + key, value);
			PlayerPrefs.Save();
		}

		public int GetUserAttributesInt(string key)
		{
			// This reads PlayerPrefs, not the dictionary. After a restart the value is found here,
			// but GetDNAUserAttributes lacks it until it is set again.
			return PlayerPrefs.GetInt(IntAttributePrefKey + key, 0);
		}

		public Dictionary<string, object> GetDNAUserAttributes()
		{
			// A shallow copy, so callers can add keys without touching the stored attributes.
			return new Dictionary<string, object>(userAttributes);
		}

		public void AddToDownloadedAmount(ulong bytes)
		{
			// The total keeps growing for the whole run and is never reset after it is reported.
			downloadedBytes += bytes;
		}

		/// <summary>
		/// Reports the build and bundle versions, with the bytes downloaded for them, the first time
		/// they run.
		/// </summary>
		public void CheckGameVersionDownloadTracking()
		{
			// The build string and the bundle version joined by "_"; a change in either counts as
			// a new version.
			string version = OnlineConfiguration.gameBuildString + "_" + OnlineConfiguration.assetBundleVersion;
			if (PlayerPrefs.GetString(TrackedVersionPrefKey, string.Empty) != version)
			{
				// The version is marked as reported before the event is sent, so the event goes
				// out at most once per version.
				PlayerPrefs.SetString(TrackedVersionPrefKey, version);
				PlayerPrefs.Save();
				Log("game.download", "version", version, "bytes", (double)downloadedBytes);
			}
		}

		public void LogCustomEvent(string eventName, Dictionary<string, object> parameters = null)
		{
			OnDemandSingletonMonoBehaviour<DNAManager>.Instance.LogEvent(eventName, null, parameters);
		}

		public void LogTutorialCompleteEvent(string eventName)
		{
			// User attributes go in the non-standard parameter slot here, unlike Log, which fills
			// only the standard one.
			LogCustomEvent(eventName, GetDNAUserAttributes());
		}

		public void LogPlayerProgressionEvent(string eventName, string step, Dictionary<string, object> attributes)
		{
			Dictionary<string, object> standard = new Dictionary<string, object>();
			standard.Add("step", step);
			OnDemandSingletonMonoBehaviour<DNAManager>.Instance.LogEvent(eventName, standard, attributes);
		}

		public void LogMainMenu()
		{
			Log("game.mainMenu");
		}

		public void LogStoreOpen()
		{
			Log("game.store.open", "source", ShopTrackedData.Source, "currency", ShopTrackedData.Currency);
		}

		public void LogPlayerShopEnterEvent(string shop)
		{
			Log("player.shop.enter", "shop", shop);
		}

		public void LogPlayerCardPackOpenedEvent(string source, string categoryId)
		{
			Log("player.cardpack.opened", "source", source, "category", categoryId);
		}

		public void LogPlayerCardUnlockedEvent(int cardId, int visibleCardCount)
		{
			Log("player.card.unlocked", "cardId", cardId, "cardCount", visibleCardCount);
		}

		public void LogPlayerCardUpgradedEvent(string action, Card card, CoinsSpentTarget location)
		{
			// card must not be null.
			Log("player.card.upgraded", "action", action, "cardId", card.config.Id, "starLevel", card.starLevel, "location", location.ToString());
		}

		public void LogStickerUsedEvent(int stickerLevel, int cardId, int amount)
		{
			Log("player.sticker.used", "stickerLevel", stickerLevel, "cardId", cardId, "amount", amount);
		}

		public void LogPlayerCoinsSpentEvent(CoinsSpentTarget target, CoinSinkType sink, string itemId, CoinType coinType, int amount, int balance)
		{
			Log("player.coins.spent", "target", target.ToString(), "sink", sink.ToString(), "itemId", itemId, "coinType", coinType.ToString(), "amount", amount, "balance", balance);
		}

		public void LogPlayerCoinsEarnedEvent(string source, CoinType coinType, int amount, int balance)
		{
			Log("player.coins.earned", "source", source, "coinType", coinType.ToString(), "amount", amount, "balance", balance);
		}

		public void LogNotEnoughCreditsEvent(CoinsSpentTarget target, CoinType coinType, int missingAmount)
		{
			Log("player.coins.missing", "target", target.ToString(), "coinType", coinType.ToString(), "amount", missingAmount);
		}

		public void LogPlayerItemsEarnedEvent(string source, ItemType itemType, int itemId, int amount)
		{
			Log("player.items.earned", "source", source, "itemType", itemType.ToString(), "itemId", itemId, "amount", amount);
		}

		public void LogPlayerCardsEarnedEvent(string source, int amount)
		{
			Log("player.cards.earned", "source", source, "amount", amount);
		}

		public void LogPlayerEpisodeUnlockedEvent(int episode)
		{
			Log("player.episode.unlocked", "episode", episode);
		}

		public void LogPlayerLevelFinishEvent(int episode, int level, int stage, int starLevel, bool abandoned, bool victory, int duration, int totalDuration, int attempts, float difficulty, List<Card> deck, float fps, int heroHitPoints)
		{
			Dictionary<string, object> standard = new Dictionary<string, object>();
			standard.Add("episode", episode);
			standard.Add("level", level);
			standard.Add("stage", stage);
			standard.Add("starLevel", starLevel);
			standard.Add("abandoned", abandoned);
			standard.Add("victory", victory);
			standard.Add("duration", duration);
			standard.Add("totalDuration", totalDuration);
			standard.Add("attempts", attempts);
			standard.Add("difficulty", difficulty);
			// Card ids joined by commas, for example "12,7,30". An empty deck gives "", and a null
			// deck throws.
			standard.Add("deck", string.Join(",", deck.ConvertAll(card => card.config.Id.ToString()).ToArray()));
			standard.Add("fps", fps);
			standard.Add("heroHitPoints", heroHitPoints);
			OnDemandSingletonMonoBehaviour<DNAManager>.Instance.LogEvent("player.level.finish", standard, null);
		}

		public void LogLevelAbandon()
		{
			Log("player.level.abandon");
		}

		public void LogPlayerRankUpEvent(int seasonId, int rank)
		{
			Log("player.rank.up", "seasonId", seasonId, "rank", rank);
		}

		public void LogAdvertisementSeenEvent(string placement, string network)
		{
			Log("player.advertisement.seen", "placement", placement, "network", network);
		}

		public void LogOfferImpressionEvent(string productId, string productName, string currency)
		{
			Log("game.offer.impression", "productId", productId, "productName", productName, "currency", currency);
		}

		public void LogNewsImpressionEvent(string newsId, string placement, int duration)
		{
			Log("game.news.impression", "newsId", newsId, "placement", placement, "duration", duration);
		}

		public void LogNewsActionEvent(string newsId, string placement, string action)
		{
			Log("game.news.action", "newsId", newsId, "placement", placement, "action", action);
		}

		public void LogRegistrationCompleteEvent(string method)
		{
			Log("player.registration", "method", method);
		}

		public void LogGameLocalizationEvent()
		{
			Log("game.localization", "language", LocalizationManager.Instance.SelectedLanaguage.ToString());
		}

		public void LogCustomerSupportEvent()
		{
			Log("game.customerSupport");
		}

		public void LogInAppPurchaseAbandon()
		{
			Log("player.iap.abandon");
		}

		/// <summary>
		/// Sends an event whose standard parameters are the given key and value pairs.
		/// </summary>
		private void Log(string eventName, params object[] keysAndValues)
		{
			Dictionary<string, object> standard = new Dictionary<string, object>();
			// Arguments alternate key, value. A trailing odd value is dropped, a non-string key
			// throws InvalidCastException, and a repeated key throws ArgumentException from Add.
			for (int i = 0; i + 1 < keysAndValues.Length; i += 2)
			{
				standard.Add((string)keysAndValues[i], keysAndValues[i + 1]);
			}
			OnDemandSingletonMonoBehaviour<DNAManager>.Instance.LogEvent(eventName, standard, null);
		}

		public void LogIAPPurchaseEvent(StoreProduct product, OnePF.Purchase purchase)
		{
			Log("player.iap.purchase", "productId", product.trackingId.ToString(), "sku", purchase.Sku);
		}
	}
}
