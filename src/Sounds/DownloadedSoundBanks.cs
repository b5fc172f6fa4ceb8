/*
 * Copies sound bank files out of asset bundles into a SoundBanks folder under the temporary cache
 * path, and keeps a JSON index of which files came from which bundle and bundle hash. CopyFiles
 * queues one copy job per text asset and records the pending file paths under the bundle hash.
 * Each SoundBankCopied message ticks one file off, and when none remain the bundle's index entry
 * is replaced and the serializable list is rebuilt. Writing the index is deferred to the
 * ASSET_BUNDLES_READY or MenuStateCameraSetup messages, or to Update after SaveJSONTimeOut, and
 * happens only when a copy has finished since the last write. DownloadRequired reads the index to
 * decide whether a bundle must be extracted again.
 */
using System.IO;
using System.Collections.Generic;
using PrivoTro.DragonFire.Sounds;
using System.Linq;
using UnityEngine;

namespace PrivoTro.DragonFire.Sounds
{
    public class DownloadedSoundBanks : OnDemandSingletonMonoBehaviour<DownloadedSoundBanks>
    {
        protected override bool DestroyOnLoad { get { return false; } }

        /// <summary>
        /// Ten hours in seconds (36000). Because lastSavedJSON starts at 0, Update first saves only
        /// after that much unscaled time has passed.
        /// </summary>
        public const float SaveJSONTimeOut = 3600.0f * 10.0f;
        private float lastSavedJSON;
        [System.Serializable]
        public class ListOfDownloadedSoundBanks //Poor mans JsonHelper that allows Dictionary to be serialized as there is no support out of the box to serialize them
        {
            /// <summary>
            /// A flattened form of the dictionary, because JsonUtility serializes lists but not
            /// dictionaries.
            /// </summary>
            public List<DownloadedSoundBank> list = new List<DownloadedSoundBank>();
        }
        [System.Serializable]
        public class DownloadedSoundBank
        {
            public string assetBundle;
            public string hash;
            public List<string> files = new List<string>();
        }
        /// <summary>
        /// Copy progress for one hash: files holds the paths still awaited and copiedFiles holds
        /// those reported done.
        /// </summary>
        struct CopyAction
        {
            public string bundleName;
            public List<string> copiedFiles;
            public HashSet<string> files;
        }
        static string temporaryCachePath;
        static Dictionary<string, DownloadedSoundBank> _downloadedSoundBanks;
        /// <summary>
        /// Keyed by the bundle hash string. An entry exists only while at least one file of that
        /// bundle is still awaited.
        /// </summary>
        private Dictionary<string, CopyAction> copyActions = new Dictionary<string, CopyAction>();

        public static string SoundsDownloadPath
        {
            get
            {
                return Path.Combine(temporaryCachePath, "SoundBanks");
            }
        }
        public static string SoundsDownloadFile
        {
            get
            {
                return Path.Combine(SoundsDownloadPath, "SoundBanks.json");

            }
        }
        /// <summary>
        /// Set when an index entry changes and cleared once the index has been written.
        /// </summary>
        bool downloaded;
        static readonly ListOfDownloadedSoundBanks listOfDownloadedSoundBanks = new ListOfDownloadedSoundBanks();
        static DownloadedSoundBanks()
        {
            // Captured once in the static constructor, which runs before any static member is
            // used.
            temporaryCachePath = Application.temporaryCachePath;
        }
        protected override void OnAwake()
        {
            base.OnAwake();
            Messenger.AddListener("ASSET_BUNDLES_READY", SaveDictionary);
            Messenger.AddListener("MenuStateCameraSetup", SaveDictionary);
            Messenger<string, string>.AddListener("SoundBankCopied", SoundbankCopied);
        }
        protected override void OnDestroy()
        {
            base.OnDestroy();
            Messenger.RemoveListener("ASSET_BUNDLES_READY", SaveDictionary);
            Messenger.RemoveListener("MenuStateCameraSetup", SaveDictionary);
            Messenger<string, string>.RemoveListener("SoundBankCopied", SoundbankCopied);
        }
        public static Dictionary<string, DownloadedSoundBank> downloadedSoundBanks
        {
            get
            {
                if (_downloadedSoundBanks == null)
                {
                    // The index is loaded lazily on first access. The folder is created first so
                    // that later copies and the index write have a target.
                    Directory.CreateDirectory(SoundsDownloadPath);
                    _downloadedSoundBanks = new Dictionary<string, DownloadedSoundBank>();
                    try
                    {
                        var str = File.ReadAllText(SoundsDownloadFile);
                        var result = JsonUtility.FromJson<ListOfDownloadedSoundBanks>(str);
                        if (result != null)
                        {
                            foreach (var r in result.list)
                            {
                                // If the file lists the same bundle name twice, the last entry
                                // wins.
                                _downloadedSoundBanks[r.assetBundle] = r;
                            }
                        }
                    }
                    catch (System.Exception e)
                    {
                        // A missing index file is the normal first-run case and stays silent. Any
                        // other failure is logged. Both cases leave an empty dictionary.
                        if (!(e is FileNotFoundException))
                        {
                            Debug.LogError("Failed to load downloaded soundbanks");
                            Debug.LogException(e);
                        }
                        _downloadedSoundBanks = new Dictionary<string, DownloadedSoundBank>();
                    }
                }
                return _downloadedSoundBanks;
            }
        }

        /// <summary>
        /// Extraction is needed when the bundle has no entry, its stored hash differs from hash, or
        /// any recorded file is gone from disk. Only a matching hash with every file present
        /// returns false.
        /// </summary>
        public bool DownloadRequired(string assetBundleName, Hash128 hash)
        {
            DownloadedSoundBank files = null;
            if (downloadedSoundBanks.TryGetValue(assetBundleName, out files))
            {
                if (files.hash != hash.ToString())
                    return true;
                foreach (var file in files.files)
                {
                    if (!File.Exists(file))
                        return true;
                }
                return false;
            }
            return true;
        }

        public bool CopyDone(Hash128 hash)
        {
            // True when no copy is pending for this hash. That includes a bundle whose CopyFiles
            // call found no text assets and so created no entry.
            return !copyActions.ContainsKey(hash.ToString());
        }
        public bool isWritingFile { get { return copyActions.Count > 0; } }

        public void CopyFiles(AssetBundle assetBundle, Hash128 hash)
        {
            {
                // hackish way of detecting files
                var files = assetBundle.LoadAllAssets<TextAsset>();
                foreach (var file in files)
                {
                    // Replace strips every occurrence of the suffix, so an asset named A.bytes is
                    // written as A in the download folder.
                    string fileName1 = file.name.Replace(SoundBankCacheController.soundbankSuffix, string.Empty);
                    var fileName = Path.Combine(SoundsDownloadPath, fileName1);
                    // CopyAction is a struct, so TryGetValue yields a copy. Its set and list are
                    // shared references, though, so adding to files updates the stored entry.
                    CopyAction copyAction;
                    if (!copyActions.TryGetValue(hash.ToString(), out copyAction))
                    {
                        copyAction.bundleName = assetBundle.name;
                        copyAction.copiedFiles = new List<string>();
                        copyAction.files = new HashSet<string>();
                        copyActions[hash.ToString()] = copyAction;
                    }
                    copyAction.files.Add(fileName);
                    // The copy runs as a queued job. Completion arrives later as a SoundBankCopied
                    // message carrying this hash string and fileName, which must match the path
                    // added to files.
                    OnDemandSingletonMonoBehaviour<JobManager>.Instance.QueueJob(new SoundBankCopyJob(file.bytes, hash.ToString(), fileName));
                }
            }
        }

        void SoundbankCopied(string hash, string file)
        {
            CopyAction copyAction;
            // Messages for hashes that are not being tracked are ignored.
            if (copyActions.TryGetValue(hash, out copyAction))
            {
                copyAction.files.Remove(file);
                copyAction.copiedFiles.Add(file);
                if (copyAction.files.Count == 0)
                {
                    DownloadedSoundBank downloadedSoundBank = null;
                    if (!downloadedSoundBanks.TryGetValue(copyAction.bundleName, out downloadedSoundBank))
                    {
                        downloadedSoundBank = new DownloadedSoundBank();
                        downloadedSoundBanks[copyAction.bundleName] = downloadedSoundBank;
                    }
                    downloadedSoundBank.assetBundle = copyAction.bundleName;
                    downloadedSoundBank.hash = hash.ToString();
                    // The entry's file list is replaced by exactly the files copied in this run.
                    downloadedSoundBank.files = copyAction.copiedFiles;

                    // The static list is rebuilt from the whole dictionary, so a save writes every
                    // known bundle, not just this one.
                    listOfDownloadedSoundBanks.list.Clear();
                    listOfDownloadedSoundBanks.list.AddRange(downloadedSoundBanks.Select(entry => entry.Value));

                    copyActions.Remove(hash);
                    downloaded = true;
                }
            }
        }

        void Update()
        {
            // This is the periodic save only; nothing is written while downloaded is false.
            if (downloaded && (lastSavedJSON + SaveJSONTimeOut) < Time.unscaledTime)
            {
                SaveDictionary();
            }
        }
        void SaveDictionary()
        {
            // The timer is reset even when there is nothing to write.
            this.lastSavedJSON = Time.unscaledTime; // periodically save the file in case of ask failures
            if (downloaded)
            {
                var str = JsonUtility.ToJson(listOfDownloadedSoundBanks);
                File.WriteAllText(SoundsDownloadFile, str);
                downloaded = false;
            }
        }
    }
}
