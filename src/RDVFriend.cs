/*
 * Builds JSON bodies for the "friend" service and posts them. The service links external profile
 * ids, adds friend lists tagged by network, and fetches a friend leaderboard. The write requests
 * pass the caller's callback to the shared DefaultResponseHandler. The leaderboard read wraps the
 * callback and the target block in a private holder object, so that its own handler can fill, sort
 * and rank the entries before reporting back.
 */
namespace PrivoTro.DragonFire
{
	public class RDVFriend : RDVService
	{
		public RDVFriend() : base("friend")
		{			
		}
		
		public void RequestUpdateExternalProfiles(RDVService.CallBackDelegate callback, string facebookProfile, string gameCenterProfile)
		{
			// Each profile key is added only when its string is non-empty, so the body can end up
			// as an empty object.
			string url = GetServiceURL() + "/profile";

			FullSerializer.fsData root = FullSerializer.fsData.CreateDictionary ();

			if(string.IsNullOrEmpty (facebookProfile) == false)
			{
				root.AsDictionary.Add ("facebook", new FullSerializer.fsData ( facebookProfile ));
			}
			
			if(string.IsNullOrEmpty (gameCenterProfile) == false)
			{
				root.AsDictionary.Add ("gamecenter", new FullSerializer.fsData ( gameCenterProfile ));
			}
			
			string bodyStr = FullSerializer.fsJsonPrinter.CompressedJson (root);

			// An empty object prints as "{}", which is two characters. So when both profiles are
			// empty no request is made and the callback is never called.
			if(bodyStr.Length > 4)
			{
				OnDemandSingletonMonoBehaviour<Online>.Instance.request.RunWebRequestRDV (
					OnlineRequestManager.CreateVallaraPOSTRequest (url, true, bodyStr), 
					new Online.OnWebRequestResponse (this.DefaultResponseHandler), callback, true);
			}
		}

		public void RequestAddFacebookFriends(RDVService.CallBackDelegate callback, System.Collections.Generic.List<string> profileIds)
		{
			RequestAddFriendsInternal (callback, profileIds, "facebook");
		}

		public void RequestAddUPlayFriends(RDVService.CallBackDelegate callback, System.Collections.Generic.List<string> profileIds)
		{
			RequestAddFriendsInternal (callback, profileIds, "uplay");
		}

		/// <summary>
		/// The body has the shape {"&lt;type&gt;":[{"id":"..."},...]}, where type is "facebook" or
		/// "uplay" from the public wrappers. An empty id list still posts an empty array.
		/// </summary>
		private void RequestAddFriendsInternal(RDVService.CallBackDelegate callback, System.Collections.Generic.List<string> profileIds, string type)
		{
			string url = GetServiceURL() + "/friends";

			FullSerializer.fsData root = FullSerializer.fsData.CreateDictionary ();
			FullSerializer.fsData friendsRoot = FullSerializer.fsData.CreateList ();

			foreach(string id in profileIds)
			{
				FullSerializer.fsData item = FullSerializer.fsData.CreateDictionary ();
				item.AsDictionary.Add ("id", new FullSerializer.fsData ( id ));
				
				friendsRoot.AsList.Add (item);
			}

			root.AsDictionary.Add (type, friendsRoot);

			string bodyStr = FullSerializer.fsJsonPrinter.CompressedJson (root);
			
			OnDemandSingletonMonoBehaviour<Online>.Instance.request.RunWebRequestRDV (
				OnlineRequestManager.CreateVallaraPOSTRequest (url, true, bodyStr), 
				new Online.OnWebRequestResponse (this.DefaultResponseHandler), callback, true);
		}

		/// <summary>
		/// Carries the caller's callback and the block to fill through the request's user data,
		/// since the response handler receives only that object.
		/// </summary>
		class LeaderboardRequestObject
		{
			public RDVPlayerStats2.OnLeaderBoardBlockDelegate callback;
			public OnlineLeaderBoardBlock data;
		}

		public void RequestFriendLeaderboard(RDVPlayerStats2.OnLeaderBoardBlockDelegate callback, OnlineLeaderBoardBlock resultData)
		{
			string url = GetServiceURL () + "/leaderboard";

			LeaderboardRequestObject cbk = new LeaderboardRequestObject ();
			cbk.callback = callback;
			cbk.data = resultData;

			OnDemandSingletonMonoBehaviour<Online>.Instance.request.RunWebRequestRDV (
				OnlineRequestManager.CreateVallaraGETRequest (url, true),
				new Online.OnWebRequestResponse (this.OnFriendLeaderboardReceived), cbk, true);
		}
		    
		void OnFriendLeaderboardReceived(UnityEngine.Networking.UnityWebRequest request, object requestData)
		{
			RDVService.Error err = RDVService.GetServiceErrorFromResponse (request);

			LeaderboardRequestObject cbk = (LeaderboardRequestObject)requestData;

			if (err == RDVService.Error.NoError) 
			{
				// Entries are cleared only on success. On an error the block keeps its previous
				// entries, which are still re-sorted, re-ranked and reported below.
				cbk.data.entries.Clear ();

				System.Collections.Generic.Dictionary<string, FullSerializer.fsData> rootNode = 
					ParseAsDictionary (request.downloadHandler.text);

				if(JSONUtils.ContainsNotNull("leaderboard", rootNode))
				{
					System.Collections.Generic.List<FullSerializer.fsData> nodeList = rootNode["leaderboard"].AsList;

					foreach(FullSerializer.fsData node in nodeList)
					{
						System.Collections.Generic.Dictionary<string, FullSerializer.fsData> dict = node.AsDictionary;

						// The "facebook" id wins, with "uplay" as the fallback, and null when
						// neither key is present.
						string profileId = JSONUtils.ParseString ("facebook",
																  dict,
							JSONUtils.ParseString ("uplay", dict, null));

						OnlineLeaderBoardEntry entry = new OnlineLeaderBoardEntry ();

						// Only entries matching friendList, the configured vallaraProfileId or
						// localFacebookProfile are kept; any other id is dropped by the continue.
						if(SocialManager.FriendManager.friendList.ContainsKey(profileId))
						{
							entry.player = SocialManager.FriendManager.friendList[profileId];
						}
						else if(profileId == OnlineConfiguration.vallaraProfileId)
						{
							entry.player = OnlineConfiguration.vallaraProfile;
						}
						else if(profileId == OnlineConfiguration.localFacebookProfile.profileId)
						{
							entry.player = OnlineConfiguration.localFacebookProfile;
						}
						else
						{
							continue;
						}

						// Placeholder only; the real rank is assigned after sorting.
						entry.rank = 0;
						entry.playerXP = JSONUtils.ParseInt ("xp", dict, 0);
						entry.pvpRank = JSONUtils.ParseInt ("pvp_rank", dict, 0);

						cbk.data.entries.Add (entry);
					}
				}
			}

			// Orders by XP, highest first. For XP 300, 500 and 100 the order becomes 500, 300,
			// 100, and the loop below gives ranks 1, 2 and 3.
			cbk.data.entries.Sort ((OnlineLeaderBoardEntry e1, OnlineLeaderBoardEntry e2) => { 
				return e1.playerXP <= e2.playerXP ? 1 : -1;
			});

			for(int i=0; i < cbk.data.entries.Count;++i)
			{
				cbk.data.entries[i].rank = i + 1;
			}

			// The count passed is the number of entries kept after filtering, not the number of
			// nodes in the response.
			cbk.callback (err, cbk.data, cbk.data.entries.Count);
		}
	}
}
