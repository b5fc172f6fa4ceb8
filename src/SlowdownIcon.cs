/*
 * Shows a timed effect as an image whose fill drains from full to empty over stayTime, and leaves
 * it full when stayTime is infinite.
 */
using UnityEngine;
using UnityEngine.UI;

namespace PrivoTro.DragonFire {
    public class SlowdownIcon : FloatingIcon {
        [SerializeField] Image image;
        private bool animate;
        private void Awake() {
            image.fillAmount = 1f;
            animate = false;
        }

        private void Update() {
            if (!animate) {
                return;
            }
            Animate();
            // Stops once elapsed time passes stayTime; the last Animate call has already clamped
            // the fill to 0.
            if (stayTime - activeEffect.timeSinceActivation < 0) {
                animate = false;
            }
        }

        public override void Animate() {
            // Fill is the remaining fraction: stayTime 4 with 1 second elapsed gives 0.75.
            image.fillAmount = Mathf.Clamp01((stayTime - activeEffect.timeSinceActivation) / stayTime);
        }

        public override void AnimateAway() {
            base.AnimateAway();
            animate = false;
        }
        public override void UpdateData(PowerSystem.Effect effect) {
            base.UpdateData(effect);
            // An infinite stayTime gets no countdown, so the fill stays as it was.
            if (!float.IsPositiveInfinity(stayTime)) {
                animate = true;
            } else {
                animate = false;
            }
        }
    }
}
