/*
 * Keeps friends keyed by profile id. Adding an existing id overwrites that profile's name, type
 * and status in place rather than adding a second entry.
 */
using System.Collections.Generic;

namespace PrivoTro.DragonFire
{
	public class OnlineFriends
	{
		public Dictionary<string, OnlineProfile>	friendList = new Dictionary<string, OnlineProfile>();

		public void AddFriend(string profileId, string name, OnlineProfile.Type type)
		{
			if (false == friendList.ContainsKey(profileId))
				friendList.Add(profileId, new OnlineProfile());

			OnlineProfile profile 	 = friendList[profileId];
			profile.profileId   	 = profileId;
			profile.profileType 	 = type;
			profile.name    		 = name;
			profile.status 			 = OnlineProfile.Status.Resolved;
		}
	}
}
