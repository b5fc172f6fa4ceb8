/*
 * Talks to the team service for team setup, search, member and team details, chat, and card
 * requests and donations. Replies become state on the Teams singleton or values passed to callers.
 * Each Request method builds a URL from GetServiceURL plus a path and hands the request to the
 * Online request manager, together with a handler and the caller's callback or query object. The
 * handler later gets that object back as requestData and casts it to the type its request passed.
 * Handlers that parse inline read the body only on NoError but still call the callback, if any,
 * with the error. Chat and item-request handlers rebuild lists on Teams, so a successful reply
 * replaces what an earlier one stored.
 */
using System;
using System.Collections.Generic;
using UnityEngine.Networking;
using FullSerializer;

namespace PrivoTro.DragonFire {
	public class RDVTeam : RDVService {
		public RDVTeam() : base("team") {
		}

		/// <summary>
		/// Posts an empty JSON object to /init. The reply may carry the player's own team and its
		/// pending applications, both applied in OnTeamsInitReceived.
		/// </summary>
		public void RequestInitTeams( RDVService.CallBackDelegate callback ) {
			string funcURL = GetServiceURL() + "/init";
			OnDemandSingletonMonoBehaviour<Online>.Instance.request.RunServiceRequestRDV( OnlineRequestManager.CreateVallaraPOSTRequest( funcURL, true, "{}"), OnTeamsInitReceived, callback, true );
		}

		/// <summary>
		/// Stores a present "team" entry as the local team and replaces local applications when
		/// "applications" is present. A key that is absent or null leaves its state untouched.
		/// </summary>
		private void OnTeamsInitReceived( UnityWebRequest request, object requestData ) {
			Error error = GetServiceErrorFromResponse( request );
			if( error == Error.NoError ) {
				Dictionary<string, fsData> match = ParseAsDictionary( request.downloadHandler.text );
				if( match != null ) {
					if( JSONUtils.ContainsNotNull( "team", match ) ) {
						TeamInfo info = OnDemandSingletonMonoBehaviour<Online>.Instance.rdvClanClient.ParseClanData( match["team"].AsDictionary );
						OnDemandSingletonMonoBehaviour<Teams>.Instance.teams.SetTeamLocal( info );					
					}

					if( JSONUtils.ContainsNotNull( "applications", match ) ) {
						// Cleared first so entries from an earlier init are not kept alongside the
						// new ones. ParseApplications receives the whole reply rather than just
						// the applications entry.
						OnDemandSingletonMonoBehaviour<Teams>.Instance.applications.localApplications.Clear();
						OnDemandSingletonMonoBehaviour<Online>.Instance.rdvClanClient.ParseApplications(match);
					}
				}	
			}

			// requestData is the callback given to RequestInitTeams. It is called with the error
			// whether or not any parsing happened.
			if (requestData != null) {
				((RDVService.CallBackDelegate)requestData)(error);
			}
		}

		/// <summary>
		/// Gets suggested teams with a GET to /suggestions and reports only their ids through
		/// OnSuggestReceived.
		/// </summary>
		public void RequestSuggestions(TeamQueryDelegate callback)
		{
			string funcURL = GetServiceURL() + "/suggestions";
			OnDemandSingletonMonoBehaviour<Online>.Instance.request.RunServiceRequestRDV(OnlineRequestManager.CreateVallaraGETRequest(funcURL, true), OnSuggestReceived, callback, true);
		}

		private void OnSuggestReceived(UnityWebRequest request, object requestData)
		{
			Error error = GetServiceErrorFromResponse(request);
			// Stays empty when the request fails or the body is not a list, so this callback
			// always gets a non-null list.
			List<int> teamIds = new List<int>();
			if (error == Error.NoError) {
				List<fsData> match = ParseAsList(request.downloadHandler.text);
				if (match != null) {
					// Each element is parsed as clan data, but only its teamId is handed to the
					// callback.
					foreach (fsData dItem in match) {
						TeamInfo info = OnDemandSingletonMonoBehaviour<Online>.Instance.rdvClanClient.ParseClanData(dItem.AsDictionary);
						teamIds.Add(info.teamId);
					}					
				}
			}

			if (requestData != null) {
				((RDVTeam.TeamQueryDelegate)requestData)(error, teamIds);
			}
		}

		/// <summary>
		/// Builds a query string holding only the filters that are set. It sends limit always,
		/// offset unless startIndex is -1, name when non-null, member bounds and trophies when
		/// above zero, and can_join only when true. For example, SearchTeam(cb, "Red", 5) gives
		/// ?limit=50&amp;offset=0&amp;name=Red&amp;members_min=5&amp;can_join=True.
		/// </summary>
		public void SearchTeam(TeamQueryDelegate callback, string name = null, int membersMin = 0, int membersMax = 0, int trophies = 0, bool canJoin = true, int startIndex = 0, int limit = 50) {
			string param = "?limit=" + limit;
			if (startIndex != -1) {
				param += "&offset=" + startIndex;
			}

			if (name != null) {
				param += "&name=" + UnityWebRequest.EscapeURL(name);
			}

			if (membersMin > 0) {
				param += "&members_min=" + membersMin;
			}

			if (membersMax > 0) {
				param += "&members_max=" + membersMax;
			}

			if (trophies > 0) {
				param += "&trophies=" + trophies;
			}

			if (canJoin) {
				// Concatenating a bool writes "True", so the parameter reads can_join=True. A
				// false value sends no can_join at all.
				param += "&can_join=" + canJoin;
			}

			string funcURL = GetServiceURL() + "/search" + param;
			OnDemandSingletonMonoBehaviour<Online>.Instance.request.RunServiceRequestRDV(OnlineRequestManager.CreateVallaraGETRequest(funcURL, true), OnSearchCompleted, callback, false);
		}

		/// <summary>
		/// Parses like OnSuggestReceived: a list of clan entries reduced to team ids, with an empty
		/// list on failure.
		/// </summary>
		public void OnSearchCompleted(UnityWebRequest request, object requestData) {
			Error error = GetServiceErrorFromResponse(request);
			List<int> teamIds = new List<int>();
			if (error == Error.NoError) {
				List<fsData> match = ParseAsList(request.downloadHandler.text);
				if (match != null) {
					foreach (fsData dItem in match) {
						TeamInfo info = OnDemandSingletonMonoBehaviour<Online>.Instance.rdvClanClient.ParseClanData(dItem.AsDictionary);
						teamIds.Add(info.teamId);
					}
				}
			}

			if (requestData != null) {
				((TeamQueryDelegate)requestData)(error, teamIds);
			}
		}

		/// <summary>
		/// Fetches /members/{profileId}. The reply fills in the given member object, which
		/// OnMemberDetails then hands to the callback.
		/// </summary>
		public void RequestMemberDetails(MemberDetailDelegate callback, TeamMember member) {
			string funcURL = GetServiceURL() + "/members/" + member.profileId;
			// The handler receives a single requestData object, so the callback and the member are
			// packed together here.
			MemberQueryObject query = new MemberQueryObject();
			query.callbck = callback;
			query.member = member;
			OnDemandSingletonMonoBehaviour<Online>.Instance.request.RunServiceRequestRDV(OnlineRequestManager.CreateVallaraGETRequest( funcURL, true), OnMemberDetails, query, false);
		}

		class MemberQueryObject {
			public MemberDetailDelegate callbck;
			public TeamMember member;
		}

		/// <summary>
		/// Fills query.member.avatar with avatar look, active gear and statistics, each only when
		/// its key is present and non-null. The callback receives the same TeamMember instance
		/// passed to RequestMemberDetails, updated in place on success and untouched on error.
		/// </summary>
		public void OnMemberDetails(UnityWebRequest request, object requestData) {
			Error error = GetServiceErrorFromResponse(request);
			MemberQueryObject query = (MemberQueryObject)requestData;
			if (error == Error.NoError) {
				// Created on demand so the parsers below have an object to write into.
				if (query.member.avatar == null) {
					query.member.avatar = new TeamMember.MemberDetails();
				}

				Dictionary<string, fsData> dict = ParseAsDictionary(request.downloadHandler.text);
				if (JSONUtils.ContainsNotNull("avatar", dict)) {
					Dictionary<string, fsData> avDict = dict["avatar"].AsDictionary;
					// Gender and skin colour are written through out parameters. The customization
					// collections are passed as existing objects for ParseAvatar to fill.
					OnDemandSingletonMonoBehaviour<Online>.Instance.rdvGameStateClient.ParseAvatar(avDict, out query.member.avatar.gender,
								out query.member.avatar.skinColor, query.member.avatar.avatarCustomization, query.member.avatar.avatarPieceColorCustomization, false);
				}

				if(JSONUtils.ContainsNotNull("active_gear", dict)) {
					List<fsData> active_gear = dict["active_gear"].AsList;
					query.member.avatar.activeGear = OnDemandSingletonMonoBehaviour<Online>.Instance.rdvGameStateClient.ParseActiveGear(active_gear, false);
				}

				if (JSONUtils.ContainsNotNull("statistics", dict)) {
					Dictionary<string, fsData> statDict = dict["statistics"].AsDictionary;
					OnDemandSingletonMonoBehaviour<Online>.Instance.rdvStatisticClient.ParseStatistics(statDict, query.member.avatar.statistics);
				}
			}

			if (query.callbck != null) {
				query.callbck(error, query.member);
			}
		}

		public delegate void MemberDetailDelegate(Error error, TeamMember member);

		/// <summary>
		/// Fetches /teams/{teamId}. The callback gets the parsed TeamInfo, or null when the request
		/// failed.
		/// </summary>
		public void RequestTeam(TeamDetailDelegate callback, TeamInfo team) {
			string funcURL = GetServiceURL() + "/teams/" + team.teamId;
			OnDemandSingletonMonoBehaviour<Online>.Instance.request.RunServiceRequestRDV(OnlineRequestManager.CreateVallaraGETRequest( funcURL, true), OnTeamReceived, callback, false);
		}

		public void OnTeamReceived(UnityWebRequest request, object requestData) {
			Error error = GetServiceErrorFromResponse( request );
			TeamInfo info = null;
			if( error == Error.NoError ) {
				Dictionary<string, fsData> dict = ParseAsDictionary(request.downloadHandler.text);
				info = OnDemandSingletonMonoBehaviour<Online>.Instance.rdvClanClient.ParseClanData(dict);
			}

			if( requestData != null ) {
				((RDVTeam.TeamDetailDelegate)requestData)(error, info);
			}
		}

		public delegate void TeamQueryDelegate(Error error, List<int> teamIds);
		public delegate void TeamDetailDelegate(Error error, TeamInfo team);

		/// <summary>
		/// Posts a chat message to /debug/chat. The reply goes through the same handler as a chat
		/// fetch, so it is parsed as the message list and replaces the local chat.
		/// </summary>
		public void RequestCreateMessage(CallBackDelegate callback, string message) {
			string funcURL = GetServiceURL() + "/debug/chat";
			string postData = "{\"message\":\"" + message + "\"}";
			OnDemandSingletonMonoBehaviour<Online>.Instance.request.RunServiceRequestRDV(OnlineRequestManager.CreateVallaraPOSTRequest( funcURL, true, postData), OnChatMessagesReceived, callback, false);
		}

		public void RequestChatMessages(CallBackDelegate callback) {
			string funcURL = GetServiceURL() + "/debug/chat";
			OnDemandSingletonMonoBehaviour<Online>.Instance.request.RunServiceRequestRDV( OnlineRequestManager.CreateVallaraGETRequest( funcURL, true), OnChatMessagesReceived, callback, false);
		}

		/// <summary>
		/// Rebuilds the local chat from the received list. Messages are cleared only once a list
		/// has parsed, then each entry is rebuilt. Entries whose profile_id is not a member of the
		/// local team are dropped.
		/// </summary>
		public void OnChatMessagesReceived(UnityWebRequest request, object requestData) {
			Error error = GetServiceErrorFromResponse(request);
			if (error == Error.NoError) {
				List<fsData> data = ParseAsList(request.downloadHandler.text);
				if (data != null) {
					OnDemandSingletonMonoBehaviour<Teams>.Instance.chat.GetMessages().Clear();
					foreach (fsData message in data) {
						Dictionary<string, fsData> dict = message.AsDictionary;
						TeamChatMessage info = new TeamChatMessage();
						// time is epoch seconds, converted to local time. A missing time defaults
						// to 1.
						info.time = TimeUtil.EpochTimeStampToDateTime((uint)JSONUtils.ParseLong("time", dict, 1)).ToLocalTime();
						// The sender is looked up in the local team, so a local team must be set
						// before chat replies arrive.
						info.from = OnDemandSingletonMonoBehaviour<Teams>.Instance.teams.GetTeamLocal().GetMember( JSONUtils.ParseString("profile_id", dict, ""));
						info.message = JSONUtils.ParseString("message", dict, "");
						info.messageType = (TeamChatMessage.Type)JSONUtils.ParseInt("type", dict, 0);
						if( info.from != null ) {
							OnDemandSingletonMonoBehaviour<Teams>.Instance.chat.AddMessage(info);
						}
					}
				}
			}

			if (requestData != null) {
				((RDVService.CallBackDelegate)requestData)(error);
			}
		}

		/// <summary>
		/// Asks the team for copies of a card by posting {"card_id":N} to /requests.
		/// DefaultResponseHandler handles the reply.
		/// </summary>
		public void RequestCard(CallBackDelegate callback, int cardId) {
			string funcURL = GetServiceURL() + "/requests";
			string postData = "{\"card_id\":" + cardId + "}";
			OnDemandSingletonMonoBehaviour<Online>.Instance.request.RunServiceRequestRDV( OnlineRequestManager.CreateVallaraPOSTRequest( funcURL, true, postData), DefaultResponseHandler, callback, false);
		}

		/// <summary>
		/// GETs /requests and rebuilds the item-request lists from the reply through
		/// ParseItemRequests.
		/// </summary>
		public void RequestPendingRequests(CallBackDelegate callback) {
			string funcURL = GetServiceURL() + "/requests";
			OnDemandSingletonMonoBehaviour<Online>.Instance.request.RunServiceRequestRDV( OnlineRequestManager.CreateVallaraGETRequest( funcURL, true), OnPendingItemRequests, callback, false);
		}

		private void OnPendingItemRequests(UnityWebRequest request, object requestData) {
			ParseResponse(request, requestData, ParseItemRequests, (CallBackDelegate)requestData);
		}

		/// <summary>
		/// Posts the member's profile_id to /donations. The reply is parsed as an updated request
		/// list, the same way as in RequestPendingRequests.
		/// </summary>
		public void RequestDonateCard(CallBackDelegate callback, TeamMember member) {
			string funcURL = GetServiceURL() + "/donations";
			string postData = "{\"profile_id\":\"" + member.profileId + "\"}";			
			OnDemandSingletonMonoBehaviour<Online>.Instance.request.RunServiceRequestRDV( OnlineRequestManager.CreateVallaraPOSTRequest( funcURL, true, postData), OnCardDonated, callback, false);
		}

		void OnCardDonated(UnityWebRequest request, object requestData) {
			ParseResponse(request, requestData, ParseItemRequests, (CallBackDelegate)requestData);
		}

		/// <summary>
		/// Rebuilds team item requests only when the reply has a "requests" list. Existing requests
		/// are reset first. Each card request with a known card and a sender in the local team is
		/// then kept if IsValid accepts it.
		/// </summary>
		void ParseItemRequests(Dictionary<string, fsData> dict) {
			if (JSONUtils.ContainsNotNull("requests", dict)) {
				OnDemandSingletonMonoBehaviour<Teams>.Instance.items.ResetRequests();
				List<fsData> requestsData = dict["requests"].AsList;
				foreach (fsData data in requestsData) {
					Dictionary<string, fsData> requestMap = data.AsDictionary;
					string profileId = JSONUtils.ParseString("profile_id", requestMap, "");
					// Moves expiry 60 seconds earlier than the server value; for example,
					// valid_until 5000 becomes 4940.
					uint validUntil = (uint)JSONUtils.ParseLong("valid_until", requestMap, 0) - 60u;
					int copies = JSONUtils.ParseInt("copies", requestMap, 0);
					int maxCopies = JSONUtils.ParseInt("max_copies", requestMap, 0);

					TeamItemRequest request = null;
					// Only card requests are built. An entry without card_id leaves request null
					// and is skipped.
					if(requestMap.ContainsKey("card_id")) {
						int cardId = JSONUtils.ParseInt("card_id", requestMap, 0);
						TeamMember member = OnDemandSingletonMonoBehaviour<Teams>.Instance.teams.GetTeamLocal().GetMember(profileId);
						if(CardConfigs.GetCardById(cardId) != null && member != null ) {
							request = TeamItemRequest.CreateCardRequest(member, cardId, maxCopies, copies);
						}
					}

					if(request != null) {
						request.validUntil = validUntil;
						if(request.IsValid()) {
							// The player's own requests are told apart by matching the sender
							// against the local profile id; all others go to memberItemRequests.
							if(profileId == OnlineConfiguration.vallaraProfileId) {
								OnDemandSingletonMonoBehaviour<Teams>.Instance.items.localItemRequests.Add(request);
							} else {
								OnDemandSingletonMonoBehaviour<Teams>.Instance.items.memberItemRequests.Add(request);
							}
						}
					}
				}
			}
		}
	}
}
