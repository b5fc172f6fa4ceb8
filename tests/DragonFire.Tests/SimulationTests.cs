using System.Collections.Generic;
using System.Linq;
using DragonFireHost;
using PrivoTro.DragonFire;
using PrivoTro.DragonFire.Simulation;
using UnityEngine;
using UnityEngine.UI;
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
			List<string> missing = MissingAssets();
			LevelLoader.LoadScene(scene);
			RunUntil(() => BattleField.Instance != null && BattleField.Instance.handler != null && !MenuManager.IsDoingTransition());
			// The battle goes on with the bundles the scene asks for.
			RunFrames(30);
			Assert.Empty(missing);
		}

		private static void PressIn(Component row, string button)
		{
			Touch.Press(row.transform.Find(button).gameObject);
		}

		private static GameObject InMenu<T>(string path) where T : MenuState
		{
			T menu = Object.FindObjectOfType<T>();
			Transform found = menu == null ? null : menu.transform.Find(path);
			return found == null || !found.gameObject.activeInHierarchy ? null : found.gameObject;
		}

		/// <summary>
		/// The card list opened from a deck of the simulation, filtered by the card's id, and the
		/// card's row added.
		/// </summary>
		private static void AddCard(string deck, int cardId)
		{
			Touch.Press(InMenu<SimulationMenu>(deck + "/AddCardButton"));
			RunUntil(() => InMenu<CardListMenu>("Filter") != null);
			InMenu<CardListMenu>("Filter").GetComponent<InputField>().text = cardId.ToString();
			PressIn(Object.FindObjectsOfType<CardItemView>().Single(v => v.GetComponentInParent<CardListMenu>() != null), "AddButton");
			Touch.Press(InMenu<CardListMenu>("CloseButton"));
			RunUntil(() => InMenu<CardListMenu>("CloseButton") == null);
		}

		/// <summary>
		/// A new simulation of two decks with this many iterations, played until its run is stored
		/// beside its draft.
		/// </summary>
		private static void SimulateTwoDecks(string iterations)
		{
			Press("NewSimulationButton");
			RunUntil(() => InMenu<SimulationMenu>("Globals/Iterations") != null);
			InMenu<SimulationMenu>("Globals/Iterations").GetComponent<InputField>().text = iterations;
			foreach (int card in new[] { 1, 2 })
			{
				AddCard("DeckA", card);
			}
			foreach (int card in new[] { 1, 3 })
			{
				AddCard("DeckB", card);
			}
			Press("SimulateButton");
			// The draft is stored when its menu closes, the run once its rounds are played.
			RunUntil(() => System.IO.Directory.GetFiles(SimulationDataIO.SimulationFolderPath, "simulation-*.json").Length == 2, 20000);
		}

		[Fact]
		public void ASimulationOfTwoDecksPlaysItsRoundsAndStoresAndShowsTheirResults()
		{
			OpenScene("SimulationScene");
			SimulateTwoDecks("2");
			SimulationData run = SimulationDataIO.LoadSimulations().Single(s => s.timeStamp != 0);
			Assert.Equal(2, run.results.Count);
			Assert.All(run.results, r => Assert.True(r.overtime > 0f && r.player1hp + r.player2hp > 0f));

			// The stored run opened from the list shows a row for each round.
			Press("SimulationsButton");
			RunUntil(() => Object.FindObjectsOfType<SimulationItemView>().Any(v => v.model != null && v.model.simulation.timeStamp == run.timeStamp));
			PressIn(Object.FindObjectsOfType<SimulationItemView>().First(v => v.model.simulation.timeStamp == run.timeStamp), "OpenButton");
			RunUntil(() => Object.FindObjectsOfType<SimulationResultItemView>().Length == 2);
			Assert.Equal(run.results.Select(r => r.result.ToString()), Object.FindObjectsOfType<SimulationResultItemView>().OrderBy(v => v.iterationText.text).Select(v => v.outcomeText.text));
		}

		[Fact]
		public void AStoredSimulationRunAgainFromTheListClosesTheListAndStartsAnotherRun()
		{
			OpenScene("SimulationScene");
			Press("SimulationsButton");
			RunUntil(() => InMenu<SimulationsMenu>("CloseButton") != null);
			Touch.Press(InMenu<SimulationsMenu>("CloseButton"));
			RunUntil(() => InMenu<SimulationsMenu>("CloseButton") == null);
			SimulateTwoDecks("1");

			BattleLogic logic = BattleField.Instance.handler.Logic;
			Assert.Equal(GameState.State.AdvanceLevel, logic.CurrentState);
			Press("SimulationsButton");
			RunUntil(() => Object.FindObjectsOfType<SimulationItemView>().Any(v => v.model != null && v.model.simulation.timeStamp != 0));
			PressIn(Object.FindObjectsOfType<SimulationItemView>().First(v => v.model != null && v.model.simulation.timeStamp != 0), "SimulateAgainButton");
			RunUntil(() => InMenu<SimulationsMenu>("CloseButton") == null);
			RunUntil(() => logic.CurrentState == GameState.State.Battle);
		}

		[Fact]
		public void ASimulationSavedAfterTheListWasOpenedIsListedWhenTheListOpensAgain()
		{
			OpenScene("SimulationScene");
			Press("SimulationsButton");
			RunUntil(() => InMenu<SimulationsMenu>("CloseButton") != null);
			Touch.Press(InMenu<SimulationsMenu>("CloseButton"));
			RunUntil(() => InMenu<SimulationsMenu>("CloseButton") == null);
			Press("NewSimulationButton");
			RunUntil(() => InMenu<SimulationMenu>("SimulationName") != null);
			InMenu<SimulationMenu>("SimulationName").GetComponent<InputField>().text = "Mirror match";
			Touch.Press(InMenu<SimulationMenu>("CloseButton"));
			RunUntil(() => System.IO.Directory.GetFiles(SimulationDataIO.SimulationFolderPath, "simulation-*.json").Length == 1);

			Press("SimulationsButton");
			RunUntil(() => Object.FindObjectsOfType<SimulationItemView>().Any(v => v.model != null && v.model.simulation.name == "Mirror match"));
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

		private static string Health(Card card)
		{
			CardStats stats = new CardStats();
			stats.Update(card);
			return stats.Select(s => s.Value).Single(s => s.config.name == "Health").Format(CardStatConfig.ValueType.CurrentValue, card);
		}

		[Fact]
		public void ACardEvolvedInItsTechTreeMenuShowsAndIsStoredInTheSimulationDeckWithItsStarLevelAndStats()
		{
			OpenScene("SimulationScene");
			Press("NewSimulationButton");
			RunUntil(() => InMenu<SimulationMenu>("DeckA/AddCardButton") != null);
			AddCard("DeckA", 2);
			PressIn(Object.FindObjectsOfType<CardItemView>().Single(v => v.GetComponentInParent<SimulationMenu>() != null && v.model != null), "TechTreeButton");
			RunUntil(() => InMenu<SimpleTechTreeMenu>("EvolveButton") != null);
			System.Func<bool> shows = () => Object.FindObjectsOfType<CardStatItemView>().Any(v => v.model != null && v.GetComponentInChildren<Text>().text == "Health: 352");
			Assert.False(shows());
			Touch.Press(InMenu<SimpleTechTreeMenu>("EvolveButton"));
			Assert.True(shows());
			Touch.Press(InMenu<SimpleTechTreeMenu>("CloseButton"));
			RunUntil(() => InMenu<SimpleTechTreeMenu>("CloseButton") == null);
			Touch.Press(InMenu<SimulationMenu>("CloseButton"));
			RunUntil(() => System.IO.Directory.GetFiles(SimulationDataIO.SimulationFolderPath, "simulation-*.json").Length == 1);
			Card knight = SimulationDataIO.LoadSimulations().Single().decks.playerADeck.Single().getCard();
			Assert.Equal(1, knight.starLevel);
			Assert.Equal("352", Health(knight));
		}
	}
}
