/*
 * Shows a unit's damage modifier as a floating icon: each data update averages the damage
 * property's modifier range, hides the icon when that rounds to zero, and otherwise shows a signed
 * number with a sprite chosen by sign.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace PrivoTro.DragonFire {
    public class AttackBoostIcon : FloatingIcon {
        [SerializeField] private TextMeshProUGUI text;
        [SerializeField] private Image image;
        [SerializeField] private Sprite positiveSprite;
        [SerializeField] private Sprite negativeSprite;

        private Color textColor = ColorTool.ColorFromHex(0xEFEBCE, true);
        private Color outlineColor = ColorTool.ColorFromHex(0x272724, true);

        public override void UpdateData(PowerSystem.Effect effect) {
            base.UpdateData(effect);
            // Mean of the modifier min and max, rounded by Mathf.RoundToInt; for example min 2 and
            // max 6 give 4, and min -3 and max -1 give -2.
            int damage = Mathf.RoundToInt(((int)unit.GetProperty<RevertablePropertyRandomInt>(Unit.Property.Damage).modifiersValue.min +
                                           (int)unit.GetProperty<RevertablePropertyRandomInt>(Unit.Property.Damage).modifiersValue.max) / 2f);

            int val = damage;
            switch (val) {
                case 0:
                    // Zero hides text and image and sets the parent's LayoutElement to ignore
                    // layout, so the empty icon takes no slot in the row.
                    transform.parent.GetComponent<LayoutElement>().ignoreLayout = true;
                    text.enabled = false;
                    image.enabled = false;
                    break;
                default:
                    transform.parent.GetComponent<LayoutElement>().ignoreLayout = false;
                    text.enabled = true;
                    image.enabled = true;

                    text.color = textColor;
                    text.outlineColor = outlineColor;

                    bool positiveValue = val > 0;
                    image.sprite = positiveValue ? positiveSprite : negativeSprite;
                    // Negative values already carry a minus from ToString, so only positive ones
                    // get a "+" prefix: 4 shows "+4", -2 shows "-2".
                    text.text = !positiveValue ? val.ToString() : "+" + val; 
                    break;
            }
        }
    }
}
