/*
 * Swaps the play button for a progress bar while the second asset-bundle download stage runs. Each
 * frame it reads the progress tracker and updates the bar and a downloaded/total MB label. Once
 * the downloaded amount reaches the total, the bar hides and the play button appears. An
 * asset-loading failure while the bar is visible raises a retry popup. RetryLoading restarts that
 * stage's downloads once the manifest is loaded and closes the popup.
 */
using UnityEngine;
using UnityEngine.UI;

namespace PrivoTro.DragonFire {
    public class DownloadProgressControl : MonoBehaviour {
        const AssetBundleManager.BundleDownload BundlesToDownload = AssetBundleManager.BundleDownload.SecondDownload;

        public GameObject playButtonRoot;

        public GameObject downloadProgressRoot;
        public Image downloadProgressFiller;
        public DragonFireText megabytesDownloadedText;

        void Awake() {
            // This subscription lasts from Awake to OnDestroy, so failures are heard even while
            // disabled. The handler only acts while the progress view is visible.
            Messenger.AddListener("AssetLoadingFailed", OnAssetLoadingFailed);
        }

        void OnDestroy() {
            Messenger.RemoveListener("AssetLoadingFailed", OnAssetLoadingFailed);
        }

        void OnAssetLoadingFailed() {
            if (downloadProgressRoot.activeInHierarchy) {
                UIUtils.ShowErrorPopup(ErrorScenePopup.GetConnectionErrorConfig("DF_BASE_ERROR_ASSET_DOWNLOAD_FAILED", false, "DF_BASE_ERROR_RETRY", RetryLoading));
            }
        }

        private void RetryLoading(ErrorScenePopup popup) {
            AssetBundleManager assetBundleManager = OnDemandSingletonMonoBehaviour<AssetManagement>.Instance.AssetBundleManager;
            
            // Without a loaded manifest, retrying does nothing and the popup stays open.
            if (assetBundleManager.manifestLoaded) {
				string[] filesToDownload = assetBundleManager.GetFilesToDownload(AssetBundleManager.BundleDownload.SecondDownload);
                // A null list means there is nothing to fetch, but the popup is still closed.
                if (filesToDownload != null) {
                    assetBundleManager.DownloadAssetBundles(filesToDownload, AssetBundleManager.BundleDownload.SecondDownload);
                }
                popup.Pop();
            }
        }

        void OnEnable() {
            playButtonRoot.SetActive(false);
            downloadProgressRoot.SetActive(true);
        }

        void Update() {
            if (downloadProgressRoot.activeInHierarchy) {
                AssetBundleDownloadProgressTracker.DownloadProgressDescription currentProgress = SingletonMonoBehaviour<AssetBundleDownloadProgressTracker>.Instance.GetCurrentDownloadProgress(AssetBundleManager.BundleDownload.SecondDownload);

                // A zero total skips the division below and keeps the progress view until the
                // stage is past; with nothing tracked for it the play button then shows.
                if (currentProgress.totalDownloadSize == 0.0f && OnDemandSingletonMonoBehaviour<AssetManagement>.Instance.AssetBundleManager.loadingBundle <= BundlesToDownload) {
                    downloadProgressFiller.fillAmount = 0.0f;
                    megabytesDownloadedText.Text = string.Empty;
                } else if (currentProgress.currentlyDownloaded < currentProgress.totalDownloadSize) {
                    // The fill is the downloaded fraction. For example, 10 of 40 MB gives 0.25.
                    downloadProgressFiller.fillAmount = currentProgress.currentlyDownloaded / currentProgress.totalDownloadSize;
                    // The casts truncate the values, so 12.7 of 40.2 MB shows as 12/40MB.
                    megabytesDownloadedText.Text = string.Empty + (int)currentProgress.currentlyDownloaded + "/" + (int)currentProgress.totalDownloadSize + "MB";
                } else {
                    downloadProgressRoot.SetActive(false);
                    playButtonRoot.SetActive(true);
                }
            }
        }
    }

}
