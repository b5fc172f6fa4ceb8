/*
 * Turns game events broadcast through Messenger into achievement progress reports on a shared
 * PlayerGameStatsManager, and keeps a few counters that persist between sessions. Init must run
 * first: it loads the saved counters, subscribes every handler, then asks the stats object to
 * restore its own data. Each handler reacts to one event name and calls ReportProgress with fixed
 * ids, and some handlers read player metadata to decide which ids apply. The counters and the
 * stats object are static, so they are shared by every instance. Both are written back when the
 * app pauses or quits.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace PrivoTro.DragonFire
{
	public class GameStatsManager : OnDemandSingletonMonoBehaviour<GameStatsManager>
	{
		protected override bool DestroyOnLoad { get { return false; } }

		/// <summary>
		/// Counters kept across sessions. They are saved in PlayerPrefs under the key TD as three
		/// colon-separated integers, in the order stickers, star level, collected cards.
		/// </summary>
		public class TrackedData
		{
			public const string TD = "TD";

			public static int AppliedCardStickers;

			public static int CurrentStarLevel;

			public static int CurrentCollectedCards;
		}

		/// <summary>
		/// Static, so every instance of the manager uses the same stats object; GameStats creates
		/// it on first access.
		/// </summary>
		private static PlayerGameStatsManager m_playerGameStatsManager;

		private static bool _isInitialized;

		/// <summary>
		/// Lazily creates a GPGManager the first time it is read and returns that same object
		/// afterwards. Callers never get null.
		/// </summary>
		public PlayerGameStatsManager GameStats
		{
			get
			{
				if (GameStatsManager.m_playerGameStatsManager == null)
				{
					GameStatsManager.m_playerGameStatsManager = new GPGManager();
				}
				return GameStatsManager.m_playerGameStatsManager;
			}
		}

		/// <summary>
		/// The static flag makes repeated calls no-ops. Saved counters load before the listeners
		/// are added, so handlers that test for zero, such as OnLevelStatusLoaded and
		/// OnCardStickerUpdate, see restored values rather than defaults.
		/// </summary>
		public void Init()
		{
			if (GameStatsManager._isInitialized)
			{
				return;
			}
			Debug.Log("GameStatsManager:: Init ");
			GameStatsManager._isInitialized = true;
			this.LoadTrackedData();
			this.RegisterListener();
			this.GameStats.DeSerializeData();
		}

		/// <summary>
		/// Runs once: it unsubscribes itself before signing in, so a later login event does not
		/// trigger a second SignIn. It is not part of RemoveListener because it removes itself.
		/// </summary>
		private void OnlineLoginCompleted()
		{
			Debug.Log("GameStatsManager:: OnlineLoginCompleted ");
			Messenger.RemoveListener("OnlineLoginCompleted", new Callback(this.OnlineLoginCompleted));
			this.GameStats.SignIn(null);
		}

		/// <summary>
		/// Saves only when the app goes into the background (pause true). Resuming writes nothing.
		/// </summary>
		private void OnApplicationPause(bool pause)
		{
			if (pause)
			{
				this.SaveTrackedData();
				this.GameStats.SerializeData();
			}
		}

		protected override void OnApplicationQuit()
		{
			this.GameStats.SerializeData();
			this.SaveTrackedData();
		}

		private void RegisterListener()
		{
			Messenger.AddListener("OnlineLoginCompleted", new Callback(this.OnlineLoginCompleted));
			Messenger<int>.AddListener("PlayerLevelUp", new Callback<int>(this.OnPlayerLevelUP));
			Messenger<Card, StickerType>.AddListener("StickerAddedToCard", new Callback<Card, StickerType>(this.OnCardStickerUpdate));
			Messenger.AddListener("CardUpgraded", new Callback(this.OnCardUpgraded));
			Messenger<Unit>.AddListener("OnEnemyKilled", new Callback<Unit>(this.OnEnemyKilled));
			Messenger<bool>.AddListener("OnBattleResult", new Callback<bool>(this.OnBattleResult));
			Messenger<int>.AddListener("OnUpgradeCardStarLevel", new Callback<int>(this.OnUpgradeCardStarLevel));
			Messenger.AddListener("OnEnemyKilledWithZap", new Callback(this.OnEnemyKilledWithZap));
			Messenger<bool>.AddListener("LevelStatusLoaded", new Callback<bool>(this.OnLevelStatusLoaded));
			Messenger.AddListener("GameManagersLoaded", new Callback(this.GameManagersLoaded));
			Messenger<Card>.AddListener("NewCardBought", new Callback<Card>(this.OnNewCardBought));
			Messenger<StoreConstants.Category, ItemPile>.AddListener("PurchaseItemOnStore", new Callback<StoreConstants.Category, ItemPile>(this.OnItemPurchasedFromStore));
		}

		/// <summary>
		/// Each new Callback wraps the same instance method, so delegate equality lets it match and
		/// remove the one added in RegisterListener.
		/// </summary>
		public void RemoveListener()
		{
			Messenger<int>.RemoveListener("PlayerLevelUp", new Callback<int>(this.OnPlayerLevelUP));
			Messenger<Card, StickerType>.RemoveListener("StickerAddedToCard", new Callback<Card, StickerType>(this.OnCardStickerUpdate));
			Messenger.RemoveListener("CardUpgraded", new Callback(this.OnCardUpgraded));
			Messenger<Unit>.RemoveListener("OnEnemyKilled", new Callback<Unit>(this.OnEnemyKilled));
			Messenger<bool>.RemoveListener("OnBattleResult", new Callback<bool>(this.OnBattleResult));
			Messenger<int>.RemoveListener("OnUpgradeCardStarLevel", new Callback<int>(this.OnUpgradeCardStarLevel));
			Messenger.RemoveListener("OnEnemyKilledWithZap", new Callback(this.OnEnemyKilledWithZap));
			Messenger<bool>.RemoveListener("LevelStatusLoaded", new Callback<bool>(this.OnLevelStatusLoaded));
			Messenger.RemoveListener("GameManagersLoaded", new Callback(this.GameManagersLoaded));
			Messenger<Card>.RemoveListener("NewCardBought", new Callback<Card>(this.OnNewCardBought));
			Messenger<StoreConstants.Category, ItemPile>.RemoveListener("PurchaseItemOnStore", new Callback<StoreConstants.Category, ItemPile>(this.OnItemPurchasedFromStore));
		}

		/// <summary>
		/// Initialises the stats object once the game managers report they are loaded, then
		/// unsubscribes so this happens only once.
		/// </summary>
		private void GameManagersLoaded()
		{
			this.GameStats.Init();
			Messenger.RemoveListener("GameManagersLoaded", new Callback(this.GameManagersLoaded));
		}

		private void OnNewCardBought(Card card)
		{
			this.GameStats.ReportProgress("com.valdemex.privotro.southpark.card_collector", 1.0);
			this.GameStats.ReportProgress("com.valdemex.privotro.southpark.card_connoisseur", 1.0);
			this.GameStats.ReportProgress("com.valdemex.privotro.southpark.card_hoarder", 1.0);
		}

		/// <summary>
		/// Rebuilds the star total only while the counter is still zero, i.e. nothing was restored
		/// from PlayerPrefs. Example: episode nodes with starLevel 3, 2 and 0 give 5. The listener
		/// is removed only on success, so a failed load stays subscribed and the next success still
		/// runs.
		/// </summary>
		private void OnLevelStatusLoaded(bool success)
		{
			if (success)
			{
				if (GameStatsManager.TrackedData.CurrentStarLevel == 0)
				{
					foreach (KeyValuePair<int, ClientMetaPlayer.EpisodeMetaDataContainer> current in ClientMetaGame.MetaPlayer.EpisodeNodeMetaData)
					{
						GameStatsManager.TrackedData.CurrentStarLevel += current.Value.starLevel;
					}
				}
				Messenger<bool>.RemoveListener("LevelStatusLoaded", new Callback<bool>(this.OnLevelStatusLoaded));
			}
		}

		private void OnEnemyKilledWithZap()
		{
			this.GameStats.ReportProgress("com.valdemex.privotro.southpark.zapper1", 1.0);
			this.GameStats.ReportProgress("com.valdemex.privotro.southpark.zapper2", 1.0);
			this.GameStats.ReportProgress("com.valdemex.privotro.southpark.zapper3", 1.0);
			this.GameStats.ReportProgress("com.valdemex.privotro.southpark.zapper4", 1.0);
		}

		/// <summary>
		/// Levels 1 to 6 each report their own star_power id; any other level reports none of
		/// those. The six all_star ids get progress on every upgrade, whatever the level.
		/// </summary>
		private void OnUpgradeCardStarLevel(int level)
		{
			if (level == 1)
			{
				this.GameStats.ReportProgress("com.valdemex.privotro.southpark.star_power1", 1.0);
			}
			else if (level == 2)
			{
				this.GameStats.ReportProgress("com.valdemex.privotro.southpark.star_power2", 1.0);
			}
			else if (level == 3)
			{
				this.GameStats.ReportProgress("com.valdemex.privotro.southpark.star_power3", 1.0);
			}
			else if (level == 4)
			{
				this.GameStats.ReportProgress("com.valdemex.privotro.southpark.star_power4", 1.0);
			}
			else if (level == 5)
			{
				this.GameStats.ReportProgress("com.valdemex.privotro.southpark.star_power5", 1.0);
			}
			else if (level == 6)
			{
				this.GameStats.ReportProgress("com.valdemex.privotro.southpark.star_power6", 1.0);
			}
			this.GameStats.ReportProgress("com.valdemex.privotro.southpark.all_star1", 1.0);
			this.GameStats.ReportProgress("com.valdemex.privotro.southpark.all_star2", 1.0);
			this.GameStats.ReportProgress("com.valdemex.privotro.southpark.all_star3", 1.0);
			this.GameStats.ReportProgress("com.valdemex.privotro.southpark.all_star4", 1.0);
			this.GameStats.ReportProgress("com.valdemex.privotro.southpark.all_star5", 1.0);
			this.GameStats.ReportProgress("com.valdemex.privotro.southpark.all_star6", 1.0);
		}

		/// <summary>
		/// The amount is made positive, so a pile of -3 reports 3. Only the PVP and daily shops
		/// report progress; purchases from any other category are ignored.
		/// </summary>
		private void OnItemPurchasedFromStore(StoreConstants.Category storeCategory, ItemPile pile = default(ItemPile))
		{
			int amount = Mathf.Abs(pile.amount);
			if (storeCategory == StoreConstants.Category.PVPShop)
			{
				this.GameStats.ReportProgress("com.valdemex.privotro.southpark.butters_customer1", amount);
				this.GameStats.ReportProgress("com.valdemex.privotro.southpark.butters_customer2", amount);
				this.GameStats.ReportProgress("com.valdemex.privotro.southpark.butters_customer3", amount);
				this.GameStats.ReportProgress("com.valdemex.privotro.southpark.butters_customer4", amount);
				this.GameStats.ReportProgress("com.valdemex.privotro.southpark.butters_customer5", amount);
			}
			else if (storeCategory == StoreConstants.Category.DailyShop)
			{
				this.GameStats.ReportProgress("com.valdemex.privotro.southpark.cartmans_customer1", amount);
				this.GameStats.ReportProgress("com.valdemex.privotro.southpark.cartmans_customer2", amount);
				this.GameStats.ReportProgress("com.valdemex.privotro.southpark.cartmans_customer3", amount);
				this.GameStats.ReportProgress("com.valdemex.privotro.southpark.cartmans_customer4", amount);
				this.GameStats.ReportProgress("com.valdemex.privotro.southpark.cartmans_customer5", amount);
			}
		}

		/// <summary>
		/// Victory-only reports depend on the mode. Single player can complete an episode and
		/// advance level mastery; multiplayer advances the battle ids. The rank checks further down
		/// run after every battle, won or lost.
		/// </summary>
		private void OnBattleResult(bool victory)
		{
			if (victory)
			{
				string level = LevelLoader.gameSettings.Level;
				if (LevelLoader.gameSettings.Mode == GameMode.SinglePlayer)
				{
					int episode = LevelLoader.gameSettings.activeEpisodeNumber;
					string lastLevelInEpisode = Singleton<Episodes>.Instance.GetLastLevelInEpisode(episode);
					// Progress for an episode counts only when the level just won is the last
					// level of the active episode. Episodes outside 1 to 4 report nothing.
					if (level.Equals(lastLevelInEpisode))
					{
						switch (episode)
						{
						case 1:
							this.GameStats.ReportProgress("com.valdemex.privotro.southpark.episode1", 1.0);
							break;
						case 2:
							this.GameStats.ReportProgress("com.valdemex.privotro.southpark.episode2", 1.0);
							break;
						case 3:
							this.GameStats.ReportProgress("com.valdemex.privotro.southpark.episode3", 1.0);
							break;
						case 4:
							this.GameStats.ReportProgress("com.valdemex.privotro.southpark.episode4", 1.0);
							break;
						default:
							break;
						}
					}
					int maxCompletionsForProgress = 15;
					LevelConfig levelConfig = LevelConfigs.GetLevel(level);
					// A level missing from levelData counts as completed 0 times. Example: a level
					// finished 14 times still reports progress, and one finished 15 times does
					// not.
					int timesCompleted = ClientMetaGame.MetaPlayer.levelData.ContainsKey(levelConfig.IntId) ? ClientMetaGame.MetaPlayer.levelData[levelConfig.IntId].amountLevelCompleted : 0;
					if (timesCompleted < maxCompletionsForProgress)
					{
						this.GameStats.ReportProgress("com.valdemex.privotro.southpark.level_master1", 1.0);
						this.GameStats.ReportProgress("com.valdemex.privotro.southpark.level_master2", 1.0);
						this.GameStats.ReportProgress("com.valdemex.privotro.southpark.level_master3", 1.0);
						this.GameStats.ReportProgress("com.valdemex.privotro.southpark.level_master4", 1.0);
					}
				}
				if (LevelLoader.gameSettings.Mode == GameMode.MultiPlayer)
				{
					this.GameStats.ReportProgress("com.valdemex.privotro.southpark.battle_born", 1.0);
					this.GameStats.ReportProgress("com.valdemex.privotro.southpark.battle_hardened", 1.0);
					this.GameStats.ReportProgress("com.valdemex.privotro.southpark.battle_veteran", 1.0);
					this.GameStats.ReportProgress("com.valdemex.privotro.southpark.battle_master", 1.0);
					this.GameStats.ReportProgress("com.valdemex.privotro.southpark.battle_legend", 1.0);
					this.GameStats.ReportProgress("com.valdemex.privotro.southpark.addict", 1.0);
				}
			}
			// The thresholds are cumulative, not exclusive. A rank of 30 reports the 3, 10 and 25
			// ids in the same call.
			PVPPlayer pvpPlayer = OnDemandSingletonMonoBehaviour<PVP>.Instance.player.data;
			if (pvpPlayer.rank >= 3)
			{
				this.GameStats.ReportProgress("com.valdemex.privotro.southpark.season_opener", 1.0);
			}
			if (pvpPlayer.rank >= 10)
			{
				this.GameStats.ReportProgress("com.valdemex.privotro.southpark.seasoned_performer", 1.0);
			}
			if (pvpPlayer.rank >= 25)
			{
				this.GameStats.ReportProgress("com.valdemex.privotro.southpark.seasoned_pro", 1.0);
			}
			if (pvpPlayer.rank >= 40)
			{
				this.GameStats.ReportProgress("com.valdemex.privotro.southpark.seasoned_veteran", 1.0);
			}
			// Besides rank 50, this needs the tracked star total to equal three stars per level in
			// levelData. With 20 levels, CurrentStarLevel must be exactly 60.
			if (pvpPlayer.rank >= 50 && GameStatsManager.TrackedData.CurrentStarLevel == 3 * ClientMetaGame.MetaPlayer.levelData.Keys.Count)
			{
				this.GameStats.ReportProgress("com.valdemex.privotro.southpark.seasoned_legend", 1.0);
			}
		}

		private void OnEnemyKilled(Unit unit)
		{
			// Case-insensitive substring test, so any character name that contains the text
			// counts, wherever it appears and however it is capitalised.
			if (unit.card.characterName.IndexOf("Kenny", StringComparison.OrdinalIgnoreCase) >= 0)
			{
				this.GameStats.ReportProgress("com.valdemex.privotro.southpark.killed_kenny", 1.0);
			}
		}

		private void OnCardUpgraded()
		{
			this.GameStats.ReportProgress("com.valdemex.privotro.southpark.sticker_starter", 1.0);
			this.GameStats.ReportProgress("com.valdemex.privotro.southpark.sticker_fan", 1.0);
			this.GameStats.ReportProgress("com.valdemex.privotro.southpark.sticker_pro", 1.0);
			this.GameStats.ReportProgress("com.valdemex.privotro.southpark.sticker_expert", 1.0);
			this.GameStats.ReportProgress("com.valdemex.privotro.southpark.sticker_fanatic", 1.0);
		}

		/// <summary>
		/// Counts stickered slots across all owned cards that have a tech tree. On first use
		/// (counter 0), the baseline is set one below the current total, so this event adds exactly
		/// one. Example: 5 slots gives a baseline of 4 and a difference of 1, so the counter
		/// becomes 5. Later, 6 slots adds 1 and gives 6. A total that drops leaves the counter
		/// unchanged.
		/// </summary>
		private void OnCardStickerUpdate(Card card, StickerType type)
		{
			int stickeredSlots = 0;
			foreach (Card current in ClientMetaGame.MetaPlayer.Cards)
			{
				TechTree techTree = current.techTree;
				if (techTree != null)
				{
					stickeredSlots += current.techTree.GetNumStickeredSlots();
				}
			}
			if (GameStatsManager.TrackedData.AppliedCardStickers == 0)
			{
				GameStatsManager.TrackedData.AppliedCardStickers = stickeredSlots - 1;
			}
			int newStickers = stickeredSlots - GameStatsManager.TrackedData.AppliedCardStickers;
			if (newStickers > 0)
			{
				GameStatsManager.TrackedData.AppliedCardStickers += newStickers;
			}
		}

		private void OnPlayerLevelUP(int level)
		{
			this.GameStats.ReportProgress("com.valdemex.privotro.southpark.really_good_at_this", 1.0);
		}

		/// <summary>
		/// An empty or missing key leaves the counters at their current values. Otherwise the
		/// string is decoded through the stats object and split on colons. Example: "12:30:0" sets
		/// stickers 12, stars 30 and cards 0. A string with fewer than three fields throws
		/// IndexOutOfRangeException, and a field that is not numeric makes Convert.ToInt32 throw
		/// FormatException.
		/// </summary>
		private void LoadTrackedData()
		{
			string savedData = PlayerPrefs.GetString("TD", string.Empty);
			if (!string.IsNullOrEmpty(savedData))
			{
				savedData = this.GameStats.Base64Decode(savedData);
				string[] fields = savedData.Split(new char[]
				{
					':'
				});
				GameStatsManager.TrackedData.AppliedCardStickers = this.GetIntegerValues(fields[0]);
				GameStatsManager.TrackedData.CurrentStarLevel = this.GetIntegerValues(fields[1]);
				GameStatsManager.TrackedData.CurrentCollectedCards = this.GetIntegerValues(fields[2]);
			}
		}

		private int GetIntegerValues(string value)
		{
			return Convert.ToInt32(value);
		}

		/// <summary>
		/// Writes the three counters in the same order LoadTrackedData reads them, encoded with the
		/// stats object's Base64Encode so that its Base64Decode can reverse it.
		/// </summary>
		private void SaveTrackedData()
		{
			PlayerPrefs.SetString("TD", this.GameStats.Base64Encode(string.Concat(new object[]
			{
				GameStatsManager.TrackedData.AppliedCardStickers,
				":",
				GameStatsManager.TrackedData.CurrentStarLevel,
				":",
				GameStatsManager.TrackedData.CurrentCollectedCards
			})));
		}
	}
}
