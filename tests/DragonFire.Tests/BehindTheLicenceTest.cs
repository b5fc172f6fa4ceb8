using System;
using System.Collections.Generic;
using System.IO;
using DragonFireHost;
using PrivoTro.DragonFire;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace DragonFire.Tests
{
	/// <summary>
	/// Starts like the host behind the licence step (the step set Completed before the first
	/// frame), with the production build's e-mail login, and plays as a player would: touches by
	/// button name and text typed into the login popup.
	/// </summary>
	public abstract class BehindTheLicenceTest : IDisposable
	{
		protected const string Email = "newkid@example.com";
		protected StartUpHelper[] steps;

		protected BehindTheLicenceTest()
		{
			Start(NewRunFolder());
		}

		protected static string NewRunFolder()
		{
			return Path.Combine(Path.GetTempPath(), "dragonfire-test-" + Guid.NewGuid().ToString("N"));
		}

		/// <summary>
		/// The program started over a run folder, as a new process would find it; another
		/// player's phone, or the same one started again, keeps the server.
		/// </summary>
		protected void Start(string runFolder, bool keepServer = false)
		{
			steps = null;
			if (keepServer)
			{
				Game.Restart(runFolder);
			}
			else
			{
				Game.Setup(runFolder);
			}
			LevelLoader.gameSettings = new GameSettings();
			AssetBundleLoader.isActive = false;
			MenuManager.isLevelLoadingActive = false;
			InGameNewsManager.EnableInGameNews = true;
			TeamConfigs.Logos.Clear();
			DeckBuilder.activeDeck = null;
			DeckBuilder.activeDeckIndex = 0;
			DeckBuilder.restoreDecks.Clear();
			AutoBuilderVersion.UseFirstPartyGameLogin = false;
			SceneManager.sceneLoaded -= BehindTheLicence;
			SceneManager.sceneLoaded += BehindTheLicence;
			SceneManager.LoadScene("LoadingScene");
		}

		public void Dispose()
		{
			SceneManager.sceneLoaded -= BehindTheLicence;
			AutoBuilderVersion.UseFirstPartyGameLogin = true;
		}

		protected void BehindTheLicence(Scene scene, LoadSceneMode mode)
		{
			if (scene.name == "LoadingScene" && steps == null)
			{
				steps = UnityEngine.Object.FindObjectOfType<StartUpManager>().startUpSteps;
				steps[0].state = StartUpHelper.State.Completed;
			}
		}

		protected static void RunUntil(Func<bool> condition, int frames = 3000)
		{
			for (int frame = 0; !condition(); frame++)
			{
				Assert.True(frame < frames && !EngineHost.quitRequested, "timed out");
				EngineHost.RunFrame();
			}
		}

		/// <summary>
		/// Time for any late answer to arrive.
		/// </summary>
		protected static void RunFrames(int count)
		{
			for (int frame = 0; frame < count; frame++)
			{
				EngineHost.RunFrame();
			}
		}

		/// <summary>
		/// The bundles and assets the game reports missing from now on, as it logs them.
		/// </summary>
		protected static List<string> MissingAssets()
		{
			List<string> missing = new List<string>();
			Application.logMessageReceived += (text, stack, type) =>
			{
				if (text.EndsWith(" does not exist!") || text.Contains(" requested while its bundle ") || text.EndsWith(" icon missing") || text.StartsWith("Couldn't find gear asset ") || text.EndsWith(" is not found from the asset list"))
				{
					missing.Add(text);
				}
			};
			return missing;
		}

		/// <summary>
		/// The exceptions the game logs from now on.
		/// </summary>
		protected static List<string> LoggedExceptions()
		{
			List<string> exceptions = new List<string>();
			Application.logMessageReceived += (text, stack, type) => { if (type == LogType.Exception) exceptions.Add(text); };
			return exceptions;
		}

		protected static void Press(string button)
		{
			RunUntil(() => Touch.FindButton(button) != null);
			Touch.Press(button);
		}

		/// <summary>
		/// The player accepts the legal terms and logs in through the login popup.
		/// </summary>
		protected static void LogIn(string password, string email = Email)
		{
			Press("AcceptButton");
			Press("EmailLoginButton");
			RunUntil(() => GameObject.Find("Email") != null);
			GameObject.Find("Email").GetComponent<InputField>().text = email;
			GameObject.Find("Password").GetComponent<InputField>().text = password;
			Press("LoginButton");
		}

		/// <summary>
		/// Logged in, the player taps through the disclaimer to the map, and closes the news that
		/// come over it when the player's news cool-down (a game value the server keeps) is over.
		/// </summary>
		protected static void LogInToTheMap(string email = Email)
		{
			LogIn("dragonfire", email);
			Press("TapToContinue");
			RunUntil(() => MapManager.Instance != null && SceneManager.GetActiveScene().name == "MapScene" && !MenuManager.IsDoingTransition(false));
			RunFrames(30);
			if (MenuManager.instance.GetTopmostState() is OfferPopup)
			{
				Touch.Press("CloseButton");
				RunUntil(() => !MenuManager.IsDoingTransition(false));
				RunFrames(30);
			}
			if (Touch.FindButton("NewsCloseButton") != null)
			{
				Touch.Press("NewsCloseButton");
				RunUntil(() => !MenuManager.IsDoingTransition(false));
			}
		}
	}
}
