using System;
using System.IO;
using System.Linq;
using System.Reflection;
using DragonFireHost;
using Newtonsoft.Json.Linq;
using PrivoTro.DragonFire;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;

namespace DragonFire.Tests
{
	/// <summary>
	/// A new player's first run, behind the licence step: the tutorial from the welcome message
	/// to its completion, played by touches, and kept by the server.
	/// </summary>
	public class TutorialTests : BehindTheLicenceTest
	{
		private const string Rookie = "rookie@example.com";

		public TutorialTests()
		{
			ForgetTheCutSceneManager();
		}

		/// <summary>
		/// The cut scene manager is made once a process; a new run of the game starts without it.
		/// </summary>
		private static void ForgetTheCutSceneManager()
		{
			typeof(CSManager).GetField("_isCutScenePrefabLoaded", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
		}

		/// <summary>
		/// The game started anew on the device, behind the licence step; the server keeps what it
		/// was sent.
		/// </summary>
		private void Restart()
		{
			ForgetTheCutSceneManager();
			Start(NewRunFolder(), true);
		}

		private static bool OnTheMap()
		{
			return SceneManager.GetActiveScene().name == "MapScene" && MapManager.Instance != null && !MenuManager.IsDoingTransition(false);
		}

		/// <summary>
		/// The game value the server keeps for the player under this id.
		/// </summary>
		private static int ServerValue(GameValueId id)
		{
			JArray state = (JArray)Game.Server.Backend.GetPlayerData(Rookie)["state"];
			for (int i = 0; i + 1 < state.Count; i += 2)
			{
				if ((int)state[i] == (int)id)
				{
					return (int)state[i + 1];
				}
			}
			return 0;
		}

		private static bool ServerHas(TutorialStatus.Event step)
		{
			return (ServerValue(GameValueId.TutorialValues0) & (1 << (int)step)) != 0;
		}

		private static void LogInToTheTutorial()
		{
			LogIn("dragonfire", Rookie);
			RunUntil(() => GameObject.Find("TapToContinueText") != null);
			Press("TapToContinue");
			RunUntil(OnTheMap);
		}

		private static IngameMessageView ShownMessage()
		{
			return Object.FindObjectsOfType<IngameMessageView>().FirstOrDefault(v => v.shown);
		}

		private static bool Shows(string key)
		{
			return Object.FindObjectsOfType<DragonFireText>().Any(t => t.isActiveAndEnabled && t.Text == LocalizationManager.Instance.GetText(key));
		}

		[Fact]
		public void ANewPlayerPlaysTheTutorialToItsEnd()
		{
			LogInToTheTutorial();
			Press("DeckBuilderButton");
			RunFrames(30);
			Assert.True(OnTheMap());

			RunUntil(() => ShownMessage() != null);
			Assert.True(Shows("DF_MSG_WELCOME"));
			Assert.True(ShownMessage().audioPlayer.activeSelf);
			Assert.Contains(AkSoundEngine.posted, e => e.eventName == "Play_VM_Welcome");
			Touch.Press(ShownMessage().gameObject);
			RunUntil(() => ServerHas(TutorialStatus.Event.Map1));

			RunUntil(() => Shows("DF_CS_INTRO_1"));
			for (int taps = 0; !ServerHas(TutorialStatus.Event.TutorialMovie); taps++)
			{
				Assert.True(taps < 20, "the cut scene never ended");
				Press("CutSceneOverlay");
				RunFrames(5);
			}

			RunUntil(() => SceneManager.GetActiveScene().name == "AvatarMakerScene" && !MenuManager.IsDoingTransition(false));
			Press("PlayButton");
			RunUntil(OnTheMap);
			RunUntil(() => ServerHas(TutorialStatus.Event.FullyCompleted));
			Assert.True(ServerHas(TutorialStatus.Event.OutfitView));
			Assert.Equal(7, ServerValue(GameValueId.BuildingStatusUnlock));

			Press("DeckBuilderButton");
			RunUntil(() => SceneManager.GetActiveScene().name == "DeckBuilder");
			RunUntil(() => Shows("DF_MSG_DECK_TIP"));
			RunUntil(() => (ServerValue(GameValueId.StoryValues0) & (1 << 1)) != 0);
		}

		[Fact]
		public void ARestartResumesTheTutorialAfterItsLastCheckpoint()
		{
			LogInToTheTutorial();
			RunUntil(() => ShownMessage() != null);
			RunFrames(30);
			Assert.Null(Touch.FindButton("NewsCloseButton"));
			Touch.Press(ShownMessage().gameObject);
			RunUntil(() => ServerHas(TutorialStatus.Event.Map1));

			Restart();
			LogInToTheTutorial();
			RunUntil(() => Shows("DF_CS_INTRO_1"));
			Assert.DoesNotContain(AkSoundEngine.posted, e => e.eventName == "Play_VM_Welcome");
			for (int taps = 0; !ServerHas(TutorialStatus.Event.TutorialMovie); taps++)
			{
				Assert.True(taps < 20, "the cut scene never ended");
				Press("CutSceneOverlay");
				RunFrames(5);
			}

			Restart();
			LogInToTheTutorial();
			RunUntil(() => SceneManager.GetActiveScene().name == "AvatarMakerScene" && !MenuManager.IsDoingTransition(false));
			Press("PlayButton");
			RunUntil(() => ServerHas(TutorialStatus.Event.FullyCompleted));
			RunUntil(() => Touch.FindButton("NewsCloseButton") != null);
		}
	}
}
