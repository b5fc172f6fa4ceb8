/*
 * Start-up step that asks for the asset bundle version to be loaded and then waits for the
 * "AssetBundleVersionLoaded" message. When the message arrives it clears cached bundles, records
 * the new version, runs version-download tracking and completes.
 */
using UnityEngine;

namespace PrivoTro.DragonFire
{
	public class StartUpBundleVersion : StartUpHelper 
	{
		public override string GetStepName ()
		{
			return "StartUpBundleVersion";
		}

		public override void StartState()
		{
			base.StartState();
			Messenger.AddListener("AssetBundleVersionLoaded",BundleVersionLoaded);
			AssetBundleVersionCheck.LoadAssetBundleVersion(true);
		}

		/// <summary>
		/// Left empty: no error popup is shown for this step.
		/// </summary>
		protected override void ShowErrorPopup ()
		{
		}

		private void BundleVersionLoaded()
		{
			// Removed first so that a repeated message cannot run the clean-up or complete the
			// step twice.
			Messenger.RemoveListener("AssetBundleVersionLoaded",BundleVersionLoaded);
			OnDemandSingletonMonoBehaviour<AssetManagement>.Instance.AssetBundleManager.downloader.ClearbundlesInCache();
            AssetBundleVersionCheck.UpdateBundleVersion();
            OnDemandSingletonMonoBehaviour<EventTrackingManager>.Instance.CheckGameVersionDownloadTracking();
			OnCompleted();
		}
	}
}
