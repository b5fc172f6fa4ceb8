/*
 * Lists every stat of one card, computing the stats from the card when the list is built and again
 * before each refresh.
 */
using System.Linq;
using UnityEngine;

namespace PrivoTro.DragonFire.Simulation
{
	public class CardStatListView : ListView<CardStatModel, CardStatItemView>
	{
		private CardStats stats;
		private Card card;

		public void Init(Card card)
		{
			this.card = card;
			this.stats = new CardStats();
			
			stats.Update(card);
			
			base.Init(
				stats.Select(
					stat => new CardStatModel
					{
						card = card,
						stat = stat.Value,
					}
				).ToList()
			);
		}

		public override void UpdateItems()
		{
			// Before Init there is no card or stats object, so a refresh does nothing.
			if (stats != null && card != null)
			{
				stats.Update(card);
				base.UpdateItems();
			}
		}
	}
}
