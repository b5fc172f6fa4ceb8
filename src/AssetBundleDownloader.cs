using System.Collections.Generic;
using System.Linq;

namespace PrivoTro.DragonFire
{
    using System;
    using System.IO;
    using System.Runtime.CompilerServices;
    using UnityEngine;

    /// <summary>
    /// Drives all bundle traffic from Update. Each frame it starts downloads up to the limit and at
    /// most one load. It polls requests and retires finished ones, ticks load operations, and
    /// restarts background downloading after an idle delay.
    /// </summary>
    public class AssetBundleDownloader : MonoBehaviour
    {
        #region Assets

        public delegate void SetAssetBundleData(string key, AssetBundle dict);
        public delegate void LogDownloadedAmount(ulong bytes);

        public static bool DebugAssetBundles = false;

        public static string downloadingError;

        private string manifestKey = string.Empty;
        private string baseDownloadingURL = string.Empty;
        public AssetBundleManifest assetBundleManifest;
        private bool noRequiredConnection = false;
        private uint previousTick;

        [Range(1, 1024)]
        public int MaxSimultaneousAssetBundlesToLoad = 1;

        public int MaxSimultaneousAssetBundlesToDownLoad = 2;

        /// <summary>
        /// Bundles queued for background download in this session. Bundles finished only in load
        /// mode are not removed from it.
        /// </summary>
        private HashSet<string> bundlesToDownload = new HashSet<string>();
        private HashSet<string> bundlesInCache = new HashSet<string>();

        public event SetAssetBundleData setAssetBundleData;
        public event LogDownloadedAmount logDownloadedAmount;
        public static event Action<string> missingBundleFromCache;

        /// <summary>
        /// -1 means the idle timer is not running. Otherwise it holds the Time.time when downloads
        /// or loads went idle.
        /// </summary>
        private float downloadEmptiedTimestamp = -1;
        /// <summary>
        /// Seconds of idle time before background downloading resumes. -1 disables resuming
        /// entirely.
        /// </summary>
        private float timeTillContinueDownload = 3;

        public HashSet<string> GetDownloadedBundles()
        {
            return bundlesInCache;
        }

        public void ClearbundlesInCache()
        {
            bundlesInCache.Clear();
        }

        public void MarkAssetInCache(string assetBundleName, bool isInCache)
        {
            if (isInCache)
            {
                bundlesInCache.Add(assetBundleName);
            }
            else
            {
                bundlesInCache.Remove(assetBundleName);
            }
        }

        public void MarkAllBundlesDownloaded()
        {
            // The -1 value fails the check in Update, so background downloading never resumes
            // after this.
            timeTillContinueDownload = -1;
        }

        #endregion Assets

        #region Asset Downloading
        public bool isDownloadingAssetBundles
        {
            get { return bundlesToDownload.Count > 0; }
        }
        public bool isDownloading { get; private set; }

        public string BaseDownloadingURL
        {
            set
            {
                this.baseDownloadingURL = value;
            }

            get
            {
                return this.baseDownloadingURL;
            }
        }

        public void CheckAllDownloaded()
        {
            // Ready only when nothing is queued, nothing is in flight and no error is recorded.
            if (downloadingQueue.Count == 0 && downloadQueue.Count == 0 && downloadingError == null)
            {
                Messenger.Broadcast("ASSET_BUNDLES_READY");
            }
        }

        public string currentDownloadBundle
        {
            // HashSet order is unspecified, so this is one in-flight bundle, not necessarily the
            // oldest.
            get { return isDownloadingAssetBundles && downloadingQueue.Count > 0 ? downloadingQueue.First() : string.Empty; }
        }
        public int loadProcessCount
        {
            get { return loadQueue.Count; }
        }

        public int downloadProcessCount
        {
            get { return downloadQueue.Count; }
        }

        public IEnumerable<string> downloadingCollection
        {
            get
            {
                return downloadingQueue;
            }
        }


        public IEnumerable<string> loadingCollection
        {
            get
            {
                return loadingQueue;
            }
        }

        public IEnumerable<string> downloadCollection
        {
            get
            {
                return downloadQueue;
            }
        }

        public IEnumerable<string> loadCollection
        {
            get
            {
                return loadQueue;
            }
        }
        #endregion Asset Downloading



        public Dictionary<string, DragonFireAssetBundleDownloadRequest> requestList = new Dictionary<string, DragonFireAssetBundleDownloadRequest>();
        public List<AssetBundleLoadOperation> operationList = new List<AssetBundleLoadOperation>();

        /// <summary>
        /// queues
        /// </summary>
        private HashSet<string> downloadingQueue = new HashSet<string>();
        private HashSet<string> loadingQueue = new HashSet<string>();
        private HashSet<string> downloadQueue = new HashSet<string>();
        private HashSet<string> loadQueue = new HashSet<string>();

        private List<string> keysToRemove = new List<string>();

        public void AddInProgressOperations(AssetBundleLoadOperation operation)
        {
            operationList.Add(operation);
        }

        void Update()
        {
            // Without storage permission nothing runs: no request starts, completes or reports an
            // error.
            if (!NativeTools.Instance.IsHaveStoragePermission())
            {
                return;
            }

            MenuState topmostMenu = MenuManager.instance.GetTopmostState();

            if (topmostMenu != null)
            {
                // On the splash scene the sleep request is neither made nor released.
                if (topmostMenu.sceneName != "SplashScene")
                {
                    if (isDownloadingAssetBundles)
                    {
                        SleepManager.Request(this);
                    }
                    else
                    {
                        SleepManager.Release(this);
                    }
                }
            }




            if (isDownloading)
            {
                // During a battle no new download starts, but requests already running keep being
                // polled.
                if (downloadQueue.Count > 0 && downloadingQueue.Count < MaxSimultaneousAssetBundlesToDownLoad && !IsBattleOn())
                {
                    // Entries stay in downloadQueue until they finish, so in-flight bundles are
                    // skipped by the Contains check.
                    foreach (string bundle in downloadQueue)
                    {
                        if (downloadingQueue.Count >= MaxSimultaneousAssetBundlesToDownLoad)
                        {
                            break;
                        }

                        if (!downloadingQueue.Contains(bundle))
                        {
                            downloadingQueue.Add(bundle);
                            CreateRequest(bundle);
                        }
                    }
                }
            }

            // At most one load starts per frame, whatever the limit.
            // The entry stays in loadQueue until its request finishes, and loadingQueue marks it
            // as started.
            string nextBundle = loadingQueue.Count < MaxSimultaneousAssetBundlesToLoad ? loadQueue.FirstOrDefault(b => !loadingQueue.Contains(b)) : null;
            if (nextBundle != null)
            {
                loadingQueue.Add(nextBundle);

                //Load anything immediately that is missing from cache, for testing purposes.
                //Should not happen during a playable release.
                if (!bundlesInCache.Contains(nextBundle))
                {
                    if (missingBundleFromCache != null) missingBundleFromCache(nextBundle);
                    Debug.LogError("Loading asset bundle missing from the cache: " + nextBundle);
                    CreateRequest(nextBundle);
                } else
                {
                    CreateRequest(nextBundle);
                }
            }

            // Keys are collected first because requestList cannot change while it is being
            // enumerated.
            keysToRemove.Clear();

            foreach (var kvp in requestList)
            {
                DragonFireAssetBundleDownloadRequest request = kvp.Value;

                // The error check comes first, so a failed request is never handed out or marked
                // as cached.
                if (request.error != null)
                {
                    SetDownloadingError(kvp.Key, request.error);
                    keysToRemove.Add(kvp.Key);
                    // The bundle stays in loadQueue or downloadQueue, so a later frame starts it
                    // again.
                    loadingQueue.Remove(kvp.Key);
                    downloadingQueue.Remove(kvp.Key);
                    Debug.LogWarning("Error downloading '" + kvp.Key + "'");
                }
                else if (request.isDone)
                {
                    string key = kvp.Key;

                    if (DebugAssetBundles)
                    {
                        Debug.Log("Finished downloading " + key);
                    }

                    if (!DragonFireAssetBundleDownloadRequest.IsSoundAssetBundle(key))
                    {
                        // Always load manifest because we may already have downloaded it in a previous session
                        if (key.Contains(manifestKey) || key.Contains("config") || key.Contains("localization") || loadingQueue.Contains(key) || !bundlesToDownload.Contains(key))
                        {
                            // The event is raised without a null check, so a handler must be
                            // attached before any request completes.
                            setAssetBundleData(kvp.Key, request.GetAssetBundle());
                        }
                    }
               
                    if (isDownloading)
                    {
                        // Same for logDownloadedAmount while in download mode.
                        logDownloadedAmount(request.byteSize);
                    }
                    MarkAssetInCache(key, true);
                    keysToRemove.Add(key);


                    // A finished bundle leaves all four sets, freeing its slot for the next frame.
                    loadQueue.Remove(key);
                    downloadQueue.Remove(key);
                    loadingQueue.Remove(key);
                    downloadingQueue.Remove(key);
                }
            }

            if (keysToRemove.Count > 0)
            {
                foreach (string key in keysToRemove)
                {
                    if (DebugAssetBundles)
                    {
                        Debug.Log("Dispose download " + key);
                    }

                    DragonFireAssetBundleDownloadRequest request = requestList[key];
                    requestList.Remove(key);
                    // Removed from requestList first so it is no longer polled.
                    request.CancelRequest(true);

                    if (isDownloadingAssetBundles && this.isDownloading)
                    {
                        bundlesToDownload.Remove(key);
                        CheckAllDownloaded();
                    }

                    // Loads are drained and background download is paused, so the idle timer
                    // starts.
                    if (loadQueue.Count == 0 && !this.isDownloading)
                    {
                        downloadEmptiedTimestamp = Time.time;
                    }
                }
            }

            // The index advances only when an operation is kept, so RemoveAt never skips the next
            // one. An operation whose Update returns false is dropped.
            for (int i = 0; i < operationList.Count;)
            {
                if (!operationList[i].Update())
                {
                    operationList.RemoveAt(i);
                }
                else
                {
                    ++i;
                }
            }

            // Resuming needs a loaded manifest, a running idle timer, no pending loads and
            // resuming not disabled.
            if (assetBundleManifest != null && downloadEmptiedTimestamp != -1 && loadQueue.Count == 0 && timeTillContinueDownload != -1)
            {
                double timeSinceDownloadEmptied = Time.time - downloadEmptiedTimestamp;

                if (topmostMenu != null)
                {
                    bool downloadingMoreBundles = MenuManager.instance.assetBundleLoader.isDownloadingBundles;
                    // && binds before ||. Example: idle since t=10 with a 3 s delay resumes on the
                    // first frame after t=13. It resumes at once if the loader is downloading
                    // outside LoadingScene.
                    if (topmostMenu.sceneName != "LoadingScene" && downloadingMoreBundles || timeSinceDownloadEmptied > timeTillContinueDownload) // if time since last endless background download trigger has been more than defined
                    {
                        downloadEmptiedTimestamp = -1;
                        // Listeners are asked to queue more work only when nothing is already
                        // queued.
                        if (downloadQueue.Count == 0)
                        {
                            Messenger.Broadcast("AssetBundlesContinueDownload");
                        }
                        isDownloading = true;
                    }
                }
            }

            // check internet connecion once in a second
            uint actionOccurTick = (uint)Time.fixedTime;

            if (actionOccurTick != previousTick)
            {
                noRequiredConnection = Application.internetReachability == NetworkReachability.NotReachable;
                previousTick = actionOccurTick;
            }

            // Check for errors
            if (downloadQueue.Count > 0)
            {
                // Checked every frame while bundles are queued for download, so the failure
                // broadcast repeats until the condition clears.
                if (downloadingError != null || (noRequiredConnection && isDownloading))
                {
                    Debug.LogWarning("Asset loading finished with errors: " + downloadingError);

                    if (noRequiredConnection)
                    {
                        // This replaces any earlier message, since SetDownloadingError resets it
                        // first.
                        SetDownloadingError("Not connected to internet", null);
                    }

                    Messenger.Broadcast("AssetLoadingFailed");
                }
            }
        }

        private void CreateRequest(string assetBundleName)
        {
            // The name is appended directly, so the base URL must carry its own trailing
            // separator.
            string urlMod = baseDownloadingURL + assetBundleName;

            // The placeholders are substituted only in non-distribution builds.
            if (!AutoBuilderVersion.IsDistributionBuild)
            {
                urlMod = urlMod.Replace("TOKEN", AssetUtils.GetToken());
                urlMod = urlMod.Replace("TIMESTAMP", AssetUtils.GetTimeStamp());
            }

            DragonFireAssetBundleDownloadRequest previousRequest;
            if (requestList.TryGetValue(assetBundleName, out previousRequest))
            {
                previousRequest.CancelRequest(true);
            }

            DragonFireAssetBundleDownloadRequest assetBundleDownloadRequest = DragonFireAssetBundleDownloadRequest.Create(assetBundleName, urlMod);
            // assetBundleManifest must already be set; it is dereferenced here.
            assetBundleDownloadRequest.SendRequest(assetBundleManifest.GetAssetBundleHash(assetBundleName), 0);
            requestList[assetBundleName] = assetBundleDownloadRequest;
        }

        /// <summary>
        /// Clears any recorded error and fetches the manifest bundle without a hash. The returned
        /// operation applies the manifest once the bundle is loaded.
        /// </summary>
        public AssetBundleLoadManifestOperation LoadManifest(string manifestAssetBundleName)
        {
            downloadingError = null;
            manifestKey = manifestAssetBundleName;

            string url = baseDownloadingURL + manifestKey;

            if (!AutoBuilderVersion.IsDistributionBuild)
            {
                url = url.Replace("TOKEN", AssetUtils.GetToken());
                url = url.Replace("TIMESTAMP", AssetUtils.GetTimeStamp());
            }

            DragonFireAssetBundleDownloadRequest assetBundleDownloadRequest = DragonFireAssetBundleDownloadRequest.Create(manifestKey, url);
            assetBundleDownloadRequest.SendRequest();
            // Dictionary.Add throws if a request for the same manifest is still pending.
            requestList.Add(manifestKey, assetBundleDownloadRequest);
            var operation = new AssetBundleLoadManifestOperation(manifestKey, "AssetBundleManifest", typeof(AssetBundleManifest));
            operationList.Add(operation);
            return operation;
        }

        /// <summary>
        /// Any downloads when called be skipped and resume after the cancel call
        /// In case a new bundle download is called, this will have no effect.
        /// </summary>
        public void CancelDownloads(bool clearDownloadQueue = false)
        {
            // Before the manifest is loaded this does nothing, not even clear the queue.
            if (!OnDemandSingletonMonoBehaviour<AssetManagement>.Instance.AssetBundleManager.manifestLoaded)
            {
                //No download can happen before manifest is loaded so just exit
                return;
            }

            this.isDownloading = false;
            // Starts the idle timer, so downloading resumes after timeTillContinueDownload.
            downloadEmptiedTimestamp = Time.time;

            if (clearDownloadQueue)
            {
                downloadQueue.Clear();
            }
        }

        /// <summary>
        /// Returns true when the bundle was already queued, in flight or (in download mode) cached,
        /// and false when it was newly queued. The flag also switches the whole downloader in or
        /// out of download mode.
        /// </summary>
        public bool DownloadAssetBundle(string assetBundleName, bool downloading)
        {
            if (!downloading && this.isDownloading)
            {
                //If previous operation was in a download state: stop.
                CancelDownloads();
            }

            this.isDownloading = downloading;

            if (DebugAssetBundles)
            {
                Debug.Log("Queue for download  " + assetBundleName);
            }

            downloadingError = null;
            if (downloading)
            {
                // In download mode cached bundles are skipped. Load mode below does not check the
                // cache, so a cached bundle is still loaded.
                if (downloadQueue.Contains(assetBundleName) || downloadingQueue.Contains(assetBundleName) || bundlesInCache.Contains(assetBundleName))
                {
                    if (DebugAssetBundles)
                    {
                        Debug.Log("Already downloading " + assetBundleName);
                    }
                    return true;
                }

                downloadQueue.Add(assetBundleName);

                if (DebugAssetBundles)
                {
                    Debug.Log("Adding to bundlesToDownload " + assetBundleName);
                }

                bundlesToDownload.Add(assetBundleName);
            }
            else
            {
                if (loadQueue.Contains(assetBundleName) || loadingQueue.Contains(assetBundleName))
                {
                    if (DebugAssetBundles)
                    {
                        Debug.Log("Already queued " + assetBundleName);
                    }
                    return true;
                }
                loadQueue.Add(assetBundleName);
            }
            // New work cancels any pending idle resume.
            downloadEmptiedTimestamp = -1;
            return false;
        }

        string dumpWWW(DragonFireAssetBundleDownloadRequest www)
        {
            return "(" + www.url + ", progress: " + www.downloadProgress + ", isDone: " + www.isDone + ", error: " + www.error + ")";
        }

        /// <summary>
        /// Sets error with URL (optional)
        /// </summary>
        public static void SetDownloadingError(string error, string url)
        {
            downloadingError = null;
            if (!string.IsNullOrEmpty(url))
            {
                string hostName;

                try
                {
                    Uri uri = new Uri(url);
                    hostName = uri.AbsolutePath;
                }
                catch (Exception)
                {
                    hostName = url;
                }

                downloadingError += hostName + ":\n";
            }

            // Concatenating onto null yields a string, so downloadingError is non-null after every
            // call.
            downloadingError += error;
        }

        bool IsBattleOn()
        {
            if (SingletonMonoBehaviour<BattleField>.Instance != null)
            {
                var logic = SingletonMonoBehaviour<BattleField>.Instance.handler.Logic;
                // Only these two states pause new downloads.
                if (logic.CurrentState == GameState.State.Battle || logic.CurrentState == GameState.State.MovingBattle)
                {
                    return true;
                }
            }

            return false;
        }
    }
}
