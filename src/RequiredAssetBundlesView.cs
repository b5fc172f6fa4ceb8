/*
 * Lists the names of the asset bundles the loader currently requires. When the loader reports it
 * is done, the view tells the debug view manager that something changed.
 */
using UnityEngine;

namespace PrivoTro.DragonFire
{
	public class RequiredAssetBundlesView : DebugView
	{
		public override string ViewName { get { return "RequiredAssetBundlesView"; } }

		public override void Start()
		{
			Messenger.AddListener("AssetBundleLoaderDone", OnAssetBundlesLoaded);
		}

		public override void Destroy()
		{
			Messenger.RemoveListener("AssetBundleLoaderDone", OnAssetBundlesLoaded);
		}

		void OnAssetBundlesLoaded()
		{
			OnDemandSingletonMonoBehaviour<DebugViewManager>.Instance.Changed();
		}

		public override void OnScrollViewGUI()
		{
			GUILayout.BeginVertical();
			foreach(var bundle in AssetBundleLoader.requiredBundles) {
				GUILayout.Label(bundle);
			}
			GUILayout.EndVertical();
		}
	}
}
