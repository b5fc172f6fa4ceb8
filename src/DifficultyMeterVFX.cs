/*
 * Cross-fades three particle effects, one per difficulty level, by animating the alpha of
 * _TintColor on each listed renderer over one second. Each Enable method starts a fade-out for a
 * neighbouring level only when that level's object is active, then starts a fade-in for its own
 * level, and these coroutines run side by side. The fade-in activates its object at once, while
 * the fade-out deactivates its object only after its loop ends. Every coroutine handle is kept so
 * OnDestroy can stop them.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace PrivoTro.DragonFire
{
    public class DifficultyMeterVFX : MonoBehaviour
    {
        public GameObject lowDifficultyVFX;
        public ParticleSystem[] lowDifficultyParticleSystems;
        public GameObject medDifficultyVFX;
        public ParticleSystem[] medDifficultyParticleSystems;
        public GameObject highDifficultyVFX;
        public ParticleSystem[] highDifficultyParticleSystems;

        private GameObject currentActiveEffect;
        /// <summary>
        /// Cached ID for _TintColor so the fades can use the integer overloads of GetColor and
        /// SetColor.
        /// </summary>
        private int tintColor;

        /// <summary>
        /// Holds the handle of every fade started; entries are not removed before OnDestroy.
        /// </summary>
        private List<Coroutine> activeCoroutines;

        private void Awake()
        {
            tintColor = Shader.PropertyToID("_TintColor");
            activeCoroutines = new List<Coroutine>();
        }

        public void EnableLowDifficultyEffect()
        {
            if (medDifficultyVFX.GetActive())
                activeCoroutines.Add(StartCoroutine(FadeOutParticleSystems(medDifficultyVFX, medDifficultyParticleSystems, 1f)));
            activeCoroutines.Add( StartCoroutine(FadeInParticleSystems(lowDifficultyVFX, lowDifficultyParticleSystems, 1f)));
        }

        public void EnableMedDifficultyEffect()
        {
            // Medium is the only level that checks both other levels before fading in.
            if (lowDifficultyVFX.GetActive())
                activeCoroutines.Add(StartCoroutine(FadeOutParticleSystems(lowDifficultyVFX, lowDifficultyParticleSystems, 1f)));
            if (highDifficultyVFX.GetActive())
                activeCoroutines.Add(StartCoroutine(FadeOutParticleSystems(highDifficultyVFX, highDifficultyParticleSystems, 1f)));

            activeCoroutines.Add(StartCoroutine(FadeInParticleSystems(medDifficultyVFX, medDifficultyParticleSystems, 1f)));
        }

        public void EnableHighDifficultyEffect()
        {
            if (medDifficultyVFX.GetActive())
                activeCoroutines.Add(StartCoroutine(FadeOutParticleSystems(medDifficultyVFX, medDifficultyParticleSystems, 1f)));

            activeCoroutines.Add(StartCoroutine(FadeInParticleSystems(highDifficultyVFX, highDifficultyParticleSystems, 1f)));
        }

        private IEnumerator FadeOutParticleSystems(GameObject ps, ParticleSystem[] particleSystems, float time)
        {
            float timeElapsed = 0f;

            // Init arrays.
            Renderer[] renderers = new Renderer[particleSystems.Length];
            Color[] initialColors = new Color[particleSystems.Length];
            Color[] targetColors = new Color[particleSystems.Length];

            // Get initial values
            for (int i = 0; i < particleSystems.Length; i++)
            {
                renderers[i] = particleSystems[i].GetComponent<Renderer>();
                // Starts from the material's current color, so a fade picks up whatever alpha an
                // earlier fade left and changes only the alpha for the target.
                initialColors[i] = renderers[i].material.GetColor(tintColor);
                Color targetColor = initialColors[i];
                targetColor.a = 0f;
                targetColors[i] = targetColor;
            }

            // Elapsed seconds serve directly as the Lerp factor, which Lerp clamps to 0..1; since
            // each call here passes a time of 1, the target alpha is reached as the loop ends.
            while (timeElapsed <= time)
            {
                for (int i = 0; i < particleSystems.Length; i++)
                {
                    renderers[i].material.SetColor(tintColor, Color.Lerp(initialColors[i], targetColors[i], timeElapsed));
                }

                timeElapsed += Time.deltaTime;
                // Resumes after the frame is rendered, so one color step is applied per frame.
                yield return new WaitForEndOfFrame();
            }

            // Deactivated only after the loop, so the particles disappear once fully transparent
            // rather than popping out.
            ps.SetActive(false);
        }

        private IEnumerator FadeInParticleSystems(GameObject ps, ParticleSystem[] particleSystems, float time)
        {
            // Activated first so the particles are visible while their alpha rises.
            ps.SetActive(true);

            float timeElapsed = 0f;

            // Init arrays.
            Renderer[] renderers = new Renderer[particleSystems.Length];
            Color[] initialColors = new Color[particleSystems.Length];
            Color[] targetColors = new Color[particleSystems.Length];

            // Get initial values
            for (int i = 0; i < particleSystems.Length; i++)
            {
                renderers[i] = particleSystems[i].GetComponent<Renderer>();
                initialColors[i] = renderers[i].material.GetColor(tintColor);
                Color targetColor = initialColors[i];
                // The fade-in ends at alpha 128/255, about half opacity.
                targetColor.a = 128f / 255f;
                targetColors[i] = targetColor;
            }

            while (timeElapsed <= time)
            {
                for (int i = 0; i < particleSystems.Length; i++)
                {
                    renderers[i].material.SetColor(tintColor, Color.Lerp(initialColors[i], targetColors[i], timeElapsed));
                }

                timeElapsed += Time.deltaTime;
                yield return new WaitForEndOfFrame();
            }
        }

        private void OnDestroy()
        {
            // Every recorded handle, including those of fades that already finished, is passed to
            // StopCoroutine.
            for (int i = 0; i < activeCoroutines.Count; i++)
            {
                if (activeCoroutines[i] != null)
                    StopCoroutine(activeCoroutines[i]);
            }
            activeCoroutines.Clear();
        }
    }
}
