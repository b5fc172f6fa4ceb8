/*
 * Shows the state of asset bundle loading in a tabbed debug panel: required bundles, the asset
 * cache, loaded bundles, the downloader's queues, and bundles reported missing from the cache.
 * Start subscribes to the loader-done message, which only asks DebugViewManager to signal a
 * change. It also subscribes to AssetBundleDownloader's missing-bundle event, which fills a set
 * kept by this view. Each tab reads the shared AssetManagement and downloader state directly on
 * every GUI pass, so it shows whatever those objects hold at that moment.
 */
using System.Collections.Generic;
using UnityEngine;

namespace PrivoTro.DragonFire
{
	public class AssetBundlesView : DebugView
    {
        private int selectedTab;

        /// <summary>
        /// Order matters here: the switch in OnScrollViewGUI maps each toolbar index to its tab by
        /// position. Adding or moving a name needs a matching case.
        /// </summary>
        public string[] tabs = new string[]
             {
                "Requirements",
                "AssetCache",
                "LoadedBundles",
                "Downloader",
                "MissingFromCache",
             };

        /// <summary>
        /// These hold the expanded state of the three optional lists in the downloader tab. They
        /// persist across frames because each toggle's result is written back.
        /// </summary>
        bool showDownloadQueue = false;
        bool showLoadRequests = false;
        bool showInProgressOperations = false;

        public AssetBundlesView() : base() { }

        public override string ViewName
        {
            get { return "AssetBundles"; }
        }

		/// <summary>
		/// A set, so a bundle reported missing several times is listed once.
		/// </summary>
		private HashSet<string> missingBundlesFromCache = new HashSet<string>();


		public override void Start()
		{
			Messenger.AddListener("AssetBundleLoaderDone", OnAssetBundlesLoaded);
			AssetBundleDownloader.missingBundleFromCache += OnMissingBundleFromCache;
		}

		public override void Destroy()
		{
			Messenger.RemoveListener("AssetBundleLoaderDone", OnAssetBundlesLoaded);
			AssetBundleDownloader.missingBundleFromCache -= OnMissingBundleFromCache;
		}

		private void OnAssetBundlesLoaded()
		{
			DebugViewManager.Instance.Changed();
		}

		/// <summary>
		/// Any recorded missing bundle makes DebugViewManager.PaintGUI draw this view's tab button
		/// text in red.
		/// </summary>
		public override bool Alert
		{
			get
			{
				return missingBundlesFromCache.Count > 0;
			}
		}

		public override void OnScrollViewGUI()
        {
            GUILayout.BeginVertical();
            GUILayout.BeginHorizontal();
            // Mathf.Max keeps a negative toolbar result from being stored as the selected index.
            selectedTab = Mathf.Max(0, GUILayout.Toolbar(selectedTab, tabs));
            // Refresh only raises DebugViewManager's OnChanged event; the tabs are redrawn from
            // live data on every pass anyway.
            if (GUILayout.Button("Refresh"))
            {
                DebugViewManager.Instance.Changed();
            }
            GUILayout.EndHorizontal();

            switch (selectedTab)
            {
                case 0:
                    ShowRequirements();
                    break;
                case 1:
                    ShowAssetCache();
                    break;
                case 2:
                    ShowLoadedAssetBundles();
                    break;
                case 3:
                    ShowDownloader();
                    break;
				case 4:
					ShowMissingFromCache();
					break;
			}
            GUILayout.EndVertical();
        }

		private void OnMissingBundleFromCache(string assetBundle)
		{
			missingBundlesFromCache.Add(assetBundle);
		}

		private void ShowRequirements()
        {
            foreach (var bundle in AssetBundleLoader.requiredBundles)
            {
                GUILayout.Label(bundle);
            }
        }

        private void ShowAssetCache()
        {
            foreach (var element in AssetManagement.Instance.AssetCache.cache)
            {
                var item = element.Value;
                // This collects the names of the entry's non-null objects, each followed by a
                // space, for example "Sword Shield ". Null objects are skipped.
                var objectsString = string.Empty;
                foreach (var obj in item.objects)
                {
                    if (obj != null)
                    {
                        objectsString += obj.name + " ";
                    }
                }
                GUILayout.Label($"{element.Key} {objectsString}");
            }
        }

        private void ShowLoadedAssetBundles()
        {
            foreach (var bundleEntry in AssetManagement.Instance.AssetBundleManager.bundleData)
            {
                var item = bundleEntry.Value;
                // Entries whose bundle is not loaded are skipped.
                if(item.bundle != null)
                    GUILayout.Label($"{item.bundle.name}");
            }
        }

        private void ShowDownloader()
        {
            if (!string.IsNullOrEmpty(AssetBundleDownloader.downloadingError))
            {
                GUILayout.Label("Downloading error!");
                GUILayout.Label(AssetBundleDownloader.downloadingError);
            }
            GUILayout.Label("Loading queue");
            foreach (var bundle in AssetManagement.Instance.AssetBundleManager.downloader.loadingCollection)
            {
                GUILayout.Label($"   {bundle}");
            }

            GUILayout.Label("Downloading queue");
            foreach (var bundle in AssetManagement.Instance.AssetBundleManager.downloader.downloadingCollection)
            {
                GUILayout.Label($"   {bundle}");
            }
			
			GUILayout.Label("Load queue");
			foreach (var bundle in AssetManagement.Instance.AssetBundleManager.downloader.loadCollection)
			{
				GUILayout.Label($"   {bundle}");
			}

			GUILayout.Label($"Download stage {(AssetManagement.Instance.AssetBundleManager.loadingBundle.ToString())}");

            // The assignment stores the toggle's new state and the if tests it, so clicking the
            // toggle expands or collapses the list on the same pass.
            if (showDownloadQueue = GUILayout.Toggle(showDownloadQueue, "Download queue"))
            {
                foreach (var bundle in AssetManagement.Instance.AssetBundleManager.downloader.downloadCollection)
                {
                    GUILayout.Label($"   {bundle}");
                }
            }


            if (showLoadRequests = GUILayout.Toggle(showLoadRequests, "Load requests"))
            {
                foreach (var pair in AssetManagement.Instance.AssetBundleManager.downloader.requestList)
                {
                    GUILayout.Label($"   AssetBundle{pair.Key} url " + pair.Value);
                }
            }

            if (showInProgressOperations = GUILayout.Toggle(showInProgressOperations, "In progress operations"))
            {
                foreach (var pair in AssetManagement.Instance.AssetBundleManager.downloader.operationList)
                {
                    GUILayout.Label($"   AssetBundle{pair.BundleName} keepWaiting " + pair.keepWaiting);
                }
            }
        }

		/// <summary>
		/// Lists each bundle the downloader has reported missing since Start subscribed this view.
		/// </summary>
		private void ShowMissingFromCache()
		{
			foreach (string bundle in missingBundlesFromCache)
			{
				GUILayout.Label(bundle);
			}
		}
	}
}
