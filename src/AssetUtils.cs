/*
 * Static helpers for locating asset bundles and server content. They build a local base path per
 * platform and compose server URLs from the build stream and bundle versions. They also fetch a
 * server URL prefix in a coroutine, and make a hex timestamp and a SHA-1 hex token that are
 * substituted into news image URLs. One helper resets the session and returns to the loading
 * scene.
 */
using FullSerializer;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

namespace PrivoTro.DragonFire
{
    public static class AssetUtils
    {
        public const string AssetBundlesPath = "/AssetBundles/";

        public static string ServerAssetURL = "";

        /// <summary>
        /// Editor and standalone builds both use the working directory as a file URL, the web
        /// player uses the page's folder plus StreamingAssets, and mobile or console builds return
        /// streamingAssetsPath without a file scheme. Backslashes become forward slashes so the
        /// result works as a URL.
        /// </summary>
        public static string GetRelativePath()
        {
            if (Application.isEditor)
            {
                return "file://" + System.Environment.CurrentDirectory.Replace("\\", "/");
            }
            if (Application.isWebPlayer)
            {
                return System.IO.Path.GetDirectoryName(Application.absoluteURL).Replace("\\", "/") + "/StreamingAssets";
            }
            else if (Application.isMobilePlatform || Application.isConsolePlatform)
            {
                return Application.streamingAssetsPath.Replace("\\", "/");
            }
            else // For standalone player.
            {
                return "file://" + System.Environment.CurrentDirectory.Replace("\\", "/");
            }
        }

        /// <summary>
        /// Returns null on any platform not listed in GetPlatformFolderForAssetBundles, including
        /// the editor.
        /// </summary>
        internal static string GetActivePlatformFolderForAssetBundles()
        {
            return GetPlatformFolderForAssetBundles(Application.platform);
        }

        /// <summary>
        /// Resets the online session, broadcasts ReturnToLoadingScreen to listeners, resets
        /// start-up state and then loads the loading scene, in that order.
        /// </summary>
        public static void ReturnToLoadingScreen(ErrorScenePopup popup)
        {
            OnDemandSingletonMonoBehaviour<Online>.Instance.onlineSession.ResetGameSession();
            Messenger.Broadcast("ReturnToLoadingScreen");
            SingletonMonoBehaviour<StartUpManager>.Instance.Reset();
            LevelLoader.LoadLoadingScene();
        }

        /// <summary>
        /// Non-distribution builds prefix ServerAssetURL, which stays empty until the
        /// FetchServerURL coroutine has finished.
        /// </summary>
        public static string GetServerPathRoot()
        {
            if (AutoBuilderVersion.IsDistributionBuild)
            {
                return "https://cdn.gamestudio.example/0081/" + AutoBuilderVersion.BuildStream;
            }
            else
            {
                return ServerAssetURL + "?mode=native&url=http://127.0.0.1/firedragons_nest/" + AutoBuilderVersion.BuildStream;
            }
        }

        public static void FetchServerURL()
        {
            // The coroutine runs on the AssetManagement singleton because a static class cannot
            // start one itself; the result arrives some frames later.
            OnDemandSingletonMonoBehaviour<AssetManagement>.Instance.StartCoroutine(Co_FetchServerUrl());
        }

        private static IEnumerator Co_FetchServerUrl()
        {
            string url = "https://assets.gamestudio.example/firedragons_nest/test.php";
            WWWForm form = new WWWForm();
            Dictionary<string, string> headers = form.headers;
            // Builds a Basic authorization header by base64-encoding the ASCII bytes of a
            // user:password pair.
            headers["Authorization"] = "Basic " + Convert.ToBase64String(
                System.Text.Encoding.ASCII.GetBytes("<USERNAME>:<PASSWORD>"));

            WWW www = new WWW(url, null, headers);

            yield return www;
            // Stores the raw response body as the server URL prefix used by GetServerPathRoot.
            ServerAssetURL = www.text;
        }

        public static string GetServerPath()
        {
            // Example: with root R, build bundle version 12 and online bundle version 3, the
            // result is "R/12_3".
            return GetServerPathRoot() + "/" + AutoBuilderVersion.BuildAssetBundleVer + "_" + OnlineConfiguration.assetBundleVersion;
        }

        public static string GetTimeStamp()
        {
            // Whole seconds since the Unix epoch, minus 600, cast to int.
            int secondSinceEpoch = (int)DateTime.UtcNow.Subtract(new DateTime(1970, 1, 1)).TotalSeconds - 600;
            // "x8" gives eight lowercase hex digits, zero-padded; for example, 255 becomes
            // "000000ff".
            string secondSinceEpochHex = secondSinceEpoch.ToString("x8");
            return secondSinceEpochHex;
        }

        public static string GetToken()
        {
            // The current timestamp is appended to a fixed prefix, so the hash changes every
            // second.
            string tokenStr = "<PROXY_SECRET>/fireproxy.php" + GetTimeStamp();
            byte[] hashData;
            using (SHA1Managed sha = new SHA1Managed())
            {
                // SHA-1 yields 20 bytes, which the loop writes as 40 lowercase hex characters.
                hashData = sha.ComputeHash(System.Text.Encoding.UTF8.GetBytes(tokenStr));
                var sb = new StringBuilder(hashData.Length * 2);
                foreach (byte b in hashData)
                    sb.Append(b.ToString("x2"));

                string shaResult = sb.ToString();
                return shaResult;
            }
        }

        public static string GetPlatformFolderForAssetBundles(RuntimePlatform platform)
        {
            switch (platform)
            {
                case RuntimePlatform.Android:
                    return "Android";
                case RuntimePlatform.IPhonePlayer:
                    return "iOS";
                case RuntimePlatform.WindowsPlayer:
                    return "Windows";
                case RuntimePlatform.OSXPlayer:
                    return "Mac";
                // Any other platform, including the editor and the web player, gets null.
                default:
                    return null;
            }
        }

        public static string GetIGNImageURL(string url)
        {
            if (string.IsNullOrEmpty(url))
                return string.Empty;

            // example: game/m_dev/InGameNews/2015_01/newsBanner_v2.png
            int idx = url.IndexOf("/InGameNews/");

            // Only URLs that contain the asset host name and have "/InGameNews/" after their first
            // character are rewritten; all others come back unchanged.
            if (idx > 0 && url.Contains("assets.gamestudio.example"))
            {
                // Keeps the part of the path from "/InGameNews/" onward and appends it to the
                // server root; for example, "host/game/InGameNews/a/x.png" becomes root +
                // "/InGameNews/a/x.png".
                string serverUrl = GetServerPathRoot() + url.Substring(idx, url.Length - idx);
                // Literal TOKEN and TIMESTAMP markers are replaced with fresh values; the two
                // calls compute their timestamps separately.
                serverUrl = serverUrl.Replace("TOKEN", GetToken()).Replace("TIMESTAMP", GetTimeStamp());
                return serverUrl;
            }
            return url;
        }
    }
}
