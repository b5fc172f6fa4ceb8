/*
 * Represents one asset load that waits until it is started, then until the bundle loader from the
 * asset cache finishes. AsynchronousLoader starts it, polls keepWaiting and calls OnLoad.
 */
using UnityEngine;

namespace PrivoTro.DragonFire
{
    public class AsynchronousLoadOperation : CustomYieldInstruction, IAsyncLoadOperation
    {
        public string[] neededAssets;

        public AsynchronousLoadOperation(string[] neededAssets)
        {
            this.neededAssets = neededAssets;
        }

        public CustomYieldInstruction assetsLoader { protected get; set; }

        public bool started
        {
            get { return assetsLoader != null; }
        }

        public override bool keepWaiting
        {
            // An unstarted operation reports waiting, so a coroutine yielding on it blocks until
            // Start runs.
            get { return started ? ((assetsLoader != null) ? assetsLoader.keepWaiting : false) : true; }
        }

        public virtual void Start()
        {
            // A repeated Start keeps the existing loader instead of preparing the bundles again.
            assetsLoader = assetsLoader ?? OnDemandSingletonMonoBehaviour<AssetManagement>.Instance.AssetCache.PrepareBundlesForAssets(neededAssets);
        }

        public virtual void OnLoad()
        {

        }

    }
}
