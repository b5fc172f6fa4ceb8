/*
 * Shows the active deck's average mana cost in a text field, refreshing once on start and again on
 * each deck-created or deck-modified message until the object is destroyed.
 */
using UnityEngine;

namespace PrivoTro.DragonFire
{
	public class AverageDeckMana : MonoBehaviour
	{
		public DragonFireText targetDisplayText;

		void Start()
		{
			RefreshAverageMana();

			Messenger.AddListener("NewDeckCreated", RefreshAverageMana);
			Messenger.AddListener("ActiveDeckModified", RefreshAverageMana);
		}

		void OnDestroy()
		{
			Messenger.RemoveListener("NewDeckCreated", RefreshAverageMana);
			Messenger.RemoveListener("ActiveDeckModified", RefreshAverageMana);
		}

		void RefreshAverageMana()
		{
			if(targetDisplayText != null && DeckBuilder.activeDeck != null) {
				// There must be a valid deck.
				var avg = DeckBuilder.activeDeckAverageMana;
				// A negative average is shown as a dash; any other value keeps one decimal, so
				// 3.46 shows as 3.5.
				if(avg < 0) {
					targetDisplayText.Text = "-";
				} else {
					targetDisplayText.Text = (avg).ToString("#.#");
				}
			}
		}
	}
}
