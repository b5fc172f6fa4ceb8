/*
 * Start-up step that loads the asset manifest through ManifestLoader and waits for
 * "AssetManifestLoaded" to complete. On "AssetLoadingFailed" it clears the manifest and goes to
 * Error. Its popup's retry button runs the load again, while the listeners stay registered until
 * success.
 */
using UnityEngine;
using UnityEngine.UI;

namespace PrivoTro.DragonFire
{
	public class StartUpLoadManifest : StartUpHelper 
	{
		public override string GetStepName ()
		{
			return "StartUpLoadManifest";
		}
		
		public override void StartState()
		{
			base.StartState();
			Messenger.AddListener("AssetManifestLoaded",OnManifestLoaded);
			Messenger.AddListener("AssetLoadingFailed",OnAssetLoadingFailed);
			LoadManifest();
		}
		
		protected override void ShowErrorPopup()
		{
			UIUtils.ShowErrorPopup(ErrorScenePopup.GetConnectionErrorConfig("DF_BASE_ERROR_ASSET_DOWNLOAD_FAILED",false,"DF_BASE_ERROR_RETRY",RetryLoading,null));
		}
		
		public override void UpdateStatus(DragonFireText progressIndicatorText,DragonFireText loadingIndicatorText,Slider progressSlider)
		{
			loadingIndicatorText.SetActive(true);
			loadingIndicatorText.Text = LocalizationManager.Instance.GetText("DF_SPLASH_LOADING_MANIFEST_LOAD");
		}

		void LoadManifest()
		{
			OnContinue();
			// The coroutine runs on this component, so it stops if this object is disabled or
			// destroyed.
			StartCoroutine(ManifestLoader.Instance.LoadManifest());
		}

		void OnAssetLoadingFailed()
		{
			// Clearing the manifest keeps a retry from relying on a partly loaded one.
			OnDemandSingletonMonoBehaviour<AssetManagement>.Instance.AssetBundleManager.ClearManifest();
            OnError();
        }
        
		void RetryLoading(ErrorScenePopup popup)
		{
			popup.Pop();
			LoadManifest();
		}
		
		void OnManifestLoaded()
		{
			Messenger.RemoveListener("AssetManifestLoaded",OnManifestLoaded);
			Messenger.RemoveListener("AssetLoadingFailed",OnAssetLoadingFailed);
			OnCompleted();
		}
	}
}
