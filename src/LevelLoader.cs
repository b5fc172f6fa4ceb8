using UnityEngine.SceneManagement;

namespace PrivoTro.DragonFire
{
	/// <summary>
	/// Decides which scene a load asks for and keeps what the battle being loaded needs to know:
	/// the level name and the game settings. The loads that go through MenuManager keep the level
	/// history, play the transition and have AssetBundleLoader load each scene with its bundles.
	/// </summary>
	public static class LevelLoader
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

		/// <summary>
		/// animate shows the loading screen during the load; switchTopmostLevel replaces the last
		/// level of the history instead of adding one. While a level override is set, only a load
		/// made with it as fsm goes through.
		/// </summary>
		public static void LoadScene(string scene, bool animate = true, bool switchTopmostLevel = false, IOverrideLevelLoading fsm = null)
		{
			MenuManager.LoadScene(scene, animate, switchTopmostLevel, fsm);
		}

		/// <summary>
		/// Adds the scene beside the current ones, without touching the level history.
		/// </summary>
		public static void LoadSceneAdditive(string scene, bool showLoadingScene = true)
		{
			MenuManager.LoadSceneAdditive(scene, showLoadingScene);
		}

		public static void LoadMainMenu(bool animate = true)
		{
			LoadScene(BuiltInScenes.MapScene, animate);
		}

		/// <summary>
		/// Loads the level's battle scene (see GetBattleLevelScene) behind the loading screen.
		/// False, with nothing changed, while another transition or level load runs or a level
		/// override other than fsm is set.
		/// </summary>
		public static bool LoadBattleLevel(string levelId, IOverrideLevelLoading fsm = null)
		{
			if (MenuManager.IsDoingTransition(false) || MenuManager.isLevelLoadingActive ||
				(MenuManager.currentLevelOverride != null && MenuManager.currentLevelOverride != fsm))
			{
				return false;
			}
			LevelName = levelId;
			gameSettings.SetLevel(levelId);
			LoadScene(GetBattleLevelScene(levelId), true, false, fsm);
			return true;
		}

		/// <summary>
		/// Plays the battle these settings describe.
		/// </summary>
		public static bool LoadBattleLevel(GameSettings settings)
		{
			gameSettings = settings;
			return LoadBattleLevel(settings.Level);
		}

		public static void LoadMultiplayerConnectScene(IOverrideLevelLoading fsm = null)
		{
			LoadScene(BuiltInScenes.MultiplayerConnectScene, true, false, fsm);
		}

		public static void LoadAsyncPVPScene()
		{
			LoadScene(BuiltInScenes.AsyncPVP);
		}

		public static void LoadAsyncPVPConnectScene()
		{
			LoadScene(BuiltInScenes.AsyncPVPConnect);
		}

		public static void LoadDeckBuilding(GameMode mode)
		{
			gameSettings.Mode = mode;
			LoadScene(BuiltInScenes.DeckBuilder);
		}

		/// <summary>
		/// Leaves the current level for the one before it in the history (MapScene when none).
		/// </summary>
		public static void BackToPreviousLevel()
		{
			MenuManager.BackToPreviousLevel();
		}

		/// <summary>
		/// Back to the start-up scene, which is built in and needs no bundles: the level history
		/// starts over, and a level load cut short by the error that led here no longer blocks
		/// the next one.
		/// </summary>
		public static void LoadLoadingScene()
		{
			MenuManager.ClearLevelStack();
			MenuManager.isLevelLoadingActive = false;
			SceneManager.LoadScene(BuiltInScenes.LoadingScene);
		}

		/// <summary>
		/// The settings of the battle being played or about to be played.
		/// </summary>
		public static GameSettings gameSettings = new GameSettings();
	}
}
