/*
 * Rescales particle systems in a UI so their size follows the menu camera's aspect ratio relative
 * to a chosen reference ratio. On each enable it reads the current ratio and, if no systems are
 * assigned, collects those with enabled renderers. It stores their starting scales once and sets
 * each scale to its stored value times the current ratio divided by the reference ratio.
 */
using System.Collections.Generic;
using UnityEngine;

namespace PrivoTro.DragonFire
{
    public class ParticleUIScale : MonoBehaviour
    {
        public enum AspectRatio
        {
            Ratio16To9,
            Ratio4To3,
        }
        /// <summary>
        /// Indexed by the AspectRatio value, so the two must stay in the same order.
        /// </summary>
        private readonly float[] ratiosValues = new[]
        {
             16f / 9f,
              4f / 3f,
        };
        public AspectRatio referenceRatio;
        [SerializeField]
        private float currentAspectRatio;
        [SerializeField]
        private ParticleSystem[] particles;
        private Vector3 newScale = new Vector3();
        private Vector3[] originalScales;

        private void OnEnable()
        {
        
            currentAspectRatio = (float)MenuManager.instance.menuCamera.pixelWidth / MenuManager.instance.menuCamera.pixelHeight;
            
            if (particles == null || particles.Length == 0)
            {
                GetAllParticles();
            }

            // The starting scales are captured only once, so repeated enables scale from those
            // values and do not compound.
            if (originalScales == null || originalScales.Length != particles.Length)
            {
                originalScales = new Vector3[particles.Length];
                for (int i = 0; i < particles.Length; i++)
                {
                    originalScales[i] = particles[i].transform.localScale;
                }
            }

            for (int i = 0; i < particles.Length; i++)
            {
                particles[i].transform.localScale = GetScale(originalScales[i]);
            }

        }

        private float GetReferenceRatioValue()
        {
            return ratiosValues[(int)referenceRatio];
        }

        private Vector3 GetScale(Vector3 currentScale)
        {
            for (int i = 0; i < 3; i++)
            {
                // Example: a 16:9 reference (about 1.78) on a 4:3 screen (about 1.33) gives a
                // factor of 0.75, so a scale of (2,2,2) becomes (1.5,1.5,1.5).
                newScale[i] = (currentAspectRatio * currentScale[i]) / GetReferenceRatioValue();
            }

            return newScale;
        }

        [ContextMenu("Get particles to cache")]
        private void GetAllParticles()
        {
            List<ParticleSystem> ps = new List<ParticleSystem>();
            ParticleSystem[] particles = gameObject.GetComponentsInChildren<ParticleSystem>(true);

            for (int i = 0; i < particles.Length; i++)
            {
                ParticleSystemRenderer pr = particles[i].GetComponent<ParticleSystemRenderer>();
                if (pr.enabled)
                {
                    ps.Add(particles[i]);
                }
            }

            this.particles = ps.ToArray();
        }
    }
}
