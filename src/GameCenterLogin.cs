namespace PrivoTro.DragonFire
{
	/// <summary>
	/// Asks Game Center for the player's identity signature, which would arrive through
	/// GameCenterEventManager. Game Center is an iOS service and this Android build has no plugin
	/// for it, so no signature can be asked for.
	/// </summary>
	public static class GameCenterLogin
	{
		public static bool GetGameCenterSignature()
		{
			return false;
		}
	}
}
