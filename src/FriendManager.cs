/*
 * Keeps friends from Facebook and UPlay in one dictionary keyed by profile id, and forwards the
 * Facebook ids to the online friend client once a list has been loaded.
 */
namespace PrivoTro.DragonFire
{
	using System.Collections.Generic;
	using UnityEngine;

	public class Friend : OnlineProfile
	{
		public Texture2D picture;
	}

	public class FriendManager 
	{
		/// <summary>
		/// Ids from both networks share this key space, so an equal id from either network
		/// overwrites the other's fields.
		/// </summary>
		Dictionary<string, Friend> _friendList = new Dictionary<string, Friend>();
		public Dictionary<string, Friend> friendList
		{
			get { return _friendList;}
		}
		
		
		public void AddFacebookFriend(string profileId, string name)
		{
			AddFriendInternal(profileId, name, OnlineProfile.Type.Facebook);
		}

		public void AddUPlayFriend(string profileId, string name)
		{
			AddFriendInternal(profileId, name, OnlineProfile.Type.UPlay);
		}
		
		/// <summary>
		/// Creates the entry on first sight and overwrites id, type, name and status on later
		/// calls, keeping any picture already loaded; every added friend is marked Resolved.
		/// </summary>
		private void AddFriendInternal(string profileId, string name, OnlineProfile.Type type)
		{
			if (!friendList.ContainsKey(profileId))
			{
				friendList.Add(profileId, new Friend());
			}
			
			OnlineProfile profile = friendList[profileId];
			profile.profileId = profileId;
			profile.profileType = type;
			profile.name = name;
			profile.status = OnlineProfile.Status.Resolved;
		}
		
		/// <summary>
		/// Gathers every Facebook-type profile id from the shared FriendManager and sends them in
		/// one request; nothing is sent when there are none.
		/// </summary>
		public void OnFacebookFriendsLoaded()
		{
			List<string> facebookIds = new List<string>();
			foreach (KeyValuePair<string, Friend> pair in SocialManager.FriendManager.friendList)
			{
				if (pair.Value.profileType == OnlineProfile.Type.Facebook)
				{
					facebookIds.Add(pair.Value.profileId);
				}
			}
			if (facebookIds.Count > 0)
			{
				OnDemandSingletonMonoBehaviour<Online>.Instance.rdvFriendClient.RequestAddFacebookFriends(null, facebookIds);
			}
		}
	}
}
