/*
 * Tutorial action that passes its configured bundleDownload to the AssetBundleManager of the
 * AssetManagement singleton, so those bundles become the ones required to download.
 */
using System;

using UnityEngine;

namespace PrivoTro.DragonFire
{
	public class TAAssetBundles : TABehaviour<TAAssetBundlesDef>
	{
	}

	[Serializable]
	public class TAAssetBundlesDef : TutorialDef
	{
		public AssetBundleManager.BundleDownload bundleDownload;

		protected override void ActivateInstantly()
		{
			AssetBundleManager assetBundleManager = OnDemandSingletonMonoBehaviour<AssetManagement>.Instance.AssetBundleManager;
			assetBundleManager.SetRequiredBundlesToDownload(bundleDownload);
		}
	}
}
