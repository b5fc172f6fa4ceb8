using UnityEngine;
using UnityEngine.UI;

namespace PrivoTro.DragonFire
{
	/// <summary>
	/// How many copies of the card the player has toward its next evolution, as text and as a bar.
	/// </summary>
	public class CardPopupExperience : MonoBehaviour
	{
		public DragonFireText duplicatesText;
		public Image fillImage;

		public void Init(CardPopup popup)
		{
			Card card = popup.card;
			int needed = card.duplicatesForEvolving;
			duplicatesText.Text = card.duplicateCount + "/" + needed;
			fillImage.fillAmount = needed > 0 ? Mathf.Clamp01((float)card.duplicateCount / needed) : 1f;
		}
	}
}
