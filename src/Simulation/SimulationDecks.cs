/*
 * Serializable pair of player decks for a simulation, each with a kid level value and a list of
 * serialized card entries.
 */
using System.Collections.Generic;
using System.Linq;

namespace PrivoTro.DragonFire.Simulation
{
	[System.Serializable]
	public class SimulationDecks
	{
		public int playerAKidLevel;
		public int playerBKidLevel;
		
		public List<CardSerializedData> playerADeck = new List<CardSerializedData>();
		public List<CardSerializedData> playerBDeck = new List<CardSerializedData>();
		
		public SimulationDecks Clone()
		{
			SimulationDecks result = new SimulationDecks();
			// The copy gets new lists built from each entry's Clone, so changing the copy's lists
			// leaves this instance's lists alone.
			result.playerADeck = this.playerADeck.Select(card => card.Clone()).ToList();
			result.playerBDeck = this.playerBDeck.Select(card => card.Clone()).ToList();
			return result;
		}
	}
}
