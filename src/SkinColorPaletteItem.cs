/*
 * A single skin-color swatch that shows its color and marks itself when it equals the player's
 * skin color. When clicked, it hands its color to AvatarMakerMenuState.
 */
using UnityEngine;
using UnityEngine.UI;

namespace PrivoTro.DragonFire {
    public class SkinColorPaletteItem : MonoBehaviour {
        public Image colorImage;
        public Image selected;

        Color color;

        public void Init(Color color) {
            this.color = color;
            colorImage.color = color;
        }

        public void UpdateSelection() {
            bool selected = ClientMetaGame.MetaPlayer.skinColor == color;
            this.selected.gameObject.SetActive(selected);
        }

        public void OnClick() {
            AvatarMakerMenuState.instance.SetSkinColor(color);
        }
    }
}
