/*
 * Wraps the pvpasync service for the asynchronous PvP mode: starting a player, reading player and
 * league status, and uploading a deck or a gear list. Each Request method builds a URL from
 * ServiceName through Ubiservices. It wraps the caller's delegate, and for status calls the object
 * to fill, in a small private request class, then returns the OnlineError from RunWebRequestRDV.
 * The matching handler gets that object back from requestData and parses the reply into the
 * referenced player or league and the AsyncPVPManager singleton. It then calls the delegate with
 * the response error.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using FullSerializer;
using UnityEngine.Networking;

namespace PrivoTro.DragonFire
{
	/// <summary>
	/// Service for Async PvP related stuff
	/// </summary>
	public class RDVPvPAsync : RDVService
	{
		/// <summary>
		/// This matches the name passed to the base constructor; URLs here are built from it
		/// through Ubiservices, not from the base GetServiceURL.
		/// </summary>
		private string ServiceName = "pvpasync"; 
		public delegate void OnPvPStartedDelegate( PrivoTro.DragonFire.OnlineError error );
		public delegate void OnPvPPlayerStatusDelegate( PrivoTro.DragonFire.OnlineError error );
		public delegate void OnPvPLeagueStatusDelegate( PrivoTro.DragonFire.OnlineError error );
		public delegate void OnPvPWriteDeckDelegate( PrivoTro.DragonFire.OnlineError error );

		/// <summary>
		/// These classes carry state from a Request call to its handler, and the status requests
		/// also hold the object the reply is written into.
		/// </summary>
		private class RDVStartPvPRequest
		{
			public OnPvPStartedDelegate callback;
		};
		private class RDVPvPPlayerStatusRequest
		{
			public OnPvPPlayerStatusDelegate callback;
			public AsyncPVPPlayer player;
		};
		private class RDVPvPLeagueStatusRequest
		{
			public OnPvPLeagueStatusDelegate callback;
			public AsyncPVPLeague leagueRef;
		};
		private class RDVPvPWriteDeckRequest
		{
			public OnPvPWriteDeckDelegate callback;
		};

		/// <summary>
		/// Instantiate pvp service
		/// </summary>
		public RDVPvPAsync() : base("pvpasync")
		{
		}

		#region start pvp
		public OnlineError RequestStartPvP( OnPvPStartedDelegate callback )
		{
			string url = Ubiservices.GetServiceURL(ServiceName) + "/player/start";

			RDVStartPvPRequest rdvRequest = new RDVStartPvPRequest();
			rdvRequest.callback = callback;

			// The return value reports only whether the request could be started; the call's
			// outcome reaches the delegate.
			return OnDemandSingletonMonoBehaviour<Online>.Instance.request.RunWebRequestRDV( OnlineRequestManager.CreateVallaraPOSTRequest( url, true, "{}" ), OnStartPvPReceived, rdvRequest, false );
		}

		public void OnStartPvPReceived( UnityWebRequest request, object requestData )
		{
			OnlineError error = OnlineRequestManager.GetErrorFromResponse( request );
			RDVStartPvPRequest rdvRequest = (RDVStartPvPRequest)requestData;

			if ( rdvRequest.callback != null )
			{
				rdvRequest.callback( error );
			}
		}
		#endregion

		#region updatePlayerStatus
		public OnlineError RequestPlayerStatus( OnPvPPlayerStatusDelegate callback, AsyncPVPPlayer playerRef)
		{
			string url = Ubiservices.GetServiceURL(ServiceName) + "/player/status";

			RDVPvPPlayerStatusRequest rdvRequest = new RDVPvPPlayerStatusRequest();
			rdvRequest.callback = callback;
			rdvRequest.player = playerRef;

			return OnDemandSingletonMonoBehaviour<Online>.Instance.request.RunWebRequestRDV( OnlineRequestManager.CreateVallaraGETRequest( url, true ), OnPlayerStatusReceived, rdvRequest, false );
		}

		public void OnPlayerStatusReceived( UnityWebRequest request, object requestData )
		{
			OnlineError error = OnlineRequestManager.GetErrorFromResponse( request );
			RDVPvPPlayerStatusRequest rdvRequest = (RDVPvPPlayerStatusRequest)requestData;

			if ( error == OnlineError.ErrorNone )
			{
				// The body is parsed only on success and only when it is a JSON object. A body
				// that is not an object leaves the player unchanged, and the delegate is called
				// with the response error in every case.
				FullSerializer.fsData data = FullSerializer.fsJsonParser.Parse( request.downloadHandler.text );
				if ( data.IsDictionary )
				{
						// Parse player status
						ParsePlayerStatus(data.AsDictionary, rdvRequest.player);
				}
			}

			if ( rdvRequest.callback != null )
			{
				rdvRequest.callback(error);
			}
		}
		#endregion

		#region updateLeagueStatus
		public OnlineError RequestLeagueStatus( OnPvPLeagueStatusDelegate callback, int leagueId, AsyncPVPLeague leagueRef )
		{
			// The league id becomes a path segment, so league 12 gives .../leagues/12.
			string url = Ubiservices.GetServiceURL(ServiceName) + "/leagues/" + leagueId;

			RDVPvPLeagueStatusRequest rdvRequest = new RDVPvPLeagueStatusRequest();
			rdvRequest.callback = callback;
			rdvRequest.leagueRef = leagueRef;

			return OnDemandSingletonMonoBehaviour<Online>.Instance.request.RunWebRequestRDV( OnlineRequestManager.CreateVallaraGETRequest( url, true ), OnLeagueStatusReceived, rdvRequest, false );
		}

		public void OnLeagueStatusReceived( UnityWebRequest request, object requestData )
		{
			OnlineError error = OnlineRequestManager.GetErrorFromResponse( request );
			RDVPvPLeagueStatusRequest rdvRequest = (RDVPvPLeagueStatusRequest)requestData;

			if ( error == OnlineError.ErrorNone )
			{
				FullSerializer.fsData data = FullSerializer.fsJsonParser.Parse( request.downloadHandler.text );
				if ( data.IsDictionary )
				{
					// Parse league status
					ParseLeagueStatus(data.AsDictionary, rdvRequest.leagueRef);
				}
			}

			if ( rdvRequest.callback != null )
			{
				rdvRequest.callback(error);
			}
		}
		#endregion

		#region writeDeck
		public OnlineError RequestWriteDeck( OnPvPWriteDeckDelegate callback, List<Card> deck )
		{
			// An empty deck is refused before any request is sent, and the callback is not called
			// in that case.
			if(deck.Count == 0)
			{
				return OnlineError.ErrorInvalidOperation;
			}

			string url = Ubiservices.GetServiceURL(ServiceName) + "/player/deck";

			RDVPvPWriteDeckRequest rdvRequest = new RDVPvPWriteDeckRequest();
			rdvRequest.callback = callback;

			// Builds {"cards":[{"id":...},...]} with one entry per card, in deck order, from each
			// card's config id.
			FullSerializer.fsData data = FullSerializer.fsData.CreateDictionary();
			FullSerializer.fsData deckData = FullSerializer.fsData.CreateList();
			foreach(Card card in deck) {
				FullSerializer.fsData cardData = FullSerializer.fsData.CreateDictionary();
				cardData.AsDictionary.Add("id", new FullSerializer.fsData(card.config.Id));
				deckData.AsList.Add(cardData);
			}
			data.AsDictionary.Add("cards", deckData);
			string sendData = FullSerializer.fsJsonPrinter.CompressedJson(data);

			return OnDemandSingletonMonoBehaviour<Online>.Instance.request.RunWebRequestRDV( OnlineRequestManager.CreateVallaraPOSTRequest( url, true, sendData ), OnDeckWriteReceived, rdvRequest, false );
		}

		public void OnDeckWriteReceived( UnityWebRequest request, object requestData )
		{
			OnlineError error = OnlineRequestManager.GetErrorFromResponse( request );
			RDVPvPWriteDeckRequest rdvRequest = (RDVPvPWriteDeckRequest)requestData;

			if ( rdvRequest.callback != null )
			{
				rdvRequest.callback(error);
			}
		}
		#endregion

		#region writeGear
		public OnlineError RequestWriteGear( OnPvPWriteDeckDelegate callback, List<GearConfig> gearConfig )
		{
			if(gearConfig.Count == 0)
			{
				return OnlineError.ErrorInvalidOperation;
			}

			string url = Ubiservices.GetServiceURL(ServiceName) + "/player/gear";

			// Gear reuses the deck request class and delegate type. The body is
			// {"gear":[{"id":nameKey},...]}, and an empty list is refused as with decks.
			RDVPvPWriteDeckRequest rdvRequest = new RDVPvPWriteDeckRequest();
			rdvRequest.callback = callback;

			FullSerializer.fsData data = FullSerializer.fsData.CreateDictionary();
			FullSerializer.fsData gearData = FullSerializer.fsData.CreateList();
			foreach (GearConfig item in gearConfig) {
				FullSerializer.fsData itemData = FullSerializer.fsData.CreateDictionary();
				itemData.AsDictionary.Add("id", new FullSerializer.fsData(item.nameKey));
				gearData.AsList.Add(itemData);
			}
			data.AsDictionary.Add("gear", gearData);
			string sendData = FullSerializer.fsJsonPrinter.CompressedJson(data);

			return OnDemandSingletonMonoBehaviour<Online>.Instance.request.RunWebRequestRDV( OnlineRequestManager.CreateVallaraPOSTRequest( url, true, sendData ), OnDGearWriteReceived, rdvRequest, false );
		}

		public void OnDGearWriteReceived( UnityWebRequest request, object requestData )
		{
			OnlineError error = OnlineRequestManager.GetErrorFromResponse( request );
			// This handler uses as, so a null or other-typed requestData skips the callback
			// instead of throwing on a cast.
			RDVPvPWriteDeckRequest rdvRequest = requestData as RDVPvPWriteDeckRequest;

			if ( rdvRequest != null && rdvRequest.callback != null )
			{
				rdvRequest.callback( error );
			}
		}
		#endregion

		#region parsing
		public void ParsePlayerStatus( Dictionary<string, fsData> dict, AsyncPVPPlayer playerRef )
		{
			// A missing league_id parses as -1, which marks the manager OUT_OF_LEAGUE; any other
			// value, including 0, means IN_LEAGUE.
			Singleton<AsyncPVPManager>.Instance.playerLeague.leagueId = JSONUtils.ParseInt( "league_id", dict, -1);

			if(Singleton<AsyncPVPManager>.Instance.playerLeague.leagueId == -1)
			{
				Singleton<AsyncPVPManager>.Instance.status = AsyncPVPManager.Status.OUT_OF_LEAGUE;
			}
			else
			{
				Singleton<AsyncPVPManager>.Instance.status = AsyncPVPManager.Status.IN_LEAGUE;
			}

			// Score and rank are overwritten with 0 when absent.
			playerRef.score = JSONUtils.ParseInt( "score", dict, 0);
			playerRef.rank = JSONUtils.ParseInt( "rank_id", dict, 0);

			// League will be parsed by the other call - isn't needed here
		}

		public void ParseLeagueStatus( Dictionary<string, fsData> dict, AsyncPVPLeague leagueRef )
		{
			// The id and theme default to 0 when absent.
			leagueRef.leagueId = JSONUtils.ParseInt( "rank_id", dict, 0);
			leagueRef.theme = JSONUtils.ParseInt( "theme_id", dict, 0);
			// The times are parsed here but written only when present, so a missing start or end
			// keeps the league's previous value.
			DateTime? timeStart = JSONUtils.ParseDateTimeEpoch( "start_time", dict );
			DateTime? timeEnd = JSONUtils.ParseDateTimeEpoch( "end_time", dict );
			
			// opponent_league_id = null on server when waiting for opponent (endtime 0 in response) or waiting for player to negotiate deck (i. e. opponent not null but endtime==0)
			if(leagueRef == Singleton<AsyncPVPManager>.Instance.playerLeague)
			{
				fsData temp = null;
				// Only the player's own league can switch the manager to WAITING, when
				// opponent_league_id is absent or not a 64-bit integer, such as JSON null. A
				// present id leaves the status as it was.
				if(!dict.TryGetValue("opponent_league_id", out temp) || !(temp.IsInt64))
				{
					UnityEngine.Debug.Log("Waiting!!!!");
					Singleton<AsyncPVPManager>.Instance.status = AsyncPVPManager.Status.WAITING;
				}
              
			}

			if(timeStart != null)
			{
				leagueRef.starting = (DateTime)timeStart;
			}
			if(timeEnd != null)
			{
				leagueRef.ending = (DateTime)timeEnd;
			}

			// "players" is required, and a missing key throws. The league's player list is
			// replaced by the players in the response.
			List<fsData> dPlayers = dict["players"].AsList;
			leagueRef.players.Clear();
			foreach ( fsData dPlayer in dPlayers )
			{
				// Each entry starts from a mock user, and only its name is taken from the reply.
				AsyncPVPPlayer player = AsyncPVPPlayer.CreateMockUser();

				Dictionary<string, fsData> dat = dPlayer.AsDictionary;
				player.name = JSONUtils.ParseString( "name", dat);
				leagueRef.players.Add(player);
			}	
		}
		#endregion
	}
}
