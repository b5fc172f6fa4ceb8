// Stand-in for the engine's legacy WWW and WWWForm: a real HTTP request through the host table, started on construction and finished by the end of that frame.
using System;
using System.Collections.Generic;
using System.Net;
using System.Text;
using System.Threading;
using UnityEngine.Networking;

namespace UnityEngine
{
	public sealed class WWW : CustomYieldInstruction, IDisposable
	{
		private readonly CancellationTokenSource cancel = new CancellationTokenSource();
		private WebReply response;
		private AssetBundle bundle;

		public WWW(string url) : this(url, null, new Dictionary<string, string>())
		{
		}

		public WWW(string url, byte[] postData, Dictionary<string, string> headers)
		{
			this.url = url;
			Start(postData == null ? "GET" : "POST", postData, headers, null);
		}

		private WWW(string url, Hash128 hash)
		{
			this.url = url;
			Start("GET", null, new Dictionary<string, string>(), hash);
		}

		private void Start(string method, byte[] postData, Dictionary<string, string> headers, Hash128? hash)
		{
			Dictionary<string, string> sent = new Dictionary<string, string>(headers ?? new Dictionary<string, string>(), StringComparer.OrdinalIgnoreCase);
			string contentType;
			if (!sent.TryGetValue("Content-Type", out contentType))
			{
				contentType = "application/x-www-form-urlencoded";
			}
			WebTransport.Start(method, url, sent, postData, contentType, cancel, hash.HasValue, hash, r => response = r);
		}

		/// <summary>
		/// The crc is ignored here, while Unity checks the downloaded bundle against it.
		/// </summary>
		public static WWW LoadFromCacheOrDownload(string url, Hash128 hash, uint crc)
		{
			return new WWW(url, hash);
		}

		public static string EscapeURL(string s)
		{
			return WebUtility.UrlEncode(s);
		}

		public string url { get; private set; }

		public bool isDone { get { return response != null; } }

		public override bool keepWaiting { get { return response == null; } }

		/// <summary>
		/// progress is only ever 0 or 1 in this stub, while Unity reports fractional download
		/// progress.
		/// </summary>
		public float progress { get { return isDone ? 1f : 0f; } }

		public string error
		{
			get
			{
				if (response == null)
				{
					return null;
				}
				return response.error ?? (response.code >= 400 ? response.status : null);
			}
		}

		private byte[] bytes { get { return response == null ? new byte[0] : response.body; } }

		public string text { get { return Encoding.UTF8.GetString(bytes); } }

		public int bytesDownloaded { get { return bytes.Length; } }

		public Dictionary<string, string> responseHeaders { get { return response == null ? new Dictionary<string, string>() : response.headers; } }

		public AssetBundle assetBundle
		{
			get
			{
				if (bundle == null && response != null && response.code < 400)
				{
					AssetBundle.Contents contents = response.bundle ?? AssetBundle.Contents.Parse(response.body);
					if (contents != null)
					{
						bundle = new AssetBundle(contents, url);
					}
				}
				return bundle;
			}
		}

		public void Dispose()
		{
			cancel.Cancel();
		}
	}

	public sealed class WWWForm
	{
		internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
		internal readonly List<KeyValuePair<string, byte[]>> files = new List<KeyValuePair<string, byte[]>>();

		public void AddField(string fieldName, string value)
		{
			fields.Add(new KeyValuePair<string, string>(fieldName, value));
		}

		/// <summary>
		/// fileName is dropped in this stub, while Unity's form sends it with the multipart part.
		/// </summary>
		public void AddBinaryData(string fieldName, byte[] contents, string fileName)
		{
			files.Add(new KeyValuePair<string, byte[]>(fieldName, contents));
		}

		public Dictionary<string, string> headers
		{
			get { return new Dictionary<string, string> { { "Content-Type", files.Count == 0 ? "application/x-www-form-urlencoded" : "multipart/form-data" } }; }
		}
	}
}
