using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

namespace PrivoTro.DragonFire
{
    using UnityEngine;

    /// <summary>
    /// Update returns true while the owner should keep ticking the operation, and false once it can
    /// be dropped. Coroutines yielding it wait until IsDone.
    /// </summary>
    public abstract class LoadOperation : CustomYieldInstruction
    {
        public abstract bool Update();
        public abstract bool IsDone();

        public override bool keepWaiting
        {
            get { return !IsDone(); }
        }
    }

    public abstract class AssetBundleLoadOperation : LoadOperation
    {
        public AssetBundleLoadOperation(string bundleName)
        {
            BundleName = bundleName;
            Canceled = false;
        }

        public string BundleName { get; private set; }
        public bool Canceled { get; private set; }

        public void Cancel()
        {
            Canceled = true;
        }

        public override bool keepWaiting
        {
            get { return !IsDone(); }
        }
    }

    /// <summary>
    /// Done at once and dropped on its first tick.
    /// </summary>
    public class AssetBundleLoadLevelSimulationOperation : AssetBundleLoadOperation
    {
        public AssetBundleLoadLevelSimulationOperation(string bundleName)
            : base(bundleName)
        {
        }

        public override bool Update()
        {
            return false;
        }

        public override bool IsDone()
        {
            return true;
        }
    }

    public class AssetBundleLoadLevelOperation : AssetBundleLoadOperation
    {
        protected string levelName;
        protected bool additive;
        protected string downloadingError;
        protected AsyncOperation request;

        public AssetBundleLoadLevelOperation(string assetbundleName, string levelName, bool additive)
            : base(assetbundleName)
        {
            this.levelName = levelName;
            this.additive = additive;
        }

        /// <summary>
        /// Polls until the bundle is loaded, then starts the scene load once. After that it returns
        /// false and leaves the list, and completion is followed only through IsDone.
        /// </summary>
        public override bool Update()
        {
            if (request != null)
                return false;

            var bundle = OnDemandSingletonMonoBehaviour<AssetManagement>.Instance.AssetBundleManager.GetLoadedAssetBundle(BundleName, out downloadingError);
            if (bundle != null)
            {
                request = SceneManager.LoadSceneAsync(levelName, additive ? LoadSceneMode.Additive : LoadSceneMode.Single);
                return false;
            }
            else
            {
                return true;
            }
        }

        public override bool IsDone()
        {
            // A lookup error before the scene load starts counts as done.
            if (request == null && downloadingError != null)
            {
                Debug.LogError(downloadingError);
                return true;
            }

            return request != null && request.isDone;
        }
    }

    public abstract class AssetBundleLoadAssetOperation : AssetBundleLoadOperation
    {
        public AssetBundleLoadAssetOperation(string bundleName)
            : base(bundleName)
        {
        }

        public string AssetName { get; protected set; }

        public abstract Object GetObject();
        public abstract T GetAsset<T>() where T : Object;
    }

    public class AssetBundleLoadAssetOperationSimulation : AssetBundleLoadAssetOperation
    {
        private Object simulatedObject;

        public AssetBundleLoadAssetOperationSimulation(Object simulatedObject, string bundleName)
            : base(bundleName)
        {
            this.simulatedObject = simulatedObject;
        }

        public override Object GetObject()
        {
            return simulatedObject;
        }

        public override T GetAsset<T>()
        {
            return simulatedObject as T;
        }

        public override bool Update()
        {
            return false;
        }

        public override bool IsDone()
        {
            return true;
        }
    }

    /// <summary>
    /// Loads one asset once its bundle is available. TextAssets are resolved to a full path in the
    /// bundle when AssetCache finds one. Other types load by name with no type filter.
    /// </summary>
    public class AssetBundleLoadAssetOperationFull : AssetBundleLoadAssetOperation
    {
        protected string downloadingError;
        protected System.Type type;
        protected AssetBundleRequest request;


        public AssetBundleLoadAssetOperationFull(string bundleName, string assetName, System.Type type)
            : base(bundleName)
        {
            AssetName = assetName;
            this.type = type;
        }

        public override Object GetObject()
        {
            if (request != null && request.isDone)
            {
                Object obj = null;
                try
                {
                    obj = request.asset;
                }
                catch (System.Exception ex)
                {
                    Debug.LogError("Failed to get asset of " + AssetName + " of " + BundleName);
                    throw ex;
                }
                return obj;
            }

            return null;
        }

        public override T GetAsset<T>()
        {
            if (request != null && request.isDone)
            {
                return request.asset as T;
            }
            return null;
        }

        public override bool Update()
        {
            // Once started, cancelled or failed, the operation asks to be dropped.
            if (request != null)
                return false;

            if (Canceled)
            {
                return false;
            }

            if (downloadingError != null)
            {
                return false;
            }

            // The out parameter overwrites downloadingError on every poll.
            var assetBundle = OnDemandSingletonMonoBehaviour<AssetManagement>.Instance.AssetBundleManager.GetLoadedAssetBundle(BundleName, out downloadingError);

            if (assetBundle != null)
            {
                if (type == typeof(TextAsset))
                {
                    string fullPath = AssetCache.GetFullPathForAssetInBundle(assetBundle, AssetName);
                    if (fullPath != null)
                    {
                        request = assetBundle.LoadAssetAsync(fullPath, this.type);
                    }
                    else
                    {
                        request = assetBundle.LoadAssetAsync(AssetName, this.type);
                    }
                }

                else
                {
                    request = assetBundle.LoadAssetAsync(AssetName);
                }

                return false;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// Cancellation and a failed lookup both count as done, so waiters are released without an
        /// asset.
        /// </summary>
        public override bool IsDone()
        {
            if (request == null && downloadingError != null)
            {
                Debug.LogWarning(downloadingError);
                return true;
            }

            if (Canceled)
            {
                return true;
            }

            bool isDone = (request != null) && request.isDone;

            return isDone;
        }
    }

    /// <summary>
    /// Applies or reports the manifest exactly once. It returns true while waiting and false after
    /// handling the result.
    /// </summary>
    public class AssetBundleLoadManifestOperation : AssetBundleLoadAssetOperationFull
    {
        public AssetBundleLoadManifestOperation(string bundleName, string assetName, System.Type type)
            : base(bundleName, assetName, type)
        {
        }

        public override bool Update()
        {
            // Its return value is ignored; completion is decided by IsDone.
            base.Update();

            if (IsDone())
            {
                if (downloadingError != null)
                {
                    Debug.LogWarning("Manifest loading failed");
                    // BundleName goes where a URL is expected, so the message is prefixed with it
                    // as-is unless it parses as an absolute URI.
                    AssetBundleDownloader.SetDownloadingError(downloadingError, BundleName);
                    Messenger.Broadcast("AssetLoadingFailed");
                }
                else
                {
                    OnDemandSingletonMonoBehaviour<AssetManagement>.Instance.AssetBundleManager.OnManifestLoaded(GetAsset<AssetBundleManifest>());
                }
                return false;
            }

            return true;
        }
    }
}
