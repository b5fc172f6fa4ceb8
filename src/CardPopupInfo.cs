using UnityEngine;

namespace PrivoTro.DragonFire
{
	/// <summary>
	/// The card's title and its special text, which is hidden for cards without one.
	/// </summary>
	public class CardPopupInfo : MonoBehaviour
	{
		public DragonFireText titleText;
		public DragonFireText specialText;

		public void Init(Card card)
		{
			titleText.Text = LocalizationManager.Instance.GetCardNameText(card.config);
			specialText.Text = card.description;
			specialText.gameObject.SetActive(!string.IsNullOrEmpty(card.description));
		}
	}
}
