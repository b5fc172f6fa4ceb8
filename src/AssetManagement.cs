/*
 * Singleton GameObject component that lazily owns the asset subsystems. Each property fetches its
 * component with GetOrAddComponent on first access and caches the reference. Callers therefore
 * share one CardAssets, AssetCache, QualityManager and AssetBundleManager, all living on this same
 * object.
 */
using UnityEngine;


using PrivoTro.DragonFire;

public class AssetManagement : OnDemandSingletonMonoBehaviour<AssetManagement>
{
    private AssetCache assetCache;
    private QualityManager qualityManager;
    private AssetBundleManager assetBundleManager;
    private CardAssets cardAssets;

    #region Unity functions

    protected override bool DestroyOnLoad { get { return false; } }

    #endregion

    public static bool HasInstance
    {
        get
        {
            return (AssetManagement.Instance != null);
        }
    }

    public CardAssets CardAssets
    {
        get
        {
            // The ??-assignment stores the component after the first lookup, so later reads skip
            // the component search and return the same instance.
            return cardAssets ?? (cardAssets = this.GetOrAddComponent<CardAssets>());
        }
    }

    public AssetCache AssetCache
    {
        get
        {
            return assetCache ?? (assetCache = this.GetOrAddComponent<AssetCache>());
        }
    }

    public QualityManager QualityManager
    {
        get
        {
            return qualityManager ?? (qualityManager = this.GetOrAddComponent<QualityManager>());
        }
    }

    public AssetBundleManager AssetBundleManager
    {
        get
        {
            return assetBundleManager ?? (assetBundleManager = this.GetOrAddComponent<AssetBundleManager>());
        }
    }

    /// <summary>
    /// Creates a GameObject named "AssetManagement", attaches this component to it and returns the
    /// object.
    /// </summary>
    private static GameObject CreateAssetManagementObject()
    {
        GameObject obj = new GameObject("AssetManagement");
        obj.AddComponent<AssetManagement>();
        return obj;
    }
}
