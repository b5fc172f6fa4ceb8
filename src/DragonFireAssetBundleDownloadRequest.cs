/*
 * Abstract contract for downloading one asset bundle, exposing progress, error, size, cancel and
 * loading of the bundle. Create always builds a WWW-based request. It wraps that request in a
 * SoundBankDownloadRequest when the bundle name marks it as sound data.
 */
using System;
using System.Linq;
using UnityEngine;

namespace PrivoTro.DragonFire
{
    public abstract class DragonFireAssetBundleDownloadRequest
    {
        public const string soundbankPrefix = "soundbanks";
        public const string streammingAssetPrefix = "streammingsounds";

        public abstract string assetBundleName { get; }
        public abstract string url { get; }
        public abstract float downloadProgress { get; }
        public abstract string error { get; }
        public abstract bool isDone { get; }
        public abstract UInt64 byteSize { get; }
        public abstract void CancelRequest(bool done = false);
        public abstract void SendRequest(Hash128 hash, uint crc);
        public abstract void SendRequest();
        public abstract AssetBundle GetAssetBundle();

        public static DragonFireAssetBundleDownloadRequest Create(string assetBundleName, string url)
        {
            DragonFireAssetBundleDownloadRequest request = null;

            // The WWW request is built first so that the sound wrapper can take it as its inner
            // request.
            request = new WWWAssetBundleDownloadRequest(assetBundleName, url);
            if (IsSoundAssetBundle(assetBundleName))
            {
                request = new SoundBankDownloadRequest(request);
            }

            return request;
        }

        public static bool IsSoundAssetBundle(string assetBundleName)
        {
            // Matches a case-sensitive substring anywhere in the name, so "ui/soundbanks_main"
            // counts but "SoundBanks" does not.
            return assetBundleName.Contains(soundbankPrefix) || assetBundleName.Contains(streammingAssetPrefix);
        }
    }
}
