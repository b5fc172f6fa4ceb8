/*
 * Reports how much of each asset bundle download category has finished, measured in summed bundle
 * sizes. On first use, it reads the manager's labeled bundle lists, assigns each bundle name to
 * the lowest category key that lists it, and totals the sizes per category. Each progress query
 * then scans the downloader's list of downloaded bundles, strips definition suffixes from the
 * names, and credits each newly seen bundle's size to its category exactly once. Any category
 * ordered before the one currently loading is reported as complete.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PrivoTro.DragonFire
{
	public class AssetBundleDownloadProgressTracker : SingletonMonoBehaviour<AssetBundleDownloadProgressTracker> {
		private AssetBundleManager manager {
			get {
				return AssetManagement.Instance.AssetBundleManager;
			}
		}
		
		private AssetBundleDownloader downloader {
			get {
				return this.manager.downloader;
			}
		}

		/// <summary>
		/// Number of downloaded names already processed; when the downloader's list is no longer
		/// than this, the scan is skipped.
		/// </summary>
		private int currentCount;
		private Dictionary<AssetBundleManager.BundleDownload, float> currentDownloadAmounts = new Dictionary<AssetBundleManager.BundleDownload, float> ();
		private Dictionary<AssetBundleManager.BundleDownload, float> totalDownloadAmounts = new Dictionary<AssetBundleManager.BundleDownload, float> ();

		public Dictionary<string, Tuple<float, AssetBundleManager.BundleDownload>> bundleSizes = new Dictionary<string, Tuple<float, AssetBundleManager.BundleDownload>> ();
		
		/// <summary>
		/// True only after sizes have been gathered for the category the manager is loading now.
		/// </summary>
		private bool loadingTrackedBundles {
			get {
				return this.totalDownloadAmounts.ContainsKey (this.manager.loadingBundle);
			}
		}
		
		private void RefreshBundleSizes() {
			// Runs only while no sizes are recorded, and only when the manager lists more than one
			// category.
			if (this.bundleSizes.Count == 0 && this.manager != null && this.manager.labeledBundlesWithSizes.Count > 1) {
				var categorized = this.manager.labeledBundlesWithSizes.OrderBy (x => x.Key);
				foreach (var labeledBundles in categorized) {
					this.currentDownloadAmounts [labeledBundles.Key] = 0;
					this.totalDownloadAmounts [labeledBundles.Key] = 0;
					foreach (AssetBundleTrackingList.BundleDescription bundle in labeledBundles.Value) {
						// The base size plus the extra for the current quality, e.g. size 2 and
						// sizeHd 3 give 5 in HD.
						var size = AssetManagement.Instance.QualityManager.usingHD ? bundle.size + bundle.sizeHd : bundle.size + bundle.sizeSd;
						if (!this.bundleSizes.ContainsKey(bundle.name)) {
							this.bundleSizes.Add(bundle.name, new Tuple<float, AssetBundleManager.BundleDownload>(size, labeledBundles.Key));
							this.totalDownloadAmounts[labeledBundles.Key] += size;
						}
						else if (labeledBundles.Key < this.bundleSizes[bundle.name].second) {
							this.totalDownloadAmounts[this.bundleSizes[bundle.name].second] -= size;
							this.bundleSizes[bundle.name].second = labeledBundles.Key;
							this.totalDownloadAmounts[labeledBundles.Key] += size;
						}
					}
				}
			}
		}
		
		/// <summary>
		/// Strips every ".hd" and ".sd" occurrence, e.g. "map.sd" becomes "map", so names match the
		/// keys in bundleSizes.
		/// </summary>
		private string trimDefinition(string bundleNameWithDef)
		{
			string baseName = bundleNameWithDef;
			if(baseName.Contains(".hd") || baseName.Contains(".sd"))
			{
				baseName = baseName.Replace(".hd", string.Empty);
				baseName = baseName.Replace(".sd", string.Empty);
			}
			return baseName;
		}
		HashSet<string> registeredAssets = new HashSet<string>();
		private void RefreshDownloadProgress()
		{
			RefreshBundleSizes();
			if(this.downloader != null && this.bundleSizes.Count > 0 && this.loadingTrackedBundles)
			{
				var count = this.downloader.GetDownloadedBundles().Count - this.currentCount;
				
				if(count > 0)
				{
					// Keys in the downloader list may carry ".hd" or ".sd", while registeredAssets
					// holds trimmed names, so keys are trimmed before being compared.
					var hits = this.downloader.GetDownloadedBundles().Where(x => !this.registeredAssets.Contains(trimDefinition(x)));
					foreach(string assetKey in hits)
					{
						string baseName = trimDefinition(assetKey);
						// Recorded even when no size is known, so an untracked bundle is logged
						// only once.
						this.registeredAssets.Add(baseName);
						
						Tuple<float, AssetBundleManager.BundleDownload> bundle;
						if (this.bundleSizes.TryGetValue(baseName, out bundle))
						{
							this.currentDownloadAmounts[bundle.second] += bundle.first;
							if(bundle.first > 4)
							{
								Debug.Log("large bundle: " + baseName + " " + bundle.first);
							}
						}
						else
						{
							Debug.Log("File size not tracked for loaded bundle: " + assetKey);
						}
						// Counts every newly processed name, tracked or not, to stay in step with
						// the downloader's list length.
						this.currentCount++;
					}
				}
			}
		}
		
		[ContextMenu("Debug not loaded assets")]
		public void LogBundlesThatWereNotLoaded()
		{
			// Names with a known size that were never seen among the downloaded bundles.
			var neverLoaded = this.bundleSizes.Keys.Except(this.registeredAssets);
			Debug.Log("Not loaded: ");
			foreach(var notLoadedBundle in neverLoaded)
			{
				Debug.Log(notLoadedBundle + " size: " + this.bundleSizes[notLoadedBundle].first);
				if(AssetManagement.Instance.AssetBundleManager.IsAssetBundleLoaded(notLoadedBundle, false))
				{
					Debug.Log("But is actually loaded");
				}
			}
		}
		
		public class DownloadProgressDescription
		{
			public AssetBundleManager.BundleDownload downloadingType;
			public float currentlyDownloaded;
			public float totalDownloadSize;
		}
		
		public DownloadProgressDescription GetCurrentDownloadProgress(AssetBundleManager.BundleDownload downloadType)
		{
			this.RefreshDownloadProgress();
			float currentlyDownloaded = 0;
			float totalDownloadSize = 0;
			// A category with no entry leaves both values at 0.
			this.currentDownloadAmounts.TryGetValue(downloadType, out currentlyDownloaded);
			this.totalDownloadAmounts.TryGetValue(downloadType, out totalDownloadSize);
			
			DownloadProgressDescription description = new DownloadProgressDescription()
			{
				downloadingType = downloadType,
				currentlyDownloaded = currentlyDownloaded,
				totalDownloadSize = totalDownloadSize
			};
			// Compares categories by order; an earlier category reports its full total, e.g. 5 of
			// 8 becomes 8 of 8.
			if (this.manager.loadingBundle > downloadType) {
				description.currentlyDownloaded = description.totalDownloadSize;
			}
			return description;
		}
	}
}
