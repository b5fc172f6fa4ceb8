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
	/// Behind the licence step, logged in by e-mail: the map's async PvP button leads into a
	/// league, to an opponent and a battle against that player's deck.
	/// </summary>
	public class AsyncPvpTests : BehindTheLicenceTest
	{
		private static void ToTheAsyncPvpScreen()
		{
			RunUntil(() => MapManager.Instance != null && SceneManager.GetActiveScene().name == "MapScene" && !MenuManager.IsDoingTransition(false));
			Press("AsyncPVPButton");
			RunUntil(() => SceneManager.GetActiveScene().name == "AsyncPVPScene" && !MenuManager.IsDoingTransition(false), 6000);
		}

		[Fact]
		public void AnOpponentsDeckIsFoughtToItsEndAndTheLeaguePointsAreKept()
		{
			LogIn("dragonfire");
			Press("TapToContinue");
			ToTheAsyncPvpScreen();
			Press("FindOpponentButton");
			RunUntil(() => BattleField.Instance != null && BattleField.Instance.handler != null && BattleField.Instance.handler.Logic.CurrentState == GameState.State.Battle, 6000);
			BattleLogic logic = BattleField.Instance.handler.Logic;
			Assert.IsType<AIPlayer>(logic.OpponentPlayer);
			Assert.Same(Singleton<AsyncPVPManager>.Instance.opponent, logic.OpponentPlayer.MetaPlayer);

			// The AI plays the opponent's cards until the idle player's hero falls.
			RunUntil(() => logic.units.Values.Any(u => u.team == Team.PlayerB && !u.isHero), 6000);
			RunUntil(() => logic.CurrentState == GameState.State.Finished && Online.Instance.battleManager.GetState() == OnlineBattleManager.BattleState.Finished, 20000);
			Assert.False(ClientMetaGame.MetaPlayer.activeBattleData.results.victory);
			JObject data = Game.Server.Backend.GetPlayerData(Email);
			Assert.Equal((int)GameMode.AsyncPVP, (int)data["battles"].Single()["mode"]);
			Assert.Equal((int)OnlineBattleData.BattleResult.Loss, (int)data["battles"].Single()["result"]);
			Assert.Equal(1, (int)data["asyncpvp"]["score"]);

			// The battle has no way back of its own; from the map the screen is reached again
			// through the connect scene, with the score and rank (behind Aino's 6 and Eero's 2)
			// read anew.
			LevelLoader.LoadMainMenu();
			ToTheAsyncPvpScreen();
			Assert.Equal("1", GameObject.Find("ScoreText").GetComponent<DragonFireText>().Text);
			Assert.Equal("3", GameObject.Find("RankText").GetComponent<DragonFireText>().Text);
		}
	}
}
