using PrivoTro.DragonFire;
using UnityEngine;
using UnityEngine.UI;

namespace DragonFireHost
{
	public static partial class Scenes
	{
		private static void RegisterCheat()
		{
			EngineHost.RegisterScene("CheatScene", BuildCheatScene);
			EngineHost.RegisterScene("CustomException", BuildCustomException);
			EngineHost.RegisterScene("CharacterToolScene", BuildMenuManager);
			EngineHost.RegisterAsset("UI/UnlockAllButton", () => new GameObject("UnlockAllButton", typeof(RectTransform), typeof(Image), typeof(Button)));
		}

		/// <summary>
		/// The map's debug buttons, shown in development and cheat builds: the way to the cheat
		/// scene; and the prefab of the button that unlocks every level.
		/// </summary>
		private static void BuildDebugButtons(GameObject canvas, MapButtonHandler buttons)
		{
			buttons.debugButtons = Child(canvas, "DebugButtons");
			GameButton(buttons.debugButtons, "DebugMenuButton", buttons.DebugMenu);
			buttons.unlockAllButtonPrefab = Resources.Load<GameObject>("UI/UnlockAllButton");
		}

		/// <summary>
		/// The cheat scene: a switch kept in the player prefs for each cheat the game reads, and
		/// for the debug view; the way to the forced crashes, and back to the map.
		/// </summary>
		private static void BuildCheatScene()
		{
			EventSystemObject();
			GameObject canvas = Canvas("CheatCanvas");
			MenuState state = canvas.AddComponent<MenuState>();
			state.id = BuiltInScenes.CheatScene;
			foreach (string cheat in new[] { "CHEAT_DISABLE_VFX", "CHEAT_DISABLE_CARD_LOCKS", "CHEAT_DISABLE_DECK_SIZE_LIMIT", "MANA_CHEAT", "ZAP_CHEAT", "CARD_VARIABLES_CHEAT" })
			{
				PersistentToggle toggle = Child<PersistentToggle>(canvas, cheat);
				toggle.PlayerPref = cheat;
				toggle.Default = false;
			}
			Child<PersistentToggle>(canvas, DebugViewManager.DEBUG_VIEW_ENABLED).PlayerPref = DebugViewManager.DEBUG_VIEW_ENABLED;
			Button(canvas, "CustomExceptionsButton", () => state.SwitchTo(BuiltInScenes.CustomException));
			Button(canvas, "BackButton", state.OnBackKeyPressed);
		}

		/// <summary>
		/// The forced crashes: each button raises its kind of failure, for the crash reporting.
		/// </summary>
		private static void BuildCustomException()
		{
			GameObject canvas = Canvas("CustomExceptionCanvas");
			CustomExceptions state = canvas.AddComponent<CustomExceptions>();
			state.id = BuiltInScenes.CustomException;
			Button(canvas, "ApplicationExceptionButton", state.ApplicationException);
			Button(canvas, "NullReferenceExceptionButton", state.NullReferenceException);
			Button(canvas, "StackOverflowExceptionButton", state.StackOverlowException);
			Button(canvas, "NativeCrashButton", state.NativeCrash);
			Button(canvas, "BackButton", state.GoBack);
		}
	}
}
