namespace PrivoTro.DragonFire
{
	/// <summary>
	/// The player's state of one village building. The unlock state is kept as the building's bit
	/// in the BuildingStatusUnlock game value, which is saved with the other game values.
	/// </summary>
	public class BuildingData
	{
		public BuildingConfig config { get; private set; }
		public bool unlocked { get; private set; }

		public BuildingData(BuildingConfig config)
		{
			this.config = config;
		}

		public void SetUnlock(bool unlock)
		{
			unlocked = unlock;

			GameValues gameValues = ClientMetaGame.MetaPlayer.gameValues;
			int value = gameValues.GetValue(GameValueId.BuildingStatusUnlock);
			int mask = 1 << config.id;
			int newValue = unlock ? (value | mask) : (value & ~mask);
			// Writing back only a change keeps a value read from the server from being sent again.
			if (newValue != value)
			{
				gameValues.SetValue(GameValueId.BuildingStatusUnlock, newValue);
			}
		}
	}
}
