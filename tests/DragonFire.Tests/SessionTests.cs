using System.IO;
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
	/// The start and the session around the map: the next run, new data, the device's answers
	/// and events, analytics and the saved sound settings.
	/// </summary>
	public class SessionTests : BehindTheLicenceTest
	{
		/// <summary>
		/// The program started again on the same run folder, behind the licence step, with the
		/// statics of a fresh process.
		/// </summary>
		private static void NextRun()
		{
			// Set up on the same run folder, so the stored login and PlayerPrefs carry over to the
			// next run.
			Game.Setup(Path.GetDirectoryName(Application.persistentDataPath));
			// These statics would be empty in a fresh process, so they are reset by hand.
			TeamConfigs.Logos.Clear();
			DeckBuilder.activeDeck = null;
			SceneManager.sceneLoaded += (scene, mode) =>
			{
				if (scene.name == "LoadingScene")
				{
					// Marks the first startup step as done on every load of the loading scene,
					// which puts the run behind the licence step.
					UnityEngine.Object.FindObjectOfType<StartUpManager>().startUpSteps[0].state = StartUpHelper.State.Completed;
				}
			};
			SceneManager.LoadScene("LoadingScene");
		}

		/// <summary>
		/// Whether an active text shows this.
		/// </summary>
		private static bool Showing(string text)
		{
			return UnityEngine.Object.FindObjectsOfType<Text>().Any(t => t.enabled && t.gameObject.activeInHierarchy && t.text == text)
				|| UnityEngine.Object.FindObjectsOfType<TMPro.TMP_Text>().Any(t => t.enabled && t.gameObject.activeInHierarchy && t.text == text);
		}

		[Fact]
		public void TheNextRunLogsInWithTheStoredLoginAndSkipsTheDisclaimer()
		{
			LogInToTheMap();
			NextRun();

			RunUntil(() => MapManager.Instance != null && SceneManager.GetActiveScene().name == "MapScene");

			Assert.Contains("POST api-services.example/v3/profiles/sessions", Game.Server.Backend.Requests);
		}

		[Fact]
		public void NewGameDataFoundOnTheMapSendsThePlayerBackToTheLoadingScreen()
		{
			LogIn("dragonfire");
			RunUntil(() => Touch.FindButton("TapToContinue") != null);
			// Raised after login and before the map, so the newer data is found only while the
			// player is on the map.
			Game.Server.Assets.bundleVersion++;
			Press("TapToContinue");
			RunUntil(() => MapManager.Instance != null && SceneManager.GetActiveScene().name == "MapScene");
			// Leaving the deck builder for the map is when the newer data is noticed.
			DeckBuilderTests.ToTheDeckBuilder();
			Press("BackButton");

			RunUntil(() => Showing("New game data is available. The game will now download it."), 6000);
			Press("OKButton");

			RunUntil(() => SceneManager.GetActiveScene().name == "LoadingScene" && Showing("Download the game from the store"), 6000);
		}

		[Fact]
		public void StorageRefusedAsksForItAndQuitsOnItsButton()
		{
			AndroidDevice.testRefuseStoragePermission();
			Press("AcceptButton");

			RunUntil(() => Showing("The game needs access to the device's storage for its data.") && Showing("OK"));
			Assert.IsType<StoragePermissionPopup>(MenuManager.instance.GetTopmostState());
			// The first refusal asks for access. The hint about the app's settings is not shown
			// yet.
			Assert.False(Showing("Allow the storage access in the app's settings."));
			Press("OKButton");
			// After OK the startup step ends in Error, and only quitting is left.
			Assert.Equal(StartUpHelper.State.Error, steps[3].state);
			Press("QuitButton");

			Assert.True(EngineHost.quitRequested);
		}

		[Fact]
		public void AnalyticsEventsReachTheServersEventsRoute()
		{
			LogInToTheMap();
			RunUntil(() => !MenuManager.IsDoingTransition(false));
			Press("DailyShopButton");

			// The other events are sent earlier than the shop entry, so once it has arrived they
			// can be checked.
			RunUntil(() => Game.Server.Backend.Events.Any(e => (string)e["type"] == "player.shop.enter"), 6000);
			string[] sent = Game.Server.Backend.Events.Select(e => (string)e["type"]).ToArray();
			Assert.Contains("game.mainMenu", sent);
			Assert.Contains("game.store.open", sent);
		}

		[Fact]
		public void MusicSavedOffStaysOffAtTheMap()
		{
			// Saved before login, so the startup reads the setting when it sets the sound volumes.
			PlayerPrefs.SetFloat("MusicOn", 0f);

			LogInToTheMap();

			Assert.Equal(0f, AkSoundEngine.rtpcValues["Music_Volume"]);
			// Only the music is muted, and the effects stay at full volume.
			Assert.Equal(100f, AkSoundEngine.rtpcValues["SFX_Volume"]);
			Assert.True(SoundBankCache.IsLoaded(SoundSettingsController.SoundBank_BASE));
			Press("DailyShopButton");
			RunUntil(() => SceneManager.GetActiveScene().name == "DailyShopScene" && !MenuManager.IsDoingTransition(false), 6000);
			// The base sound bank stays loaded across the scene change.
			Assert.True(SoundBankCache.IsLoaded(SoundSettingsController.SoundBank_BASE));
		}

		[Fact]
		public void TheBackKeyOnTheMapAsksToQuit()
		{
			LogInToTheMap();
			RunUntil(() => !MenuManager.IsDoingTransition(false));

			Device.PressBack();

			RunUntil(() => Showing("Do you want to quit the game?"));
			Assert.IsType<UserConfirmationPopup>(MenuManager.instance.GetTopmostState());
		}

		[Fact]
		public void TheAppSentToTheBackgroundSchedulesItsNotificationsAndOneOpensItsScene()
		{
			// The PvP pack is opened first to start its timer, so that a PvP pack notification is
			// scheduled.
			PvpRewardTests.PlayMatches(false, true, true, true);
			Press("OpenPackButton");
			RunUntil(() => MenuManager.instance.GetTopmostState() is CardPackPopup);
			CardPackPopup pack = (CardPackPopup)MenuManager.instance.GetTopmostState();
			RunUntil(() => pack.packController.state == PackOpeningController.State.Done);
			StoreTests.TurnAndCollectTheCards(pack);
			Press("ReturnButton");
			RunUntil(() => SceneManager.GetActiveScene().name == "MapScene" && !MenuManager.IsDoingTransition(false), 6000);

			// The free pack adds three copies in total. Summing every card's copies holds
			// whichever cards come out.
			int copies = ClientMetaGame.MetaPlayer.Cards.Sum(c => c.duplicateCount);
			Press("FreePacksView");
			RunUntil(() => MenuManager.instance.GetTopmostState() is CardPackPopup);
			CardPackPopup freePack = (CardPackPopup)MenuManager.instance.GetTopmostState();
			RunUntil(() => freePack.packController.state == PackOpeningController.State.Done);
			StoreTests.TurnAndCollectTheCards(freePack);
			RunUntil(() => MenuManager.instance.GetTopmostState() is MapState && !MenuManager.IsDoingTransition(false));
			Assert.Equal(copies + 3, ClientMetaGame.MetaPlayer.Cards.Sum(c => c.duplicateCount));
			Assert.Equal(StoreTests.ServerCards(), StoreTests.ClientCards());
			Assert.NotNull(Touch.FindButton("FreePackTimer"));
			// The free pack waits four hours, so the timer reads 03:59 soon after it is opened.
			RunUntil(() => GameObject.Find("FreePackSignTimer").GetComponent<DragonFireText>().Text.StartsWith("03:59"));

			Device.ToBackground();

			var scheduled = AndroidDevice.scheduledNotifications;
			Assert.Equal("DragonFire://DeepLink?SceneName=DailyShopScene", scheduled[(int)LocalNotificationManager.NotificationId.FreeCardPackAvailable].uri);
			// Delays are in milliseconds: 14400 s is the full four hours, and the lower bound
			// allows for time that has passed since the pack was opened.
			Assert.InRange(scheduled[(int)LocalNotificationManager.NotificationId.FreeCardPackAvailable].delay, 14000 * 1000L, 14400 * 1000L);
			// The daily shop refresh notification has no deep link.
			Assert.Equal("", scheduled[(int)LocalNotificationManager.NotificationId.DailyShopItemRefreshed].uri);
			Assert.Equal("DragonFire://DeepLink?SceneName=BoardGameStoreScene", scheduled[(int)LocalNotificationManager.NotificationId.PvPCardPackAvailable].uri);
			Device.OpenNotification((int)LocalNotificationManager.NotificationId.PvPCardPackAvailable);
			RunUntil(() => SceneManager.GetActiveScene().name == "BoardGameStoreScene", 6000);
			// Opening a notification clears every scheduled one.
			Assert.Empty(scheduled);
		}
	}
}
