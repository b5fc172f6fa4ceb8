/*
 * Records the battle's mode and level id at creation. Results and frame rate stay at their default
 * values until SetEndBattleData fills them.
 */
namespace PrivoTro.DragonFire
{
	/// <summary>
	/// Contains the meta data of a single battle.
	/// </summary>
	public class BattleMetaData
	{
		public BattleMetaData(GameMode gameMode, string levelId)
		{
			this.gameMode = gameMode;
			this.levelId = levelId;
		}

		public GameMode gameMode { get; private set; }
		public BattleResults results { get; private set; }
		public float fps { get; private set; }
		public string levelId { get; private set; }

		public void SetEndBattleData(BattleResults results, float fps)
		{
			this.results = results;
			this.fps = fps;
		}
	}
}
