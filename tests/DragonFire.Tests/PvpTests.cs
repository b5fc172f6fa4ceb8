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

		private static BattleLogic MatchOn()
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
		/// What a developer does in the editor to try the server's flow offline: the mock takes
		/// the place of the connector in the connect scene.
		/// </summary>
		private static void MockInPlaceOfTheConnector(Scene scene, LoadSceneMode mode)
		{
			if (scene.name == "MultiplayerConnectScene")
			{
				MultiplayerConnector connector = Object.FindObjectOfType<MultiplayerConnector>();
				connector.gameObject.AddComponent<MockMultiplayerConnector>();
				Object.DestroyImmediate(connector);
			}
		}

		[Fact]
		public void AnOnlineMatchIsFoughtWithTheOpponentWhoJoinedTheRoomAndItsResultReported()
		{
			StartMatch();
			RunUntil(() => Object.FindObjectOfType<BattleVersusPopup>() != null, 6000);
			PVPRanksUI versusRank = Object.FindObjectOfType<BattleVersusPopup>().localPlayer.pvpRankUI;
			RunUntil(() => versusRank.rankNumber.Text != "");
			Assert.Equal("1", versusRank.rankNumber.Text);
			BattleLogic logic = MatchOn();
			Assert.Equal("MP_LavaPool", LevelLoader.LevelName);
			Assert.IsType<OnlineBattleHandler>(BattleField.Instance.handler);
			Player player = logic.LocalPlayer;
			Assert.True(logic.OpponentPlayer.IsRemoteProxy());
			Assert.Equal(Team.PlayerB, logic.OpponentPlayer.Hero.team);

			// The opponent's device sends its units; a card played here meets them.
			RunUntil(() => logic.units.Values.Any(u => u.team == Team.PlayerB && !u.isHero), 6000);
			Card card = player.Hand.cards.Select(id => player.FindCardFromDeck(id)).First(c => c.config.ManaCost <= 3);
			RunUntil(() => player.Mana.CurrentMana >= card.config.ManaCost);
			Touch.Drag(GameObject.Find("Hitbox" + card.characterName), new Vector2(300f, 1100f));
			RunUntil(() => logic.units.Values.Any(u => u.team == Team.PlayerA && !u.isHero));
			Unit unit = logic.units.Values.First(u => u.team == Team.PlayerA && !u.isHero);
			RunUntil(() => unit.HitPoints < unit.GetProperty<RevertablePropertyInt>(Unit.Property.MaxHealth).value);

			RunUntil(() => logic.CurrentState == GameState.State.Finished, 20000);
			BattleResults results = ClientMetaGame.MetaPlayer.activeBattleData.results;
			Assert.Equal(player.Hero.HitPoints > 0, results.victory);
			RunUntil(() => Online.Instance.battleManager.GetState() == OnlineBattleManager.BattleState.Finished);
			JObject battle = (JObject)Game.Server.Backend.GetPlayerData(Email)["battles"].Single();
			Assert.Equal(901, (int)battle["level_id"]);
			Assert.Equal((int)GameMode.MultiPlayer, (int)battle["mode"]);
			Assert.Equal((int)(results.victory ? OnlineBattleData.BattleResult.Win : OnlineBattleData.BattleResult.Loss), (int)battle["result"]);

			StoreShowsTheRankAfterTheMatch();
		}

		[Fact]
		public void ALocalMatchOnTheLavaPoolIsFoughtAgainstTheConfiguredOpponentToItsEnd()
		{
			SceneManager.sceneLoaded += MockInPlaceOfTheConnector;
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
				SceneManager.sceneLoaded -= MockInPlaceOfTheConnector;
			}
		}
	}
}
