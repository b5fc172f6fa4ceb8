/*
 * Moves a float toward a target by a step that depends on frame time, either exponentially or at a
 * constant speed.
 */
using UnityEngine;

namespace PrivoTro.DragonFire {
    public static class FloatUtility {
        /// <summary>
        /// In logarithmic mode each call closes the fraction 1 - (0.00035/speed)^deltaTime of the
        /// gap, which is 99.965% for a speed of 1 and a deltaTime of 1. Linear mode steps
        /// speed*deltaTime toward the target. A step longer than the remaining gap becomes the gap,
        /// and a gap under 0.0001 snaps straight to the target.
        /// </summary>
        public static float moveValueTowards(float current, float target, float speed = 1.0f, bool logarithmic = true) {
            float result = 0.0f;
            const float baseValue = 0.00035f;
            float modifyValue = baseValue / speed;
            if (Mathf.Abs(target - current) < 0.0001f) {
                result = target;
            } else {
                float s;
                if (logarithmic) {
                    s = (1 - Mathf.Pow(modifyValue, Time.deltaTime)) * (target - current);
                } else {
                    s = Mathf.Sign(target - current) * Time.deltaTime * speed;
                }

                float x = target - current;
                s = (Mathf.Abs(s) < Mathf.Abs(x)) ? s : x;

                result = current + s;
            }
            return result;
        }
    }
}
