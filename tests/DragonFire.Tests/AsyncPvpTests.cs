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
	/// league, to an opponent and a battle against that player's deck, and back.
	/// </summary>
	public class AsyncPvpTests : BehindTheLicenceTest
	{
		private static void ToTheAsyncPvpScreen()
		{
			RunUntil(() => SceneManager.GetActiveScene().name == "AsyncPVPScene" && !MenuManager.IsDoingTransition(false), 6000);
		}

		private int scoreBefore;

		private BattleLogic FindAnOpponent()
		{
			JToken league = Game.Server.Backend.GetPlayerData(Email)["asyncpvp"];
			scoreBefore = league == null ? 0 : (int)league["score"];
			Press("FindOpponentButton");
			RunUntil(() => BattleField.Instance != null && BattleField.Instance.handler != null && BattleField.Instance.handler.Logic.CurrentState == GameState.State.Battle, 6000);
			BattleLogic logic = BattleField.Instance.handler.Logic;
			Assert.IsType<AIPlayer>(logic.OpponentPlayer);
			Assert.Same(Singleton<AsyncPVPManager>.Instance.opponent, logic.OpponentPlayer.MetaPlayer);
			return logic;
		}

		private BattleLogic StartBattle()
		{
			LogInToTheMap();
			RunUntil(() => !MenuManager.IsDoingTransition(false));
			Press("AsyncPVPButton");
			ToTheAsyncPvpScreen();
			return FindAnOpponent();
		}

		/// <summary>
		/// The battle's result shows and is reported to the league, whose points the server adds
		/// to the player's score; the async PvP screen comes again with that score read anew.
		/// </summary>
		private void TheResultThenTheAsyncPvpScreen(OnlineBattleData.BattleResult result, int points)
		{
			string banner = result == OnlineBattleData.BattleResult.Win ? "VictoryContainer" : result == OnlineBattleData.BattleResult.Loss ? "DefeatContainer" : "DrawContainer";
			RunUntil(() => GameObject.Find("BattleResultPopup/" + banner) != null, 6000);
			ToTheAsyncPvpScreen();
			JObject data = Game.Server.Backend.GetPlayerData(Email);
			Assert.Equal((int)GameMode.AsyncPVP, (int)data["battles"].Last()["mode"]);
			Assert.Equal((int)result, (int)data["battles"].Last()["result"]);
			Assert.Equal(scoreBefore + points, (int)data["asyncpvp"]["score"]);
			Assert.Equal((scoreBefore + points).ToString(), GameObject.Find("ScoreText").GetComponent<DragonFireText>().Text);
		}

		[Fact]
		public void AnOpponentsDeckBeatsTheIdlePlayerAndTheLossComesBackToTheAsyncScreenWithItsLeaguePoints()
		{
			BattleLogic logic = StartBattle();

			// The AI plays the opponent's cards until the idle player's hero falls.
			RunUntil(() => logic.units.Values.Any(u => u.team == Team.PlayerB && !u.isHero), 6000);
			RunUntil(() => logic.CurrentState == GameState.State.Finished, 20000);
			Assert.False(ClientMetaGame.MetaPlayer.activeBattleData.results.victory);
			TheResultThenTheAsyncPvpScreen(OnlineBattleData.BattleResult.Loss, 1);
			// Behind Aino's 6 and Eero's 2.
			Assert.Equal("3", GameObject.Find("RankText").GetComponent<DragonFireText>().Text);
		}

		[Fact]
		public void AnOpponentsDeckBeatenByTheCardsPlayedComesBackToTheAsyncScreenWithTheWinsLeaguePoints()
		{
			// The battle seeds its chances from the clock and a battle is won more often than not,
			// so the player battles until one is won.
			BattleLogic logic = StartBattle();
			for (int battle = 1; !PvpTests.PlayCardsUntilTheEnd(logic); battle++)
			{
				Assert.True(battle < 8, "no battle won");
				BattleResults results = ClientMetaGame.MetaPlayer.activeBattleData.results;
				TheResultThenTheAsyncPvpScreen(results.draw ? OnlineBattleData.BattleResult.Draw : OnlineBattleData.BattleResult.Loss, results.draw ? 2 : 1);
				logic = FindAnOpponent();
			}
			TheResultThenTheAsyncPvpScreen(OnlineBattleData.BattleResult.Win, 3);
		}
	}
}
