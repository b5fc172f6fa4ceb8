using System.Collections.Generic;
using UnityEngine;
using FullSerializer;
using UnityEngine.Networking;

namespace PrivoTro.DragonFire
{
	/// @ingroup Online
	/// <summary>
	/// Service for player stats
	/// </summary>
	public class RDVPlayerStats2 : RDVService
	{
		/// <summary>
		/// totalPlayers is the leaderboard's full size from the response, not the number of rows in
		/// this block; it is 0 when the request or parse fails.
		/// </summary>
		public delegate void OnLeaderBoardBlockDelegate( RDVService.Error error, OnlineLeaderBoardBlock resultData, int totalPlayers );

		/// <summary>
		/// Carries the caller's callback and target block through the request, so the response
		/// handler fills the same block the caller passed in.
		/// </summary>
		private class LeaderboardRequestObject
		{
			public OnLeaderBoardBlockDelegate callback;
			public OnlineLeaderBoardBlock data;
        }
        
		/// <summary>
		/// Instantiate player data service
		/// </summary>
		public RDVPlayerStats2() : base("playerstats2")
		{
		}

		/// <summary>
		/// Request leader board
		/// </summary>
		/// <param name="callback">Callback when data is recieved</param>
		/// <param name="resultData">Pointer to OnlineLeaderBoardBlock where the results are returned</param>
		/// <param name="name">Name of leader board (player score, exp, mafia score etc.</param>
		/// <param name="context">The context of leaderboard - global, facebook, group etc.</param>
		/// <param name="offset">Offset from top-list where result list starts</param>
		/// <param name="limit">How many results are returned</param>
		public void RequestLeaderBoard( OnLeaderBoardBlockDelegate callback, OnlineLeaderBoardBlock resultData, string name, string context, int offset, int limit )
		{
			// The name and context go into the path without escaping, so they must already be
			// URL-safe. For example, offset 20 and limit 10 ask for ranks 21 to 30.
			string url = GetServiceURL() + string.Format( "/leaderboards/{0}/{1}/infinite+player_name?offset={2}&limit={3}", name, context, offset, limit );

			LeaderboardRequestObject req = new LeaderboardRequestObject();
			req.callback = callback;
			req.data = resultData;

			OnDemandSingletonMonoBehaviour<Online>.Instance.request.RunWebRequestRDV( OnlineRequestManager.CreateVallaraGETRequest( url ), OnLeaderBoardReceived, req );
		}

		private void OnLeaderBoardReceived( UnityWebRequest request, object requestData )
		{
			RDVService.Error error = RDVService.GetServiceErrorFromResponse( request );
			LeaderboardRequestObject req = (LeaderboardRequestObject) requestData;
			int totalPlayers = 0;

			// On any error the block is left untouched and the callback still fires, with a total
			// of 0.
			if( error == Error.NoError )
			{
				Dictionary<string, fsData> dict = ParseAsDictionary( request.downloadHandler.text );
				if( dict != null )
				{
					totalPlayers = ParseLeaderBoard( dict, req.data );
				}
			}

			// The callback is optional; when it is null, the block is still filled but nobody is
			// told.
			if( req.callback != null )
			{
				req.callback( error, req.data, totalPlayers );
			}
		}

		private int ParseLeaderBoard( Dictionary<string, fsData> dict, OnlineLeaderBoardBlock resultData )
		{
			// A response without "rows" leaves the block as it was, while the total is still read
			// from "size".
			if( dict.ContainsKey( "rows" ) )
			{
				List<fsData> rows = dict[ "rows" ].AsList;
				resultData.FromJSON( rows );
			}

			int total = JSONUtils.ParseInt( "size", dict );

			return total;
		}
    }
}
