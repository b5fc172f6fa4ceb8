/*
 * Edits a meta player's cards: either every owned card or just the player's deck, copied into the
 * adapter list at construction. Experience reads and writes the player directly, and Save writes
 * the list back into the deck.
 */
using System.Collections.Generic;
using UnityEngine;

namespace PrivoTro.DragonFire.Simulation
{
	public class MetaPlayerDeckAdapter : DeckAdapter
	{
		public MetaPlayer metaPlayer;
		public bool allCards;

		public MetaPlayerDeckAdapter(MetaPlayer metaPlayer, bool allCards)
		{
			this.metaPlayer = metaPlayer;
			this.allCards = allCards;
			deck.Clear();
			if (allCards)
				deck.AddRange(metaPlayer.Cards);
			else
				deck.AddRange(metaPlayer.Deck);
		}

		public override int Experience
		{
			get { return metaPlayer.Experience; }
			set { metaPlayer.Experience = value; }
		}

		public override void Save()
		{
			// Replaces the player's deck with this list, unless the list was built from all
			// cards.
			if (!allCards)
			{
				metaPlayer.Deck.Clear();
				metaPlayer.Deck.AddRange(deck);
			}

			// In debug or cheat-enabled builds, a client player is also sent upgrade requests for
			// listed cards that have a tech tree, except the card with Id 1. It is also sent an
			// experience item request carrying the experience of ClientMetaGame.MetaPlayer.
			if (Debug.isDebugBuild || AutoBuilderVersion.EnableCheats)
			{
				if (metaPlayer is ClientMetaPlayer)
				{
					List<Card> cheatCards = new List<Card>();
					foreach (Card card in deck)
					{
						if (card.config.Id != 1 && card.techTree != null)
						{
							cheatCards.Add(card);
						}
					}

					OnDemandSingletonMonoBehaviour<Online>.Instance.rdvTechTree.RequestCheatUpgrades(null, cheatCards);

					OnDemandSingletonMonoBehaviour<Online>.Instance.rdvInventoryClient.RequestCheatItem(ItemId.PlayerXP, ClientMetaGame.MetaPlayer.Experience);
				}
			}
		}
	}
}
