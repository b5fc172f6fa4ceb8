using System;
using System.IO;
using System.Linq;
using DragonFireHost;
using Newtonsoft.Json.Linq;
using PrivoTro.DragonFire;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace DragonFire.Tests
{
	/// <summary>
	/// Behind the licence step, with the production build's e-mail login: the player accepts the
	/// legal terms and logs in through the game's login popup.
	/// </summary>
	public class OnlineStartupTests : BehindTheLicenceTest
	{
		/// <summary>
		/// The text an active label shows on its first text renderer that has any, or null.
		/// </summary>
		private static string Shown(string path)
		{
			GameObject label = GameObject.Find(path);
			// Checks the legacy Text and then TextMeshPro, and skips empty texts, so a label with
			// an empty first renderer still reports its text.
			return label == null ? null : label.GetComponentsInChildren<Text>().Select(t => t.text).Concat(label.GetComponentsInChildren<TMPro.TMP_Text>().Select(t => t.text)).FirstOrDefault(t => !string.IsNullOrEmpty(t));
		}

		[Fact]
		public void LoginSessionConfigsDisclaimerThenTheMapWithTheServersProfile()
		{
			LogIn("dragonfire");
			// The disclaimer and the connection can finish in either order, so the wait needs
			// both.
			RunUntil(() => Shown("DisclaimerText") != null && Online.Instance.onlineSession.IsConnected());

			Assert.All(steps, step => Assert.Equal(StartUpHelper.State.Completed, step.state));
			Assert.Equal("All characters and events in this game are fictional.", Shown("DisclaimerText"));
			string[] requests = Game.Server.Backend.Requests.ToArray();
			Assert.Contains("POST api-services.example/v3/profiles/sessions", requests);
			Assert.Contains(requests, r => r.StartsWith("POST api-services.example/") && r.EndsWith("/session/start"));
			Assert.True(GameManagers.Instance.ConfigsLoaded);
			// Values read from the loaded level configs show that the configs came from the
			// server.
			Assert.Equal(101, LevelConfigs.GetLevel("Level_Episode1_Gen_1").IntId);

			Press("TapToContinue");
			RunUntil(() => MapManager.Instance != null && SceneManager.GetActiveScene().name == "MapScene");
			RunUntil(() => Shown("MapCanvas/TopMenu/SoftCurrency/Amount") != null);

			// The balance comes from the server's stored player data, so the label and the
			// inventory are checked against the server and not against each other.
			JArray balance = (JArray)Game.Server.Backend.GetPlayerData(Email)["inventory"]["balance"];
			string coins = (string)balance.First(b => (string)b["code"] == "SC")["value"];
			Assert.Equal(coins, Shown("MapCanvas/TopMenu/SoftCurrency/Amount"));
			Assert.Equal(int.Parse(coins), ClientMetaGame.MetaPlayer.inventory.GetItemAmount(ItemId.SoftCurrency));
			Assert.Equal("1", Shown("MapCanvas/TopMenu/LevelBar/LevelText"));
			Assert.Equal(1001u, OnlineConfiguration.playerId);
		}

		[Fact]
		public void AWrongPasswordIsRefusedWithTheGamesMessage()
		{
			LogIn("not-the-password");
			RunUntil(() => GameObject.Find("LoadingCanvas/LoginInfoPopup/Title").GetComponent<Text>().text == "Invalid account. Try again.");

			// The events config request is left out of the comparison. Apart from it, a refused
			// login sends the session request and nothing else.
			Assert.Equal(new[] { "POST api-services.example/v3/profiles/sessions" }, Game.Server.Backend.Requests.Where(r => !r.Contains("/configs/events")));
			Assert.False(VallaraLogin.HasLogin());
			// The login step stays Running, so the popup remains open for another try.
			Assert.Equal(StartUpHelper.State.Running, steps.OfType<StartUpOnlineLogin>().Single().state);
		}
	}
}
