using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace PrivoTro.DragonFire
{
	/// <summary>
	/// The card popup's list of the card's visible stats, one "title value" line each. After a
	/// level-up the values count up from the old ones.
	/// </summary>
	public class CardPopupStats : MonoBehaviour
	{
		public DragonFireText statsText;
		public float countUpTime = 0.8f;

		/// <summary>
		/// The stats of the card last shown; updating them again from the card keeps the values
		/// before as the previous ones.
		/// </summary>
		public CardStats stats { get; private set; }

		private Card card;

		public void Init(Card card)
		{
			this.card = card;
			stats = new CardStats();
			stats.Update(card);
			ShowStats(1f);
		}

		public IEnumerator UpdateStats()
		{
			for (float time = 0f; time < countUpTime; time += Time.deltaTime)
			{
				ShowStats(time / countUpTime);
				yield return null;
			}
			ShowStats(1f);
		}

		private void ShowStats(float t)
		{
			List<string> lines = new List<string>();
			foreach (CardStat stat in stats.Values)
			{
				if (stat.config.visible)
				{
					lines.Add(stat.config.title + " " + stat.LerpFromPrevious(t, stat.config.format, card) + stat.config.units);
				}
			}
			statsText.Text = string.Join("\n", lines.ToArray());
		}
	}
}
