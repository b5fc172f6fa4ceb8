/*
 * Per-player data for the phone UI, held by one singleton: counters, the set of claimed
 * achievements, and a friend leaderboard. Each part loads from its own client on the Online
 * singleton through a callback. Flags record whether a load was requested and whether it
 * succeeded, so callers can poll Init or loaded until the data is ready.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace PrivoTro.DragonFire
{
	public class PhoneUIData : Singleton<PhoneUIData>
	{
		public PhoneUIStatistics statistics = new PhoneUIStatistics();
        public PhoneUIDataAchievements achievements = new PhoneUIDataAchievements ();
        public PhoneUILeaderboard friendLeaderboard = new PhoneUILeaderboard ();
    }
    
    public class PhoneUIDataAchievements
    {
        public HashSet<string> claimedAchievements = new HashSet<string>();
    
        private bool requested = false;
        private bool inited = false;
    
        public void Reset ()
        {
            claimedAchievements.Clear ();
        }
    
        public void ClaimAchievement(string achievementId, System.Action<ItemList, bool> callback)
        {
            // On success the id is recorded before the callback runs, so a callback that recounts
            // claimable achievements already sees this one as claimed. On failure an error popup
            // is shown and the callback gets null and false.
            OnDemandSingletonMonoBehaviour<Online>.Instance.rdvAchievementClient.RequestClaimAchievement((error, list) => 
            {
                if (error == RDVService.Error.NoError)
                {
                    AddClaimedAchievement (achievementId);
                    callback(list, true);
                }
                else
                {
                    UIUtils.ShowErrorPopup(ErrorScenePopup.GetConnectionErrorConfig("DF_BASE_ERROR_UNABLE_TO_CONNECT", true, "DF_COMMON_OK"));
                    callback(null, false);
                }
            }, achievementId);
        }
    
        /// <summary>
        /// The request is sent only when nothing has been requested and nothing has loaded yet. A
        /// failed reply resets both flags, so the next Init retries, while success sets both. The
        /// method returns the current flag, so the first call returns false unless the reply has
        /// already arrived.
        /// </summary>
        public bool Init ()
        {
            if (!inited && !requested)
            {
                requested = true;
                OnDemandSingletonMonoBehaviour<Online>.Instance.rdvAchievementClient.RequestAhievementStatus((error) => 
                {
                    inited = (error == RDVService.Error.NoError);
                    requested = inited;
                });
            }
            return inited;
        }
    
        public void AddClaimedAchievement(string entry)
        {
            if (!claimedAchievements.Contains(entry))
            {
                claimedAchievements.Add(entry);
            }
        }
    
        /// <summary>
        /// Each entry's Value is used as an achievement type id to find the local achievement. An
        /// achievement counts when it is completed and its ServerId is not in claimedAchievements,
        /// so ids stored in the set must be server ids for the count to go down.
        /// </summary>
        public int NumberOfAchievementsReadyToBeClaimed ()
        {
            int achievementsReadyToBeClaimed = 0;
            var gameStats = GameStatsManager.Instance.GameStats;
            foreach (var achievementRow in gameStats.PlayerAchievements)
            {
                string achievementTypeId = achievementRow.Value;
                var localAchievement = gameStats.GetAchievement(achievementTypeId);
                bool completed = localAchievement.Completed;
                bool claimed = claimedAchievements.Contains(localAchievement.ServerId);
                if (completed && !claimed)
                {
                    ++achievementsReadyToBeClaimed;
                }
            }
            return achievementsReadyToBeClaimed;
        }
	}

	public class PhoneUILeaderboard : OnlineLeaderBoard
	{
		/// <summary>
		/// The startIndex and count passed to InternalLoadLeaderBoard are ignored. The whole friend
		/// leaderboard is requested into the given block.
		/// </summary>
		public PhoneUILeaderboard () : base ( "phone_ui", String.Empty, 1000 )
		{

		}

		public bool initialized { get; private set; }

		protected override void InternalLoadLeaderBoard(OnlineLeaderBoardBlock block, int startIndex, int count)
        {
            OnDemandSingletonMonoBehaviour<Online>.Instance.rdvFriendClient.RequestFriendLeaderboard(OnLeaderBoardBlockLoaded, block);
        }

		/// <summary>
		/// The block is marked Ready and stamped with Time.time truncated to whole seconds. The
		/// total player count comes from the reply.
		/// </summary>
		private void OnLeaderBoardBlockLoaded(RDVService.Error error, OnlineLeaderBoardBlock resultData, int totalPlayers)
		{
			initialized = true;
			resultData.state = OnlineLeaderBoardBlock.State.Ready;
			resultData.updated = (uint)Time.time;
			this.totalPlayers = totalPlayers;
		}
	}

	public class PhoneUIStatistics
	{
		/// <summary>
		/// Each enum ends with TypeCount, which sizes the matching array, so adding a member before
		/// TypeCount grows the array automatically. Total is a slot that sums all packs, not a real
		/// pack kind.
		/// </summary>
		public enum CardPackType
		{
			Free,
			PVP,
			CardPackShop,
			Loot,
			Total,
			TypeCount
		};

		public enum CurrencyType
		{
			Coin,
			PVP,
			USD,
			TypeCount
		}

		public enum BattleType
		{
			SinglePlayer,
			PVP,
			PVPPerfect,
			Event,
			TypeCount
		}

		public struct PvpStats
		{
			public int pvpMaxRank;
			public int totalStarsGained;
			public int totalStarsLost;
		}

		//Counts
		public int sessionCount;
		public int purchaseCount;
		public int[] wins = new int[ (int)BattleType.TypeCount ];
		public int[] cardPacksOpened = new int[ (int)CardPackType.TypeCount ];
		public int[] currencyUsed = new int[ (int)CurrencyType.TypeCount ];		
		public int heroAttacks;
		public int lockersOpened;
		/// <summary>
		/// Indexed by rarity 0 to 3, like the donation arrays. AddStickerPlaced ignores any rarity
		/// outside this range.
		/// </summary>
		public int[] stickersPlaced = new int[ 4 ];
		public int pvpMatchesStarted;
		//losses
		public int pvpLosses;

		public int[] cardsDonated = new int[ 4 ]; //common[0]. rare[1], epic[2] and legendary[3]
		public int[] stickersDonated = new int[ 4 ]; //common[0] rare[1] epic[2] and legendary[3]
		public Dictionary<int, int> usedCards = new Dictionary<int, int>(); //Card typeid,amount used
		public PvpStats currentSeasonPvpStats;
		public PvpStats allSeasonsPvpStats;

		public bool loaded { get; private set; }
		private bool inited;

		/// <summary>
		/// Sets both flags without sending a request, so a later Init will not fetch statistics.
		/// </summary>
		public void SetInited ()
		{
			inited = true;
			loaded = true;
		}

		/// <summary>
		/// Fetches only once. After that, callers use Refresh to reload.
		/// </summary>
		public void Init ()
		{
			if (!inited)
			{
				Refresh ();
				inited = true;
			}
		}

		/// <summary>
		/// loaded stays false until OnStatisticsReceived runs, and it becomes true only if the
		/// reply had no error.
		/// </summary>
		public void Refresh ()
		{
			loaded = false;
			OnDemandSingletonMonoBehaviour<Online>.Instance.rdvStatisticClient.RequestStatistics (OnStatisticsReceived);
		}

		private void OnStatisticsReceived(RDVService.Error error)
		{
			loaded = error == RDVService.Error.NoError;
		}

		/// <summary>
		/// Each pack is counted twice: once in its own slot and once in Total. For example,
		/// AddCardPack(PVP) increments slot 1 and slot 4.
		/// </summary>
		public void AddCardPack ( CardPackType type )
		{
			cardPacksOpened[ (int)type ]++;
			cardPacksOpened[ (int)CardPackType.Total ]++;
		}

		public void AddWin ( BattleType type )
		{
			wins[ (int)type ]++;
		}

		public void AddStickerPlaced (int rarity)
		{
			if (rarity >= 0 && rarity < stickersPlaced.Length)
			{
				stickersPlaced[rarity]++;
			}
		}

		public void AddLockerOpened ()
		{
			lockersOpened++;
		}

		public void AddHeroAttacks ( int count )
		{
			heroAttacks += count;
		}

		public void AddCurrencyUsed (CurrencyType type, int count)
		{
			currencyUsed[(int)type] += count;
		}

		public int GetCurrencyUsed(CurrencyType type)
		{
			return currencyUsed[(int)type];
		}

		public void AddPurchase ()
		{
			purchaseCount++;
		}

		public void AddSession ()
		{
			sessionCount++;
		}

		/// <summary>
		/// Only multiplayer starts are counted. Other modes leave the counters unchanged.
		/// </summary>
		public void AddStartedBattle (GameMode mode)
		{
			if (mode == GameMode.MultiPlayer)
			{
				pvpMatchesStarted++;
			}
		}

		/// <summary>
		/// A loss is counted only in multiplayer. A win goes to wins[0] for single player or
		/// wins[1] for multiplayer, which match BattleType.SinglePlayer and BattleType.PVP. Any
		/// other result changes nothing.
		/// </summary>
		public void AddBattleResult ( GameMode mode, OnlineBattleData.BattleResult result )
		{
			if (result == OnlineBattleData.BattleResult.Loss)
			{
				if ( mode == GameMode.MultiPlayer)
				{
					pvpLosses++;
				}
			}
			else if (result == OnlineBattleData.BattleResult.Win)
			{
				if (mode == GameMode.SinglePlayer)
				{
					wins[0]++;
				}
				if ( mode == GameMode.MultiPlayer)
				{
					wins[1]++;
				}
			}
		}

		public int GetTotalPVEWinCount ()
		{
			return wins[0];
		}


		/// <summary>
		/// Adds up, for each level, starts minus completions. A level started 5 times and completed
		/// 3 times adds 2.
		/// </summary>
		public int GetTotalPveFailedAttemptsCount ()
		{
			int result = 0;
			foreach (var ld in ClientMetaGame.MetaPlayer.levelData)
			{
				result += ld.Value.amountLevelStarted - ld.Value.amountLevelCompleted;
			}

			return result;
		}

		public int GetTotalPVELoseCount ()
		{
			int result = 0;
			foreach (var ld in ClientMetaGame.MetaPlayer.levelData)
			{
				result += ld.Value.amountLevelLost;
			}

			return result;
		}
	}
}
