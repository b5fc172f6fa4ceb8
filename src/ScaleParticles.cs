using UnityEngine;

namespace PrivoTro.DragonFire
{
    /// <summary>
    /// Particles don't grow with their transform, so this scales the size, speed and emitter
    /// radius of every particle system below it by the object's world scale.
    /// </summary>
    public class ScaleParticles : MonoBehaviour
    {
        private ParticleSystem[] particles;
        private float[] baseSizes;
        private float[] baseSpeeds;
        private float[] baseRadii;

        /// <summary>
        /// The unscaled values are saved once, so repeated updates never compound.
        /// </summary>
        void Awake()
        {
            particles = GetComponentsInChildren<ParticleSystem>(true);
            baseSizes = new float[particles.Length];
            baseSpeeds = new float[particles.Length];
            baseRadii = new float[particles.Length];

            for (int i = 0; i < particles.Length; i++)
            {
                baseSizes[i] = particles[i].startSize;
                baseSpeeds[i] = particles[i].startSpeed;
                baseRadii[i] = particles[i].shape.radius;
            }
        }

        public void UpdateScale()
        {
            float scale = transform.lossyScale.x;

            for (int i = 0; i < particles.Length; i++)
            {
                ParticleSystem particle = particles[i];
                particle.startSize = baseSizes[i] * scale;
                particle.startSpeed = baseSpeeds[i] * scale;
                ParticleSystem.ShapeModule shape = particle.shape;
                shape.radius = baseRadii[i] * scale;
            }
        }
    }
}
