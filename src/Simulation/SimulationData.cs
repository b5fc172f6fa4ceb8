/*
 * Serializable records for one simulation run: its name, timestamp, global settings, decks and
 * results. The clone methods let a run change its copy without touching the original.
 */
using System;
using System.Collections.Generic;

namespace PrivoTro.DragonFire.Simulation
{	
	[Serializable]
	public class SimulationData
	{
		public string name;
		public int timeStamp;

		public SimulationGlobalData globalData;
		public SimulationDecks decks;
		
		public List<SimulationResultData> results;
		
		public SimulationData Clone()
		{
			var newData = new SimulationData();
			newData.name = name;
			newData.globalData = globalData.Clone();
			newData.decks = decks.Clone();
			// A new list holding the same result objects; timeStamp is not copied.
			newData.results = new List<SimulationResultData>(results);
			
			return newData;
		}
	}
	
	[Serializable]
	public class SimulationGlobalData
	{
		public bool cycleCard = true;
		public bool usePowers = true;
		public float timeScale = 10;
		public int handSize = 5;
		public int numberOfIterations = 5;
		
		public SimulationGlobalData Clone()
		{
			// All fields are value types, so the shallow copy is fully independent.
			return this.MemberwiseClone() as SimulationGlobalData;
		}
	}
}
