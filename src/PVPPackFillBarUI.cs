/*
 * Rebuilds a segmented progress bar with one sliced Image per required win, using the filled
 * sprite for the first win segments and the empty sprite for the rest. It also writes a
 * "win/total" label, with the win count optionally wrapped in a rich-text colour tag.
 */
using UnityEngine;
using UnityEngine.UI;

namespace PrivoTro.DragonFire {
    public class PVPPackFillBarUI : MonoBehaviour {

        public RectTransform bar;
        public Sprite fillImage;
        public Sprite emptyImage;
        public DragonFireText packbarfillText;
        public string highlightColor = "#36a7ae";

        public void Init(int win, int total) {
            // Destroy takes effect at the end of the frame, so old segments remain children until
            // then.
            foreach (Transform child in bar) {
                Destroy(child.gameObject);
            }
            // Example: win=2, total=5 gives two filled and three empty segments; when win >= total
            // every segment is filled.
            for (int i = 0; i < total; i++) {
                GameObject filled = new GameObject("Fill");
                Image filledImage = filled.AddComponent<Image>();
                filledImage.type = Image.Type.Sliced;
                // worldPositionStays false keeps the new segment's local layout values under the
                // bar.
                filled.transform.SetParent(bar, false);
                if (i < win) {
                    filledImage.sprite = fillImage;
                }
                else {
                    filledImage.sprite = emptyImage;
                }
            }
            if (string.IsNullOrEmpty(highlightColor)) {
                packbarfillText.Text = string.Format("{0}/{1}", win, total);
            }
            else {
                // Example: win=2, total=5 yields "<color=#36a7ae>2</color>/5".
                packbarfillText.Text = string.Format("<color={0}>{1}</color>/{2}", highlightColor, win, total);
            }
        }
    }
}
