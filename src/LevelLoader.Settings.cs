namespace PrivoTro.DragonFire
{
	public static partial class LevelLoader
	{
		/// <summary>
		/// The settings of the battle being played or about to be played.
		/// </summary>
		public static GameSettings gameSettings = new GameSettings();
	}
}
