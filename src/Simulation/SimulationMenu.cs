/*
 * Editor menu for one simulation. Activation must pass SimulationData, which Init fills with empty
 * defaults and binds to two hand views, a global data view, a results view and a name field.
 * Popping saves both decks and writes the simulation out. Simulate pops first and then broadcasts
 * a request so another menu can run the battle. The save and copy actions only broadcast messages
 * carrying the data.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using PrivoTro.DragonFire;

namespace PrivoTro.DragonFire.Simulation
{
	public class SimulationMenu : MenuState
	{
		public DeckListView handListViewA;
		public DeckListView handListViewB;
		public SimulationResultListView resultsView;
		public SimulationGlobalView globalDataView;
		public InputField simulationNameInput;
		SimulationData simulationData;

		public override void OnActivate (object param)
		{
			base.OnActivate (param);

			if (param is SimulationData)
			{
				Init(param as SimulationData);
			}
			else
			{
				throw new Exception("No SimulationData provided to SimulationMenu");
			}
		}

		public void Init(SimulationData simulationData)
		{
			this.simulationData = simulationData;

			// Null parts get empty defaults so the views below never receive null lists; the data
			// object is changed in place.
			this.simulationData.globalData = this.simulationData.globalData ?? new SimulationGlobalData();
			this.simulationData.decks = this.simulationData.decks ?? new SimulationDecks();
			this.simulationData.decks.playerADeck = this.simulationData.decks.playerADeck ?? new List<CardSerializedData>();
			this.simulationData.decks.playerBDeck = this.simulationData.decks.playerBDeck ?? new List<CardSerializedData>();
			this.simulationData.results = this.simulationData.results ?? new List<SimulationResultData>();

			// The flag picks which side's deck each view edits, with true meaning player A.
			handListViewA.Init(simulationData, true);
			handListViewB.Init(simulationData, false);

			globalDataView.Init(simulationData.globalData);

			resultsView.Init(simulationData.results);
			simulationNameInput.text = simulationData.name;
		}

		public override void Pop (object param)
		{
			base.Pop (param);

			handListViewA.deck.Save();
			handListViewB.deck.Save();

			SimulationDataIO.SaveSimulation(simulationData);
		}

		public override void OnFocus (bool focus)
		{
			base.OnFocus (focus);

			// Each time focus is gained, both hands are redrawn from their current decks.
			if (focus)
			{
				handListViewA.UpdateItems();
				handListViewB.UpdateItems();
			}
		}

		public void Simulate()
		{
			// Pop runs first, so the decks and simulation are saved before the request goes out;
			// the message name must match the listener's spelling exactly.
			Pop();

			Messenger<SimulationData>.Broadcast("SimulateionBattleRequest", simulationData);
		}

		public void SaveResults()
		{
			Messenger<SimulationData>.Broadcast("SimulationBattleSaveData", simulationData);
		}

		public void CopyResults()
		{
			Messenger<SimulationData>.Broadcast("SimulationBattleCopyData", simulationData);
		}

		public void SetSimulationName(string name)
		{
			simulationData.name = name;
		}
	}
}
