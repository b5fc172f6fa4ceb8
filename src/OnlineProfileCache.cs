/*
 * Maps profile ids to cached display names. Add creates an entry or overwrites its name; Get
 * returns null for an unknown id.
 */
using System.Collections.Generic;
using UnityEngine;

namespace PrivoTro.DragonFire
{
	public class OnlineProfileCache
	{
		public class ProfileEntry
		{
			public uint	 	 timestamp;
			
			public string	 name = string.Empty;
		}
		
		private Dictionary<string, ProfileEntry> data = new Dictionary<string, ProfileEntry>();

		public void Add(string profileId, string name)
		{
			if (!data.ContainsKey(profileId))
				data.Add(profileId, new ProfileEntry());

			// Add sets only the name; timestamp is left as it was.
			ProfileEntry e = data[profileId];
			
			e.name 	   = name;
		}

		public ProfileEntry Get(string profileId)
		{
			if (data.ContainsKey(profileId))
				return data[profileId];
			
			return null;
		}
	}
}
