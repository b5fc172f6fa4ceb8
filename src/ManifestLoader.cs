/*
 * Points the asset bundle manager at a local or server base URL, then runs its manifest request as
 * a coroutine and broadcasts "AssetManifestLoaded" if the manifest loaded, otherwise logs an
 * error.
 */
using UnityEngine;
using System.Collections;
using System.Threading;
using System.Globalization;

namespace PrivoTro.DragonFire
{
	public class ManifestLoader : SingletonMonoBehaviour<ManifestLoader> 
	{
		// Possibility to set the retry time interval for loading assetbundles.
		public float retryInterval;

		protected override void Awake()
		{
			base.Awake();

			// Makes number and date formatting on this thread ignore the device locale.
			Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
		}


		public IEnumerator LoadManifest()
		{
			var platformFolderForAssetBundles = AssetUtils.GetActivePlatformFolderForAssetBundles();
			string relativePath = AssetUtils.GetRelativePath();

			if(AssetBundleManager.useServer)
			{
				relativePath = AssetUtils.GetServerPath();
			}

			// For example, a path "X" and platform folder "P" give "X/AssetBundles/P/".
			OnDemandSingletonMonoBehaviour<AssetManagement>.Instance.AssetBundleManager.SetBaseDownloadingURL(relativePath + "/" + "AssetBundles/" + platformFolderForAssetBundles + "/");

			AssetBundleLoadManifestOperation request = OnDemandSingletonMonoBehaviour<AssetManagement>.Instance.AssetBundleManager.Initialize(platformFolderForAssetBundles);
			// Initialize may return null; then nothing is awaited and manifestLoaded is checked at
			// once.
			if (request != null)
				yield return StartCoroutine(request);

			if(OnDemandSingletonMonoBehaviour<AssetManagement>.Instance.AssetBundleManager.manifestLoaded)
			{
				Debug.Log("MANIFEST LOADED OK");
				Messenger.Broadcast("AssetManifestLoaded");
			}
			else
			{
				Debug.LogError("MANIFEST LOAD FAILED");
			}

			yield return null;
		}
	}
}
