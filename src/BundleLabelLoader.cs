/*
 * Fetches, for each download label, a JSON list of bundles with their sizes, either from the asset
 * server or from a Resources text asset. Each list is stored in a dictionary keyed by label.
 * GetBundleLabelsWithSizes starts a single coroutine on its first call and returns that same
 * dictionary at once, so callers see it fill as labels finish. The labels load one after another.
 * A failed server fetch sets the response marker to "ERROR", which failedToLoadLabels reports.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using PrivoTro.DragonFire;
using AssetBundleTrackingList = PrivoTro.DragonFire.AssetBundleTrackingList;

namespace PrivoTro.DragonFire
{
public class BundleLabelLoader : MonoBehaviour
{
    public static BundleLabelLoader instance;
    private string wwwResponseData = null;
    private bool downloadStarted = false;
    
    private Dictionary<AssetBundleManager.BundleDownload, List<AssetBundleTrackingList.BundleDescription>> labeledBundlesWithSizes = new Dictionary<AssetBundleManager.BundleDownload, List<AssetBundleTrackingList.BundleDescription>>();

    public void Awake()
    {
        instance = this;
    }

    public bool failedToLoadLabels
    {
        // A missing local list only logs an error and leaves this false; only a failed server
        // fetch makes it true.
        get { return this.downloadStarted && this.wwwResponseData == "ERROR"; }
    }

    public Dictionary<AssetBundleManager.BundleDownload, List<AssetBundleTrackingList.BundleDescription>> GetBundleLabelsWithSizes(AssetBundleManager.BundleDownload[] labels)
    {
        // Later calls return the dictionary without starting another load, even when they pass
        // different labels.
        if (!this.downloadStarted)
        {
            this.downloadStarted = true;
            StartCoroutine(this.LoadBundleLabelsWithSizes(labels));
        }
        return this.labeledBundlesWithSizes;
    }

    public IEnumerator LoadBundleLabelsWithSizes(AssetBundleManager.BundleDownload[] labels)
    {
        foreach (AssetBundleManager.BundleDownload label in labels)
        {
            // Yielding the nested enumerator makes the coroutine wait until this label has loaded
            // before it starts the next one.
            yield return this.LoadBundleLabels(label.ToString());
        }
    }

    public IEnumerator LoadBundleLabels(string label)
    {
        if(AssetBundleManager.useServer)
        {
            // For example, the AllAssetBundles label requests the server path followed by
            // "/AllAssetBundles_", the platform folder and ".json".
            string serverPath = AssetUtils.GetServerPath() + "/" + label + "_" + AssetUtils.GetActivePlatformFolderForAssetBundles() + ".json";
            
            if(!AutoBuilderVersion.IsDistributionBuild)
            {
                string token = AssetUtils.GetToken();
                string timeStamp = AssetUtils.GetTimeStamp();
                // Outside distribution builds, the TOKEN and TIMESTAMP placeholders in the path
                // are replaced with values from AssetUtils.
                serverPath = serverPath.Replace("TOKEN", token).Replace("TIMESTAMP", timeStamp);
            }
    	    WWW www = new WWW(serverPath);

    	    yield return www;

            // A body containing "404 Not Found" counts as a failure even when the request reports
            // no error; the labels after this one still load.
            if (!string.IsNullOrEmpty(www.error) || www.text.Contains("404 Not Found"))
            {
                Debug.LogWarning("Failed to load asset bundle labels: " + label + " error: " + www.error);
                this.wwwResponseData = "ERROR";
                yield break;
            }

            parseJSONResponseWithSize(www.text);
            Debug.Log("Bundle labels: " + label + " loaded from server: " + serverPath + "_" + AssetUtils.GetActivePlatformFolderForAssetBundles() + ".json");
            yield break;
        }
        else
        {
            string downloadListFile = label + "_" + AssetUtils.GetActivePlatformFolderForAssetBundles();
            
            TextAsset labelsJSON = Resources.Load<TextAsset>(downloadListFile);
            if(labelsJSON != null)
            {
                parseJSONResponseWithSize(labelsJSON.text);
            }
            else
            {
                Debug.LogError("Could not find bundle download list: " + downloadListFile);
            }
        }
    }

    private void parseJSONResponseWithSize(string json)
    {
        AssetBundleTrackingList.BundleList list = JsonUtility.FromJson<AssetBundleTrackingList.BundleList>(json);
        var label = AssetBundleManager.BundleDownload.AllAssetBundles; // all assets
        
        try
        {
            // The label used as the key comes from inside the JSON, not from the request. A
            // missing or unknown name is logged and falls back to AllAssetBundles.
            label = (AssetBundleManager.BundleDownload)Enum.Parse(typeof(AssetBundleManager.BundleDownload), list.Assets.Label);
        }
        catch (ArgumentException)
        {
            Debug.LogError("the given json contains an invalid label. Must be mappable to BundleDownload enum");
        }
        
        // Dictionary.Add throws if two lists resolve to the same label, for example two files that
        // both fall back to AllAssetBundles.
        this.labeledBundlesWithSizes.Add(label, list.Assets.AssetBundles);
    }
}
}
