using System.Collections.Generic;
using UnityEngine;

namespace PrivoTro.DragonFire
{
	/// <summary>
	/// What the card's next upgrade adds to its visible stats, one "title +change" line each; hidden
	/// when the next upgrade changes none of them.
	/// </summary>
	public class CardPopupUpgrades : MonoBehaviour
	{
		public GameObject upgradesRoot;
		public DragonFireText upgradesText;

		public void Init(CardPopup popup, CardStats stats)
		{
			List<string> lines = new List<string>();
			foreach (CardStat stat in stats.Values)
			{
				if (stat.config.visible && stat.HasUpgrade)
				{
					lines.Add(stat.config.title + " " + stat.Format(CardStatConfig.ValueType.UpgradeValue, popup.card));
				}
			}
			upgradesText.Text = string.Join("\n", lines.ToArray());
			upgradesRoot.SetActive(lines.Count > 0);
		}
	}
}
