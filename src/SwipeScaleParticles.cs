/*
 * Scales each child particle system by a curve value read from the parent SwipeElement's x scale,
 * and applies it again every time the element reports a relayout.
 */
using System.Linq;
using UnityEngine;

namespace PrivoTro.DragonFire
{
    public class SwipeScaleParticles : MonoBehaviour
    {
        public AnimationCurve scaleMap;

        private ParticleSystem[] particles;
        private Vector3[] particleScales;
        private SwipeElement element;

        #region Mono

        public void Start()
        {
            particles = GetComponentsInChildren<ParticleSystem>();
            // The original scales are kept so each update multiplies the starting scale and the
            // results do not compound.
            particleScales = particles.Select(particle => particle.transform.localScale).ToArray();

            element = GetComponentInParent<SwipeElement>();

            if (element != null)
            {
                element.onRelayout += UpdateParticles;
                UpdateParticles(element);
            }
        }

        #endregion Mono

        //------------------------------------------------------------

        #region Public API

        public void UpdateParticles(SwipeElement element)
        {
            if (particles != null)
            {
                // The curve is read at scale minus one. For example, an element at x scale 1.2
                // reads the curve at 0.2, and if that returns 0.5, each particle gets half its
                // original scale.
                float scaleFactor = EvaluateScaleMap(element.transform.localScale.x - 1f);

                for (int i = 0; i < particles.Length; i++)
                {
                    ParticleSystem particle = particles[i];
                    Vector3 scale = particleScales[i];
                    particle.transform.localScale = scaleFactor * scale;
                }
            }
        }

        #endregion Public API

        /// <summary>
        /// Virtual so a subclass can replace the curve lookup.
        /// </summary>
        protected virtual float EvaluateScaleMap(float position)
        {
            return scaleMap.Evaluate(position);
        }
    }
}
