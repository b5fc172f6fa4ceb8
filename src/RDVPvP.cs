/*
 * Talks to the pvp service and keeps the PVP singleton's player, season, reward and configuration
 * data in step with its replies. Each public Request method builds a URL under the service root,
 * sends it through the Online request manager and names a private handler. Most handlers pass the
 * reply, a parser and the caller's delegate to ParseResponse. The parsers write straight into
 * shared singleton state, and card pack data is parsed as part of player data. ParsePvPData and
 * ParsePlayerData are public so that other replies carrying a "pvp" block can reuse the same
 * parsing.
 */
using System.Collections.Generic;
using UnityEngine;
using FullSerializer;
using UnityEngine.Networking;

namespace PrivoTro.DragonFire
{
	/// @ingroup Online
	/// <summary>
	/// Service for pvp related stuff
	/// </summary>
	public class RDVPvP : RDVService
	{
		/// <summary>
		/// Instantiate pvp service
		/// </summary>
		public RDVPvP() : base("pvp")
		{
		}

		#region Init PvP

		/// <summary>
		/// Request initial data from PvP: combines player, season, configuration (when I last knew!)
		/// </summary>
		/// <param name="callback">Delegate called after data is received</param>
		public void RequestInitPvP( CallBackDelegate callback )
		{
			string url = GetServiceURL() + "/init";
			// The init call posts an empty JSON object, and ParsePvPInitData reads player, season
			// and configuration from the one reply.
			OnDemandSingletonMonoBehaviour<Online>.Instance.request.RunWebRequestRDV( OnlineRequestManager.CreateVallaraPOSTRequest( url, true, "{}" ), OnPvPInit, callback );
		}

		private void OnPvPInit( UnityWebRequest request, object requestData )
		{
			ParseResponse( request, requestData, ParsePvPInitData, (CallBackDelegate)requestData );
		}
		#endregion

		#region Player status
		/// <summary>
		/// Request player status
		/// </summary>
		/// <param name="callback">Delegate called after data is received</param>
		public void RequestPlayerStatus( CallBackDelegate callback )
		{
			string url = GetServiceURL() + "/player/status";
			OnDemandSingletonMonoBehaviour<Online>.Instance.request.RunWebRequestRDV( OnlineRequestManager.CreateVallaraGETRequest( url ), OnPlayerStatus, callback );
		}

		private void OnPlayerStatus( UnityWebRequest request, object requestData )
		{
			// A lambda is needed because ParsePlayerData has an optional initializing flag; it
			// stays false here, so a rank increase logs a rank-up event and grants the previous
			// rank's reward.
			ParseResponse( request, requestData, dict => ParsePlayerData( dict ), (CallBackDelegate)requestData );
		}
		#endregion

		#region Season status

		/// <param name="callback">Delegate called after data is received</param>
		public void RequestSeason( CallBackDelegate callback, int seasionId )
		{
			string url = GetServiceURL() + "/season/" + seasionId;
			OnDemandSingletonMonoBehaviour<Online>.Instance.request.RunWebRequestRDV( OnlineRequestManager.CreateVallaraGETRequest( url ), OnSeasonData, callback );
		}

		private void OnSeasonData( UnityWebRequest request, object requestData )
		{
			ParseResponse( request, requestData, ParseSeasonData, (CallBackDelegate)requestData );
		}

		/// <param name="callback">Delegate called after data is received</param>
		public void RequestFinishSeason( CallBackDelegate callback )
		{
			string url = GetServiceURL() + "/season/finish";
			// This is a GET; ParseSeasonFinishData applies the next season and the updated player
			// from the reply.
			OnDemandSingletonMonoBehaviour<Online>.Instance.request.RunWebRequestRDV( OnlineRequestManager.CreateVallaraGETRequest( url ), OnSeasonFinish, callback );
		}

		private void OnSeasonFinish( UnityWebRequest request, object requestData )
		{
			ParseResponse( request, requestData, ParseSeasonFinishData, (CallBackDelegate)requestData );
		}
		#endregion

		#region Rewards

		/// <param name="callback">Delegate called after data is received</param>
		public void RequestClaimCardPack( CallBackDelegate callback )
		{
			string url = GetServiceURL() + "/reward/cardpack/claim";
			OnDemandSingletonMonoBehaviour<Online>.Instance.request.RunWebRequestRDV( OnlineRequestManager.CreateVallaraPOSTRequest( url, true, "{}" ), OnCardPackClaimed, callback, false );
		}

		private void OnCardPackClaimed( UnityWebRequest request, object requestData )
		{
			// Clear previously existing card pack rewards
			OnDemandSingletonMonoBehaviour<PVP>.Instance.cardPackReward = new PVPReward();
			// ParseCardPackReward fills the PVPReward that was just created, so items from an
			// earlier claim are not merged in.
			ParseResponse( request, requestData, ParseCardPackReward, (CallBackDelegate)requestData );
		}

		/// <param name="callback">Delegate called after data is received</param>
		public void RequestUnlockCardPack( CallBackDelegate callback, int visiblePrice )
		{
			string url = GetServiceURL() + "/reward/cardpack/unlock";
			// The body carries the price the player was shown under "price"; ParseUnlockData
			// ignores the reply content and zeroes the unlock time.
			OnDemandSingletonMonoBehaviour<Online>.Instance.request.RunWebRequestRDV( OnlineRequestManager.CreateVallaraPOSTRequest( url, true, JSONKeyValue( "price", visiblePrice ) ), OnCardPackUnlocked, callback );
		}

		private void OnCardPackUnlocked( UnityWebRequest request, object requestData )
		{
			ParseResponse( request, requestData, ParseUnlockData, (CallBackDelegate)requestData );
		}
		#endregion

		#region Cheats

		/// <summary>
		/// Request cheat rank
		/// </summary>
		/// <param name="rank">The new PvP rank to cheat to</param>
		/// <param name="stars">The amount of stars on the rank to cheat to</param>
		public void RequestCheatRank( int rank, int stars )
		{
			string url = GetServiceURL() + "/cheat/rank";

			// Create JSON data for cheat
			fsData data = fsData.CreateDictionary();
			// Builds {"rank":rank,"stars":stars}; the same fsData is also passed as requestData so
			// the handler can apply it.
			data.AsDictionary.Add( "rank", new fsData( rank ) );
			data.AsDictionary.Add( "stars", new fsData( stars ) );
			string jsonData = fsJsonPrinter.CompressedJson( data );

			OnDemandSingletonMonoBehaviour<Online>.Instance.request.RunWebRequestRDV( OnlineRequestManager.CreateVallaraPOSTRequest( url, true, jsonData ), OnRankCheated, data, false );
		}

		private void OnRankCheated( UnityWebRequest request, object requestData )
		{
			// Player data is updated from the dictionary that was sent; the response body and
			// status are not read in this handler.
			fsData feedback = (fsData)requestData;
			int playerOldRank = OnDemandSingletonMonoBehaviour<PVP>.Instance.player.data.rank;
			OnDemandSingletonMonoBehaviour<PVP>.Instance.player.data.FromJSON( feedback.AsDictionary );
			int playerCheatedNewRank = OnDemandSingletonMonoBehaviour<PVP>.Instance.player.data.rank;

			// Add rewards from the ranks we just cheated
			for ( int rewardRank = playerOldRank; rewardRank < playerCheatedNewRank; rewardRank ++ )
			{
				// Grants the reward of every rank passed on the way up, so going from rank 3 to 5
				// adds the rewards for ranks 3 and 4. If the rank did not rise, the loop body
				// never runs, and a null reward is skipped.
				PVPReward rankReward = OnDemandSingletonMonoBehaviour<PVP>.Instance.GetRankingReward( rewardRank );
				if ( rankReward != null )
					rankReward.AddItemsToInventory( EventTrackingManager.InventorySource.RankReward );
			}
		}

		/// <summary>
		/// Request cheat win
		/// </summary>
		/// <param name="callback">Delegate called after data is received</param>
		public void RequestCheatWin( CallBackDelegate callback )
		{
			string url = GetServiceURL() + "/cheat/win";
			OnDemandSingletonMonoBehaviour<Online>.Instance.request.RunWebRequestRDV( OnlineRequestManager.CreateVallaraPOSTRequest( url, true, "{}" ), OnResultCheat, callback, false );
		}

		/// <summary>
		/// Request cheat loss
		/// </summary>
		/// <param name="callback">Delegate called after data is received</param>
		public void RequestCheatLoss( CallBackDelegate callback )
		{
			string url = GetServiceURL() + "/cheat/loss";
			OnDemandSingletonMonoBehaviour<Online>.Instance.request.RunWebRequestRDV( OnlineRequestManager.CreateVallaraPOSTRequest( url, true, "{}" ), OnResultCheat, callback, false );
		}


		public void ParsePvPData( Dictionary<string, fsData> root )
		{
			// The block is applied only when "pvp" is present, not null and a dictionary;
			// otherwise the root is ignored.
			if ( JSONUtils.ContainsNotNull( "pvp", root ) && root["pvp"].IsDictionary )
				ParsePvPInitData( root["pvp"].AsDictionary );
		}

		private void OnResultCheat( UnityWebRequest request, object requestData )
		{
			RDVService.Error error = RDVService.GetServiceErrorFromResponse( request );

			if ( error == Error.NoError )
			{
				Dictionary<string, fsData> dict = ParseAsDictionary( request.downloadHandler.text );

				// Loot in the reply goes to the loot client with the fixed argument 118 before any
				// PvP data is applied.
				OnDemandSingletonMonoBehaviour<Online>.Instance.rdvLootClient.ParseLootReward( dict, 118 );

				if ( JSONUtils.ContainsNotNull( "pvp", dict ) )
				{
					Dictionary<string, fsData> dict2 = dict["pvp"].AsDictionary;
					// ParsePlayerData runs with initializing false, so a rank gained from the
					// result logs the rank-up and adds the reward.
					OnDemandSingletonMonoBehaviour<Online>.Instance.rdvPvPClient.ParsePlayerData( dict2 );
				}
			}

			// The callback is optional here, and it is given the error even when nothing was
			// parsed.
			if ( requestData != null )
				((CallBackDelegate)requestData)( error );
		}
		#endregion

		private void ParseUnlockData( Dictionary<string, fsData> dict )
		{
			OnDemandSingletonMonoBehaviour<PVP>.Instance.player.data.nextRewardUnlockTime = 0;
		}

		private void ParsePvPInitData( Dictionary<string, fsData> dict )
		{
			// Player data is parsed with initializing true, so the rank is updated without logging
			// a rank-up or granting rewards. Sections missing from the reply leave their current
			// state untouched.
			if ( dict.ContainsKey( "player" ) )
				ParsePlayerData( dict["player"].AsDictionary, true );

			if ( dict.ContainsKey( "season" ) )
				ParseSeasonData( dict["season"].AsDictionary );

			if ( dict.ContainsKey( "configuration" ) )
				ParseConfigurationData( dict["configuration"].AsDictionary );
		}

		public void ParsePlayerData( Dictionary<string, fsData> dict, bool initializing = false )
		{
			PVPPlayer player = OnDemandSingletonMonoBehaviour<PVP>.Instance.player.data;

			if ( dict.ContainsKey( "ranking_level" ) )
			{
				Dictionary<string, fsData> ranking_level = dict["ranking_level"].AsDictionary;
				// Stars come from the nested ranking_level block and keep their current value when
				// "stars" is absent.
				player.starsOnRank = JSONUtils.ParseInt( "stars", ranking_level, player.starsOnRank );
			}

			// The rank is saved before FromJSON so a rise can be detected. Going from 4 to 5 logs
			// the rank-up with the current season id and adds the reward for rank 4.
			int previousRank = player.rank;
			player.FromJSON( dict );

			// Check if the player rank has upped
			if ( !initializing && player.rank > previousRank )
			{
				OnDemandSingletonMonoBehaviour<EventTrackingManager>.Instance.LogPlayerRankUpEvent( OnDemandSingletonMonoBehaviour<PVP>.Instance.season.data.seasondId, OnDemandSingletonMonoBehaviour<PVP>.Instance.player.data.rank );
				OnDemandSingletonMonoBehaviour<PVP>.Instance.AddRankingReward( previousRank );
			}

			player.winCount = JSONUtils.ParseInt( "card_pack_wins", dict, player.winCount );
			// The win count is capped at the card pack's required wins, so 7 wins with 5 required
			// becomes 5. If a "cardpack" block follows, ParseCardPackReward overwrites winCount
			// again from its "wins" field.
			if ( player.winCount > OnDemandSingletonMonoBehaviour<PVP>.Instance.cardPackReward.requiredWins )
				player.winCount = OnDemandSingletonMonoBehaviour<PVP>.Instance.cardPackReward.requiredWins;

			if ( dict.ContainsKey( "cardpack" ) )
			{
				Dictionary<string, fsData> cardpack = dict["cardpack"].AsDictionary;
				ParseCardPackReward( cardpack );
			}
		}

		private void ParseCardPackReward( Dictionary<string, fsData> cardpack )
		{
			PVPPlayer player = OnDemandSingletonMonoBehaviour<PVP>.Instance.player.data;
			PVPReward cardPack = OnDemandSingletonMonoBehaviour<PVP>.Instance.cardPackReward;
			// The defaults are 1 required win, 0 wins and reward id 1. The unlock time reads
			// "unlock_time", then "unlock", then 0, and the total time keeps its current value
			// when absent. Both times are cast from long to uint.
			cardPack.requiredWins = JSONUtils.ParseInt( "required_wins", cardpack, 1 );
			player.winCount = JSONUtils.ParseInt( "wins", cardpack, 0 );
			player.nextRewardUnlockTime = (uint)JSONUtils.ParseLong( "unlock_time", cardpack, JSONUtils.ParseLong( "unlock", cardpack, 0 ) );
			player.nextRewardTotalTime = (uint)JSONUtils.ParseLong( "total_time", cardpack, player.nextRewardTotalTime );
			cardPack.rewardId = JSONUtils.ParseInt( "reward_id", cardpack, 1 );

			// "rewards" is required, so a missing key throws from the dictionary indexer. Its
			// items are parsed into the shared card pack reward itself.
			Dictionary<string, fsData> cardpackRewards = cardpack["rewards"].AsDictionary;
			OnDemandSingletonMonoBehaviour<Online>.Instance.rdvStoreClient.ParseItemListData( cardpackRewards, cardPack );			
		}

		private void ParseSeasonData( Dictionary<string, fsData> dict )
		{
			PVPSeason season = OnDemandSingletonMonoBehaviour<PVP>.Instance.season.data;
			// Invalidate runs first, so the id falls back to whatever value Invalidate leaves and
			// the name falls back to an empty string.
			season.Invalidate();

			season.seasondId = JSONUtils.ParseInt( "id", dict, season.seasondId );
			season.seasonNameKey = JSONUtils.ParseString( "name", dict, string.Empty );
			season.startTime = (uint)JSONUtils.ParseLong( "start_time", dict );
			season.endTime = (uint)JSONUtils.ParseLong( "end_time", dict );

			// The ranking reward list is rebuilt from "rank_rewards", and entries without
			// "contents" are dropped.
			OnDemandSingletonMonoBehaviour<PVP>.Instance.rankingReward.Clear();

			if ( dict.ContainsKey( "rank_rewards" ) )
			{
				List<fsData> reward_ranks_datas = dict["rank_rewards"].AsList;
				foreach ( fsData data in reward_ranks_datas )
				{
					Dictionary<string, fsData> rankDict = data.AsDictionary;

					if ( rankDict.ContainsKey( "contents" ) )
					{
						PVPReward reward = new PVPReward();
						OnDemandSingletonMonoBehaviour<Online>.Instance.rdvStoreClient.ParseItemListData( rankDict["contents"].AsDictionary, reward );
						reward.rank = JSONUtils.ParseInt( "rank", rankDict );
						OnDemandSingletonMonoBehaviour<PVP>.Instance.rankingReward.Add( reward );
					}
				}
			}
		}

		private void ParseSeasonFinishData( Dictionary<string, fsData> dict )
		{
			// Both parts are optional. The next season is applied before the player, so a rank-up
			// logged by ParsePlayerData uses the new season id and the rebuilt reward list.
			if ( JSONUtils.ContainsNotNull( "next_season", dict ) )
				ParseSeasonData( dict["next_season"].AsDictionary );

			if ( JSONUtils.ContainsNotNull( "player", dict ) )
				ParsePlayerData( dict["player"].AsDictionary );
		}

		private void ParseConfigurationData( Dictionary<string, fsData> dict )
		{
			// Parse content
			PVPConfigs.FromServerConfig( dict );

			// Parse ranks for extra stars
			if ( dict.ContainsKey( "ranks" ) && dict["ranks"].IsList )
			{
				// Each entry may override one rank's star count. An entry without "rank" parses as
				// -1 and is skipped, and a missing "stars" gives 3.
				List<fsData> ranksList = dict["ranks"].AsList;
				foreach ( fsData rank in ranksList )
				{
					Dictionary<string, fsData> rankDict = rank.AsDictionary;
					int rankID = JSONUtils.ParseInt( "rank", rankDict, -1 );
					if ( rankID > -1 )
					{
						PVPConfiguration.RankConfiguration rankConfig = OnDemandSingletonMonoBehaviour<PVP>.Instance.configuration.GetRankConfiguration( rankID );
						rankConfig.stars = JSONUtils.ParseInt( "stars", rankDict, 3 );
					}
				}
			}
		}

	}
}
