/*
 * Shows asset bundle loading progress on the loading screen: it registers itself as
 * AssetBundleLoader's visualization, picks a random localized trivia line, and each frame shows
 * either download progress with one decimal or overall load progress as a whole percentage,
 * depending on whether the required bundles are loaded. An AssetBundleLoaderDone message sets
 * finished, which pins the display at 100%. Debug builds also show the loader status text.
 */
using System.Linq;
using PrivoTro.DragonFire;
using UnityEngine;
using UnityEngine.UI;

namespace PrivoTro.DragonFire
{
    public class AssetLoadingProgress : MonoBehaviour, IAssetBundleLoadVisualization, IFaderControl
    {
        public AssetBundleLoader loader;
        public DragonFireText triviaText;
        public DragonFireText progressText;
        public Image progressSlider;
        public Text diagnosticsText;

        private bool isDownloading = false;

        float lastProg;
        string backgroundFilename;
        string downloadingText;
        static bool triviaInitialized;
        /// <summary>
        /// Cached in static fields, so the trivia strings are gathered from the localization keys
        /// tagged LST only once, for the first instance.
        /// </summary>
        static string[] triviaList;

        public MenuTransition transition;

        private bool finished;

        void IFaderControl.OnStateChanged(MenuFader.State newState)
        {
            // Nothing to do
        }

        void IAssetBundleLoadVisualization.OnInit()
        {
        }

        bool IAssetBundleLoadVisualization.CanStart()
        {
            return true;
        }
        void IAssetBundleLoadVisualization.OnBundleLoadDone()
        {
        }

        bool IAssetBundleLoadVisualization.CanLoadScenes()
        {
            return true;
        }

        private MenuFader _fader;
        public MenuFader fader
        {
            get
            {
                // The MenuFader is looked up on first use and reused afterwards.
                return _fader ?? (_fader = GetComponent<MenuFader>());
            }
        }

        void Awake()
        {
            // Only the first instance registers, so an existing visualization is never replaced.
            if (AssetBundleLoader.visualization == null)
            {
                AssetBundleLoader.visualization = this;
            }

            // Use the active transition image as the background
            if (MenuManager.instance != null)
            {
                transition.backgroundImage.sprite = MenuManager.instance.activeTransitionImage;
            }

            Messenger.AddListener("AssetBundleLoaderDone", AssetLoadingFinished);
        }

        void OnDestroy()
        {
            if (AssetBundleLoader.visualization == this)
            {
                // Clears the static reference only when it still points to this instance, leaving
                // another instance's registration in place.
                AssetBundleLoader.visualization = null;
            }

            Messenger.RemoveListener("AssetBundleLoaderDone", AssetLoadingFinished);
        }

        void AssetLoadingFinished()
        {
            finished = true;
        }

        void Start()
        {
            finished = false;

            if (!triviaInitialized)
            {
                triviaList = LocalizationManager.Instance.GetLocalizationKeysInTags(new string[] { "LST" }).Select(k => LocalizationManager.Instance.GetText(k)).ToArray();
             
                triviaInitialized = true;
            }

            // Uses the whole-percent branch, so the downloading format string, which is read only
            // at the end of Start, is not needed yet.
            UpdateProgress(0.0f, true);

            // Hide diagnostics info from release builds
            if (!Debug.isDebugBuild)
            {
                diagnosticsText.gameObject.SetActive(false);
            }

            // Select the trivia text randomly
            triviaText.Text = triviaList[Random.Range(0, triviaList.Length)];

            isDownloading = OnDemandSingletonMonoBehaviour<AssetManagement>.Instance.AssetBundleManager.IsRequiredBundlesLoaded();
            downloadingText = LocalizationManager.Instance.GetText("DF_SPLASH_DOWNLOADING_PROG");
        }

        void UpdateProgress(float prog, bool roundToInt)
        {
            if (finished)
            {
                // 1.01 rounds to 101, which the clamp below cuts to 100, so once loading is done
                // the text reads 100% and the fill is full whatever the reported progress.
                prog = 1.01f; // More than 100%
                roundToInt = true;
            }

            if (roundToInt)
            {
                int value = Mathf.Clamp(Mathf.RoundToInt(prog * 100.0f), 0, 100);
                // lastProg is cached so the text is rewritten only when the shown value changes;
                // for example prog 0.456 gives 46, shown as 46% with fill 0.46.
                if (value != (int)lastProg)
                {
                    lastProg = value;
                    progressText.Text = value + "%";
                }

                progressSlider.fillAmount = Mathf.Clamp01(value / 100.0f);
            }
            else
            {
                // Unrounded, so prog 0.456 gives 45.6, which is formatted as "45.6" into the
                // localized downloading text.
                float value = prog * 100.0f;
                if (lastProg != value)
                {
                    lastProg = value;
                    progressText.Text = string.Format(downloadingText, value.ToString("0.0"));
                }

                progressSlider.fillAmount = Mathf.Clamp01(value / 100.0f);
            }
        }

        void Update()
        {
            AssetBundleLoader.LoadingStatus status = loader.GetLoadingStatus();

            // Until the required bundles are loaded, download progress with a decimal is shown;
            // afterwards overall loading progress as a whole percentage.
            if (!OnDemandSingletonMonoBehaviour<AssetManagement>.Instance.AssetBundleManager.IsRequiredBundlesLoaded())
            {
                UpdateProgress(status.GetDownloadProgress(), false);

                if (!isDownloading)
                {
                    isDownloading = true;
                }
            }
            else
            {
                UpdateProgress(status.GetProgress(), true);

                if (isDownloading)
                {
                    isDownloading = false;
                }
            }

            if (Debug.isDebugBuild)
            {
                // Update diagnostics info in debug builds
                diagnosticsText.text = status.ToString();
            }
        }
    }
}
