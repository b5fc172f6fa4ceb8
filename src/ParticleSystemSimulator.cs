/*
 * Plays child particle systems by manual simulation instead of their own playback, so an effect
 * can be scrubbed to a time or run at a chosen speed. Init reads each system's start delay, sets
 * it to zero and deactivates the system. After that, a system is activated and advanced only once
 * the shared clock passes its stored delay. Update advances the clock by scaled frame time, and
 * Sample jumps straight to a given time.
 */
using UnityEngine;

namespace PrivoTro.DragonFire
{
    public class ParticleSystemSimulator : MonoBehaviour
    {
        private ParticleSystem[] particles;
        private float[] startDelay;
        [SerializeField]
        private float currentTime;
        private float timeScale = 1f;

        private void Awake()
        {
            Init();
        }

        private void OnEnable()
        {
            Reset();

            for (int i = 0; i < particles.Length; i++)
            {
                particles[i].gameObject.SetActive(false);
            }
        }
        private void Update()
        {
            Simulate(timeScale);
        }

        public void SetTimeScale(float multiplayer)
        {
            timeScale = multiplayer;
        }

        public void Sample(float time)
        {
            
            for (int i = 0; i < particles.Length; i++)
            {
                ParticleSystem particleSystem = particles[i];

                // Every system is switched off first, so systems not yet due stay hidden after a
                // backwards seek.
                if (particleSystem.gameObject.activeSelf)
                {
                    particleSystem.gameObject.SetActive(false);
                }

                // Example: a system with a 0.5 s delay sampled at 1.2 s is restarted and simulated
                // for 0.7 s, while one with a 2 s delay stays off.
                if (startDelay[i] < time)
                {
                    if (!particleSystem.gameObject.activeSelf)
                    {
                        particleSystem.gameObject.SetActive(true);
                    }
                    var simTime = Mathf.Abs(startDelay[i]-time);
                    particleSystem.Simulate(simTime,false,true);
                }
            }

            currentTime = time;
        }

        public void Simulate(float multiplayer)
        {
            var simTime = Time.deltaTime * multiplayer;

            for (int i = 0; i < particles.Length; i++)
            {
                if (startDelay[i] < currentTime)
                {
                    ParticleSystem particleSystem = particles[i];
                    if (!particleSystem.gameObject.activeSelf)
                    {
                        particleSystem.gameObject.SetActive(true);
                    }
                    // Advances without restarting, carrying on from the last sample or frame.
                    particleSystem.Simulate(simTime, false, false);
                }
            }

            currentTime += simTime;
        }

        private void Init()
        {
            particles       = GetComponentsInChildren<ParticleSystem>();
            startDelay      = new float[particles.Length];

            for (int i = 0; i < particles.Length; i++)
            {
                particles[i].gameObject.SetActive(false);
                startDelay[i] = particles[i].startDelay;
                // Set to zero because the clock now applies the delay. Keeping it would delay each
                // system twice.
                particles[i].startDelay = 0f;
            }
        }

        private void Reset()
        {
            currentTime = 0.0f;
        }
    }
}
