/*
 * Keeps a table of AssetBundle state (loaded bundle, dependency list, last access time, resolved
 * variant name) built from an AssetBundleManifest, and loads, unloads and downloads bundles
 * through an AssetBundleDownloader component. Initialize loads the manifest, and OnManifestLoaded
 * then fills bundleData; before that, loads log an error, throw or fall through. Downloads run in
 * stages of BundleDownload: ContinueBundlesDownload builds the file list for loadingBundle,
 * DownloadAssetBundles queues the bundles not already on the device, and the "ASSET_BUNDLES_READY"
 * message advances to the next stage until blockBundleDownloadingAt or AllLoaded is reached. Stage
 * start, completion, failure and abort are announced through Messenger broadcasts, and the highest
 * required stage is kept in PlayerPrefs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PrivoTro.DragonFire.Sounds;
using UnityEngine;

namespace PrivoTro.DragonFire {
/// <summary>
/// Thrown by LoadAssetBundleInternal when a name has no entry in bundleData, for example before the
/// manifest has been processed.
/// </summary>
public class UnrecognizedAssetBundleException : Exception
{
    public UnrecognizedAssetBundleException(string bundleName)
        : base(bundleName + " not present in AssetBundle manifest")
    {
    }
}

public class AssetBundleManager : MonoBehaviour
{
    /// <summary>
    /// PlayerPrefs key for the highest stage marked as required; read in Awake and only raised by
    /// SetRequiredBundlesToDownload.
    /// </summary>
    private const string RequiredAssetBundlesSave = "RequiredAssetBundles";

	public string initialAssetBundleLabel;
	/// <summary>
	/// Denominator of assetBundleLoadingProgress.
	/// </summary>
	public int assetBundleLoadCount;
	/// <summary>
	/// Count of pending downloads captured at the end of DownloadAssetBundles, used as the
	/// denominator of assetBundleDownloadingProgress.
	/// </summary>
	public int assetBundleDownloadCount;
	/// <summary>
	/// Maps a base bundle name to the variant suffixes the manifest lists for it; filled by
	/// ParseBundleVariants and read by RemapVariantName.
	/// </summary>
	private Dictionary<string, List<string>> bundlesWithVariant = new Dictionary<string, List<string>>();
	private AssetBundleManifest assetBundleManifest;
	public AssetBundleDownloader downloader;
	/// <summary>
	/// Preference order for variants: the lower a variant's index here, the more RemapVariantName
	/// prefers it. Static, so shared by every instance.
	/// </summary>
	private static string[] _activeVariants = new string[0];
	public static string[] ActiveVariants
	{
		get { return _activeVariants; }
		set { _activeVariants = value; }
	}
	/// <summary>
	/// First stage that is not started automatically: DownloadAssetBundles ignores this stage and
	/// any later one. The default AllLoaded lets all three stages run.
	/// </summary>
	public BundleDownload blockBundleDownloadingAt = BundleDownload.AllLoaded;
	public Dictionary<string, AssetBundleData> bundleData = new Dictionary<string, AssetBundleData>();
	/// <summary>
	/// Code compares and increments these values, so the declared order is the download order, and
	/// AllLoaded marks that every stage is done.
	/// </summary>
	public enum BundleDownload
	{
		FirstDownload,
		SecondDownload,
		AllAssetBundles,
		AllLoaded
	}

	public Dictionary<BundleDownload, List<AssetBundleTrackingList.BundleDescription>> labeledBundlesWithSizes = new Dictionary<BundleDownload, List<AssetBundleTrackingList.BundleDescription>>();
	/// <summary>
	/// Stage being downloaded; IsBundleDownloaded treats every stage below it as finished.
	/// </summary>
	public BundleDownload loadingBundle;
	private BundleDownload requiredBundle;

    private void Awake() {
		// Handlers added here are removed in OnDestroy with the same delegates.
		downloader = this.GetOrAddComponent<AssetBundleDownloader>();
		downloader.setAssetBundleData += SetAssetBundleData;
		downloader.logDownloadedAmount += LogDownloadedAmount;

		Messenger.AddListener("ASSET_BUNDLES_READY", SaveAndContinueBundlesDownload);
		Messenger.AddListener("AssetBundlesContinueDownload", ContinueBundlesDownload);
		Messenger.AddListener("AssetLoadingFailed", OnAssetLoadingFailed);
        // With no saved value this is 0, which is FirstDownload.
        requiredBundle = (BundleDownload)PlayerPrefs.GetInt(RequiredAssetBundlesSave, 0);
    }

	private void OnDestroy() {
		downloader.setAssetBundleData -= SetAssetBundleData;
		downloader.logDownloadedAmount -= LogDownloadedAmount;

		Messenger.RemoveListener("ASSET_BUNDLES_READY", SaveAndContinueBundlesDownload);
		Messenger.RemoveListener("AssetBundlesContinueDownload", ContinueBundlesDownload);
		Messenger.RemoveListener("AssetLoadingFailed", OnAssetLoadingFailed);
	}

    /// <summary>
    /// Are asset bundles fetched from the assetbundle server rather than built into the client.
    /// </summary>
    public static bool useServer {
        get {
            return AutoBuilderVersion.UseServerAssetBundles;
        }
    }

	/// <summary>
	/// Checks if asset bundle downloads are in progress.
	/// </summary>
	public bool isDownloadingAssetBundles {
		get { return downloader != null && downloader.isDownloadingAssetBundles; }
	}
	public string currentDownloadBundle {
		// The getters below guard against a missing downloader and report no activity instead of
		// failing.
		get { if(downloader != null) return downloader.currentDownloadBundle;
			return String.Empty;
		}
	}

	public int downloadProcessCount {
		get { if(downloader != null) return downloader.downloadProcessCount;
			return 0;
		}
	}

	public int loadProcessCount {
		get { if(downloader != null) return downloader.loadProcessCount;
			return 0;
		}
	}

	/// <summary>
	/// Tells if the asset bundle manifest has been loaded.
	/// </summary>
	public bool manifestLoaded {
		get { return assetBundleManifest != null; }
	}

	public int loadedAssetBundleCount {
		get {
			int count = 0;
			foreach (KeyValuePair<string, AssetBundleData> kvp in bundleData) {
				if (kvp.Value.bundle != null) {
					++count;
				}
			}
			return count;
		}
	}
	public float assetBundleDownloadingProgress {
		get {
			// Example: 10 downloads pending when the batch started and 4 still pending gives (10 -
			// 4) / 10 = 0.6. A batch of 0 counts as complete.
			int prevCount = assetBundleDownloadCount;
			if (prevCount == 0)
				return 1f;
			float count = prevCount - downloadProcessCount;
			return count / prevCount;
		}
	}
	public float assetBundleLoadingProgress {
		get {
			if (assetBundleLoadCount == 0)
				return 1f;
			// The cast avoids integer division, which would give 0 until every load finished.
			int count = assetBundleLoadCount - loadProcessCount;
			return (float)count / assetBundleLoadCount;
		}
	}

    /// <summary>
    /// Sets the base url for asset bundle manifest.
    /// </summary>
    /// <param name="value">Value.</param>
    public void SetBaseDownloadingURL(string value) {
        downloader.BaseDownloadingURL = value;
    }

    public void OnManifestLoaded(AssetBundleManifest obj) {
		// The manifest is stored first because RemapVariantName returns names unchanged while it
		// is null, and variants are parsed before any name is remapped.
		assetBundleManifest = obj;
		ParseBundleVariants();
        downloader.assetBundleManifest = assetBundleManifest;
		foreach (string assetBundleName in assetBundleManifest.GetAllAssetBundles()) {
			AssetBundleData newBundle = new AssetBundleData();
			// Dictionary.Add throws on an existing key, so this must not run twice without
			// ClearManifest in between.
			bundleData.Add(assetBundleName, newBundle);
			string metaBundleURL = downloader.BaseDownloadingURL + assetBundleName;
			Hash128 hash = assetBundleManifest.GetAssetBundleHash(assetBundleName);
			// A bundle whose exact hash is already in Unity's cache is marked as cached so the
			// downloader can skip it.
			if (Caching.IsVersionCached(metaBundleURL, hash)) {
				downloader.MarkAssetInCache(assetBundleName, true);
			}

			if (string.IsNullOrEmpty(newBundle.remapVariantName)) {
				newBundle.remapVariantName = RemapVariantName(assetBundleName);
				// Dependencies come from the resolved variant name, and each one is remapped, so
				// the list holds the same names that key bundleData. GetAllDependencies returns
				// indirect dependencies too, so this list is complete.
				string[] dependencies = assetBundleManifest.GetAllDependencies(newBundle.remapVariantName);
				if (newBundle != null) {
					foreach (string dependency in dependencies) {
						newBundle.dependencies.Add(RemapVariantName(dependency));
					}
				}
			}
		}
    }

	private void ParseBundleVariants() {
		string[] assetBundlesWithVariant = assetBundleManifest.GetAllAssetBundlesWithVariant();
		foreach (var assetBundleWithVariant in assetBundlesWithVariant) {
			// "characters.hd" splits into base "characters" and variant "hd"; any parts after a
			// second dot are ignored.
			string[] bundleAndVariant = assetBundleWithVariant.Split('.');
			string bundle = bundleAndVariant[0];
			string variant = bundleAndVariant[1];
			List<string> variants;
			if (!bundlesWithVariant.TryGetValue(bundle, out variants)) {
				variants = new List<string>();
				bundlesWithVariant.Add(bundle, variants);
			}
			variants.Add(variant);
		}
	}

	/// <summary>
	/// Returns an already loaded asset bundle.
	/// </summary>
	/// <returns>The loaded asset bundle.</returns>
	/// <param name="bundleName">Bundle name.</param>
	public AssetBundle GetLoadedAssetBundle(string bundleName) {
		string error;
		AssetBundle bundle = GetLoadedAssetBundle(bundleName, out error);
		return bundle;
	}

    /// <summary>
    /// Returns an already loaded asset bundle.
    /// </summary>
    /// <returns>The loaded asset bundle.</returns>
    /// <param name="assetBundleName">Asset bundle name.</param>
    /// <param name="error">Error message if had any.</param>
    public AssetBundle GetLoadedAssetBundle(string assetBundleName, out string error) {
		// The downloader's shared error is read first but is only logged when no usable bundle can
		// be returned.
		error = AssetBundleDownloader.downloadingError;
		// The bundle is returned only when its dependencies are loaded as well.
		if (IsAssetBundleLoaded(assetBundleName, true)) {
			assetBundleName = RemapVariantName(assetBundleName);
			AssetBundleData bundleData = GetAssetBundleData(assetBundleName);
			// Refreshing the timestamp keeps a bundle that is in use from being chosen by
			// UnloadOldestBundle.
			bundleData.accessTimeStamp = Time.fixedTime;

			return bundleData.bundle;
		}

		if (!string.IsNullOrEmpty(error)) {
			Debug.Log("Error: " + error);
		}
		return null;
	}

	/// <summary>
	/// Unloads at most one bundle per call and returns whether it did, so callers can repeat it
	/// until it returns false. Example: loaded bundles with timestamps 3, 7 and 12,
	/// maxLatestAccessTime 10 and current time 20 give 3 as the choice.
	/// </summary>
	public bool UnloadOldestBundle(float maxLatestAccessTime, HashSet<string> prewarmList = null) {
		var oldestBundleName = String.Empty;
        float accessTime = Time.fixedTime;
        foreach (KeyValuePair<string, AssetBundleData> pair in bundleData)
			if (pair.Value.accessTimeStamp < accessTime && pair.Value.accessTimeStamp < maxLatestAccessTime && pair.Value.bundle != null && CanUnload(pair.Key) && AssetCache.CanUnload(pair.Key)) {
				if (prewarmList == null || !prewarmList.Contains(pair.Key)) {
					oldestBundleName = pair.Key;
					// Lowering accessTime means a later candidate must be even older to replace
					// this one.
					accessTime = pair.Value.accessTimeStamp;
				}
			}
		if (oldestBundleName != String.Empty) {
			UnloadAssetBundle(oldestBundleName);
			return true;
		} else {
			return false;
		}
	}

	/// <summary>
	/// Loads the AssetBundle Manifest.
	/// </summary>
	/// <returns>The operation object.</returns>
	public AssetBundleLoadManifestOperation Initialize(string manifestAssetBundleName){
		// Returns null when a manifest is already loaded, so callers must accept a null operation.
		if (manifestLoaded) return null;
        AssetBundleDownloader.downloadingError = null;
        return LoadManifest(manifestAssetBundleName);
    }

	/// <summary>
	/// Loads the manifest.
	/// </summary>
	/// <returns>The manifest.</returns>
	AssetBundleLoadManifestOperation LoadManifest(string manifestAssetBundleName) {

		// The manifest gets a fresh entry flagged isManifest, which makes CanUnload refuse to
		// unload it.
		if (bundleData.ContainsKey(manifestAssetBundleName))
			bundleData.Remove(manifestAssetBundleName);
		AssetBundleData bundle = new AssetBundleData();
		bundle.isManifest = true;
		bundleData[manifestAssetBundleName] = bundle;

        return downloader.LoadManifest(manifestAssetBundleName);
	}

	/// <summary>
	/// Removes Asset Bundle Manifest.
	/// </summary>
	public void ClearManifest() {
		// Unload(false) frees each bundle but leaves assets already loaded from it alive.
		// Afterwards manifestLoaded is false, so Initialize can run again.
		assetBundleManifest = null;
		foreach(KeyValuePair<string, AssetBundleData> kvp in bundleData)
		{
			if (kvp.Value.bundle != null)
			{
				kvp.Value.bundle.Unload(false);
			}
		}
		bundleData.Clear();
	}

    /// <summary>
    /// Checks if the loaded Asset Bundle manifest contains the given asset bundle.
    /// </summary>
    public bool ManifestContains(string assetBundleName)
	{
		// Remapping lets a base name with variants match its resolved entry. Presence is checked
		// in bundleData, which OnManifestLoaded filled from the manifest.
		assetBundleName = RemapVariantName(assetBundleName);

        if (assetBundleManifest && bundleData.ContainsKey(assetBundleName)) {
			return true;
		} else {
			return false;
		}
    }

    /// <summary>
    /// Load an AssetBundle and its dependencies (recursively).
    /// </summary>
    /// <param name="assetBundleName">Asset bundle name.</param>
    /// <param name="assetName">Asset name.</param>
    public void LoadAssetBundle(string assetBundleName, string assetName = "", bool downloading = false) {
		// Dependencies are requested only when LoadAssetBundleInternal returns false. It returns
		// true for an already loaded bundle, and otherwise returns whatever the downloader
		// reports.
		assetBundleName = RemapVariantName(assetBundleName);
		bool isAlreadyLoaded = LoadAssetBundleInternal(assetBundleName, assetName, downloading);
    	if (!isAlreadyLoaded) {
    		LoadDependencies(assetBundleName, downloading);
    	}
	}

    /// <summary>
    /// Loads the asset bundle async.
    /// </summary>
    /// <returns>The asset bundle async.</returns>
    /// <param name="assetBundleName">Asset bundle name.</param>
    /// <param name="assetName">Asset name.</param>
    public CustomYieldInstruction LoadAssetBundleAsync(string assetBundleName, string assetName = "", bool downloading = false) {
        LoadAssetBundle(assetBundleName, assetName, downloading);
        // WaitUntil polls this each frame. It waits only for the main bundle, not its
        // dependencies, and IsAssetBundleLoaded remaps the captured name itself.
        return new WaitUntil(delegate() { return IsAssetBundleLoaded(assetBundleName); });
    }

	/// <summary>
	/// Loads the AssetBundleData.
	/// </summary>
	/// <returns><c>true</c>, if asset bundle was already loaded, otherwise the result of the download request.</returns>
	/// <param name="assetBundleName">Asset bundle name.</param>
	/// <param name="assetName">Asset name.</param>
	protected bool LoadAssetBundleInternal(string assetBundleName, string assetName = "", bool downloading = false) {
		// The lookup uses the name as given, so callers pass names that are already remapped.
		AssetBundleData bundle = GetAssetBundleData(assetBundleName);

		if (bundle == null)
		{
			throw new UnrecognizedAssetBundleException(assetBundleName);
		}
    	// The timestamp is refreshed even when the call only queues a download.
    	bundle.accessTimeStamp = Time.fixedTime;
    	if (bundle.bundle != null)
    	{
    		if (AssetBundleDownloader.DebugAssetBundles)
    		{
    			Debug.Log("Already loaded " + assetBundleName);
    		}
    		return true;
    	}

        return downloader.DownloadAssetBundle(assetBundleName, downloading);
    }

    /// <summary>
    /// Treats a null result from LoadAsset as corruption and unloads the bundle, so the next
    /// request goes back to the downloader.
    /// </summary>
    bool IsAssetBundleCorrupted(AssetBundle bundle, string assetBundleName, string assetName)
    {
        var obj = bundle.LoadAsset(assetName);
        if (obj == null)
        {
            Debug.Log("Asset Corrupted - Reseting asset bundle " + assetBundleName);

            UnloadAssetBundle(assetBundleName);
            return true;
        }
        return false;
    }

    protected void LoadDependencies(string assetBundleName, bool downloading) {
		if (assetBundleManifest == null)
		{
			Debug.LogError("Please initialize AssetBundleManifest by calling AssetBundleManager.Initialize()");
			return;
		}
		// Get dependecies from the AssetBundleManifest object..
		AssetBundleData bundle = GetAssetBundleData(assetBundleName);
		// A single pass is enough because the stored list already includes indirect dependencies.
		foreach (var dependency in bundle.dependencies) {
			LoadAssetBundleInternal(dependency, "", downloading);
		}
	}

	/// <summary>
	/// Unload an AssetBundleData with its dependencies
	/// </summary>
	/// <param name="assetBundleName">Asset bundle name.</param>
    /// <param name="unloadDependencies">retrieves dependencies from AssetBundleManifest files and unloads those bundles.</param>
	public bool UnloadAssetBundle(string assetBundleName, bool unloadDependencies = false) {
		assetBundleName = RemapVariantName(assetBundleName);

		// Refused while another loaded bundle depends on this one, or when it is the manifest.
		if (CanUnload(assetBundleName))
		{
			if (AssetBundleDownloader.DebugAssetBundles)
			{
				Debug.Log("Unloading " + assetBundleName);
			}
			// Retrieve dependencies from AssetBundleManifest object
			AssetBundleData bundle = bundleData[assetBundleName];
			UnloadAssetBundleInternal(assetBundleName);
			if (unloadDependencies)
			{
				// Each dependency is checked after the main bundle is unloaded, so the main bundle
				// no longer counts as a user. A dependency that another loaded bundle still uses
				// stays loaded.
				foreach (var dependency in bundle.dependencies) {
					if (CanUnload(dependency))
					{
						UnloadAssetBundleInternal(RemapVariantName(dependency));
					}
				}
			}

			return true;
		}
		else
		{
			return false;
		}
	}

	protected bool UnloadAssetBundleInternal(string assetBundleName) {
        AssetBundleData data = GetAssetBundleData(assetBundleName);
        // A missing entry is treated the same as a bundle that is not loaded.
        AssetBundle bundle = data != null ? data.bundle : null;
		// A bundle that is not loaded has nothing to unload; its entry stays so it can be loaded
		// again.
		if (bundle == null)
		{
			return false;
		}

		// Unload(true) also destroys objects loaded from the bundle, so the asset cache entries
		// for this bundle are removed next.
		bundle.Unload(true);
		bundleData[assetBundleName].bundle = null;
		OnDemandSingletonMonoBehaviour<AssetManagement>.Instance.AssetCache.RemoveAssets(assetBundleName, true);

		return true;
	}

	/// <summary>
	/// Return true if all assetbundles that depend on assetBundleName have unloaded their asset bundle content.
	/// </summary>
	/// <param name="assetBundleName">Asset bundle name.</param>
	public bool CanUnload(string assetBundleName){
		AssetBundleData assetBundle = GetAssetBundleData(assetBundleName);

		if (assetBundle.isManifest)
			return false;
		foreach (var kvp in bundleData)
		{
			// Only loaded bundles count as users. Example: if A depends on B, CanUnload("B") is
			// false while A is loaded and true once A has been unloaded.
			if (kvp.Key != assetBundleName && IsAssetBundleLoaded(kvp.Key))
			{
				// Check dependency
				foreach (var dependency in kvp.Value.dependencies)
				{
					if (dependency == assetBundleName)
					{
						return false;
					}
				}
			}
		}
		return true;
	}

	/// <summary>
	/// Returns an AssetBundle request object using the CustomYieldInstruction.
	/// </summary>
	/// <param name="assetBundleName">Asset bundle name.</param>
	/// <param name="assetName">Asset name.</param>
	/// <param name="type">Asset type.</param>
	public AssetBundleLoadAssetOperation LoadAssetAsync(string assetBundleName, string assetName, Type type){
		AssetBundleLoadAssetOperation operation = null;
		if (!IsAssetBundleLoaded(assetBundleName))
		{
			LoadAssetBundle(assetBundleName);
		}

		// The operation is created even when the bundle is still downloading, and the downloader
		// tracks it as in progress.
		operation = new AssetBundleLoadAssetOperationFull(assetBundleName, assetName, type);

		downloader.AddInProgressOperations(operation);

		return operation;
	}

	/// <summary>
	/// Download the given list of asset bundles asynchronously.
	/// </summary>
	/// <param name="bundles">List of asset bundle names.</param>
	public void DownloadAssetBundles(string[] bundles, BundleDownload bundleDownload) {
		// Stages at or past the block are ignored, and the manifest is needed for bundle hashes.
		if (bundleDownload >= blockBundleDownloadingAt)
			return;

		if (assetBundleManifest == null) {
			return;
		}
		loadingBundle = bundleDownload;
		foreach (var assetBundle in bundles) 
		{
			// A bundle is downloaded whenever AssetCache.CanUnload is false. Otherwise a sound
			// bundle is skipped unless its sound banks need this hash, and any other bundle is
			// skipped if the downloader already lists it as downloaded.
			bool shouldSkip = AssetCache.CanUnload(assetBundle);
			if(shouldSkip) {
				Hash128 hash = assetBundleManifest.GetAssetBundleHash(assetBundle);
				if (DragonFireAssetBundleDownloadRequest.IsSoundAssetBundle(assetBundle)) {
					shouldSkip = !OnDemandSingletonMonoBehaviour<DownloadedSoundBanks>.Instance.DownloadRequired(assetBundle, hash);
				} else {
					shouldSkip = downloader.GetDownloadedBundles().Contains(assetBundle);
				}
			}

			// The cache flag is recorded for every bundle, whether skipped or not.
			downloader.MarkAssetInCache(assetBundle, shouldSkip);
			if (!shouldSkip) {
				LoadAssetBundle(assetBundle, "", true);
			}
		}
		// Captured after queuing so that progress starts at 0 for this batch.
		assetBundleDownloadCount = downloadProcessCount;
		if (isDownloadingAssetBundles) {
			// The start message is sent only if something was actually queued.
			Messenger<BundleDownload>.Broadcast("AssetBundleDownloadStarted", bundleDownload);
		}
		// This runs even when every bundle was skipped, so a stage with nothing left to fetch
		// still goes through the downloader's completion check.
		downloader.CheckAllDownloaded();
	}

	/// <summary>
	/// Cancels asset bundle downloading.
	/// </summary>
	/// <param name="clearDownloadQueue">Clear the download queue, default: No.</param>
	public void CancelAssetBundleDownload(bool clearDownloadQueue = false) {
		// The abort message is sent even when there is no downloader to cancel.
		Messenger<BundleDownload>.Broadcast("AssetBundleDownloadAborted", loadingBundle);
		if (downloader != null) {
			downloader.CancelDownloads(clearDownloadQueue);
		}
	}

    /// <summary>
    /// Determines whether the asset bundle is loaded or not.
    /// </summary>
    /// <returns><c>true</c> if this instance is asset bundle loaded the specified bundleName checkDependencies; otherwise, <c>false</c>.</returns>
    /// <param name="bundleName">Bundle name.</param>
    public bool IsAssetBundleLoaded(string bundleName, bool checkDependencies = false) {
		
		bundleName = RemapVariantName(bundleName);

		AssetBundleData bundle = GetAssetBundleData(bundleName);
		if (bundle == null) return false;

		if (checkDependencies) {
			foreach (var dependency in bundle.dependencies) {
				// Dependencies are checked without their own dependencies, which is enough because
				// each list is already complete.
				if (!IsAssetBundleLoaded(dependency)) {
					return false;
				}
			}
		}
		return bundle.bundle != null;
    }
	/// <summary>
	/// Downloader callback. A missing key is logged, and the indexer then throws
	/// KeyNotFoundException.
	/// </summary>
	public void SetAssetBundleData(string key, AssetBundle data) {
 
		if (!bundleData.ContainsKey (key)) {
			Debug.LogError("Missing key: "+key);
		}
		bundleData [key].bundle = data;

    }
	
	public void LogDownloadedAmount (ulong bytes) {
		OnDemandSingletonMonoBehaviour<EventTrackingManager>.Instance.AddToDownloadedAmount(bytes);
	}

	public AssetBundleData GetAssetBundleData(string bundleName) {
		AssetBundleData bundle = null;
		// Returns null for an unknown name. No remapping is applied here.
		bundleData.TryGetValue(bundleName, out bundle);
		return bundle;
	}

	public string[] GetFilesToDownload(BundleDownload bundleDownload) {
		string[] assetBundlesToLoad = null;

		// AllAssetBundles, or a failed label load, falls back to every bundle in the manifest.
		if (bundleDownload == BundleDownload.AllAssetBundles || BundleLabelLoader.instance.failedToLoadLabels) {
			assetBundlesToLoad = assetBundleManifest.GetAllAssetBundles();
		} else {
			labeledBundlesWithSizes = BundleLabelLoader.instance.GetBundleLabelsWithSizes(new BundleDownload[] { BundleDownload.FirstDownload, BundleDownload.SecondDownload });
			if (labeledBundlesWithSizes != null) {
				List<string> bundlesToAdd = new List<string>();
				// Collects the lists of every stage up to the requested one. Example:
				// SecondDownload gathers the FirstDownload and SecondDownload lists.
				for (BundleDownload bundlesToDownload = BundleDownload.FirstDownload; bundlesToDownload <= bundleDownload; ++bundlesToDownload) {
					if (labeledBundlesWithSizes.ContainsKey(bundlesToDownload)) {
						List<AssetBundleTrackingList.BundleDescription> labels = labeledBundlesWithSizes[bundlesToDownload];
						var labelStrings = from label in labels select label.name;
						bundlesToAdd.AddRange(labelStrings);
					}
				}
				// When the labeled lists add nothing, this returns null and
				// ContinueBundlesDownload starts nothing.
				if (bundlesToAdd.Count > 0) {
					assetBundlesToLoad = bundlesToAdd.ToArray();
				}
			} else {
				Debug.LogError("Could not find the bundle download lists. Loading all bundles.");
				assetBundlesToLoad = assetBundleManifest.GetAllAssetBundles();
			}
		}

		if (assetBundlesToLoad != null) {
			// Names are remapped so they match bundleData keys and the manifest hashes.
			for (int i = 0; i < assetBundlesToLoad.Length; ++i)
				assetBundlesToLoad[i] = RemapVariantName(assetBundlesToLoad[i]);
		}

		return assetBundlesToLoad;
    }

	public void SaveAndContinueBundlesDownload() {
		Messenger<BundleDownload>.Broadcast("AssetBundleDownloadCompleted", loadingBundle);
		// Example: with the block at SecondDownload, finishing FirstDownload moves loadingBundle
		// to SecondDownload, which equals the block, so downloading pauses until
		// ProceedDownloading.
		++loadingBundle;

		if ((loadingBundle == BundleDownload.AllLoaded)) {
            downloader.MarkAllBundlesDownloaded();
        } else if(loadingBundle != blockBundleDownloadingAt){
			ContinueBundlesDownload();
		}
	}

	[ContextMenu("Proceed download")]
	public void ProceedDownloading() {
		// Moves the block one stage later and resumes from the current stage.
		++blockBundleDownloadingAt;
		ContinueBundlesDownload();
	}

	public void ContinueBundlesDownload() {
		if (loadingBundle < BundleDownload.AllLoaded && loadingBundle < blockBundleDownloadingAt) {
			string[] filesToDownload = GetFilesToDownload(loadingBundle);
			if (filesToDownload != null) {
				DownloadAssetBundles(filesToDownload, loadingBundle);
			}
		}
	}

    public void SetRequiredBundlesToDownload(BundleDownload download)
    {
        // The saved stage is only ever raised; a lower value is ignored.
        if (download >= requiredBundle)
        {
            PlayerPrefs.SetInt(RequiredAssetBundlesSave, (int)download);
            PlayerPrefs.Save();
            requiredBundle = download;
        }
    }

    public BundleDownload GetBundleToDownload()
    {
        // A saved TUTORIAL_ENABLED of 0 selects every bundle at once.
        if (PlayerPrefs.HasKey("TUTORIAL_ENABLED") && PlayerPrefs.GetInt("TUTORIAL_ENABLED") == 0) {
            return BundleDownload.AllAssetBundles;
        }

        // FirstDownload is 0, so a positive value means a later stage was saved.
        if (requiredBundle > 0)
        {
            return requiredBundle;
        }

        return BundleDownload.FirstDownload;
    }

    public bool IsBundleDownloaded(BundleDownload bundleDownload) {
        // Example: while loadingBundle is SecondDownload, only FirstDownload counts as downloaded.
        return bundleDownload < loadingBundle;
    }

    public bool IsRequiredBundlesLoaded()
    {
        return IsBundleDownloaded(requiredBundle);
    }

    static protected bool UsesExternalBundleVariantResolutionMechanism(string baseAssetBundleName)
    {
        return false;
    }

	bool qualitySet = false;
	public string RemapVariantName(string assetBundleName) {
		if (!qualitySet) {
			// The quality setting is applied once, on the first remap call, before any variant is
			// chosen.
			OnDemandSingletonMonoBehaviour<AssetManagement>.Instance.QualityManager.SetQuality();
			qualitySet = true;
		}

		if (assetBundleManifest == null)
			return assetBundleName;
		int dotIndex = assetBundleName.IndexOf('.');
		// "characters.hd" gives "characters"; a name without a dot is used whole.
		string baseAssetBundleName = dotIndex == -1 ? assetBundleName : assetBundleName.Substring(0, dotIndex);
			
		if (UsesExternalBundleVariantResolutionMechanism (baseAssetBundleName)) {
			return baseAssetBundleName;
		}
		// If specified bundle hasn't got variants, do nothing.

    	List<string> variants;

    	// Do we have variants for specified bundle name.
		if (bundlesWithVariant.TryGetValue(baseAssetBundleName, out variants)) {
    		// Picks the variant with the lowest index in ActiveVariants. Example: with
    		// ActiveVariants {"hd","sd"} and variants {"sd","hd"}, the scores are 1 and 0, so "hd"
    		// wins.
    		int bestIndexScore = int.MaxValue;
    		int bestVariantIndex = -1;

    		// Search through all variants that exists in the bundle (bundleName.*)
			for (int i = 0; i < variants.Count; i++) {
				
				// check the variant against the best scoring variant so far.
    			int scoreIndex = Array.IndexOf(ActiveVariants, variants[i]);

				// If variant is not one of the active variants, it will have the lowest priority.
				if (scoreIndex == -1) {
					// An inactive variant still beats the starting score of int.MaxValue, and ties
					// do not replace the current best, so with no active match the first listed
					// variant is chosen.
					scoreIndex = int.MaxValue - 1;
				}

    			if (scoreIndex < bestIndexScore) {
    				// We found a variant that has higher score
    				bestIndexScore = scoreIndex;
					bestVariantIndex = i;
				}
			}

			// If we didn't find any variant from the bundle that is supported by the platform ie. none of it's variants are in the ActiveVariants list
			if (bestIndexScore == int.MaxValue - 1) {
				Debug.Log("For " + assetBundleName + " - Ambiguous asset bundle variant chosen because there was no matching active variant: " + baseAssetBundleName + "." + variants[bestVariantIndex]);
			}

    		if (bestVariantIndex != -1) {
				return baseAssetBundleName + '.' + variants[bestVariantIndex];
			}
    	}
		
		// Names without variants are returned unchanged.
		return assetBundleName;
	}

	private void OnAssetLoadingFailed() {
		// A loading failure is announced as a download failure only while downloads are in
		// progress.
		if (isDownloadingAssetBundles) {
			Messenger<BundleDownload>.Broadcast("AssetBundleDownloadFailed", loadingBundle);
		}
	}

	private void OnApplicationPause(bool pauseStatus) {
		// Pausing during a download announces an abort but does not cancel the downloader.
		if (pauseStatus && isDownloadingAssetBundles) {
			Messenger<BundleDownload>.Broadcast("AssetBundleDownloadAborted", loadingBundle);
		}
	}

}
}
