/*
 * Start-up step that downloads the asset bundle chosen by AssetBundleManager, reports its
 * progress, and completes on "ASSET_BUNDLES_READY". StartDownload is the single entry point for
 * the first try, for retries from the error popup, and for restarts after ChangeAssetBundle. A
 * null file list is retried on the next frame, and an exception from the download call is retried
 * after ten seconds. "AssetLoadingFailed" puts the step in Error, which leads to a retry popup.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

namespace PrivoTro.DragonFire
{
	public class StartUpDownload : StartUpHelper 
	{
		/// <summary>
		/// Guards against starting a second download while one is in progress; it is cleared on
		/// failure and on ChangeAssetBundle so the next StartDownload can begin again.
		/// </summary>
		bool hasStartedLoadingAssetBundles = false;
		/// <summary>
		/// Keeps retries from adding the same two listeners again; it is cleared only when the
		/// bundles are ready.
		/// </summary>
		bool listenersRegistered = false;
		public override string GetStepName ()
		{
			return "StartUpDownload";
		}
		
		public override void StartState()
		{
			base.StartState();
			hasStartedLoadingAssetBundles = false;
			StartDownload();
		}

		protected override void ShowErrorPopup()
		{
			UIUtils.ShowErrorPopup(ErrorScenePopup.GetConnectionErrorConfig("DF_BASE_ERROR_ASSET_DOWNLOAD_FAILED",false,"DF_BASE_ERROR_RETRY",RetryLoading,null));
		}

		void StartDownload()
		{
			// OnContinue puts the step back in Running and re-arms the error popup for a later
			// failure.
			OnContinue();
			// When geo-fencing is enabled and the user's country is not authenticated, nothing
			// starts and the step stays Running.
			if(!GeoFencing.IsEnabled || GeoFencing.IsUserCountryAuthenticated)
			{
				//begin downloading
				if(!hasStartedLoadingAssetBundles)
				{
					AssetBundleManager abm = OnDemandSingletonMonoBehaviour<AssetManagement>.Instance.AssetBundleManager;
					AssetBundleManager.BundleDownload bundleDownload = abm.GetBundleToDownload();
					string[] filesToDownload = abm.GetFilesToDownload(bundleDownload);
                    if (filesToDownload != null)
                    {
                        if (!listenersRegistered)
                        {
                            Messenger.AddListener("ASSET_BUNDLES_READY", OnAssetBundlesReady);
                            Messenger.AddListener("AssetLoadingFailed", OnAssetLoadingFailed);
                            listenersRegistered = true;
                        }
                        try
                        {
                            abm.DownloadAssetBundles(filesToDownload, bundleDownload);
                            // Set only after the call returns without throwing, so the retry after
                            // an exception starts the download again.
                            this.hasStartedLoadingAssetBundles = true;
                        }
                        catch
                        {
                            Debug.LogError("Error while trying to download bundles: " + bundleDownload.ToString());
                            StartCoroutine(OnDownloadError());
                        }
                    }
                    else
                    {
                        StartCoroutine(OnFilesToDownloadNull());
                    }
                }
			}
		}

		void OnAssetBundlesReady()
		{
			Messenger.RemoveListener("ASSET_BUNDLES_READY", OnAssetBundlesReady);
			Messenger.RemoveListener("AssetLoadingFailed", OnAssetLoadingFailed);
			listenersRegistered = false;
			OnCompleted();
		}
        
        /// <summary>
        /// Waits one frame and tries again, repeating for as long as no file list is available.
        /// </summary>
        IEnumerator OnFilesToDownloadNull()
        {
            yield return null;
            StartDownload();
        }

        IEnumerator OnDownloadError()
        {
            yield return new WaitForSeconds(10);
            StartDownload();
        }

		void OnAssetLoadingFailed()
		{
			// Cleared so that a retry from the popup starts a new download instead of being
			// skipped.
			hasStartedLoadingAssetBundles = false;
			OnError();
		}

		void RetryLoading(ErrorScenePopup popup)
		{
			popup.Pop();
			StartDownload();
		}
		
		public override void UpdateStatus(DragonFireText progressIndicatorText,DragonFireText loadingIndicatorText,Slider progressSlider)
		{
			AssetBundleManager abm = OnDemandSingletonMonoBehaviour<AssetManagement>.Instance.AssetBundleManager;
			AssetBundleManager.BundleDownload bundleDownload = abm.GetBundleToDownload();
			// Progress is shown only while the manager is downloading and the chosen bundle is not
			// yet present.
			bool isDownloading = abm.isDownloadingAssetBundles && !abm.IsBundleDownloaded(bundleDownload);
			if(isDownloading)
			{
				if(!loadingIndicatorText.activeInHierarchy)
				{
					loadingIndicatorText.SetActive(true);
				}
				loadingIndicatorText.Text = LocalizationManager.Instance.GetText("DF_SPLASH_LOADING_ASSETS_LOAD");

				if(!progressIndicatorText.activeInHierarchy)
				{
					progressIndicatorText.SetActive(true);
				}

				float progress = abm.assetBundleDownloadingProgress;
				// The text is cleared because progress is shown only through the slider.
				progressIndicatorText.Text = string.Empty;
				progressSlider.value = progress;
			}
		}

		/// <summary>
		/// Broadcasts the change, cancels the current download, then restarts on the next frame
		/// through StartDownloadLate.
		/// </summary>
		public void ChangeAssetBundle()
		{	
			Messenger.Broadcast("ASSET_BUNDLES_CHANGED");
			OnDemandSingletonMonoBehaviour<AssetManagement>.Instance.AssetBundleManager.CancelAssetBundleDownload(true);
			StartCoroutine(StartDownloadLate());
		}

		IEnumerator StartDownloadLate()
		{
			// The one-frame wait lets the cancel take effect before the started flag is cleared
			// and StartDownload runs.
			yield return null;
			hasStartedLoadingAssetBundles = false;
			StartDownload();
		}
	}
}
