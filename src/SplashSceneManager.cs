/*
 * Shows each logo in turn. Its Image alpha fades in over fadeTime, stays opaque, then fades out
 * over the last fadeTime of totalTime. After the last logo, LoadingScene is loaded once. The timer
 * resets for each logo and advances after every Update. With cheats on, each logo is shortened to
 * 0.5 s with 0.2 s fades.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace PrivoTro.DragonFire
{
    public class SplashSceneManager : MonoBehaviour
    {
        [System.Serializable]
        public struct LogoTransition
        {
            public GameObject obj;
            public double fadeTime;
            public double totalTime;
        }

        public LogoTransition[] logos = new LogoTransition[0];

        private double timerNow = 0;
        private Color currentColor = new Color(1, 1, 1, 1);
        private int currentLogo;
        private bool loadingScene;

        void Start()
        {
            timerNow = 0;
            if (AutoBuilderVersion.EnableCheats)
            {
                FastForwardLogos();
            }
        }

        void Update()
        {
            if (currentLogo < logos.Length)
            {
                LogoTransition logo = logos[currentLogo];

                currentColor = new Color(1, 1, 1, 1);

                // With fadeTime 0.2 and totalTime 0.5, alpha rises until 0.2 s, stays at 1 until
                // 0.3 s, then falls; at 0.4 s it is (0.5 - 0.4) / 0.2 = 0.5.
                if (timerNow <= logo.fadeTime)
                {
                    currentColor.a = Mathf.Clamp01((float) (timerNow / logo.fadeTime));
                }
                else if( timerNow <= logo.totalTime - logo.fadeTime)
                {
                    currentColor.a = 1;
                }
                else
                {
                    currentColor.a = Mathf.Clamp01((float)((logo.totalTime - timerNow) / logo.fadeTime));
                    // Alpha clamps to 0 only once timerNow reaches totalTime. The finished logo is
                    // still deactivated below in this frame, because logo holds its own copy.
                    if (currentColor.a == 0)
                    {
                        ++currentLogo;
                        timerNow = 0;
                    }
                }

                logo.obj.SetActive(currentColor.a != 0);
                var img = logo.obj.GetComponent<Image>();
                if (img != null)
                {
                    img.color = currentColor;
                }
            }
            else if (!loadingScene)
            {
                SceneManager.LoadScene("LoadingScene");
                // The flag stops LoadScene from being called again on later frames before the
                // scene switches.
                loadingScene = true;
            }

            // The timer advances after alpha is set, so each logo's first frame uses time 0.
            timerNow += Time.deltaTime;
        }

        void FastForwardLogos()
        {
            for (int i = 0; i < logos.Length; ++i)
            {
                logos[i].totalTime = 0.5;
                logos[i].fadeTime = 0.2;
            }
        }
    }
}
