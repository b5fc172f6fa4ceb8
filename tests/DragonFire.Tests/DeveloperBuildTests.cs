using System.Linq;
using DragonFireHost;
using PrivoTro.DragonFire;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace DragonFire.Tests
{
	/// <summary>
	/// A developer build (the flags the build process sets), behind the licence step, logged in:
	/// the map's debug button, the cheat scene, its forced crashes and the debug view.
	/// </summary>
	public class DeveloperBuildTests : BehindTheLicenceTest
	{
		public DeveloperBuildTests()
		{
			Game.SetBuild(true);
		}

		private static void ToTheCheatScene()
		{
			LogInToTheMap();
			RunUntil(() => !MenuManager.IsDoingTransition());
			Press("DebugMenuButton");
			RunUntil(() => SceneManager.GetActiveScene().name == "CheatScene" && !MenuManager.IsDoingTransition());
		}

		/// <summary>
		/// The mana cheat: a touch of the battle's mana bar gives the player a mana.
		/// </summary>
		[Fact]
		public void AManaCheatSwitchedOnInTheCheatSceneGivesManaOnATouchOfTheManaBarInABattle()
		{
			ToTheCheatScene();
			Press("MANA_CHEAT");
			Assert.Equal(1, PlayerPrefs.GetInt("MANA_CHEAT"));
			Press("BackButton");
			RunUntil(() => SceneManager.GetActiveScene().name == "MapScene" && !MenuManager.IsDoingTransition());
			MapProgressTests.StartLevel("Level_Episode1_Gen_1");
			Player player = BattleField.Instance.handler.Logic.LocalPlayer;
			float mana = player.Mana.CurrentMana;
			Assert.True(Touch.Press("ManaBar"));
			Assert.Equal(mana + 1, player.Mana.CurrentMana);
		}

		[Fact]
		public void ForcedExceptionsFromTheCheatSceneLandInTheCrashLog()
		{
			ToTheCheatScene();
			// The game makes its crash reporter once a process (GameObjectManager), maybe in an
			// earlier test of this one; this run has its own, as a process of its own would.
			if (Object.FindObjectOfType<CrashReporter>() == null)
			{
				new GameObject("CrashReporter").AddComponent<CrashReporter>();
			}
			Press("CustomExceptionsButton");
			Press("ApplicationExceptionButton");
			Press("NativeCrashButton");
			string log = new CrashFileManager().ReadAllText();
			Assert.Contains("ApplicationException", log);
			Assert.Contains("AndroidJavaException", log);
			Press("BackButton");
			RunUntil(() => SceneManager.GetActiveScene().name == "CheatScene" && Touch.FindButton("CustomExceptionsButton") != null);
		}

		[Fact]
		public void TheDebugViewDrawsItsTabsAndATabPressedByItsTextShowsItsView()
		{
			LogInToTheMap();
			RunUntil(() => EngineHost.guiDrawn.Contains("button Errors"));
			Assert.Contains("button Sound banks", EngineHost.guiDrawn);
			Assert.Contains("button Clear", EngineHost.guiDrawn);
			EngineHost.PressGUIButton("Sound banks");
			RunFrames(2);
			Assert.Contains("button Downloaded Sound Banks", EngineHost.guiDrawn);
			Assert.DoesNotContain("button Clear", EngineHost.guiDrawn);
		}
	}
}
