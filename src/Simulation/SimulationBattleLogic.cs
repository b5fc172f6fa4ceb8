/*
 * Runs a simulation as a series of AI-against-AI battles. Simulate clones the chosen data and
 * starts the first round. Each round rebuilds both decks from simulationData, inserts a new result
 * at index 0 and starts the game; one frame later it enters the battle state. SetResults records
 * the outcome in that result, then either starts another round or saves through StopSimulation.
 * The state table maps most phases to a state that does nothing, so rounds move on only through
 * these calls.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace PrivoTro.DragonFire.Simulation
{
	public class SimulationBattleLogic : BattleLogic
	{
		public SimulationData simulationData;
		public SimulationGlobalData globalData;
		
		public MetaPlayer playerAMetaPlayer;
		public MetaPlayer playerBMetaPlayer;

		private float startTime;
		/// <summary>
		/// Number of rounds finished in the current run.
		/// </summary>
		private int iteration;
		
		protected override void Awake ()
		{
			base.Awake ();
			globalData = SimulationDataIO.LoadSimulationGlobalData();
			// Shares the loaded globalData object, so global edits made through the menu show in
			// this default record.
			simulationData = new SimulationData() { globalData = globalData };
		}
		
		protected override void OnDestroy ()
		{
			// Runs may speed time up, so it is set back before teardown.
			Time.timeScale = 1;
			base.OnDestroy ();
			SimulationDataIO.SaveSimulationGlobalData(globalData);
		}

		protected override Level SetupLevel ()
		{
			Level = new TestLevel(this);
			return Level;
		}
		
		protected override Dictionary<int, GameState> PopulateStates () 
		{
			var states = new Dictionary<int, GameState>();
			states.Add((int)GameState.State.Starting, new SimulationGameStateBattleStart(this));
			states.Add((int)GameState.State.Battle, new SimulationGameStateBattle(this));
			// Advance, moving and finished phases map to the state whose methods are empty, which
			// leaves the battle idle until the next round or a stop.
			states.Add((int)GameState.State.AdvanceLevel, new SimulationGameStateDummy(this));
			states.Add((int)GameState.State.MovingBattle, new SimulationGameStateDummy(this));
			states.Add((int)GameState.State.Paused, new GameStatePaused(this));
			states.Add((int)GameState.State.Finished, new SimulationGameStateDummy(this));
			return states;
		}
		
		public void Simulate(SimulationData simulationData)
		{
			// Works on a clone, so the caller's record keeps its results. The clone's timestamp
			// and results are then set fresh for this run, and the clone is listed among the
			// simulations.
			this.simulationData = simulationData.Clone();
			this.simulationData.timeStamp = Epoch.Epoch.Now;
			this.simulationData.results.Clear();
			SimulationDataIO.simulations.Add(this.simulationData);
			
			iteration = 0;
			StartSimulationIteration();
		}
		
		private void DestroyUnits()
		{
			AIPlayer playerA = GetPlayerForTeam(Team.PlayerA) as AIPlayer;
			AIPlayer playerB = GetPlayerForTeam(Team.PlayerB) as AIPlayer;

			// Iterates a copy of the entries, as DestroyUnit may change units during the loop.
			foreach(var unitWithId in units.ToList())
			{
				DestroyUnit(unitWithId.Value);
			}

			if(playerA.Hero != null)
			{
				DestroyUnit(playerA.Hero);
			}

			if(playerB.Hero != null)
			{
				DestroyUnit(playerB.Hero);
			}
		}
		
		public void StopSimulation(bool removeLastResult = true)
		{
			Time.timeScale = 1;
			// Moves to a no-op state so the battle stops updating.
			SwitchState(GameState.State.AdvanceLevel);
			// Results are newest first, so index 0 is the round cut short by a manual stop.
			if(removeLastResult && simulationData.results.Count > 0){
				simulationData.results.RemoveAt(0);
			}
			SimulationDataIO.SaveSimulation(simulationData);
			simulationData = new SimulationData() { globalData = globalData };
			DestroyUnits();
		}
		
		private void StartSimulationIteration()
		{
			AIPlayer playerA = GetPlayerForTeam(Team.PlayerA) as AIPlayer;
			AIPlayer playerB = GetPlayerForTeam(Team.PlayerB) as AIPlayer;

			DestroyUnits();
			
			playerAMetaPlayer.Deck.Clear();
			playerAMetaPlayer.Cards.Clear();
			// Each round rebuilds the decks from the serialized cards, and each collection becomes
			// the same cards as its deck.
			playerAMetaPlayer.Deck.AddRange(simulationData.decks.playerADeck.Select(serializedCard => serializedCard.getCard()));
			playerAMetaPlayer.Cards.AddRange(playerAMetaPlayer.Deck);
			
			playerBMetaPlayer.Deck.Clear();
			playerBMetaPlayer.Cards.Clear();
			playerBMetaPlayer.Deck.AddRange(simulationData.decks.playerBDeck.Select(serializedCard => serializedCard.getCard()));
			playerBMetaPlayer.Cards.AddRange(playerBMetaPlayer.Deck);
			
			playerAMetaPlayer.Experience = simulationData.decks.playerAKidLevel;
			playerBMetaPlayer.Experience = simulationData.decks.playerBKidLevel;
			
			// Ideally we wouldn't want to initialize players in every iteration
			playerA.SetMetaPlayer(playerAMetaPlayer, true);
			playerA.PrepareForLevel();
			playerA.enabled = true;
			
			playerB.SetMetaPlayer(playerBMetaPlayer, true);
			playerB.PrepareForLevel();
			playerB.enabled = true;

			// SetResults fills the first result, so the new round's record must sit at index 0.
			simulationData.results.Insert(0, new SimulationResultData());
			
			// Uses the logic's own globalData, not the clone inside simulationData; with the
			// default value of 10, time runs ten times faster.
			Time.timeScale = globalData.timeScale;

			StartGame();
			
			Messenger.Broadcast("StartBattle"); // Force the BattleUI to go into battle state
			
			// The starting state hands over to a no-op state, so this coroutine enters the battle
			// state one frame after StartGame.
			StartCoroutine(WaitAFrameAndStartAgain());
		}
		
		public override void SetResults(BattleResults results)
		{
			AIPlayer playerA = GetPlayerForTeam(Team.PlayerA) as AIPlayer;
			AIPlayer playerB = GetPlayerForTeam(Team.PlayerB) as AIPlayer;
			
			// Both AI players are stopped, so neither acts between rounds.
			playerA.enabled = false;
			playerB.enabled = false;

			SimulationResultData daData = simulationData.results.First();

			// Outcomes are from player A's side: a draw is Draw, an A win is Win, anything else is
			// Lost.
			if (results.draw)
			{
				daData.result = SimulationResultData.Result.Draw;
			}
			else if (results.winner == Team.PlayerA)
			{
				daData.result = SimulationResultData.Result.Win;
			}
			else
			{
				daData.result = SimulationResultData.Result.Lost;
			}
			
			daData.overtime = gameTime;

			iteration++;
			SwitchState(GameState.State.AdvanceLevel);
			
			// iteration counts finished rounds. Another round starts until it reaches
			// numberOfIterations, and then the run is saved without dropping any result.
			if(iteration < simulationData.globalData.numberOfIterations)
				StartSimulationIteration();
			else
				StopSimulation(false);
		}
		
		IEnumerator WaitAFrameAndStartAgain()
		{
			yield return null;
			SwitchState(GameState.State.Battle);
		}
		
		public class SimulationGameStateDummy : GameState
		{
			public SimulationGameStateDummy(BattleLogic logic) : base(logic){} 
			public override State CurrentState { get { return State.AdvanceLevel; } }

			public override void StateEnd () {}
			public override void StateStart () {}
			public override void Tick (float delta) {}
			public override bool UnitsWaiting() { return false; }
		}
		
        public class SimulationGameStateBattleStart : GameStateStarting
        {
            public SimulationGameStateBattleStart(BattleLogic logic) : base(logic) { }

            protected override GameState.State NextState()
            {
                return State.AdvanceLevel;
            }

            protected override void OnlineStartBattle()
            {
            }

            protected override bool StateReady()
            {
                // Waits until setup has run and exactly two players are registered.
                return setupCalled && Logic.players.Count == 2;
            }
			
			
            /// <summary>
            /// On leaving the starting state, each AI player is disabled and its hero destroyed;
            /// non-AI players are left as they are.
            /// </summary>
            public override void StateEnd()
            {
                base.StateEnd();

                var playerA = Logic.GetPlayerForTeam(Team.PlayerA);

				if (playerA is AIPlayer)
				{
					playerA.enabled = false;
					Logic.DestroyUnit(playerA.Hero);
				}

                var playerB = Logic.GetPlayerForTeam(Team.PlayerB);

				if (playerB is AIPlayer)
				{
					playerB.enabled = false;
					Logic.DestroyUnit(playerB.Hero);
				}
            }
        }
		
		public class SimulationGameStateBattle : LocalPvpGameStateBattle
		{
			public SimulationGameStateBattle(BattleLogic logic) : base(logic) { }
		}
	}
}
