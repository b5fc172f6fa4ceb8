// Stand-in for the engine's UnityWebRequest handlers: the upload body and content type, the downloaded bytes, text or asset bundle.
using System.Text;

namespace UnityEngine.Networking
{
	public class DownloadHandler
	{
		private byte[] received;

		public string text { get { return received == null ? null : Encoding.UTF8.GetString(received); } }

		public byte[] data { get { return received; } }

		internal virtual void Receive(WebReply response)
		{
			received = response.body;
		}
	}

	public sealed class DownloadHandlerBuffer : DownloadHandler
	{
	}

	public sealed class DownloadHandlerAssetBundle : DownloadHandler
	{
		private readonly string url;

		internal DownloadHandlerAssetBundle(string url)
		{
			this.url = url;
		}

		public AssetBundle assetBundle { get; private set; }

		internal override void Receive(WebReply response)
		{
			base.Receive(response);
			if (response.bundle != null)
			{
				assetBundle = new AssetBundle(response.bundle, url);
			}
		}
	}

	public class UploadHandler
	{
		public byte[] data { get; internal set; }

		public string contentType { get; set; }
	}

	public sealed class UploadHandlerRaw : UploadHandler
	{
		public UploadHandlerRaw(byte[] data)
		{
			this.data = data;
		}
	}
}
