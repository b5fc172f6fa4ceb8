using UnityEngine;

namespace PrivoTro.DragonFire
{
	/// <summary>
	/// Where the shown card stands in the list the popup swipes through, as "3/20".
	/// </summary>
	public class CardPopupCardCount : MonoBehaviour
	{
		public DragonFireText countText;

		public void Init(CardPopup popup)
		{
			countText.Text = (popup.deckIndex + 1) + "/" + popup.deck.Count;
		}
	}
}
