/*
 * Wraps another bundle download so that a sound bank is fetched only when DownloadedSoundBanks
 * reports one is needed, and is then passed to it for file copying. Repeated isDone polls drive
 * each step in turn: download finished, copy started, copy confirmed, inner request cancelled and
 * bundle unloaded. The hash given to SendRequest keys both the need check and the copy.
 */
using UnityEngine;
using PrivoTro.DragonFire.Sounds;

namespace PrivoTro.DragonFire
{
	public class SoundBankDownloadRequest : DragonFireAssetBundleDownloadRequest
	{
		private DragonFireAssetBundleDownloadRequest request;
		private bool copied;
		private bool copying;
		private bool done;
		private string bundleError;
		private Hash128 hash;
		
		public SoundBankDownloadRequest(DragonFireAssetBundleDownloadRequest request)
		{
			this.request = request;
		}

		public override string assetBundleName
		{
			get
			{
				return this.request.assetBundleName;
			}
		}

		public override string url
		{
			get
			{
				return this.request.url;
			}
		}

		public override float downloadProgress
		{
			get
			{
				if (this.copied)
				{
					// Once the copy is done, or when no download was needed, progress, error and
					// isDone report completion without the inner request.
					return 1.0f;
				}
				return this.request.downloadProgress;
			}
		}

		public override string error
		{
			get
			{
				if (this.copied)
				{
					return null;
				}
				return this.request.error ?? this.bundleError;
			}
		}

		private AssetBundle assetBundle;
		public override bool isDone
		{
			get
			{
				bool requestDone = this.request == null || this.request.isDone;
				if (this.copied || this.request == null)
				{
					return true;
				}
				if (this.copying)
				{
					// For example, the poll that starts the copy returns false, and so does each
					// poll while CopyDone is false. The first poll that finds it true returns
					// true.
					if (OnDemandSingletonMonoBehaviour<DownloadedSoundBanks>.Instance.CopyDone(this.hash))
					{
						this.trueByteSize = this.request.byteSize;
						this.request.CancelRequest(true);
						this.copied = true;
						this.copying = false;
						// The byte size is read before the inner request is cancelled;
						// Unload(true) also unloads objects loaded from the bundle.
						assetBundle.Unload(true);
					}
				}
				else if(requestDone && !this.copied)
				{
					if (!string.IsNullOrEmpty(this.request.error))
					{
						return false;
					}
					assetBundle = this.GetAssetBundle();
					if (assetBundle == null)
					{
						this.bundleError = "Missing sound bank bundle " + this.assetBundleName;
						return false;
					}
					OnDemandSingletonMonoBehaviour<DownloadedSoundBanks>.Instance.CopyFiles(assetBundle, this.hash);
					this.copying = true;
				}
				return requestDone && this.copied;
			}
		}

	    private ulong trueByteSize;
		public override ulong byteSize
		{
			get
			{
				// Stays 0 when no download was needed, because only a finished copy sets it.
				return trueByteSize;
			}
		}

		public override void CancelRequest(bool done = false)
		{
			if (!this.copied && this.request != null)
			{
				this.request.CancelRequest(done);
			}
		}

		public override void SendRequest(Hash128 hash, uint crc)
		{
			this.hash = hash; // Cache hash to use it after the download is done
			bool needDownload = OnDemandSingletonMonoBehaviour<DownloadedSoundBanks>.Instance.DownloadRequired(this.assetBundleName, hash);
			if (needDownload)
			{
				// The parameterless overload is used, which in the request classes above downloads
				// without Unity's bundle cache.
				this.request.SendRequest();
			}
			else
			{
				this.copied = true; // Already there!
			}
		}

		public override void SendRequest()
		{
			throw new System.Exception("SoundBankDownloadRequest.SendRequest should never been called");
		}

		public override AssetBundle GetAssetBundle()
		{
			return this.request.GetAssetBundle();
		}
	}
}
