namespace PrivoTro.DragonFire
{
	/// <summary>
	/// While MenuManager.currentLevelOverride holds one of these, only loads made with it as the
	/// context go through.
	/// </summary>
	public interface IOverrideLevelLoading
	{
		int levelTotalNumber { get; }
	}
}
