namespace PrivoTro.DragonFire
{
	/// <summary>
	/// How a match ended for the player; indexes per-result tables such as LevelConfig.experienceReward.
	/// The first three follow OnlineBattleData.BattleResult.
	/// </summary>
	public enum MatchResult
	{
		Loss,
		Win,
		Draw,
		OwnForfeit,
		OpponentForfeit
	}
}
