/*
 * Wraps the clans HTTP service: each public Request method builds a URL under the clans base path,
 * sometimes with a compact JSON body, and hands it to the shared Online request runner with a
 * private handler and the caller's callback as request data. Handlers read the service error from
 * the response, parse the body only when there is no error, and then invoke the callback cast back
 * from that request data. Parsing writes into the shared Teams singleton. Clan records update the
 * team looked up by id, members and applications are added to teams, and the local profile's own
 * applications go to a separate local list.
 */
namespace PrivoTro.DragonFire
{
	using System.Collections.Generic;
	using FullSerializer;
	using UnityEngine.Networking;

	public class RDVClan : RDVService
	{
		/// <summary>
		/// Every callback receives the service error first; on failure the payload is the handler's
		/// starting value, such as a null team, clan id -1 or an empty id list.
		/// </summary>
		public delegate void ClanCreatedDelegate(Error error, TeamInfo team);
		public delegate void ClanModifiedDelegate(Error error, int clanId);
		public delegate void ClanQueryDelegate(Error error, List<int> teamIds);
		public delegate void ProfileModifiedDelegate(Error error, string profileId);

		/// <summary>
		/// The service name given to the base class selects the URL that GetServiceURL returns.
		/// </summary>
		public RDVClan() : base("clansservice")
		{
		}

		private string GetBaseURL()
		{
			// All clan routes hang off this path; for example, clan 42's members resolve to the
			// base plus /clans/default/42/members.
			return GetServiceURL() + "/clans/default";
		}

		public void RequestCreateClan(ClanCreatedDelegate callback, string name, string description, int logoId, TeamInfo.TeamType type, int levelRequirement)
		{
			// Id 0 is only a placeholder, since creation posts to the base URL and never appends
			// the id.
			UpdateOrCreateClanInternal(callback, 0, name, description, logoId, type, levelRequirement, true);
		}

		public void RequestUpdateClan(ClanCreatedDelegate callback, int clanId, string name, string description, int logoId, TeamInfo.TeamType type, int levelRequirement)
		{
			UpdateOrCreateClanInternal(callback, clanId, name, description, logoId, type, levelRequirement, false);
		}

		/// <summary>
		/// Create and update send the same body and differ only in verb and URL: POST to the base
		/// URL, or PUT to base/clanId. They also use different handlers, OnClanCreated or
		/// OnClanUpdated.
		/// </summary>
		private void UpdateOrCreateClanInternal(ClanCreatedDelegate callback, int clanId, string name, string description, int logoId, TeamInfo.TeamType type, int levelRequirement, bool create)
		{
			string requestUrl = GetBaseURL();

			fsData data = fsData.CreateDictionary();
			data.AsDictionary.Add("name", new fsData(name));
			// The country comes from OnlineConfiguration rather than a parameter, so each created
			// or updated clan carries the current client's country code.
			data.AsDictionary.Add("countryCode", new fsData(OnlineConfiguration.countryCode));

			fsData metaDataField = fsData.CreateDictionary();
			data.AsDictionary.Add("metadata", metaDataField);

			// Level requirement, description and logo go under metadata, where ParseClanData reads
			// them back as new_kid_level, description and banner.
			metaDataField.AsDictionary.Add("new_kid_level", new fsData(levelRequirement));
			metaDataField.AsDictionary.Add("description", new fsData(description));
			metaDataField.AsDictionary.Add("banner", new fsData(logoId));

			string teamType;
			// Open is sent as AutoAccepted and Moderated keeps its name; any other type, including
			// Closed, is sent as Closed.
			if(type == TeamInfo.TeamType.Moderated)
			{
				teamType = "Moderated";
			}
			else if(type == TeamInfo.TeamType.Open)
			{
				teamType = "AutoAccepted";
			}
			else
			{
				teamType = "Closed";
			}

			data.AsDictionary.Add("applicationStatus", new fsData(teamType));

			string jsonData = fsJsonPrinter.CompressedJson(data);

			if(create)
			{
				// The callback rides along as request data and is cast back to ClanCreatedDelegate
				// in the handler.
				OnDemandSingletonMonoBehaviour<Online>.Instance.request.RunServiceRequestRDV(OnlineRequestManager.CreateVallaraPOSTRequest(requestUrl, true, jsonData), OnClanCreated, callback, false);
			}
			else
			{
				requestUrl = requestUrl + "/" + clanId;
				OnDemandSingletonMonoBehaviour<Online>.Instance.request.RunServiceRequestRDV(OnlineRequestManager.CreateVallaraPUTRequest(requestUrl, true, jsonData), OnClanUpdated, callback, false);
			}
		}

		private void OnClanCreated(UnityWebRequest request, object requestData)
		{
			Error occurredErr = GetServiceErrorFromResponse(request);
			TeamInfo newTeam = null;

			// The body is parsed only on success; on any error the callback gets a null team.
			if(occurredErr == Error.NoError)
			{
				Dictionary<string, fsData> responseData = ParseAsDictionary(request.downloadHandler.text);
				newTeam = OnDemandSingletonMonoBehaviour<Online>.Instance.rdvClanClient.ParseClanData(responseData);
			}

			// A null callback is allowed; on success the clan data has still been parsed into the
			// Teams store.
			if(requestData != null)
			{
				((ClanCreatedDelegate)requestData)(occurredErr, newTeam);
			}
		}

		/// <summary>
		/// Follows the same flow as OnClanCreated, because update and create responses share the
		/// ClanCreatedDelegate signature.
		/// </summary>
		private void OnClanUpdated(UnityWebRequest request, object requestData)
		{
			Error occurredErr = GetServiceErrorFromResponse(request);
			TeamInfo updatedTeam = null;

			if(occurredErr == Error.NoError)
			{
				Dictionary<string, fsData> responseData = ParseAsDictionary(request.downloadHandler.text);
				updatedTeam = OnDemandSingletonMonoBehaviour<Online>.Instance.rdvClanClient.ParseClanData(responseData);
			}

			if(requestData != null)
			{
				((ClanCreatedDelegate)requestData)(occurredErr, updatedTeam);
			}
		}

		public void RequestGetClan(ClanModifiedDelegate callback, int clanId)
		{
			string requestUrl = GetBaseURL() + "/" + clanId;
			OnDemandSingletonMonoBehaviour<Online>.Instance.request.RunServiceRequestRDV(OnlineRequestManager.CreateVallaraGETRequest(requestUrl, true), OnClanReceived, callback, false);
		}

		private void OnClanReceived(UnityWebRequest request, object requestData)
		{
			Error occurredErr = GetServiceErrorFromResponse(request);
			// -1 is what the callback sees when the service reports an error.
			int clanId = -1;

			if(occurredErr == Error.NoError)
			{
				Dictionary<string, fsData> responseData = ParseAsDictionary(request.downloadHandler.text);
				// This handler parses through this instance and reports only the id; the full team
				// stays in the Teams store for callers to read.
				clanId = ParseClanData(responseData).teamId;
			}

			if(requestData != null)
			{
				((ClanModifiedDelegate)requestData)(occurredErr, clanId);
			}
		}

		public void RequestDeleteClan(CallBackDelegate callback, int clanId)
		{
			string requestUrl = GetBaseURL() + "/" + clanId;
			// DefaultResponseHandler from the base class passes the outcome to the plain callback.
			OnDemandSingletonMonoBehaviour<Online>.Instance.request.RunServiceRequestRDV(OnlineRequestManager.CreateVallaraDELETERequest(requestUrl, true), DefaultResponseHandler, callback, false);
		}

		public void RequestGetClanMembers(CallBackDelegate callback, int clanId)
		{
			string requestUrl = GetBaseURL() + "/" + clanId + "/members";
			OnDemandSingletonMonoBehaviour<Online>.Instance.request.RunServiceRequestRDV(OnlineRequestManager.CreateVallaraGETRequest(requestUrl, true), OnClanMembersReceived, callback, false);
		}

		private void OnClanMembersReceived(UnityWebRequest request, object requestData)
		{
		}

		public void RequestSearchClansByName(ClanQueryDelegate callback, string name, int startIndex, int limit)
		{
			// The offset and limit are passed through as given; for example, startIndex 20 and
			// limit 10 request the third page of ten.
			string requestUrl = GetBaseURL() + "?name=" + UnityWebRequest.EscapeURL(name) + "&offset=" + startIndex + "&limit=" + limit;
			OnDemandSingletonMonoBehaviour<Online>.Instance.request.RunServiceRequestRDV(OnlineRequestManager.CreateVallaraGETRequest(requestUrl, true), OnClanSearchCompleted, callback, false);
		}

		public void RequestSearchClansByProfileId(ClanQueryDelegate callback, string profileId)
		{
			// Both searches finish in OnClanSearchCompleted, so their callbacks have the same
			// shape.
			string requestUrl = GetBaseURL() + "?users=" + profileId;
			OnDemandSingletonMonoBehaviour<Online>.Instance.request.RunServiceRequestRDV(OnlineRequestManager.CreateVallaraGETRequest(requestUrl, true), OnClanSearchCompleted, callback, false);
		}

		private void OnClanSearchCompleted(UnityWebRequest request, object requestData)
		{
			Error occurredErr = GetServiceErrorFromResponse(request);
			// The list starts empty, so an error or a response without clans yields an empty list
			// rather than null.
			List<int> teams = new List<int>();

			if(occurredErr == Error.NoError)
			{
				Dictionary<string, fsData> responseData = ParseAsDictionary(request.downloadHandler.text);
				// Each returned clan is merged into the Teams store first, so every id handed to
				// the callback can be looked up there.
				ParseClanSearchResult(responseData);

				if(JSONUtils.ContainsNotNull("clans", responseData))
				{
					foreach(fsData data in responseData["clans"].AsList)
					{
						// A clan entry without an id is listed as 0.
						teams.Add(JSONUtils.ParseInt("id", data.AsDictionary, 0));
					}
				}
			}

			if(requestData != null)
			{
				((ClanQueryDelegate)requestData)(occurredErr, teams);
			}
		}

		public void RequestRemoveFromClan(ProfileModifiedDelegate callback, int clanId, string profileId)
		{
			// Removal and rank change share this member route and differ only by verb.
			string requestUrl = GetBaseURL() + "/" + clanId + "/members/profiles/" + profileId;
			// The profile id is packed with the callback because the response body is not read,
			// yet the callback must learn which profile the request concerned.
			OnDemandSingletonMonoBehaviour<Online>.Instance.request.RunServiceRequestRDV(OnlineRequestManager.CreateVallaraDELETERequest(requestUrl, true), ProfileResponseHandler, new ProfileRequestObject(callback, profileId), false);
		}

		public void RequestCreateInvitation(RDVService.CallBackDelegate callback, int clanId, string profileId, string message)
		{
			string requestUrl = GetBaseURL() + "/" + clanId + "/invitations";

			fsData data = fsData.CreateDictionary();
			data.AsDictionary.Add("profileId", new fsData(profileId));
			data.AsDictionary.Add("message", new fsData(message));

			string jsonData = fsJsonPrinter.CompressedJson(data);

			OnDemandSingletonMonoBehaviour<Online>.Instance.request.RunServiceRequestRDV(OnlineRequestManager.CreateVallaraPOSTRequest(requestUrl, true, jsonData), DefaultResponseHandler, callback, false);
		}

		public void RequestGetPendingInvitations(CallBackDelegate callback, int clanId, string profileId)
		{
			string requestUrl = GetBaseURL() + "/" + clanId + "/invitations";
			OnDemandSingletonMonoBehaviour<Online>.Instance.request.RunServiceRequestRDV(OnlineRequestManager.CreateVallaraGETRequest(requestUrl, true), OnInvitationsReceived, callback, false);
		}

		private void OnInvitationsReceived(UnityWebRequest request, object requestData)
		{
			ParseResponse(request, requestData, ParseInvitations, (CallBackDelegate)requestData);
		}

		public void RequestAcceptInvitation(RDVClan.ProfileModifiedDelegate callback, int clanId, string profileId)
		{
			string requestUrl = GetBaseURL() + "/" + clanId + "/invitations/profiles/" + profileId;
			// Accepting PUTs an empty JSON object to the same route that rejecting DELETEs.
			OnDemandSingletonMonoBehaviour<Online>.Instance.request.RunServiceRequestRDV(OnlineRequestManager.CreateVallaraPUTRequest(requestUrl, true, "{}"), ProfileResponseHandler, new ProfileRequestObject(callback, profileId), false);
		}

		public void RequestRejectInvitation(ProfileModifiedDelegate callback, int clanId, string profileId)
		{
			string requestUrl = GetBaseURL() + "/" + clanId + "/invitations/profiles/" + profileId;
			OnDemandSingletonMonoBehaviour<Online>.Instance.request.RunServiceRequestRDV(OnlineRequestManager.CreateVallaraDELETERequest(requestUrl, true), ProfileResponseHandler, new ProfileRequestObject(callback, profileId), false);
		}

		public void RequestCreateApplication(CallBackDelegate callback, int clanId, string plea, string message)
		{
			string requestUrl = GetBaseURL() + "/" + clanId + "/applications";

			fsData data = fsData.CreateDictionary();
			data.AsDictionary.Add("plea", new fsData(plea));
			data.AsDictionary.Add("message", new fsData(message));

			string jsonData = fsJsonPrinter.CompressedJson(data);

			OnDemandSingletonMonoBehaviour<Online>.Instance.request.RunServiceRequestRDV(OnlineRequestManager.CreateVallaraPOSTRequest(requestUrl, true, jsonData), DefaultResponseHandler, callback, false);
		}

		public void RequestGetPendingApplications(CallBackDelegate callback, int clanId)
		{
			string requestUrl = GetBaseURL() + "/" + clanId + "/applications";
			OnDemandSingletonMonoBehaviour<Online>.Instance.request.RunServiceRequestRDV(OnlineRequestManager.CreateVallaraGETRequest(requestUrl, true), OnApplicationsReceived, callback, false);
		}

		private void OnApplicationsReceived(UnityWebRequest request, object requestData)
		{
			// ParseApplications sorts the returned applications into the local team or the local
			// applications list before the callback runs.
			ParseResponse(request, requestData, ParseApplications, (CallBackDelegate)requestData);
		}

		public void RequestAcceptApplication(ProfileModifiedDelegate callback, int clanId, string profileId)
		{
			string requestUrl = GetBaseURL() + "/" + clanId + "/applications/profiles/" + profileId;
			// As with invitations, a PUT with an empty object accepts and a DELETE on the same
			// route rejects.
			OnDemandSingletonMonoBehaviour<Online>.Instance.request.RunServiceRequestRDV(OnlineRequestManager.CreateVallaraPUTRequest(requestUrl, true, "{}"), ProfileResponseHandler, new ProfileRequestObject(callback, profileId), false);
		}

		public void RequestRejectApplication(ProfileModifiedDelegate callback, int clanId, string profileId)
		{
			string requestUrl = GetBaseURL() + "/" + clanId + "/applications/profiles/" + profileId;
			OnDemandSingletonMonoBehaviour<Online>.Instance.request.RunServiceRequestRDV(OnlineRequestManager.CreateVallaraDELETERequest(requestUrl, true), ProfileResponseHandler, new ProfileRequestObject(callback, profileId), false);
		}

		public void RequestChangeMemberRank(ProfileModifiedDelegate callback, int clanId, string profileId, TeamMember.Rank newRank)
		{
			string requestUrl = GetBaseURL() + "/" + clanId + "/members/profiles/" + profileId;

			fsData data = fsData.CreateDictionary();
			// The rank is sent as the string from TeamMember.RankToString, which ParseClanMembers
			// turns back with StringToRank.
			data.AsDictionary.Add("role", new fsData(TeamMember.RankToString(newRank)));

			string jsonData = fsJsonPrinter.CompressedJson(data);

			OnDemandSingletonMonoBehaviour<Online>.Instance.request.RunServiceRequestRDV(OnlineRequestManager.CreateVallaraPUTRequest(requestUrl, true, jsonData), ProfileResponseHandler, new ProfileRequestObject(callback, profileId), false);
		}

		private void ProfileResponseHandler(UnityWebRequest request, object requestData)
		{
			Error err = GetServiceErrorFromResponse(request);

			ProfileRequestObject reqObj = (ProfileRequestObject)requestData;

			// The error is reported together with the profile id stored at request time, since the
			// body is never parsed here.
			if(reqObj.callback != null)
			{
				reqObj.callback(err, reqObj.profileId);
			}
		}

		private void ParseClanDataInternal(Dictionary<string, fsData> dict)
		{
			ParseClanData(dict);
		}

		/// <summary>
		/// Fills the team fetched by id from the Teams store instead of building a new object, so
		/// parsing one clan twice updates the same TeamInfo; a missing id reads as 0.
		/// </summary>
		public TeamInfo ParseClanData(Dictionary<string, fsData> dict)
		{
			int clanId = JSONUtils.ParseInt("id", dict, 0);
			TeamInfo team = OnDemandSingletonMonoBehaviour<Teams>.Instance.teams.GetTeam(clanId);
	
			if(JSONUtils.ContainsNotNull("members", dict))
			{
				List<fsData> teamMembers = dict["members"].AsList;

				if(teamMembers.Count > 0)
				{
					// Members are attached by each entry's own clanId, not by the clan id read
					// above.
					ParseClanMembers(teamMembers);
				}
			}

			if(JSONUtils.ContainsNotNull("metadata", dict))
			{
				Dictionary<string, fsData> metaData = dict["metadata"].AsDictionary;

				// Inside metadata, a missing level defaults to 1 and a missing banner to 0;
				// without metadata, these three fields keep their previous values.
				team.requiredLevel = JSONUtils.ParseInt("new_kid_level", metaData, 1);
				team.logoId = JSONUtils.ParseInt("banner", metaData, 0);
				team.description = JSONUtils.ParseString("description", metaData);
			}

			// Applications embedded in a clan response are routed the same way as those from the
			// applications endpoint.
			ParseApplications(dict);

			team.memberCount = JSONUtils.ParseInt("membersCount", dict, 0);
			team.memberLimit = JSONUtils.ParseInt("maxMembersCount", dict, 0);
			team.name = JSONUtils.ParseString("name", dict);

			// A missing status defaults to Closed and any unknown string also becomes Closed.
			// AutoAccepted becomes Open, mirroring the mapping used when sending.
			string teamType = JSONUtils.ParseString("applicationStatus", dict, "Closed");

			if(teamType == "Moderated")
			{
				team.type = TeamInfo.TeamType.Moderated;
			}
			else if(teamType == "AutoAccepted")
			{
				team.type = TeamInfo.TeamType.Open;
			}
			else
			{
				team.type = TeamInfo.TeamType.Closed;
			}

			return team;
		}

		private void ParseClanMembers(List<fsData> list)
		{
			foreach(fsData item in list)
			{
				Dictionary<string,fsData> member = item.AsDictionary;

				int clanId = JSONUtils.ParseInt("clanId", member, 0);
				string profileId = JSONUtils.ParseString("profileId", member);

				TeamInfo team = OnDemandSingletonMonoBehaviour<Teams>.Instance.teams.GetTeam(clanId);
				// AddMember returns the member entry, whose rank is then set from the role string.
				TeamMember teamMember = team.AddMember(profileId);
				teamMember.rank = TeamMember.StringToRank(JSONUtils.ParseString("role", member));
			}
		}

		private void ParseClanSearchResult(Dictionary<string, fsData> dict)
		{
			// Each clan entry updates its team in the store; the returned teams are discarded, and
			// the caller collects ids separately.
			if(JSONUtils.ContainsNotNull("clans", dict))
			{
				List<fsData> teamData = dict["clans"].AsList;

				foreach(fsData data in teamData)
				{
					ParseClanData(data.AsDictionary);
				}
			}
		}

		private void ParseInvitations(Dictionary<string, fsData> dict)
		{
		}

		public void ParseApplications(Dictionary<string, fsData> dict)
		{
			// Nothing changes when the key is missing or null, so a response without applications
			// leaves both application lists as they were.
			if(JSONUtils.ContainsNotNull("applications", dict))
			{
				// Applications from other profiles are attached to the team returned by
				// GetTeamLocal, not to the team named by each entry's clanId.
				TeamInfo team = OnDemandSingletonMonoBehaviour<Teams>.Instance.teams.GetTeamLocal();
				List<fsData> applications = dict["applications"].AsList;

				if(team != null)
				{
					// The local team's applications are cleared before refilling, so each response
					// replaces them rather than adding to them; localApplications is only appended
					// to here.
					team.ResetApplications();
				}

				foreach (fsData item in applications)
				{
					Dictionary<string, fsData> application = item.AsDictionary;

					// -1 stands for an application without a clan id.
					int clanId = JSONUtils.ParseInt("clanId", application, -1);
					string plea = JSONUtils.ParseString("plea", application);
					// A missing profile id defaults to the local profile, so such an entry counts
					// as the local player's own application.
					string profileId = JSONUtils.ParseString("profileId", application, OnlineConfiguration.vallaraProfileId);

					// Entries from the local profile are its own outgoing applications; the rest
					// are applications to the local team and are dropped when there is no local
					// team.
					if(profileId == OnlineConfiguration.vallaraProfileId)
					{
						OnDemandSingletonMonoBehaviour<Teams>.Instance.applications.localApplications.Add(new TeamApplication(profileId, plea, clanId));
					}
					else if(team != null)
					{
						team.AddApplication(clanId, profileId, plea);
					}
				}
			}
		}

		/// <summary>
		/// Pairs a callback with the profile id it was issued for, so ProfileResponseHandler can
		/// pass that id back unchanged.
		/// </summary>
		private class ProfileRequestObject
		{
			public ProfileModifiedDelegate callback;
			public string profileId;

			public ProfileRequestObject(ProfileModifiedDelegate callback, string profileId)
			{
				this.callback = callback;
				this.profileId = profileId;
			}
		}
	}
}
