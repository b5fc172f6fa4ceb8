/*
 * One cached leaderboard page with a load state and access and update times in whole seconds.
 * FromJSON rebuilds the entries and keeps only those whose parse succeeds.
 */
using System.Collections.Generic;
using FullSerializer;

namespace PrivoTro.DragonFire
{
	public class OnlineLeaderBoardBlock
	{
		public enum State
		{
			None,
			Loading,
			Ready
		}
		
		public State state;
		public List<OnlineLeaderBoardEntry> entries = new List<OnlineLeaderBoardEntry>();
		public uint lastAccess;
		public uint updated;

		public virtual void FromJSON(List<fsData> list)
		{
			entries.Clear();
			
			foreach (fsData entrydata in list)
			{
				OnlineLeaderBoardEntry entry = new OnlineLeaderBoardEntry();
				
				if (entry.FromJSON(entrydata.AsDictionary))
					entries.Add(entry);
			}
		}
	}
}
