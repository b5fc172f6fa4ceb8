/*
 * Unity component that, every 60th frame, writes the loaded asset bundle count and the asset cache
 * size into a UI Text. It also offers two inspector context-menu actions for unloading bundles and
 * forcing memory cleanup.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace PrivoTro.DragonFire
{
    public class AssetDiagnostics : MonoBehaviour
    {
        public Text text;

        #region Unity functions
        void Update()
        {
            if (Time.frameCount % 60 == 0)
            {
                var t = string.Empty;
                t += "Loaded Asset Bundle Count: " + AssetManagement.Instance.AssetBundleManager.loadedAssetBundleCount + "\n";
                t += "Asset Cache Size: " + AssetManagement.Instance.AssetCache.loadedAssetCount + "\n";
                this.text.text = t;
            }
        }
        #endregion

        /// <summary>
        /// Calls UnloadOldestBundle with the current fixed time over and over until it returns
        /// false.
        /// </summary>
        [ContextMenu("Unload")]
        public void OnUnloadOldestBundleButtonPressed()
        {
            while (AssetManagement.Instance.AssetBundleManager.UnloadOldestBundle(Time.fixedTime)) ;
        }

        [ContextMenu("Garbage")]
        public void CleanGarbageCollector()
        {
            // Runs a managed collection first, then asks Unity to unload assets that are no longer
            // referenced.
            GC.Collect();
            Resources.UnloadUnusedAssets();
        }
    }
}
