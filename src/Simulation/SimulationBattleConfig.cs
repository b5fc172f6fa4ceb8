/*
 * Drives simulation runs from the scene. It answers BattleField's handler request with a
 * SimulationBattleHandler and opens the simulation menus through Messenger broadcasts. On a
 * simulation request it pauses, loads every unit used by either deck, unpauses and hands the data
 * to SimulationBattleLogic. The logic is reached through the handler, which is only assigned in
 * the creation request, so that request must have fired before any menu or stop call.
 */
using Photon;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using PrivoTro.DragonFire;

namespace PrivoTro.DragonFire.Simulation
{
	[RequireComponent(typeof(ScrollBattleLoader))]
	public class SimulationBattleConfig : TestBattleConfigBase
	{
		private SimulationBattleHandler handler;
		
		// Properties
		private SimulationBattleLogic logic { get { return handler.Logic as SimulationBattleLogic; } }

		protected void Awake()
		{
			BattleField.BattleHandlerCreationRequest += OnBattleHandlerCreationRequest;
			// Removed in OnDestroy with the same name string, so a destroyed config stops
			// receiving requests.
			Messenger<SimulationData>.AddListener("SimulateionBattleRequest", OnSimulationRequest);
		}
		
		protected void OnDestroy()
		{
			BattleField.BattleHandlerCreationRequest -= OnBattleHandlerCreationRequest;
			Messenger<SimulationData>.RemoveListener("SimulateionBattleRequest", OnSimulationRequest);
		}
		
		private BattleHandler OnBattleHandlerCreationRequest(BattleField battleField){
			return handler = battleField.GetOrAddComponent<SimulationBattleHandler>();
		}
		
		public void NewSimulation()
		{
			Messenger<string, System.Object>.Broadcast("InSceneMenuState", "SimulationMenu", logic.simulationData); 
		}
		
		public void ShowSimulations()
		{
			Messenger<string, System.Object>.Broadcast("InSceneMenuState", "SimulationsMenu", null); 
		}
		
		public void EditGlobals()
		{
			Messenger<string, System.Object>.Broadcast("InSceneMenuState", "SimulationGlobalMenu", logic.globalData); 
		}
		
		public void GoToTestUnits()
		{
			LevelLoader.LoadScene("TestUnits");
		}
		
		public void MainMenu()
		{
			LevelLoader.LoadMainMenu();
		}
		
		public void StopSimulation()
		{
			logic.StopSimulation(true);
		}
		
		
		private void OnSimulationRequest(SimulationData simulation)
		{
			StartCoroutine(LoadSimulation(simulation));
		}
		
		private IEnumerator LoadSimulation(SimulationData simulation)
		{
			Pause(true);
			// Union drops repeated card entries, then the HashSet drops repeated ids: decks
			// holding ids 3, 7 and 7, 9 load units 3, 7 and 9 once each.
			IEnumerable<int> cardIds = (from card in simulation.decks.playerADeck.Union(simulation.decks.playerBDeck) select card.cardId);
			HashSet<int> units = new HashSet<int>(cardIds);
			
			yield return StartCoroutine(LoadUnits(units));	
			Pause(false);
			
			// Runs only after the loading coroutine has finished and the pause is lifted, so every
			// deck unit is loaded before the first round starts.
			logic.Simulate(simulation);
		}
	}
}
