/*
 * Shows in an Image the sprite sent with the CharacterScreenShotCaptured message, listening from
 * Awake until OnDestroy.
 */
using UnityEngine;
using UnityEngine.UI;

namespace PrivoTro.DragonFire
{
	public class CharacterRenderDisplay : MonoBehaviour {
		public Image image;

		private void Awake() {
			Messenger<Sprite>.AddListener("CharacterScreenShotCaptured", OnCharacterScreenShotCaptured);
		}

		private void OnCharacterScreenShotCaptured (Sprite shot) {
			this.image.sprite = shot;
		}

		private void OnDestroy() {
			// The displayed sprite is destroyed along with this component.
			if (this.image.sprite != null) {
				Destroy(this.image.sprite);
			}

			Messenger<Sprite>.RemoveListener("CharacterScreenShotCaptured", OnCharacterScreenShotCaptured);
		}
	}
}
