using System.Collections;
using FullSerializer;
using UnityEngine;

namespace PrivoTro.DragonFire
{
	/// <summary>
	/// Asks the asset server which version of this build's asset bundles is current. At startup
	/// that version is used for every asset path; on the map a newer one sends the player back to
	/// the loading screen to download it.
	/// </summary>
	public static class AssetBundleVersionCheck
	{
		private const string VersionFile = "bundleversion";
		private const string VersionPrefKey = "AssetBundleVersion";

		/// <summary>
		/// The version last read from the server, or -1 before a successful read.
		/// </summary>
		private static int serverVersion = -1;
		private static bool loading;

		/// <summary>
		/// At startup "AssetBundleVersionLoaded" follows, even when the server could not be read: the
		/// version stored by the last run is used then.
		/// </summary>
		public static void LoadAssetBundleVersion(bool startUp)
		{
			if (!AssetBundleManager.useServer)
			{
				if (startUp)
				{
					Messenger.Broadcast("AssetBundleVersionLoaded");
				}
				return;
			}
			if (loading && !startUp)
			{
				return;
			}
			loading = true;
			OnDemandSingletonMonoBehaviour<AssetManagement>.Instance.StartCoroutine(LoadVersion(startUp));
		}

		private static IEnumerator LoadVersion(bool startUp)
		{
			WWW www = new WWW(GetAddress());
			yield return www;
			loading = false;

			if (string.IsNullOrEmpty(www.error))
			{
				fsData data = fsJsonParser.Parse(www.text);
				if (data != null && data.IsDictionary)
				{
					serverVersion = JSONUtils.ParseInt("version", data.AsDictionary, serverVersion);
				}
			}
			else
			{
				Debug.LogWarning("Asset bundle version not loaded: " + www.error);
			}

			if (startUp)
			{
				OnlineConfiguration.assetBundleVersion = serverVersion >= 0 ? serverVersion : PlayerPrefs.GetInt(VersionPrefKey, 0);
				Messenger.Broadcast("AssetBundleVersionLoaded");
			}
		}

		public static void UpdateBundleVersion()
		{
			PlayerPrefs.SetInt(VersionPrefKey, OnlineConfiguration.assetBundleVersion);
			PlayerPrefs.Save();
		}

		/// <summary>
		/// Compares with the version of the last read, so a change found by a read started now is
		/// reported on a later call.
		/// </summary>
		public static void CheckAssetBundleVersionChange()
		{
			if (serverVersion >= 0 && serverVersion != OnlineConfiguration.assetBundleVersion)
			{
				UIUtils.ShowErrorPopup(ErrorScenePopup.GetAttentionConfig("DF_POPUP_NEW_GAME_DATA", false, "DF_SPLASH_OK", AssetUtils.ReturnToLoadingScreen));
			}
		}

		private static string GetAddress()
		{
			string url = AssetUtils.GetServerPathRoot() + "/" + VersionFile + "_" + AssetUtils.GetActivePlatformFolderForAssetBundles() + ".json";
			if (!AutoBuilderVersion.IsDistributionBuild)
			{
				url = url.Replace("TOKEN", AssetUtils.GetToken()).Replace("TIMESTAMP", AssetUtils.GetTimeStamp());
			}
			return url;
		}
	}
}
