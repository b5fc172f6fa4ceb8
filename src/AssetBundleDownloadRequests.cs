/*
 * Downloads asset bundles behind the shared DragonFireAssetBundleDownloadRequest contract, one
 * class using the WWW class and one using UnityWebRequest. A caller builds one with a bundle name
 * and URL and starts it with a SendRequest overload. It then polls isDone and downloadProgress,
 * and finally reads GetAssetBundle or error. The overload taking a hash and CRC goes through
 * Unity's bundle cache, while the parameterless one fetches the URL directly.
 */
using UnityEngine;
using UnityEngine.Networking;
using PrivoTro.DragonFire;
using PrivoTro.DragonFire.Sounds;

namespace PrivoTro.DragonFire
{
	public class WWWAssetBundleDownloadRequest : DragonFireAssetBundleDownloadRequest
	{
		private string _url;
		private string _assetBundleName;

		public WWWAssetBundleDownloadRequest(string assetBundleName, string url)
		{
			this._url = url;
			this._assetBundleName = assetBundleName;
		}

		public override string assetBundleName
		{
			get
			{
				return this._assetBundleName;
			}
		}

		public override string url
		{
			get
			{
				return this._url;
			}
		}

		public override float downloadProgress
		{
			get
			{
				return this.request.progress;
			}
		}

		public override string error
		{
			get
			{
				return this.request.error;
			}
		}

		public override bool isDone
		{
			get
			{
				return this.request.isDone;
			}
		}

		public override ulong byteSize
		{
			get
			{
				// Only byteSize tolerates a request not yet sent and reports 0 for it; the other
				// members read the WWW object, so SendRequest must run first.
				return (ulong)(this.request == null?0:this.request.bytesDownloaded);
			}
		}

		public override void CancelRequest(bool done = false)
		{
			this.request.Dispose();
		}

		private WWW request;
		public override void SendRequest(Hash128 hash, uint crc)
		{
			this.request = WWW.LoadFromCacheOrDownload(url, hash, crc);
		}

		public override void SendRequest()
		{
			this.request = new WWW(url);
		}

		public override AssetBundle GetAssetBundle()
		{
			return this.request.assetBundle;
		}
	}

	public class WebRequestAssetBundleDownloadRequest : DragonFireAssetBundleDownloadRequest
	{
		private string _url;
		private string _assetBundleName;

		public WebRequestAssetBundleDownloadRequest(string assetBundleName, string url)
		{
			this._url = url;
			this._assetBundleName = assetBundleName;
		}

		public override string assetBundleName
		{
			get
			{
				return this._assetBundleName;
			}
		}

		public override string url
		{
			get
			{
				return this._url;
			}
		}

		public override float downloadProgress
		{
			get
			{
				return this.request.downloadProgress;
			}
		}

		public override string error
		{
			get
			{
				return this.request.error;
			}
		}

		public override bool isDone
		{
			get
			{
				// Reports done before SendRequest and after CancelRequest, so a caller polling
				// isDone does not wait on a request that will never run.
				return this.disposed || this.request == null || this.request.isDone;
			}
		}

		public override ulong byteSize
		{
			get
			{
				return (ulong)(this.request == null ? 0 : this.request.downloadedBytes);
			}
		}

		/// <summary>
		/// Set by the first CancelRequest so that later calls skip Abort and Dispose.
		/// </summary>
		bool disposed = false;
		public override void CancelRequest(bool done = false)
		{
			if (!this.disposed && this.request != null)
			{
				// Abort runs only when done is true; in either case the request is then disposed.
				if (done)
				{
					this.request.Abort();
				}
				this.request.Dispose();
			}
			this.disposed = true;
		}

		private UnityWebRequest request;
		public override void SendRequest(Hash128 hash, uint crc)
		{
			this.request = UnityWebRequest.GetAssetBundle(url, hash, crc);
			this.request.Send();
		}

		public override void SendRequest()
		{
			this.request = UnityWebRequest.GetAssetBundle(url);
			this.request.Send();
		}

		public override AssetBundle GetAssetBundle()
		{
			// UnityWebRequest.GetAssetBundle creates a DownloadHandlerAssetBundle, which holds the
			// decoded bundle once the download finishes.
			DownloadHandlerAssetBundle handler = this.request.downloadHandler as DownloadHandlerAssetBundle;
			return handler.assetBundle;
		}
	}
}
