/*
 * Gathers the asset bundles, prewarm assets and sound banks that a set of scenes needs, waits for
 * them to load through a per-frame state machine, and then loads the scenes through SceneManager.
 * Requirements build up in static sets (requiredBundles, requiredSoundBanks, extraRequiredBundles)
 * that every loader instance shares. The per-load queues (prewarmList, soundBankInitList) belong
 * to the instance and are reset by Init. An entry point (Start for full scene changes, Load or
 * LoadPopup for popups) calls Init, builds the lists and enters LoadBundlesAndPrewarm. Update then
 * moves the loader through EnterScene, LoadSceneAsync and Done as CanEnterNextStage allows. Before
 * non-additive loads, memory is reclaimed by unloading assets and bundles that are not in
 * requiredBundles, and GetLoadingStatus turns the counters into a progress figure.
 */
namespace PrivoTro.DragonFire
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using UnityEngine;
    using UnityEngine.SceneManagement;

    /// <summary>
    /// Only one non-popup loader may be active at a time: the static isActive flag is set in
    /// EnterStage(Init) and cleared when ProceedToNextLevel starts the scene loads.
    /// </summary>
    public class AssetBundleLoader : MonoBehaviour
    {
        /// <summary>
        /// Number of sound bank load attempts that UpdateCurrentStage makes on each call.
        /// </summary>
        private const int soundBankLoadNumPerFrame = 2;
        /// <summary>
        /// Ceiling on bundleMan.assetBundleLoadCount. Above it, DeallocateMemoryIfNeeded unloads
        /// the oldest bundles; for example, a count of 205 allows up to five unloads.
        /// </summary>
        private const int limitAssetBundleLoaded = 200;

        [NonSerialized]
        public List<SceneInfo> scenes = new List<SceneInfo>();

        /// <summary>
        /// Bundle names needed by every scene that is loaded or being loaded. The set is static, so
        /// additive loads add to what the current scene already needs. It is cleared only by a
        /// non-additive Start or by CheckMemoryLimitAfterPopupWasUnloaded, and anything outside it
        /// may be unloaded by UnloadNotNeededAssets or UnloadOldestBundle.
        /// </summary>
        public static readonly HashSet<string> requiredBundles = new HashSet<string>();
        /// <summary>
        /// Extra bundles registered through AddToExtraRequiredBundleListUsingAsset, keyed by scene
        /// name. LoadSceneRequirements merges the entry for the scene being loaded into
        /// requiredBundles.
        /// </summary>
        public static readonly Dictionary<string, HashSet<string>> extraRequiredBundles = new Dictionary<string, HashSet<string>>();
        /// <summary>
        /// Sound banks that must stay loaded. UnloadUnneededSoundBanks unloads any loaded bank that
        /// is missing from both this set and persistentRequiredSoundBanks.
        /// </summary>
        public static readonly HashSet<string> requiredSoundBanks = new HashSet<string>();
        /// <summary>
        /// Bank names marked for fadeout. The set is handed to SceneSoundBanks.RequiredSounds and
        /// read by UnloadUnneededSoundBanks, which flips the second Unload argument for these
        /// banks.
        /// </summary>
        public static readonly HashSet<string> requiredSoundBanksFadeout = new HashSet<string>();
        public static readonly HashSet<string> persistentRequiredSoundBanks = new HashSet<string>();
        /// <summary>
        /// Queue read by the next non-popup loader's Start, which copies it into scenes and then
        /// clears it.
        /// </summary>
        public static List<SceneInfo> nextScenes = new List<SceneInfo>();

        /// <summary>
        /// Set by Load and LoadPopup. It makes Start do nothing, lets EnterStage(Init) skip the
        /// single-active check, and keeps the loader's GameObject alive at Done.
        /// </summary>
        public bool popupLoader = false;
        /// <summary>
        /// Asset names still to be started through AssetCache.LoadAssetAsync. An entry leaves only
        /// once its bundle is loaded and its load has been started. The field is null until Init
        /// runs.
        /// </summary>
        private HashSet<string> prewarmList = null;
        /// <summary>
        /// Sound banks not yet loaded. An entry leaves only when SoundBankCache.Load returns true
        /// for it.
        /// </summary>
        private HashSet<string> soundBankInitList = null;
        /// <summary>
        /// Queue sizes from when the lists were last built. They are the progress totals in
        /// GetLoadingStatus and the targets of the sound bank and prewarm-listener checks.
        /// </summary>
        private int initialSoundBankInitListSize = 0;
        private int initialPrewarmListCount = 0;
        /// <summary>
        /// One-shot inputs set by the static setters below.
        /// CreateBasicRequiredBundleListAndPrewarmList consumes them and then clears or nulls them,
        /// so each one applies to the next list build only.
        /// </summary>
        private static HashSet<string> additionalAssets = new HashSet<string>();
        private static HashSet<int> additionalCards = new HashSet<int>();
        private static MetaPlayer additionalMetaPlayer = null;
        private int loadedSoundBankCount = 0;
        /// <summary>
        /// Reported as the prewarm progress in GetLoadingStatus; it can differ from the number of
        /// entries removed from prewarmList.
        /// </summary>
        private int prewarmCounter = 0;
        /// <summary>
        /// Prevents the AssetLoadingFinished listener from being added twice and tells OnDestroy
        /// whether it still has to be removed.
        /// </summary>
        private bool assetLoadedListenerAdded = false;

        /// <summary>
        /// Optional hook. When it is null the EnterScene gate opens at once; otherwise
        /// CanLoadScenes must return true before any scene loads.
        /// </summary>
        public static IAssetBundleLoadVisualization visualization;

        [SerializeField]
        private Stage stage;

        /// <summary>
        /// Time.fixedTime at Init, handed to UnloadOldestBundle together with requiredBundles.
        /// </summary>
        private float enterTime = 0;
        /// <summary>
        /// NameKeys that AddCardAssets has already expanded during this load, so each card is
        /// processed only once.
        /// </summary>
        private HashSet<string> processedCardConfigs = null;

        /// <summary>
        /// Set on entering Init and cleared in ProceedToNextLevel. A second non-popup loader that
        /// reaches Init while it is set throws.
        /// </summary>
        public static bool isActive = false;

        /// <summary>
        /// Snapshot of progress counters built by GetLoadingStatus. Every field is zero during Init
        /// and DownloadRequiredBundles.
        /// </summary>
        public struct LoadingStatus
        {
            public int assetPrewarmCur;
            public int assetPrewarmTotal;
            public int loadSoundBankCur;
            public int loadSoundBankTotal;
            public int loadBundleCur;
            public int loadBundleTotal;
            public int loadSceneCur;
            public int loadSceneTotal;

            public int downloadCur;
            public int downloadTotal;

            // for download dialog
            public float GetDownloadProgress()
            {
                // Reads the manager's live download progress instead of the downloadCur and
                // downloadTotal fields.
                var progress = AssetManagement.Instance.AssetBundleManager.assetBundleDownloadingProgress;
                return progress;
            }

            /// <summary>
            /// Sums the four cur/total pairs, so each prewarmed asset, sound bank, bundle and scene
            /// carries the same weight. For example, prewarm 3/10, sounds 1/2, bundles 4/8 and
            /// scene 0/1 give 8/21, about 0.38. Download counts are not included.
            /// </summary>
            public float GetProgress()
            {
                int tot = assetPrewarmTotal + loadSoundBankTotal + loadBundleTotal + loadSceneTotal;
                int cur = assetPrewarmCur + loadSoundBankCur + loadBundleCur + loadSceneCur;
                // With nothing to count, which includes the all-zero status returned during Init,
                // progress reports as complete.
                if (tot == 0) return 1.0f;

                return (float)cur / (float)tot;
            }

            public override string ToString()
            {
                string line = string.Format("Bundles loaded: {0}/{1} Assets prewarmed: {2}/{3} Soundbanks loaded: {4}/{5} Scenes loaded: {6}/{7}",
                    this.loadBundleCur, this.loadBundleTotal,
                    this.assetPrewarmCur, this.assetPrewarmTotal,
                    this.loadSoundBankCur, this.loadSoundBankTotal,
                    this.loadSceneCur, this.loadSceneTotal);

                return line;
            }
        }

        // limits
        static Dictionary<string, HashSet<string>> alwaysRequiredAssetsBundles = new Dictionary<string, HashSet<string>>
        {
            {"BattleScene", new HashSet<string>{ "ingame_vfx", "ui_vfx", "tutorials", "scenes/pausepopup" }},
            {"MapScene", new HashSet<string>{ "tutorials", "ui/callouts" }},
            {"OutfitPopup", new HashSet<string>{ "theme_icons", "tutorials", "ui/outfit", "ui_vfx",  "ui/gearparts"}},
            {"DeckBuilder", new HashSet<string>{ "theme_icons", "tutorials", "ui/hidden_cards", "ui/cards", "ui_vfx", "ui/callouts" }},
            {"TechTreeScene", new HashSet<string>{ "ui/techtree", "ui_vfx" }},
            {"CardPopupScene", new HashSet<string>{ "ui/techtree", "ui_vfx" }},
            {"PreBattlePopup", new HashSet<string>{ "ui/techtree", "ui/stars", "ui_vfx" }},
            {"PostBattlePopup", new HashSet<string>{ }},
            {"LootScene", new HashSet<string>{ "ui/techtree" }},
            {"MultiplayerConnectScene", new HashSet<string>{ "ui/generic" }},
            {"DailyShopScene", new HashSet<string>{"ui/loot", "ui_popups/online", "ui/techtree", "ui_vfx"}},
            {"BoardGameStoreScene", new HashSet<string>{"ui/loot", "ui_popups/online", "ui/techtree"}},
            {"CardPackStoreScene", new HashSet<string>{ "ui/cardpackstore", "ui/cardpacks", "ui/cards", "ui_vfx" }},
            {"CardPackPopupScene", new HashSet<string>{ "ui_vfx"}},
            {"NewKidLvlUpPopup", new HashSet<string>{ "ui_vfx"}},
            {"AvatarMakerScene", new HashSet<string>{ "ui/avatar", "ui/avatarpieces", "hero_gear/nakedladybodygear", "hero_gear/nakedshirtbodygear", "ui/outfit"}},
            {"PhoneUIScene", new HashSet<string>{ "ui_vfx", "ui/phoneui" }},
            {"TestUnits", new HashSet<string>{ "characters" }},
            {"SimulationScene", new HashSet<string>{ "characters" }},
        };

        /// <summary>
        /// SystemInfo.systemMemorySize is in megabytes, so this is a quarter of device RAM in MB;
        /// for example, 4096 gives 1024.
        /// </summary>
        private static long memoryLimit
        {
            get { return SystemInfo.systemMemorySize / 4; }
        }

        private static long allocatedMemory
        {
            // Converts the Profiler's byte count to MB so it can be compared with memoryLimit.
            get { return (UnityEngine.Profiler.GetTotalAllocatedMemory() / (1024 * 1024)); }
        }

        public static bool isHighEndAndroidDevice
        {
            // More than 1536 MB, the same boundary MemoryLimitReached uses to pick its low-memory
            // fraction.
            get { return SystemInfo.systemMemorySize > 1536; }
        }

        public bool isDone { get { return this.stage == Stage.Done; } }
        public bool isDownloadingBundles { get { return this.stage == Stage.DownloadRequiredBundles; } }

        /// <summary>
        /// True only if every scene is additive. An empty list also counts as additive, so
        /// DeallocateMemoryIfNeeded does nothing for a loader with no scenes, as after Load.
        /// </summary>
        private bool additive
        {
            get
            {
                for (int i = 0; i < this.scenes.Count; ++i)
                {
                    SceneInfo info = this.scenes[i];
                    if (!info.additive)
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        /// <summary>
        /// Both are read through the AssetManagement singleton on every access.
        /// </summary>
        private AssetBundleManager bundleMan { get { return AssetManagement.Instance.AssetBundleManager; } }
        private AssetCache assetCache { get { return AssetManagement.Instance.AssetCache; } }

        #region INIT_LOAD

        /// <summary>
        /// Popup-style load with no scenes. It only loads what the static setters and
        /// requiredSoundBanks queue. With scenes empty, AreRequiredBundlesLoaded only waits for the
        /// asset cache, and ProceedToNextLevel starts no scene load.
        /// </summary>
        public void Load()
        {
            this.popupLoader = true;
            this.Init();
            this.CreateBasicRequiredBundleListAndPrewarmList();

            this.initialSoundBankInitListSize = this.soundBankInitList.Count;
            this.initialPrewarmListCount = this.prewarmList.Count;

            // cancel existing background downloading (like the required downlading, not other optional contents)
            AssetManagement.Instance.AssetBundleManager.downloader.CancelDownloads(false);

            // enter stage, automatically continues to make the next stages
            this.EnterStage(Stage.LoadBundlesAndPrewarm);
        }

        /// <summary>
        /// Adds the popup as an additive scene and builds its requirements on top of the static
        /// sets without clearing them, so the underlying scene's bundles stay required. No
        /// deallocation or sound bank unloading happens on this path.
        /// </summary>
        public void LoadPopup(string popupSceneName, object param)
        {
            this.popupLoader = true;
            this.Init();
            this.CreateBasicRequiredBundleListAndPrewarmList();
            var scene = new SceneInfo
            {
                scene = popupSceneName,
                additive = true,
                param = param
            };
            this.scenes.Add(scene);
            this.LoadSceneRequirements(scene);

            // cancel existing background downloading (like the required downlading, not other optional contents)
            AssetManagement.Instance.AssetBundleManager.downloader.CancelDownloads(false);

            // enter stage, automatically continues to make the next stages
            this.EnterStage(Stage.LoadBundlesAndPrewarm);
        }

        /// <summary>
        /// Entry point for full scene changes. It acts only for a non-popup loader and only once
        /// the manager reports the required bundles loaded; otherwise it does nothing, and
        /// UpdateCurrentStage may route the loader into DownloadRequiredBundles and call Start
        /// again once the download finishes.
        /// </summary>
        void Start()
        {
            if (this.popupLoader == false && bundleMan.IsRequiredBundlesLoaded())
            {
                AssetManagement.Instance.AssetBundleManager.downloader.CancelDownloads(false);

                // another one is loading already
                this.Init();

                // Init empties scenes, so the queued scenes are copied in after it. nextScenes is
                // then cleared so the following loader starts empty.
                foreach (var info in nextScenes)
                {
                    this.scenes.Add(info);
                }
                nextScenes.Clear();

                if (!this.additive)
                {
                    // Only a full, non-additive change resets the music state and the static
                    // requirement sets; additive loads keep the current scene's requirements in
                    // place.
                    Music.Instance.SetState("None");

                    // clear earlier sound bank requirements - top level UI is not currently listed, but is always loaded upon startup along the bundles
                    // always load the requirements from bundle manifest to pick the latest version
                    requiredBundles.Clear();
                    requiredSoundBanks.Clear();
                    extraRequiredBundles.Clear();
                }

                // Runs after the clears, so the one-shot extra assets and cards, and whatever
                // remains in requiredSoundBanks, count toward this load.
                this.CreateBasicRequiredBundleListAndPrewarmList();

                // assume multiple scenes are loaded either exclusively or additively!
                foreach (var scene in this.scenes)
                {
                    this.LoadSceneRequirements(scene);
                }

                // Order matters here: the requirements are complete before deallocation, so only
                // bundles and banks that none of the scenes needs are dropped.
                this.DeallocateMemoryIfNeeded();
                this.UnloadUnneededSoundBanks();

                // enter stage, automatically continues to make the next stages
                this.EnterStage(Stage.LoadBundlesAndPrewarm);
            }
        }

        /// <summary>
        /// Resets per-load state. It must run before any list-building method, because those
        /// methods write into prewarmList, soundBankInitList and processedCardConfigs.
        /// EnterStage(Init) throws if another non-popup loader is active.
        /// </summary>
        private void Init()
        {
            this.enterTime = Time.fixedTime;
            this.EnterStage(Stage.Init);
            this.scenes.Clear();
            this.prewarmList = new HashSet<string>();
            this.soundBankInitList = new HashSet<string>();
            this.processedCardConfigs = new HashSet<string>();
            this.loadedSoundBankCount = 0;
            this.prewarmCounter = 0;
            this.initialSoundBankInitListSize = 0;
            this.initialPrewarmListCount = 0;
        }

        /// <summary>
        /// Resolves the scene's bundle name when it is missing (null if the manifest has no such
        /// bundle), adds the scene's bundles, assets and sound banks, and then merges any extra
        /// bundles registered under that scene name.
        /// </summary>
        private void LoadSceneRequirements(SceneInfo sceneInfo)
        {
            if (sceneInfo.sceneBundle == null)
            {
                sceneInfo.sceneBundle = GetSceneBundle(sceneInfo.scene);
            }

            this.CreateRequiredBundleListAndPrewarmList(sceneInfo);

            HashSet<string> extraBundles;
            if (extraRequiredBundles.TryGetValue(sceneInfo.scene, out extraBundles))
            {
                foreach (var bundle in extraBundles){
                    requiredBundles.Add(bundle);
                }
            }
        }

        /// <summary>
        /// The second Unload argument is false for banks in requiredSoundBanksFadeout and true for
        /// all others. A bank's fadeout entry is removed once the bank has been unloaded.
        /// </summary>
        private void UnloadUnneededSoundBanks()
        {
            var soundBanks = SoundBankCache.GetLoadedSoundBanks();
            foreach (var soundBank in soundBanks)
            {
                if (!requiredSoundBanks.Contains(soundBank.name) && !persistentRequiredSoundBanks.Contains(soundBank.name))
                {
                    SoundBankCache.Unload(soundBank.name, !requiredSoundBanksFadeout.Contains(soundBank.name));
                    requiredSoundBanksFadeout.Remove(soundBank.name);
                }
            }
        }

        //This static function is only used for setting additional cards to be loaded.
        //These are used for loading popup's ui cards for example. Naming scheme is because it's hard to find a proper name.
        public static void SetAdditionalCards(HashSet<int> additionalCards)
        {
            // Stores the caller's set itself. AddAdditionalCards later clears that same set
            // object, so the caller's set ends up empty.
            AssetBundleLoader.additionalCards = additionalCards;
        }

        public static void SetAdditionalAssetsFromMetaPlayer(MetaPlayer metaPlayer)
        {
            // Only the last player set before the next list build is used; it is nulled once its
            // gear and customization have been added.
            AssetBundleLoader.additionalMetaPlayer = metaPlayer;
        }

        /// <summary>
        /// Names accumulate until the next CreateBasicRequiredBundleListAndPrewarmList, which adds
        /// their bundles and prewarm entries and then empties the set.
        /// </summary>
        public static void AddAdditionalAsset(string assetName)
        {
            AssetBundleLoader.additionalAssets.Add(assetName);
        }

        /// <summary>
        /// Compares allocated MB against a quarter of RAM. For example, 4096 MB of RAM gives a
        /// limit of 1024, and 800 MB allocated is 0.78, over 0.7. On a 1024 MB device the limit is
        /// 256 and the fraction is 0.3, so 80 MB already trips it. A pending memory warning also
        /// makes it return true.
        /// </summary>
        public static bool MemoryLimitReached()
        {
            var fraction = 0.7f;

            // Special cases
            if (SystemInfo.systemMemorySize <= 1536)
            {
                fraction = 0.3f;
            }

            var memoryLimitReached = ((float)allocatedMemory / (float)memoryLimit) > fraction;

            Debug.Log("MemoryLimitReached = memoryLimitReached = " + memoryLimitReached + " : GameManagers.hasReceivedMemoryWarning = " + GameManagers.hasReceivedMemoryWarning);

            return memoryLimitReached || GameManagers.hasReceivedMemoryWarning;
        }

        /// <summary>
        /// When memory is tight after a popup closes, rebuilds requiredBundles and
        /// requiredSoundBanks from the remaining scene alone and has the asset cache unload
        /// everything outside that set. A current scene whose name contains Level anywhere is
        /// treated as BattleScene.
        /// </summary>
        public void CheckMemoryLimitAfterPopupWasUnloaded(string currentSceneName, string sceneBeingUnloaded)
        {
            if (MemoryLimitReached())
            {
                // currentSceneName is either a normal scene or BattleScene
                // level scenes need special augmentation since we remove scenes from both the background and BattleScene
                var scene = new SceneInfo { scene = currentSceneName.Contains("Level") ? "BattleScene" : currentSceneName, additive = false, param = null };
                if (scene.sceneBundle == null)
                {
                    scene.sceneBundle = GetSceneBundle(scene.scene);
                }

                requiredBundles.Clear();
                requiredSoundBanks.Clear();

                // The scene bundle's manifest dependencies are added as well, so the bundles it
                // depends on are not unloaded.
                var sceneBundleData = bundleMan.GetAssetBundleData(scene.sceneBundle);
                if (sceneBundleData != null)
                {
                    foreach (var dependency in sceneBundleData.dependencies)
                    {
                        requiredBundles.Add(dependency);
                    }
                }

                LoadSceneRequirements(scene);

                HashSet<string> extraBundles;
                if (extraRequiredBundles.TryGetValue(scene.scene, out extraBundles))
                {
                    foreach (var bundle in extraBundles)
                    {
                        requiredBundles.Add(bundle);
                    }

                    // The closing popup's extras entry is removed only inside this branch, that
                    // is, when the current scene has an extras entry of its own.
                    extraRequiredBundles.Remove(sceneBeingUnloaded);
                }

                // Resources.UnloadUnusedAssets runs only when the cache reports that it released
                // something.
                if (assetCache.UnloadNotNeededAssets(requiredBundles))
                {
                    Resources.UnloadUnusedAssets();
                }
            }
        }

        /// <summary>
        /// Skipped for additive loads, whose current scene stays in memory. Otherwise it unloads
        /// cached assets outside requiredBundles, trims loaded bundles down to
        /// limitAssetBundleLoaded and clears any memory warning. Unless checkOnlyMemoryWarning is
        /// set, it also forces a GC and Resources.UnloadUnusedAssets. ProceedToNextLevel passes
        /// true, so the full sweep that Start already ran is not repeated.
        /// </summary>
        private void DeallocateMemoryIfNeeded(bool checkOnlyMemoryWarning = false)
        {
            if (this.additive) return;

            if (assetCache.UnloadNotNeededAssets(requiredBundles))
            {
                Messenger.Broadcast("AssetBundleLoaderDeallocating");
            }

            if (limitAssetBundleLoaded < bundleMan.assetBundleLoadCount)
            {
                Messenger.Broadcast("AssetBundleLoaderDeallocating");
                Debug.Log("Limit reached for asset bundle count - unloading");
                // trigger unloading the oldest asset still left
                while (bundleMan.UnloadOldestBundle(this.enterTime, requiredBundles) && (limitAssetBundleLoaded < bundleMan.assetBundleLoadCount));
            }

            // automatic clean up is needed very rarely anymore, so using the UnloadUnusedAssets here
            if (GameManagers.hasReceivedMemoryWarning)
            {
                GameManagers.ClearMemoryWarning();
            }
            if (!checkOnlyMemoryWarning)
            {
                System.GC.Collect();
                Resources.UnloadUnusedAssets();
            }
        }
        #endregion

        #region UPDATE

        /// <summary>
        /// Bundle progress comes from the manager. loadBundleTotal is assetBundleLoadCount, which
        /// is reset to loadProcessCount when LoadBundlesAndPrewarm is entered, and loadBundleCur
        /// subtracts the loads still running. For example, 6 queued with 2 still running gives 4/6.
        /// </summary>
        public LoadingStatus GetLoadingStatus()
        {
            LoadingStatus status = new LoadingStatus();
            if (this.stage == Stage.Init || this.stage == Stage.DownloadRequiredBundles)
            {
                return status;
            }

            status.assetPrewarmCur = this.prewarmCounter;
            status.assetPrewarmTotal = this.initialPrewarmListCount;

            // sounds
            status.loadSoundBankCur = this.loadedSoundBankCount;
            status.loadSoundBankTotal = this.initialSoundBankInitListSize;

            if (this.scenes.Count > 0)
            {
                // The scene step counts once, however many scenes there are. It is marked complete
                // as soon as the scene bundles are loaded and the cache is idle, before the scenes
                // themselves load.
                status.loadSceneTotal = 1;
                if (this.AreRequiredBundlesLoaded())
                {
                    status.loadSceneCur = 1;
                }
            }

            var runningProcesses = this.bundleMan.loadProcessCount;
            var loadCount = this.bundleMan.assetBundleLoadCount - runningProcesses;
            status.loadBundleCur = loadCount;
            status.loadBundleTotal = this.bundleMan.assetBundleLoadCount;

            return status;
        }

        #endregion

        /// <summary>
        /// Sets the stage and runs its entry actions. Init, LoadBundlesAndPrewarm, Done and
        /// DownloadRequiredBundles have side effects; the other stages only record the value.
        /// </summary>
        private void EnterStage(Stage stage)
        {
            this.stage = stage;

            if (stage == Stage.Init)
            {
                if (isActive && !popupLoader)
                {
                    throw new Exception("Only one AssetBundleLoader should be active at a time!");
                }
                isActive = true;
            }

            if (stage == Stage.LoadBundlesAndPrewarm)
            {
                // Every required bundle is either queued or touched. Names missing from the
                // manifest are logged and not queued.
                foreach (var bundle in requiredBundles)
                {
                    if (bundleMan.IsAssetBundleLoaded(bundle) == false)
                    {
                        // Safety check that the data exists.
                        if (bundleMan.ManifestContains(bundle))
                        {
                            Debug.Log("Queue required bundle: " + bundle);
                            bundleMan.LoadAssetBundle(bundle);
                        }
                        else
                        {
                            Debug.LogError("The asset bundle " + bundle + " does not exist!");
                        }
                    }
                    else
                    {
                        // mark as loaded against sweeper
                        bundleMan.GetLoadedAssetBundle(bundle); // do not remove this. touch the bundle, make it known it is being used by some one 
                    }
                }

                // Restarts the bundle counter from the loads now in flight, so GetLoadingStatus
                // measures this load only. It is assigned after the queuing loop so that every new
                // request is counted.
                bundleMan.assetBundleLoadCount = bundleMan.loadProcessCount;

                // Counts every asset load finished anywhere, not only prewarm-list entries; the
                // listener removes itself once the count reaches initialPrewarmListCount.
                if (!this.assetLoadedListenerAdded)
                {
                    Messenger<AssetLoadedMessage>.AddListener("AssetLoadingFinished", this.OnAssetLoaded);
                    this.assetLoadedListenerAdded = true;
                }
            }

            if (stage == Stage.Done)
            {
                // Sent for popup and full loads alike, before the loader destroys itself.
                Messenger.Broadcast("AssetBundleLoaderDone");

                if (!this.popupLoader)
                {
                    var scene = this.gameObject.scene;
                    if (scene.name != "LoadAssetsScene")
                    {
                        // destroy ourselves, unless we have special case of being in Loading scene already
                        GameObject.Destroy(this.gameObject);
                    }
                    else
                    {
                        // we are in the loading scene, so don't destroy us;
                        // but while we have a copy of it, unload the one from the scene
                        if (SceneManager.GetActiveScene().name != "LoadAssetsScene")
                        {
                            SceneManager.UnloadScene("LoadAssetsScene");
                        }
                    }
                }
            }

            if (stage == Stage.DownloadRequiredBundles)
            {
                // if background downloader is running (silent, or user might have switched to from normal to bg download), cancel it
                // note that if user decided just to clear the module for continuing to play with minimal choice of discovery, then this will be abbreviated automaticall in case need arises
                if (!this.bundleMan.downloader.isDownloading && this.bundleMan.manifestLoaded)
                {
                    // Downloads start only when nothing is downloading and the manifest is loaded.
                    // A null file list means there is nothing to fetch.
                    var bundles = this.bundleMan.GetBundleToDownload();
                    var required = this.bundleMan.GetFilesToDownload(bundles);
                    if (required != null)
                    {
                        this.bundleMan.DownloadAssetBundles(required, bundles);
                    }
                }
            }
        }
        #region LOGIC
        /// <summary>
        /// Checks only the scenes' own bundles, skipping scenes that have none, plus an idle asset
        /// cache. The other required bundles are covered by the assetBundleLoadingProgress test in
        /// CanEnterNextStage.
        /// </summary>
        private bool AreRequiredBundlesLoaded()
        {
            for (int i = 0; i < this.scenes.Count; ++i)
            {
                SceneInfo info = this.scenes[i];
                if (string.IsNullOrEmpty(info.sceneBundle) == false)
                {
                    if (bundleMan.IsAssetBundleLoaded(info.sceneBundle, true) == false)
                    {
                        // asset bundle missing, not all required bundles loaded...
                        return false;
                    }
                }
            }
            return assetCache.isLoading == false;
        }

        /// <summary>
        /// Stops at the first unfinished operation. Unity holds a scene load at 0.9 progress while
        /// allowSceneActivation is false, so the 0.89999 test tells MenuManager that the scene is
        /// ready, and activation is allowed once UpdateTransition returns true. Scenes with no
        /// operation count as done.
        /// </summary>
        private bool AreLoadSceneOperationsDone()
        {
            for (int i = 0; i < this.scenes.Count; ++i)
            {
                SceneInfo info = this.scenes[i];
                if (info.loadOperation != null)
                {
                    if (info.loadOperation.isDone == false)
                    {
                        if (MenuManager.instance.UpdateTransition(info.loadOperation.progress >= 0.89999f, this.popupLoader))
                        {
                            info.loadOperation.allowSceneActivation = true;
                        }
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Only LoadBundlesAndPrewarm, EnterScene and LoadSceneAsync can advance on their own.
        /// Idle, DownloadRequiredBundles, Init and Done wait for an explicit EnterStage call.
        /// </summary>
        private bool CanEnterNextStage()
        {
            switch (this.stage)
            {
                case Stage.LoadBundlesAndPrewarm:
                    {
                        // all potential asset bundles are loaded and prewarm list is empty - ready to enter the scene
                        if (this.bundleMan.assetBundleLoadingProgress > 0.99999f && this.prewarmList.Count == 0 &&
                            this.initialSoundBankInitListSize <= this.loadedSoundBankCount && this.AreRequiredBundlesLoaded())
                        {
                            // The visualization is told about completion once, because the stage
                            // moves on right after this returns true.
                            if (visualization != null)
                            {
                                visualization.OnBundleLoadDone();
                            }
                            return true;
                        }
                    }
                    break;
                // Mirrors the gate in UpdateCurrentStage, which has already called
                // ProceedToNextLevel by the time this passes in the same Update loop.
                case Stage.EnterScene:
                    return visualization == null || visualization.CanLoadScenes(); // Hack: when current scene hides, we can load a next one to not overlap	
                case Stage.LoadSceneAsync:
                    return this.AreLoadSceneOperationsDone();
            }
            return false;
        }

        /// <summary>
        /// Feeds the prewarm progress shown by GetLoadingStatus. It plays no part in the stage exit
        /// test, which watches prewarmList instead.
        /// </summary>
        private void OnAssetLoaded(AssetLoadedMessage msg)
        {
            prewarmCounter++;
            // Uses >= so an empty prewarm list also removes the listener on the first event.
            if (this.assetLoadedListenerAdded && prewarmCounter >= initialPrewarmListCount) {
                Messenger<AssetLoadedMessage>.RemoveListener("AssetLoadingFinished", this.OnAssetLoaded);
                this.assetLoadedListenerAdded = false;
            }

        }
        /// <summary>
        /// Per-frame work for the current stage, called from Update before and after each stage
        /// change. While LoadingScene is not in the menu stack, it checks the required bundles
        /// first: if they are missing it cancels any running download and switches to
        /// DownloadRequiredBundles, and once they are present it resets to Idle and reruns Start.
        /// </summary>
        private void UpdateCurrentStage()
        {
            if (MenuManager.instance.IsStateInMenuStack("LoadingScene") == false)
            {
                if (!bundleMan.IsRequiredBundlesLoaded())
                {
                    if (stage != Stage.DownloadRequiredBundles)
                    {
                        if (bundleMan.downloader.isDownloading)
                        {
                            bundleMan.downloader.CancelDownloads(false);
                        }
                        EnterStage(Stage.DownloadRequiredBundles);
                    }
                }
                else if (this.stage == Stage.DownloadRequiredBundles)
                {
                    // trigger state machine update; this might be too heavy user input to trigger, but they intentionally requested asset download
                    this.EnterStage(Stage.Idle);
                    // For a popup loader Start does nothing, so the stage stays Idle.
                    this.Start();
                }
            }

            if (this.stage == Stage.EnterScene)
            {
                // Hack: when current scene hides, we can load a next one to not overlap	
                if( visualization == null || visualization.CanLoadScenes() )
                {
                    // ProceedToNextLevel sets the stage back to EnterScene itself, and Update's
                    // loop then moves it on to LoadSceneAsync.
                    this.ProceedToNextLevel();
                }
     
            }
            if (this.stage == Stage.LoadBundlesAndPrewarm)
            {
                // assets might get loaded and prewarm happen from countless places, so we will track all AssetManagement.Instance.AssetCache.LoadAssetAsync calls and then go through our prewarm list
                int maxPrewarmPerFrame = prewarmList.Count;
                while (this.prewarmList.Count > 0)
                {
                    // Picks the element at the last enumeration position. HashSet order is
                    // unspecified, so which asset is tried first is not defined.
                    string asset = prewarmList.ElementAt(prewarmList.Count - 1);
                    AssetConfig assetConfig = GameManagers.Instance.AssetConfigs.FindAssetConfig(asset);

                    if (assetConfig == null)
                    {
                        // Entries are added only when FindAssetConfig succeeds, so a miss here
                        // throws out of Update.
                        throw new Exception(asset + " not found from asset list");
                    }

                    // more efficient to start processing from the ready loaded ones compared to iterating the whole set and checking the availablity in both cache and remote loading calls
                    if (bundleMan.IsAssetBundleLoaded(assetConfig.Bundle))
                    {
                        assetCache.LoadAssetAsync(assetConfig.Name);
                        this.prewarmList.Remove(asset);
                        break;
                    }
                    else
                    {
                        maxPrewarmPerFrame--;
                        if (maxPrewarmPerFrame == 0)
                        {
                            break;
                        }
                    }
                } // end while

                // load sound banks
                for (var i = 0; i < soundBankLoadNumPerFrame; i++)
                {
                    // A failed SoundBankCache.Load leaves the bank queued, so the second attempt
                    // in the same call retries the same bank.
                    if (this.soundBankInitList.Count > 0)
                    {
                        string soundBank = this.soundBankInitList.First<string>();
                        if (SoundBankCache.Load(soundBank))
                        {
                            this.loadedSoundBankCount++;
                            this.soundBankInitList.Remove(soundBank);
                        }
                    }
                }
            }
        }
        #endregion

        #region MONO
        /// <summary>
        /// Removes the listener if the prewarm count never reached its target, so a destroyed
        /// loader receives no further messages.
        /// </summary>
        void OnDestroy()
        {
            if (this.assetLoadedListenerAdded)
            {
                Messenger<AssetLoadedMessage>.RemoveListener("AssetLoadingFinished", this.OnAssetLoaded);
                this.assetLoadedListenerAdded = false;
            }
        }

        /// <summary>
        /// Runs the current stage, then keeps advancing one enum step at a time while the exit test
        /// passes, running each new stage's work right away, so several stages can pass within one
        /// frame.
        /// </summary>
        void Update()
        {
            this.UpdateCurrentStage();
            while (this.CanEnterNextStage())
            {
                // stage + 1 relies on the declared order of Stage: LoadBundlesAndPrewarm,
                // EnterScene, LoadSceneAsync, Done.
                this.EnterStage(this.stage + 1);
                this.UpdateCurrentStage();
            }
        }

        /// <summary>
        /// Starts each scene's async load, lets MenuManager decide whether each one may activate at
        /// once, and releases the single-active flag so the next loader can reach Init while these
        /// scenes finish. The stage is assigned directly, which bypasses the side effects of
        /// EnterStage.
        /// </summary>
        private void ProceedToNextLevel()
        {

            this.DeallocateMemoryIfNeeded(true);

            for (int i = 0; i < this.scenes.Count; ++i)
            {
                SceneInfo info = this.scenes[i];
                info.loadOperation = this.LoadScene(info.scene, info.sceneBundle, info.additive);
                if (info.loadOperation != null)
                {
                    info.loadOperation.allowSceneActivation = MenuManager.instance.AllowSceneActivation(this.popupLoader);
                }
            }
            this.stage = Stage.EnterScene;
            MenuManager.isLevelLoadingActive = false;

            isActive = false;
        }

        /// <summary>
        /// Loads by scene name, in Single or Additive mode.
        /// </summary>
        private AsyncOperation LoadScene(string level, string sceneBundle, bool additive)
        {
            return SceneManager.LoadSceneAsync(level, additive ? LoadSceneMode.Additive : LoadSceneMode.Single);
        }
        #endregion

        #region CNC
        /// <summary>
        /// For example, ("MapScene") gives "scenes/mapscene", and ("Forest", "backgrounds") gives
        /// "backgrounds/forest".
        /// </summary>
        public static string GetSceneBundleName(string levelName, string prefix = "scenes")
        {
            return prefix + "/" + levelName.ToLower();
        }

        /// <summary>
        /// Returns null when the manifest has no such bundle; callers treat null as a scene without
        /// a bundle of its own.
        /// </summary>
        public static string GetSceneBundle( string sceneName, string prefix = "scenes")
        {
            string bundle = GetSceneBundleName(sceneName, prefix);
            if (AssetManagement.Instance.AssetBundleManager.ManifestContains(bundle))
            {
                return bundle;
            }

            return null;
        }

        /// <summary>
        /// Consumes and clears the static one-shot inputs (extra assets, a MetaPlayer's gear and
        /// customization, extra cards), then queues every bank still in requiredSoundBanks. Init
        /// must run first, because this writes into the instance lists.
        /// </summary>
        private void CreateBasicRequiredBundleListAndPrewarmList()
        {
            // additional assets
            foreach (var additionalAsset in additionalAssets)
            {
                this.AddToRequiredBundleListUsingAsset(additionalAsset);
            }
            AssetBundleLoader.additionalAssets.Clear();

            // additional Meta Player objects (items you are wearing or have equipped)
            if (additionalMetaPlayer != null)
            {
                foreach (var equippedGear in additionalMetaPlayer.ActiveGear)
                {
                    this.AddGearAssets(equippedGear, false);
                }
                foreach (var avatarCustomization in additionalMetaPlayer.AvatarCustomization)
                {
                    this.AddGearAssets(avatarCustomization, false);
                }
                additionalMetaPlayer = null;
            }

            // additional Cards
            AddAdditionalCards();

            // required sound banks
            this.soundBankInitList.UnionWith(requiredSoundBanks);
            this.initialSoundBankInitListSize = this.soundBankInitList.Count;
            this.initialPrewarmListCount = this.prewarmList.Count;
        }

        /// <summary>
        /// Adds the fixed bundle list that alwaysRequiredAssetsBundles holds for this scene name.
        /// Names without an entry add nothing, and PostBattlePopup's entry is empty.
        /// </summary>
        private void AddSceneBundles(string scene)
        {
            if (alwaysRequiredAssetsBundles.ContainsKey(scene))
            {
                foreach (var bundle in alwaysRequiredAssetsBundles[scene])
                {
                    requiredBundles.Add(bundle);
                }
            }
        }
        /// <summary>
        /// Expands one scene into bundles, prewarm assets and sound banks by matching its name
        /// against a series of cases. Any name starting with Level_ counts as a battle level and
        /// also gets BattleScene's fixed bundles and battle content. The four popups listed first
        /// return before anything is added, so they contribute no sound banks and leave the initial
        /// counts unchanged.
        /// </summary>
        private void CreateRequiredBundleListAndPrewarmList(SceneInfo sceneInfo)
        {
            if (sceneInfo.scene == "ConfirmationPopup" ||
                sceneInfo.scene == "ErrorScenePopup" ||
                sceneInfo.scene == "LegalPopup" ||
                sceneInfo.scene == "StoragePermissionScene")
            {
                return;
            }

            string scene = sceneInfo.scene;

            AddSceneBundles(scene);

            if (!string.IsNullOrEmpty(sceneInfo.sceneBundle))
            {
                requiredBundles.Add(sceneInfo.sceneBundle);
            }

            bool isBattleScene = scene.StartsWith("Level_");
            if (isBattleScene)
            {
                AddSceneBundles("BattleScene");
            }

            // compability loading of used gear / items in the top UI layer
            if (scene == "BattleScene" ||
                 scene == "MapScene" ||
                 scene == "PreBattlePopup" ||
                 scene == "BoardGameStoreScene" ||
                 scene == "AvatarMakerScene" ||
                 scene == "NewKidLvlUpPopup" ||
                 scene == "PhoneUIScene" ||
                 scene == "DeckBuilder" ||
                 scene == "OutfitPopup" ||
                 isBattleScene)
            {
                // Equipped gear is added for every listed scene, with UI assets included only in
                // AvatarMakerScene.
                var gear = ClientMetaGame.MetaPlayer.ActiveGear;
                foreach (var g in gear)
                {
                    this.AddGearAssets(g, scene == "AvatarMakerScene");
                }

                // AvatarMakerScene takes every avatar part so that any of them can be chosen;
                // other scenes take only the player's current customization.
                if (scene == "AvatarMakerScene")
                {
                    AddAvatarCustomization(HeroEquippableItemConfigs.AvatarParts, scene == "AvatarMakerScene");
                }
                else
                {
                    AddAvatarCustomization(ClientMetaGame.MetaPlayer.AvatarCustomization, scene == "AvatarMakerScene");
                }
            }

            if (scene == "PreBattlePopup" || scene == "LootScene")
            {
                // The level comes from LevelLoader.gameSettings. AddLootConfigForLevel adds only
                // the ui/loot bundle, and only if that level exists.
                AddLootConfigForLevel(LevelLoader.gameSettings.Level, true);
            }

            if (scene == "PreBattlePopup")
            {
                AddBossAssetsForPreBattleScreen(LevelLoader.gameSettings.Level);
            }

            if (scene == "BattleScene" || isBattleScene)
            {
                // Level_ scenes, and BattleScene while a ScrollBattleConfig instance exists, use
                // the level's requirements file. Otherwise the level config path runs, except for
                // TestLevel, which adds neither.
                if (isBattleScene || (SingletonMonoBehaviour<ScrollBattleConfig>.Instance != null))
                {
                    this.AddRequiredScrollBattleLevelBundles();
                }
                else if (LevelLoader.gameSettings.Level != "TestLevel")
                {
                    this.AddRequiredIngameBundlesAndSoundBanks();
                }

                // Extra cards are consumed here too, so cards set after the basic list was built
                // still join this load.
                AddAdditionalCards();
                this.AddHeroWeaponPowerCard();

                if (LevelLoader.gameSettings.Mode == GameMode.MultiPlayer ||
                    LevelLoader.gameSettings.Mode == GameMode.LocalPvp)
                {
                    this.AddRequiredPVPBundles();
                }
                AddSoundBank("SoundBank_HeroPrefab");
            }

            if (scene == "OutfitPopup")
            {
                this.AddOutfitAssets();
                foreach (var card in ClientMetaGame.MetaPlayer.Deck)
                {
                    this.AddCardAssetsThumbnails(card.config);
                }
                this.AddToRequiredBundleListUsingAsset(GearCustomizer.UICustomizationMaterialAssetName);
                this.AddToRequiredBundleListUsingAsset(GearCustomizer.UICustomizationSelectionMaterialAssetName);
            }

            if (scene == "DeckBuilder")
            {
                // Deck cards get thumbnails as well, while the browser's cards get only their UI
                // and simplified images.
                foreach (var card in ClientMetaGame.MetaPlayer.Deck)
                {
                    this.AddCardAssetsUI(card.config, true);
                }
                foreach (var card in CardBrowser.GetRequiredAssets())
                {
                    this.AddCardAssetsUI(card.config);
                }
            }

            if (scene == "AsyncPVPScene")
            {
                var playerLeague = Singleton<AsyncPVPManager>.Instance.playerLeague.players;
                var opponentLeague = Singleton<AsyncPVPManager>.Instance.opponentLeague.players;
                var usedPlayers = playerLeague.Union(opponentLeague);
                foreach (var pvpPlayer in usedPlayers)
                {
                    foreach (var g in pvpPlayer.ActiveGear)
                    {
                        this.AddGearAssets(g, false);
                    }
                }
            }

            if (scene == "CardPackPopupScene")
            {
                // Precondition: param holds a CardPackPopup.InitData. The direct cast throws if it
                // holds anything else.
                var initData = (CardPackPopup.InitData)sceneInfo.param;
                foreach (var name in initData.product.GetRequiredAssets())
                {
                    this.AddToRequiredBundleListUsingAsset(name);
                }
            }

            // The type test skips any other param type.
            if (scene == "SimpleCardPopup" && sceneInfo.param is SimpleCardPopup.InitData)
            {
                var initData = (SimpleCardPopup.InitData)sceneInfo.param;

                this.AddCardAssets(initData.card.config, true);
            }

            // Sounds might be loaded from various main flow places, thus SingletonScriptableObject<SceneSoundBanks>.Instance.SceneBanks
            var soundBanks = new List<string>();
            // The shared fadeout set is passed in together with popupLoader. The returned banks
            // join both the load queue and requiredSoundBanks.
            if (SingletonScriptableObject<SceneSoundBanks>.Instance.RequiredSounds(scene, this.popupLoader, out soundBanks, requiredSoundBanksFadeout))
            {
                foreach (var soundBank in soundBanks)
                {
                    this.AddSoundBank(soundBank);
                }
            }

            // The totals are refreshed after each scene, so progress covers what every scene
            // added.
            this.initialSoundBankInitListSize = this.soundBankInitList.Count;
            this.initialPrewarmListCount = this.prewarmList.Count;
        }

        /// <summary>
        /// Throws for an unknown level. The boss is the Boss card id of the level's last stage, and
        /// that card's high-res in-game character asset is queued. Last() throws if the level has
        /// no stages.
        /// </summary>
        private void AddBossAssetsForPreBattleScreen(String level)
        {
            LevelConfig leveldata = LevelConfigs.GetLevel(level);

            if (leveldata == null)
            {
                throw new ArgumentException("Level not found: " + level);
            }

            // take the last boss from the last stage.Boss
            LevelStage lastStage = leveldata.Stages.Last();
            int card = lastStage.Boss;
            CardConfig cardConfig = CardConfigs.GetCardById(card);
            this.AddToRequiredBundleListUsingAsset(cardConfig.CharacterConfig.HighResIngame);
        }

        /// <summary>
        /// The level is used only for the existence check, since the loot UI bundle is the same for
        /// every level. A missing level logs an error and adds nothing.
        /// </summary>
        private void AddLootConfigForLevel(string level, bool allItemAssets)
        {
            LevelConfig leveldata = LevelConfigs.GetLevel(level);
            if (leveldata == null)
            {
                Debug.LogError("Level not found: " + level);
                return;
            }

            this.AddToRequiredBundleList("ui/loot");
        }

        /// <summary>
        /// Queues the in-game and UI assets of every gear item, not only the equipped ones.
        /// </summary>
        private void AddOutfitAssets()
        {
            var outfitConfigs = HeroEquippableItemConfigs.Gear;
            foreach (var i in outfitConfigs)
            {
                this.AddGearAssets(i, true);
            }
        }

        private void AddAvatarCustomization(IEnumerable<AvatarPieceConfig> list, bool alsoUI)
        {
            foreach (var item in list)
            {
                this.AddGearAssets(item, alsoUI);
            }
        }

        /// <summary>
        /// UI assets (AssetId) are added only when alsoUI is set, and in-game assets (ingameId)
        /// always; null or empty ids are skipped. GearCustomizer supplies further asset names.
        /// </summary>
        private void AddGearAssets(HeroEquippableItemConfig gear, bool alsoUI)
        {
            // for UI
            if (alsoUI && gear.AssetId != null && gear.AssetId.Length > 0)
            {
                this.AddToRequiredBundleListUsingAsset(gear.AssetId);
            }
            // for ingame
            if (gear.ingameId != null && gear.ingameId.Length > 0)
            {
                this.AddToRequiredBundleListUsingAsset(gear.ingameId);
            }

            // for customized gear. We do not have references to e.g. default ingame assets bundle(ids) but they are included based on the AssetName tag
            foreach (var name in GearCustomizer.GetRequiredAssetsForCustomizedGear(gear, alsoUI))
            {
                this.AddToRequiredBundleListUsingAsset(name);
            }
        }

        /// <summary>
        /// Adds the player's deck, then the cards and banks listed in the level's
        /// LevelName_Requirements JSON text asset. A missing asset leaves requirements null, which
        /// LoadLevelRequirements logs as an error.
        /// </summary>
        private void AddRequiredScrollBattleLevelBundles()
        {
            this.AddCardList(ClientMetaGame.MetaPlayer.Deck);

            // read the level requirements
            var requirementsAsset = AssetManagement.Instance.AssetCache.GetAsset<TextAsset>(LevelLoader.LevelName + "_Requirements");
            LevelRequirements requirements = null;
            if (requirementsAsset != null)
            {
                requirements = JsonUtility.FromJson<LevelRequirements>(requirementsAsset.text);
            }

            LoadLevelRequirements(requirements);
        }

        /// <summary>
        /// requiredCards are added as needed cards, including their sound banks. requiredCardsInfo
        /// entries pass their boss flag and skip sound banks when notRequired is set. Unknown card
        /// ids are skipped without a log.
        /// </summary>
        private void LoadLevelRequirements(LevelRequirements requirements)
        {
            if (requirements != null)
            {
                if (requirements.requiredCards != null)
                {
                    foreach (int card in requirements.requiredCards)
                    {
                        var cardConfig = CardConfigs.GetCardById(card);
                        if (cardConfig != null)
                        {
                            this.AddCardAssets(cardConfig, true);
                        }
                    }
                }

                if (requirements.requiredCardsInfo != null )
                {
                    foreach (var cardInfo in requirements.requiredCardsInfo)
                    {
                        var cardConfig = CardConfigs.GetCardById(cardInfo.cardId);
                        if (cardConfig != null)
                        {
                            this.AddCardAssets(cardConfig, true, cardInfo.isBoss, !cardInfo.notRequired);
                        }
                    }
                }

                foreach (var soundNameAndBank in requirements.requiredSoundBanks)
                {
                    this.AddSoundBank(soundNameAndBank.soundBankName);
                }
            }
            else
            {
                UnityEngine.Debug.LogError("Missing requirements for level " + LevelLoader.LevelName);
            }
        }

        /// <summary>
        /// When a backgrounds bundle exists for this name, the environment is treated as an
        /// additive scene, so LoadSceneRequirements adds its bundle plus any fixed bundles, sound
        /// banks and extras under that name. Without one, the environment name is looked up as a
        /// plain asset.
        /// </summary>
        private void AddBattleBackground(string background)
        {
            string bundle = GetSceneBundle(background, "backgrounds");
            if (!string.IsNullOrEmpty(bundle))
            {
                var scene = new SceneInfo { scene = background, sceneBundle = bundle, additive = true };
                this.LoadSceneRequirements(scene);
            }
            else
            {
                this.AddToRequiredBundleListUsingAsset(background);
            }
        }

        /// <summary>
        /// Null cards map to null configs, so AddCardConfigList logs each missing card instead of
        /// throwing.
        /// </summary>
        private void AddCardList(IEnumerable<Card> list)
        {
            this.AddCardConfigList(list.Select(card =>
                {
                    if (card == null)
                    {
                        return null;
                    } 
                    else 
                    {
                        return card.config;
                    }
                }));
        }

        private void AddCardConfigList(IEnumerable<CardConfig> list)
        {
            foreach (var card in list)
            {
                if (card != null)
                {
                    this.AddCardAssets(card, true);
                }
                else
                {
                    UnityEngine.Debug.LogError("Required card missing");
                }
            }
        }

        /// <summary>
        /// Clears the static set after use; this is the same set object that was given to
        /// SetAdditionalCards.
        /// </summary>
        private void AddAdditionalCards()
        {
            foreach (var cardId in additionalCards)
            {
                AddCardAssets(CardConfigs.GetCardById(cardId), alsoUI: true);
            }

            additionalCards.Clear();
        }

        /// <summary>
        /// Adds the card behind the player's hero weapon power, if there is one, fetched again by
        /// its id.
        /// </summary>
        private void AddHeroWeaponPowerCard()
        {
            var heroWeaponPowerCard = ClientMetaGame.MetaPlayer.GetHeroWeaponPowerCard();
            if (heroWeaponPowerCard != null)
            {
                this.AddCardAssets(CardConfigs.GetCardById(heroWeaponPowerCard.config.Id), alsoUI: true);
            }
        }

        private void AddRequiredPVPBundles()
        {
            // assets that are required in post battle PVP scene if we are part of such battle
            this.AddToRequiredBundleListUsingAsset("CrateSoapboxPF");
        }

        /// <summary>
        /// Throws for an unknown level. Outside AsyncPVP it adds the player's deck and the cards of
        /// each stage's MetaPlayer; in AsyncPVP it adds both decks from AsyncPVPManager. The level
        /// environment is always added as a background.
        /// </summary>
        private void AddRequiredIngameBundlesAndSoundBanks()
        {
            // scenario assets needed before the level can start
            LevelConfig leveldata = LevelConfigs.GetLevel(LevelLoader.gameSettings.Level);
            if (leveldata == null)
            {
                throw new ArgumentException("Level not found: " + LevelLoader.gameSettings.Level);
            }

            if (LevelLoader.gameSettings.Mode != GameMode.AsyncPVP)
            {
                this.AddCardList(ClientMetaGame.MetaPlayer.Deck);
                if (leveldata.Stages != null)
                {
                    foreach (var stage in leveldata.Stages)
                    {
                        this.AddCardList(stage.MetaPlayer.Cards);
                    }
                }
            }
            else
            {
                this.AddCardList(Singleton<AsyncPVPManager>.Instance.player.Deck);
                this.AddCardList(Singleton<AsyncPVPManager>.Instance.opponent.Deck);
            }

            this.AddBattleBackground(leveldata.environment);
        }

        /// <summary>
        /// Each NameKey is processed once per load, and the first call decides: a later call with
        /// different alsoUI, isBoss or required flags changes nothing. Battle assets are always
        /// added, sound banks only when required is true.
        /// </summary>
        private void AddCardAssets(CardConfig card, bool alsoUI, bool isBoss = false, bool required = true)
        {
            // note! card THUMBNAIL, if present, should to be packed with the 3D or 2D model bundle
            if (this.processedCardConfigs.Contains(card.NameKey))
            {
                return;
            }
            this.processedCardConfigs.Add(card.NameKey);

            if (alsoUI)
            {
                HashSet<string> requiredAssets = new HashSet<string>();
                card.GetAllRequiredUiAssets(requiredAssets);
                foreach (var asset in requiredAssets)
                {
                    this.AddToRequiredBundleListUsingAsset(asset);
                }
            }

            HashSet<string> requiredBattleAssets = new HashSet<string>();
            HashSet<string> requiredSoundBankAssets = new HashSet<string>();
            card.GetAllRequiredBattleAssets(requiredBattleAssets, requiredSoundBankAssets, isBoss);
            foreach (var asset in requiredBattleAssets)
            {
                this.AddToRequiredBundleListUsingAsset(asset);
            }

            if (required)
            {
                foreach (var soundbankAsset in requiredSoundBankAssets)
                {
                    this.soundBankInitList.Add(soundbankAsset);
                    requiredSoundBanks.Add(soundbankAsset);
                }  
            }
        }

        /// <summary>
        /// Empty names are ignored. A bank joins both the per-load queue and the static
        /// requiredSoundBanks, so UnloadUnneededSoundBanks keeps it until that set is next cleared.
        /// </summary>
        private void AddSoundBank(string soundBankName)
        {
            if (!string.IsNullOrEmpty(soundBankName))
            {
                this.soundBankInitList.Add(soundBankName);
                AssetBundleLoader.requiredSoundBanks.Add(soundBankName);
            }
        }

        /// <summary>
        /// Adds the card's UI prefab and simplified image, plus thumbnails only when asked.
        /// </summary>
        private void AddCardAssetsUI(CardConfig card, bool thumbnails = false)
        {
            this.AddToRequiredBundleListUsingAsset(card.CardUIId);
            this.AddToRequiredBundleListUsingAsset(card.ImageSimplified);
            if (thumbnails)
            {
                this.AddCardAssetsThumbnails(card);
            }
        }

        /// <summary>
        /// A null thumbnailName is logged. An empty one is passed on and ignored by
        /// AddToRequiredBundleListUsingAsset.
        /// </summary>
        private void AddCardAssetsThumbnails(CardConfig card)
        {
            if (card.thumbnailName != null)
            {
                this.AddToRequiredBundleListUsingAsset(card.thumbnailName);
            }
            else
            {
                UnityEngine.Debug.LogError("Card missing thumbnailName " + card + "");
            }
        }

        /// <summary>
        /// Names with no asset config are ignored without a log. Otherwise the asset's bundle
        /// becomes required and, by default, the asset is queued for prewarming once.
        /// </summary>
        private void AddToRequiredBundleListUsingAsset(string assetName, bool alsoPrewarmTheAsset = true)
        {
            if (!string.IsNullOrEmpty(assetName))
            {
                AssetConfig assetConfig = GameManagers.Instance.AssetConfigs.FindAssetConfig(assetName);
                if (assetConfig != null)
                {
                    this.AddToRequiredBundleList(assetConfig.Bundle);

                    if (alsoPrewarmTheAsset && !prewarmList.Contains(assetName))
                    {
                        prewarmList.Add(assetName);
                    }   
                }
            }
        }

        /// <summary>
        /// Registers bundles for a scene (the active scene by default) so that later loads of that
        /// scene keep them required; assets without a config or bundle are skipped. Entries stay
        /// until they are removed, until a non-additive Start clears the map, or until
        /// CheckMemoryLimitAfterPopupWasUnloaded drops a popup's entry.
        /// </summary>
        public static void AddToExtraRequiredBundleListUsingAsset(string[] neededAssets, string sceneName = null)
        {
            string sceneKey = sceneName != null ? sceneName : MenuManager.instance.GetActiveScene();
            
            HashSet<string> extraBundles = null;
            if (!extraRequiredBundles.TryGetValue(sceneKey, out extraBundles))
            {
                extraBundles = new HashSet<string>();
                extraRequiredBundles.Add(sceneKey, extraBundles);
            }

            for (int i = 0; i < neededAssets.Length; i++)
            {
                string assetName = neededAssets[i];
                if (!string.IsNullOrEmpty(assetName))
                {
                    AssetConfig assetConfig = GameManagers.Instance.AssetConfigs.FindAssetConfig(assetName);
                    if (assetConfig != null && !string.IsNullOrEmpty(assetConfig.Bundle))
                    {
                        extraBundles.Add(assetConfig.Bundle);
                    }
                }
            }
        }

        /// <summary>
        /// Removes one asset's bundle from the scene's extras, and does nothing if the scene has no
        /// entry. Entries are bundle names, so any other asset sharing that bundle loses it as
        /// well.
        /// </summary>
        public static void RemoveFromExtraRequiredBundleListUsingAsset(string assetName, string sceneName = null)
        {
            string sceneKey = sceneName != null ? sceneName : MenuManager.instance.GetActiveScene();
            HashSet<string> extraBundles = null;
            if (extraRequiredBundles.TryGetValue(sceneKey, out extraBundles))
            {
                if(!string.IsNullOrEmpty(assetName))
                {
                    AssetConfig assetConfig = GameManagers.Instance.AssetConfigs.FindAssetConfig(assetName);
                    if (assetConfig != null && !string.IsNullOrEmpty(assetConfig.Bundle))
                    {
                        extraBundles.Remove(assetConfig.Bundle);
                    }
                }
            }
        }

        /// <summary>
        /// Null or empty names and names already present are skipped.
        /// </summary>
        private void AddToRequiredBundleList(string bundleName)
        {
            if (requiredBundles.Contains(bundleName))
            { // note! doesn't enforce the type
                return;
            }

            if (string.IsNullOrEmpty(bundleName))
            {
                return;
            }

            requiredBundles.Add(bundleName);
            return;
        }

        /// <summary>
        /// A class, so when ProceedToNextLevel assigns loadOperation through a local variable, the
        /// entry in scenes is updated.
        /// </summary>
        public class SceneInfo
        {
            public bool additive;
            public string scene;
            public string sceneBundle;
            public object param;
            public AsyncOperation loadOperation;
        }

        /// <summary>
        /// Update steps these values with stage + 1, so the declared order is the pipeline order.
        /// Idle, DownloadRequiredBundles and Init are left only through explicit EnterStage calls.
        /// </summary>
        private enum Stage
        {
            Idle = 0,
            DownloadRequiredBundles,
            Init,
            LoadBundlesAndPrewarm,
            EnterScene,
            LoadSceneAsync,
            Done,
        };
        #endregion
    }
}
