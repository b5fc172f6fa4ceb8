namespace PrivoTro.DragonFire
{
	/// <summary>
	/// One event: when it runs, its tickets, the player's progress and the instant reward the last
	/// event battle granted.
	/// </summary>
	public class EventData
	{
		public class PlayerData
		{
			public int levelsBeat;
			public int lastLevelBeat;
			public int hp;
			public int tokens;
			public bool finished;
		}

		public readonly int id;

		/// <summary>
		/// Epoch seconds.
		/// </summary>
		public uint startTime;
		public uint endTime;

		public int maxFreeTickets;
		public int tickerRecharge;

		/// <summary>
		/// Set once the server reports progress of the player in this event.
		/// </summary>
		public bool isPlaying;

		public PlayerData playerData = new PlayerData();

		public ItemList pendingInstantReward = new ItemList();

		public EventData(int id)
		{
			this.id = id;
		}
	}
}
