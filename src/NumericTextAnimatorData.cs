/*
 * Holds shared tuning for counting number animations and runs them. Animate steps a DragonFireText
 * from one integer to another, pulsing its scale once per unit and firing a particle effect and
 * sound near the end. The shown text comes from a function the caller supplies;
 * SimpleNumericInterpolation fits that signature as a plain rounded count.
 */
using System;
using System.Collections;

using UnityEngine;

namespace PrivoTro.DragonFire {
    [CreateAssetMenu(menuName = "DragonFire/NumericTextAnimatorData", fileName = "NumericTextAnimatorData")]
    public class NumericTextAnimatorData : SingletonScriptableObject<NumericTextAnimatorData> {

        public float maxSubIntervalDuration;

        [Tooltip("Curve of the animation of the level bar flying close to the card")]
        public AnimationCurve animateToCurve;

        [Tooltip("Curve of the filling of the levelbar. Normalized curve")]
        public AnimationCurve fillCurve;

        [Tooltip("Curve of a pulse. Normalized curve")]
        public AnimationCurve pulseCurve;

        [Tooltip("Curve of the first pulse. Normalized curve")]
        public AnimationCurve firstPulseCurve;

        [Tooltip("Curve of the last pulse. Normalized curve")]
        public AnimationCurve lastPulseCurve;

        [Tooltip("Pulse scale size")]
        public float pulseScaleSize;

        [Tooltip("Time offset when particles are spawn from the last pulse")]
        public float pulseEffectTimeOffset;


        /// <summary>
        /// Rounds the linear blend of the two values: from 2 to 6 at progress 0.4 gives 3.6, shown
        /// as "4".
        /// </summary>
        public string SimpleNumericInterpolation(int fromValue, int toValue, float prog) {
            float cardCountProg = Mathf.Lerp(fromValue, toValue, prog);
            int cardCountProgInt = Mathf.RoundToInt(cardCountProg);
            return "" + cardCountProgInt;
        }
        public IEnumerator Animate(DragonFireText text, int fromValue, int toValue, float duration, string particles, Func<int, int, float, string> interpolationFunction) {
            // Writes the start text at progress 0 before the first yielded frame.
            text.Text = interpolationFunction(fromValue, toValue, 0);
            float t = 0f;
            var punchActivated = false;

            var delta = toValue - fromValue;
            // One subinterval per unit of change, plus one for the last pulse: from 3 to 5 over
            // 1.5 seconds gives 3 subintervals of 0.5 and a punch time of 1.0. If a subinterval
            // would exceed maxSubIntervalDuration, it is capped and the whole duration shrinks to
            // match.
            int subintervals = delta + 1; // always add one extra interval of animation at the end

            // Max of subIntervalduration
            var subintervalDuration = duration / subintervals;
            if (subintervalDuration > maxSubIntervalDuration) {
                subintervalDuration = maxSubIntervalDuration;
                duration = subintervalDuration * subintervals;
            }

            float punchTime = subintervalDuration * delta; //last time interval


            do {
                yield return null;
                t += Time.deltaTime;

                // Progress reaches 1 one subinterval before the end, so the final subinterval
                // plays the last pulse at the target value.
                var prog = Mathf.Clamp01(t / (duration - subintervalDuration));
                float cardCountProg = Mathf.Lerp(fromValue, toValue, prog);
                int cardCountProgInt = Mathf.RoundToInt(cardCountProg);

                // The text comes from the supplied function, but pulse timing uses the linear
                // rounded count computed above.
                text.Text = interpolationFunction(fromValue, toValue, prog);
                float progressInInterval = (t - (subintervalDuration * (cardCountProgInt - fromValue))) / (subintervalDuration);

                var scale = 1f;

                if (cardCountProg < fromValue + 1) {
                    scale = firstPulseCurve.Evaluate(progressInInterval);

                } else if (cardCountProg < toValue) {
                    scale = pulseCurve.Evaluate(progressInInterval);
                } else {
                    scale = lastPulseCurve.Evaluate(progressInInterval);
                }

                int minPulse = 1;
                float maxPulse = pulseScaleSize;

                // A curve value of 0 gives scale 1, and a value of 1 gives pulseScaleSize.
                scale = scale * (maxPulse - minPulse) + minPulse;
                text.transform.localScale = new Vector3(scale, scale, 1);

                // Activate punching when the last pulse is ended
                if (t > punchTime + pulseEffectTimeOffset && !punchActivated) {
                    punchActivated = true;
                    if (!string.IsNullOrEmpty(particles)) {
                        MenuManager.instance.ShowParticleEffect(particles, text.transform);
                        DragonFireSound.PlaySoundEvent(text, "Play_CPO_CARDS_DUPLICATE_FX");
                    }
                }
            }
            while (t <= duration);
        }
    }
}
