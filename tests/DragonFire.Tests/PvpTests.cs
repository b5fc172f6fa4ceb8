using System.Collections.Generic;
using System.Linq;
using DragonFireHost;
using Newtonsoft.Json.Linq;
using PrivoTro.DragonFire;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace DragonFire.Tests
{
	/// <summary>
	/// Behind the licence step, logged in by e-mail: the map's board game store leads to a PvP
	/// match, online over the multiplayer server or locally against the configured opponent.
	/// </summary>
	public class PvpTests : BehindTheLicenceTest
	{
		private static void StartMatch()
		{
			LogInToTheMap();
			RunUntil(() => !MenuManager.IsDoingTransition(false));
			Press("BoardGameStoreButton");
			RunUntil(() => SceneManager.GetActiveScene().name == "BoardGameStoreScene" && !MenuManager.IsDoingTransition(false));
			Press("StartPVPBattleButton");
		}

		internal static BattleLogic MatchOn()
		{
			RunUntil(() => BattleField.Instance != null && BattleField.Instance.handler != null && BattleField.Instance.handler.Logic.CurrentState == GameState.State.Battle, 6000);
			return BattleField.Instance.handler.Logic;
		}

		/// <summary>
		/// After the result popup, the PvP store shows the rank that the server
		/// now keeps for the player, and the wins toward the PvP card pack.
		/// </summary>
		private static void StoreShowsTheRankAfterTheMatch()
		{
			RunUntil(() => SceneManager.GetActiveScene().name == "BoardGameStoreScene" && !MenuManager.IsDoingTransition(false), 6000);
			PVPRanksUI rank = Object.FindObjectOfType<BoardGameStorePVPRanksUI>().ranksUI;
			RunUntil(() => rank.rankNumber.Text != "");
			JObject pvp = (JObject)Game.Server.Backend.GetPlayerData(Email)["pvp"];
			Assert.Equal((string)pvp["rank"], rank.rankNumber.Text);
			Assert.Equal("<color=#36a7ae>" + pvp["cardpack"]["wins"] + "</color>/3", GameObject.Find("WinsText").GetComponent<DragonFireText>().Text);
		}

		/// <summary>
		/// The player plays each card of the hand that its mana pays for, dropped on its hero's
		/// line as far toward the opponent as the player's side reaches, until the match is over;
		/// whether it was won.
		/// </summary>
		internal static bool PlayCardsUntilTheEnd(BattleLogic logic)
		{
			Player player = logic.LocalPlayer;
			for (int turn = 0; logic.CurrentState != GameState.State.Finished; turn++)
			{
				Assert.True(turn < 5000, "timed out");
				Card card = player.Hand.cards.Select(id => player.FindCardFromDeck(id)).FirstOrDefault(c => c.config.ManaCost <= player.Mana.CurrentMana && GameObject.Find("Hitbox" + c.characterName) != null);
				if (card == null)
				{
					RunFrames(10);
					continue;
				}
				Vector3 drop = Camera.main.WorldToScreenPoint(player.Hero.transform.position + new Vector3(20f, 0f, 0f));
				Touch.Drag(GameObject.Find("Hitbox" + card.characterName), new Vector2(drop.x, drop.y));
			}
			return ClientMetaGame.MetaPlayer.activeBattleData.results.victory;
		}

		[Fact]
		public void AnOnlineMatchAgainstTheOpponentWhoJoinedTheRoomIsWonByTheCardsPlayedAndItsResultReported()
		{
			List<string> missing = MissingAssets();
			StartMatch();
			RunUntil(() => Object.FindObjectOfType<BattleVersusPopup>() != null, 6000);
			PVPRanksUI versusRank = Object.FindObjectOfType<BattleVersusPopup>().localPlayer.pvpRankUI;
			RunUntil(() => versusRank.rankNumber.Text != "");
			Assert.Equal("1", versusRank.rankNumber.Text);
			BattleLogic logic = MatchOn();
			Assert.Equal("MP_LavaPool", LevelLoader.LevelName);
			Assert.IsType<OnlineBattleHandler>(BattleField.Instance.handler);
			Assert.True(logic.OpponentPlayer.IsRemoteProxy());
			Assert.Equal(Team.PlayerB, logic.OpponentPlayer.Hero.team);

			// The opponent's device plays its hand as its mana pays for it. The battle seeds its
			// chances from the clock and a match is won more often than not, so the player plays
			// matches from the store until one is won.
			for (int match = 1; !PlayCardsUntilTheEnd(logic); match++)
			{
				Assert.True(match < 8, "no match won");
				StoreShowsTheRankAfterTheMatch();
				Press("StartPVPBattleButton");
				logic = MatchOn();
			}
			RunUntil(() => Online.Instance.battleManager.GetState() == OnlineBattleManager.BattleState.Finished);
			JObject battle = (JObject)Game.Server.Backend.GetPlayerData(Email)["battles"].Last();
			Assert.Equal(901, (int)battle["level_id"]);
			Assert.Equal((int)GameMode.MultiPlayer, (int)battle["mode"]);
			Assert.Equal((int)OnlineBattleData.BattleResult.Win, (int)battle["result"]);

			StoreShowsTheRankAfterTheMatch();
			Assert.Empty(missing);
		}

		[Fact]
		public void APoorLinkPausesTheOnlineMatchBehindItsScreenUntilTheLinkIsGoodAgain()
		{
			StartMatch();
			RunUntil(() => Object.FindObjectOfType<MultiplayerWaitScreen>() != null);
			GameObject waitScreen = Object.FindObjectOfType<MultiplayerWaitScreen>().waitScreenRoot.gameObject;
			Assert.True(waitScreen.activeSelf);
			BattleLogic logic = MatchOn();
			Assert.False(waitScreen.activeSelf);
			GameObject pauseScreen = Object.FindObjectOfType<MultiplayerConnectionStateScreen>().stateDisplayScreen;
			Assert.False(pauseScreen.activeSelf);
			List<string> exceptions = LoggedExceptions();
			try
			{
				PhotonNetwork.testSetLinkDelay(1600);
				RunUntil(() => pauseScreen.activeSelf && Object.FindObjectOfType<ErrorScenePopup>() != null);
				Assert.Equal(PvPConnectionState.ConnectionState.LocalPoor, PvPConnectionState.Instance.state);
				Assert.Equal(0f, Time.timeScale);
			}
			finally
			{
				PhotonNetwork.testSetLinkDelay(0);
			}
			RunUntil(() => !pauseScreen.activeSelf && Object.FindObjectOfType<ErrorScenePopup>() == null);
			Assert.Equal(1f, Time.timeScale);
			Assert.Equal(GameState.State.Battle, logic.CurrentState);

			// A slow link, not a poor one: what the other device sends arrives late all the match.
			try
			{
				PhotonNetwork.testSetLinkDelay(400);
				PlayCardsUntilTheEnd(logic);
			}
			finally
			{
				PhotonNetwork.testSetLinkDelay(0);
			}
			Assert.Empty(exceptions);
		}

		[Fact]
		public void ALocalMatchOnTheLavaPoolIsFoughtAgainstTheConfiguredOpponentToItsEnd()
		{
			// The start setting the README gives a developer: the mock in place of the connector.
			System.Environment.SetEnvironmentVariable("DRAGONFIRE_LOCAL_PVP", "1");
			try
			{
				StartMatch();
				BattleLogic logic = MatchOn();
				Assert.Equal("MP_LavaPool", LevelLoader.LevelName);
				Assert.IsType<LocalPvpBattleHandler>(BattleField.Instance.handler);
				Assert.IsType<AIPlayer>(logic.OpponentPlayer);
				Assert.Equal(new[] { 2, 3, 5, 6, 7, 8 }, logic.OpponentPlayer.MetaPlayer.Deck.Select(c => c.config.Id));

				RunUntil(() => logic.units.Values.Any(u => u.team == Team.PlayerB && !u.isHero));
				RunUntil(() => logic.CurrentState == GameState.State.Finished, 20000);
				Assert.False(ClientMetaGame.MetaPlayer.activeBattleData.results.victory);
				RunUntil(() => Online.Instance.battleManager.GetState() == OnlineBattleManager.BattleState.Finished);
				JObject battle = (JObject)Game.Server.Backend.GetPlayerData(Email)["battles"].Single();
				Assert.Equal(901, (int)battle["level_id"]);
				Assert.Equal((int)GameMode.LocalPvp, (int)battle["mode"]);
				Assert.Equal((int)OnlineBattleData.BattleResult.Loss, (int)battle["result"]);

				// The loss took the player's one star; the store's return button leads to the map.
				Assert.Equal(0, (int)Game.Server.Backend.GetPlayerData(Email)["pvp"]["stars"]);
				StoreShowsTheRankAfterTheMatch();
				Press("ReturnButton");
				RunUntil(() => MapManager.Instance != null && SceneManager.GetActiveScene().name == "MapScene" && !MenuManager.IsDoingTransition(false));
			}
			finally
			{
				System.Environment.SetEnvironmentVariable("DRAGONFIRE_LOCAL_PVP", null);
			}
		}

		[Fact]
		public void WhenTheOpponentsPlayerObjectGoesMidMatchTheConnectionStateFindsItUnreachableAndTheMatchIsWon()
		{
			StartMatch();
			BattleLogic logic = MatchOn();
			Object.Destroy(Object.FindObjectsOfType<PvPPauseStateInterface>().Single(view => !view.photonView.isMine).gameObject);
			RunUntil(() => logic.CurrentState == GameState.State.Finished, 200);
			Assert.Equal(PvPConnectionState.ConnectionState.RemoteUnreachable, PvPConnectionState.Instance.state);
			Assert.True(ClientMetaGame.MetaPlayer.activeBattleData.results.victory);
		}
	}
}
