using UnityEngine.SceneManagement;

namespace PrivoTro.DragonFire
{
	/// <summary>
	/// Decides which scene a load asks for and keeps what the battle being loaded needs to know:
	/// the level name here, the game settings in LevelLoader.Settings.cs. The loads that go through
	/// MenuManager are in LevelLoader.Menu.cs.
	/// </summary>
	public static partial class LevelLoader
	{
		private const string ScrollLevelPrefix = "Level_";

		/// <summary>
		/// Id of the level being played; a scroll level's id is also its scene's name.
		/// </summary>
		public static string LevelName { get; set; }

		/// <summary>
		/// A scroll level ("Level_...") is a scene of its own, which adds BattleScene itself once
		/// loaded; any other level is played in BattleScene from its level config.
		/// </summary>
		public static string GetBattleLevelScene(string levelId)
		{
			return levelId.StartsWith(ScrollLevelPrefix) ? levelId : BuiltInScenes.BattleScene;
		}

		/// <summary>
		/// Adds LoadAssetsScene beside the scenes already loaded; its AssetBundleLoader then loads
		/// the scenes queued in AssetBundleLoader.nextScenes.
		/// </summary>
		public static void LoadAssetLoaderInBackground()
		{
			SceneManager.LoadSceneAsync(BuiltInScenes.LoadAssetsScene, LoadSceneMode.Additive);
		}
	}
}
