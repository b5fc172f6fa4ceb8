using System.Linq;
using DragonFireHost;
using PrivoTro.DragonFire;
using PrivoTro.DragonFire.Simulation;
using UnityEngine;
using Xunit;

namespace DragonFire.Tests
{
	/// <summary>
	/// Behind the licence step, logged in: the developers' battle scenes opened by name from the
	/// map, as a developer opens them with the game's managers loaded.
	/// </summary>
	public class SimulationTests : BehindTheLicenceTest
	{
		private static void OpenScene(string scene)
		{
			LogInToTheMap();
			RunUntil(() => !MenuManager.IsDoingTransition());
			LevelLoader.gameSettings = new GameSettings(GameMode.SinglePlayer, "TestLevel", ClientMetaGame.MetaPlayer, null);
			LevelLoader.LoadScene(scene);
			RunUntil(() => BattleField.Instance != null && BattleField.Instance.handler != null && !MenuManager.IsDoingTransition());
		}

		private static void PressIn(Component row, string button)
		{
			Touch.Press(row.transform.Find(button).gameObject);
		}

		[Fact]
		public void UnitsChosenFromTheCardListAreSpawnedOnBothSidesAndFight()
		{
			OpenScene("TestUnits");
			Press("AddUnitsButton");
			RunUntil(() => Object.FindObjectsOfType<CardItemView>().Any(v => v.model != null && v.model.card.config.Id == 2));
			PressIn(Object.FindObjectsOfType<CardItemView>().First(v => v.model.card.config.Id == 2), "AddButton");
			Press("CloseButton");
			RunUntil(() => Object.FindObjectsOfType<TestSpawnUnit>().Any(s => s.card != null && s.card.config.Id == 2));
			TestSpawnUnit knight = Object.FindObjectsOfType<TestSpawnUnit>().First(s => s.card != null && s.card.config.Id == 2);
			BattleLogic logic = BattleField.Instance.handler.Logic;
			RunUntil(() => logic.CurrentState == GameState.State.MovingBattle);
			Touch.Drag(knight.spawnButton.gameObject, new Vector2(400f, 1000f));
			Touch.Drag(knight.spawnButton.gameObject, new Vector2(680f, 1000f));
			RunUntil(() => logic.units.Values.Any(u => !u.isHero && u.team == Team.PlayerA) && logic.units.Values.Any(u => !u.isHero && u.team == Team.PlayerB));
			Unit friend = logic.units.Values.First(u => !u.isHero && u.team == Team.PlayerA);
			Unit enemy = logic.units.Values.First(u => !u.isHero && u.team == Team.PlayerB);
			RunUntil(() => friend.HitPoints < 320 && enemy.HitPoints < 320);
		}
	}
}
