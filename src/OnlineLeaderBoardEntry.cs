/*
 * Parses one leaderboard row. The "population" field becomes the profile id and the metadata
 * supplies the display name. The profile is marked resolved only when metadata is present.
 */
using FullSerializer;

namespace PrivoTro.DragonFire
{
	public class OnlineLeaderBoardEntry
	{
		public OnlineProfile player;
		public int rank;
		public int playerXP;
		public int pvpRank;
		public double score;
	
		public virtual bool FromJSON(System.Collections.Generic.Dictionary<string, fsData> dict)
		{
			player = new OnlineProfile();
			player.profileId = JSONUtils.ParseString("population", dict, string.Empty);
			player.profileType = OnlineProfile.Type.UPlay;
			score = JSONUtils.ParseDouble("score", dict, 0);
			rank = JSONUtils.ParseInt("rank", dict, 0);
			
			if (dict.ContainsKey("metadata"))
			{
				fsData entrydata = dict["metadata"];
				System.Collections.Generic.Dictionary<string, fsData> data = entrydata.AsDictionary;
				player.name = JSONUtils.ParseString("player_name:infinite", data, string.Empty);
				player.status = OnlineProfile.Status.Resolved;
			}
			
			// A missing or zero rank reports failure, so the row is dropped from its page.
			return (rank != 0);
		}
	}
}
