/*
 * Edits one side of a saved simulation. The constructor turns that player's serialized entries
 * into cards, and Save turns the list back into serialized entries that replace the side's stored
 * list. playerA selects side A for every read and write; otherwise side B is used.
 */
using System.Linq;

namespace PrivoTro.DragonFire.Simulation
{
	public class SimulationDataDeckAdapter : DeckAdapter
	{
		public SimulationData simulationData;
		public bool playerA;

		public SimulationDataDeckAdapter(SimulationData simulationData, bool playerA)
		{
			this.simulationData = simulationData;
			this.playerA = playerA;
			if (playerA)
			{
				deck.AddRange(this.simulationData.decks.playerADeck.Select(card => card.getCard()));
			}
			else
			{
				deck.AddRange(this.simulationData.decks.playerBDeck.Select(card => card.getCard()));
			}
		}

		/// <summary>
		/// Backed by the side's stored kid level field; DeckListView writes experience amounts
		/// through this property.
		/// </summary>
		public override int Experience
		{
			get
			{
				if (playerA)
				     return simulationData.decks.playerAKidLevel;
				return simulationData.decks.playerBKidLevel;
			}
			set
			{
				if (playerA)
					simulationData.decks.playerAKidLevel = value;
				else
				    simulationData.decks.playerBKidLevel = value;
			}
		}

		public override void Save()
		{
			if (playerA)
			{
				simulationData.decks.playerADeck.Clear();
				// Entries are rebuilt from the current list, so removed cards are dropped and
				// added cards are stored in list order.
				simulationData.decks.playerADeck.AddRange(this.SerializeCards);
			}
			else
			{
				simulationData.decks.playerBDeck.Clear();
				simulationData.decks.playerBDeck.AddRange(this.SerializeCards);
			}
		}

		private System.Collections.Generic.List<CardSerializedData> SerializeCards
		{
			get
			{
				// Only the Id, the star level and the tech tree bits are kept; a card without a
				// tech tree is stored with 0 bits.
				return deck.Select(
					card => new CardSerializedData
					{
						cardId = card.config.Id,
						starLevel = card.starLevel,
						techTreeBits = card.techTree == null ? 0L : card.techTree.GetBits(),
					}
				).ToList();
			}
		}
	}
}
