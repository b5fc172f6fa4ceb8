using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

namespace PrivoTro.DragonFire
{
    /// <summary>
    /// Takes assets out of the loaded asset bundles by their asset list names and keeps them, so
    /// each asset leaves its bundle once. Lives on the AssetManagement object next to the
    /// AssetBundleManager that loads the bundles.
    /// </summary>
    public class AssetCache : MonoBehaviour
    {
        /// <summary>
        /// Everything taken from one asset: one object per type asked for, or the parts asked for
        /// of a parent asset.
        /// </summary>
        public class CachedAsset
        {
            public string bundle;
            public List<Object> objects = new List<Object>();
        }

        /// <summary>
        /// Keyed by asset name (the parent's name for parts of a parent asset), ignoring case.
        /// </summary>
        public readonly Dictionary<string, CachedAsset> cache = new Dictionary<string, CachedAsset>(StringComparer.OrdinalIgnoreCase);

        // Bundles whose assets the game reads all along (the configs and texts); they are never
        // unloaded and always downloaded.
        private static readonly string[] residentBundles = { "config", "localization" };

        private readonly List<KeyValuePair<AssetConfig, AssetBundleLoadAssetOperation>> loads = new List<KeyValuePair<AssetConfig, AssetBundleLoadAssetOperation>>();
        private readonly List<CustomYieldInstruction> preparations = new List<CustomYieldInstruction>();

        private AssetBundleManager bundleMan { get { return AssetManagement.Instance.AssetBundleManager; } }

        public int loadedAssetCount
        {
            get { return cache.Count; }
        }

        /// <summary>
        /// True while bundles prepared here are still loading or assets asked for with
        /// LoadAssetAsync have not arrived.
        /// </summary>
        public bool isLoading
        {
            get { return loads.Count > 0 || preparations.Any(preparation => preparation.keepWaiting); }
        }

        public static bool CanUnload(string assetBundleName)
        {
            return !residentBundles.Any(name => assetBundleName.Contains(name));
        }

        /// <summary>
        /// The bundle's full asset path whose file name, with or without its extension, is the
        /// asset name ("soundbank_x.bnk.bytes" for "SoundBank_X.bnk"); null when none is.
        /// </summary>
        public static string GetFullPathForAssetInBundle(AssetBundle bundle, string assetName)
        {
            foreach (string path in bundle.GetAllAssetNames())
            {
                if (Path.GetFileName(path).Equals(assetName, StringComparison.OrdinalIgnoreCase) ||
                    Path.GetFileNameWithoutExtension(path).Equals(assetName, StringComparison.OrdinalIgnoreCase))
                {
                    return path;
                }
            }
            return null;
        }

        /// <summary>
        /// Looks the asset up in the asset list. A name missing from the list, an unloaded bundle
        /// or a missing asset give null, logged as an error unless silent.
        /// </summary>
        public T GetAsset<T>(string assetName, bool silent = false) where T : Object
        {
            AssetConfig config = FindConfig(assetName);
            if (config == null)
            {
                if (!silent)
                {
                    Debug.LogError("Asset " + assetName + " is not found from the asset list");
                }
                return null;
            }
            return Find<T>(config.Bundle, config.Name, config.ParentAsset, silent, true);
        }

        public T GetAsset<T>(string bundleName, string assetName, string parentAsset = null) where T : Object
        {
            return Find<T>(bundleName, assetName, parentAsset, false, true);
        }

        public T GetAssetWithoutAddingToCache<T>(string bundleName, string assetName) where T : Object
        {
            return Find<T>(bundleName, assetName, null, false, false);
        }

        public bool IsAssetLoaded(string assetName)
        {
            CachedAsset entry;
            return cache.TryGetValue(assetName, out entry) && entry.objects.Any(obj => obj != null);
        }

        /// <summary>
        /// Drops the asset from the cache and from the bundles the scene asked to keep. Returns
        /// the object the cache held, or null when it held none from that bundle.
        /// </summary>
        public Object RemoveAsset(string bundleName, string assetName, string sceneName)
        {
            if (sceneName != null)
            {
                AssetBundleLoader.RemoveFromExtraRequiredBundleListUsingAsset(assetName, sceneName);
            }

            CachedAsset entry;
            if (!cache.TryGetValue(assetName, out entry) || !IsFromBundle(entry, bundleName))
            {
                return null;
            }
            cache.Remove(assetName);
            return entry.objects.FirstOrDefault(obj => obj != null);
        }

        /// <summary>
        /// Drops every asset taken from the bundle; with destroyObjects the objects still alive are
        /// destroyed as well.
        /// </summary>
        public void RemoveAssets(string assetBundleName, bool destroyObjects)
        {
            foreach (var pair in cache.Where(pair => IsFromBundle(pair.Value, assetBundleName)).ToList())
            {
                cache.Remove(pair.Key);
                if (destroyObjects)
                {
                    foreach (Object obj in pair.Value.objects.Where(obj => obj != null))
                    {
                        Destroy(obj);
                    }
                }
            }
        }

        /// <summary>
        /// Drops the assets of bundles that are neither required nor resident. True when any was
        /// dropped.
        /// </summary>
        public bool UnloadNotNeededAssets(HashSet<string> requiredBundles)
        {
            var unneeded = cache.Where(pair => CanUnload(pair.Value.bundle) && !requiredBundles.Contains(pair.Value.bundle) &&
                !requiredBundles.Contains(bundleMan.RemapVariantName(pair.Value.bundle))).Select(pair => pair.Key).ToList();
            foreach (string key in unneeded)
            {
                cache.Remove(key);
            }
            return unneeded.Count > 0;
        }

        /// <summary>
        /// Starts loading the bundles of the listed assets (names missing from the asset list or
        /// the manifest are skipped) and waits until each is loaded with its dependencies. A scene
        /// name keeps those bundles required while that scene is loaded.
        /// </summary>
        public CustomYieldInstruction PrepareBundlesForAssets(string[] assetNames, string sceneName = null)
        {
            if (sceneName != null)
            {
                AssetBundleLoader.AddToExtraRequiredBundleListUsingAsset(assetNames, sceneName);
            }

            var bundles = new List<string>();
            foreach (string assetName in assetNames)
            {
                AssetConfig config = FindConfig(assetName);
                if (config == null)
                {
                    Debug.LogWarning("Asset " + assetName + " is not found from the asset list");
                }
                else if (!bundleMan.ManifestContains(config.Bundle))
                {
                    Debug.LogError("The asset bundle " + config.Bundle + " of " + assetName + " does not exist!");
                }
                else if (!bundles.Contains(config.Bundle))
                {
                    bundles.Add(config.Bundle);
                    bundleMan.LoadAssetBundle(config.Bundle);
                }
            }

            var preparation = new WaitUntil(() => bundles.All(bundle => bundleMan.IsAssetBundleLoaded(bundle, true)));
            preparations.Add(preparation);
            return preparation;
        }

        /// <summary>
        /// Loads the asset once its bundle is loaded and caches it. Each arrival, a cached one
        /// included, is broadcast as "AssetLoadingFinished". A name missing from the asset list or
        /// the manifest gives an operation that is done without an object.
        /// </summary>
        public AssetBundleLoadAssetOperation LoadAssetAsync(string assetName, string sceneName = null)
        {
            AssetConfig config = FindConfig(assetName);
            if (config == null)
            {
                Debug.LogWarning("Asset " + assetName + " is not found from the asset list");
                return new AssetBundleLoadAssetOperationSimulation(null, null);
            }

            if (sceneName != null)
            {
                AssetBundleLoader.AddToExtraRequiredBundleListUsingAsset(new[] { assetName }, sceneName);
            }

            Object cached = FindCached<Object>(config.Name, config.ParentAsset);
            if (cached != null)
            {
                Messenger<AssetLoadedMessage>.Broadcast("AssetLoadingFinished", new AssetLoadedMessage(config.Bundle, cached));
                return new AssetBundleLoadAssetOperationSimulation(cached, config.Bundle);
            }

            if (!bundleMan.ManifestContains(config.Bundle))
            {
                Debug.LogError("The asset bundle " + config.Bundle + " of " + assetName + " does not exist!");
                return new AssetBundleLoadAssetOperationSimulation(null, config.Bundle);
            }

            AssetBundleLoadAssetOperation operation = bundleMan.LoadAssetAsync(config.Bundle, config.Name, typeof(Object));
            loads.Add(new KeyValuePair<AssetConfig, AssetBundleLoadAssetOperation>(config, operation));
            return operation;
        }

        private void Update()
        {
            preparations.RemoveAll(preparation => !preparation.keepWaiting);

            var finished = loads.Where(load => load.Value.IsDone()).ToList();
            loads.RemoveAll(load => finished.Contains(load));

            foreach (var load in finished)
            {
                AssetConfig config = load.Key;
                Object obj = load.Value.GetObject();
                if (obj == null)
                {
                    Debug.LogWarning("Failed to load asset " + config.Name + " from " + config.Bundle);
                    continue;
                }
                Add(config.ParentAsset ?? config.Name, config.Bundle, obj);
                Messenger<AssetLoadedMessage>.Broadcast("AssetLoadingFinished", new AssetLoadedMessage(config.Bundle, obj));
            }
        }

        private static AssetConfig FindConfig(string assetName)
        {
            if (string.IsNullOrEmpty(assetName))
            {
                return null;
            }
            return OnDemandSingletonMonoBehaviour<GameManagers>.Instance.AssetConfigs.FindAssetConfig(assetName);
        }

        private T Find<T>(string bundleName, string assetName, string parentAsset, bool silent, bool addToCache) where T : Object
        {
            T asset = FindCached<T>(assetName, parentAsset);
            if (asset != null)
            {
                return asset;
            }

            AssetBundle bundle = bundleMan.GetLoadedAssetBundle(bundleName);
            if (bundle == null)
            {
                if (!silent)
                {
                    Debug.LogError("Asset " + assetName + " requested while its bundle " + bundleName + " is not loaded");
                }
                return null;
            }

            string path = typeof(T) == typeof(TextAsset) ? GetFullPathForAssetInBundle(bundle, assetName) ?? assetName : assetName;
            asset = bundle.LoadAssetAsync(path, typeof(T)).asset as T;
            if (asset == null)
            {
                if (!silent)
                {
                    Debug.LogError("Asset " + assetName + " of type " + typeof(T).Name + " is not found from the bundle " + bundleName);
                }
                return null;
            }

            if (addToCache)
            {
                Add(parentAsset ?? assetName, bundleName, asset);
            }
            return asset;
        }

        /// <summary>
        /// A part of a parent asset is picked by its name; an asset by its type alone.
        /// </summary>
        private T FindCached<T>(string assetName, string parentAsset) where T : Object
        {
            CachedAsset entry;
            if (!cache.TryGetValue(parentAsset ?? assetName, out entry))
            {
                return null;
            }
            return entry.objects.OfType<T>().FirstOrDefault(obj =>
                (Object)obj != null && (parentAsset == null || obj.name.Equals(assetName, StringComparison.OrdinalIgnoreCase)));
        }

        private void Add(string key, string bundleName, Object obj)
        {
            CachedAsset entry;
            if (!cache.TryGetValue(key, out entry))
            {
                entry = new CachedAsset { bundle = bundleName };
                cache[key] = entry;
            }
            entry.objects.RemoveAll(cached => cached == null);
            if (!entry.objects.Contains(obj))
            {
                entry.objects.Add(obj);
            }
        }

        private bool IsFromBundle(CachedAsset entry, string bundleName)
        {
            return string.Equals(entry.bundle, bundleName, StringComparison.OrdinalIgnoreCase) ||
                string.Equals(bundleMan.RemapVariantName(entry.bundle), bundleName, StringComparison.OrdinalIgnoreCase);
        }
    }
}
