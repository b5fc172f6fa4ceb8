// Stand-in for the engine's UnityWebRequest: a real HTTP request through the host table, started by SendWebRequest and finished by the end of that frame.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;

namespace UnityEngine.Networking
{
	public sealed class UnityWebRequestAsyncOperation : AsyncOperation
	{
		internal void Finish()
		{
			SetDone();
		}
	}

	public sealed class UnityWebRequest : IDisposable
	{
		private readonly Dictionary<string, string> requestHeaders = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
		private readonly CancellationTokenSource cancel = new CancellationTokenSource();
		private Hash128? cacheHash;
		private UnityWebRequestAsyncOperation operation;
		private bool aborted;
		private ulong received;

		private UnityWebRequest(string url, string method)
		{
			this.url = url;
			this.method = method;
		}

		public string url { get; private set; }

		public string method { get; private set; }

		public DownloadHandler downloadHandler { get; set; }

		public UploadHandler uploadHandler { get; set; }

		public bool isDone { get; private set; }

		public bool isNetworkError { get; private set; }

		public bool isHttpError { get { return responseCode >= 400; } }

		public string error { get; private set; }

		public long responseCode { get; private set; } = -1;

		/// <summary>
		/// Only 0 until done, then 1; Unity reports a fraction as the body arrives.
		/// </summary>
		public float downloadProgress { get { return isDone ? 1f : 0f; } }

		public ulong downloadedBytes { get { return received; } }

		public static string EscapeURL(string s)
		{
			return WWW.EscapeURL(s);
		}

		public static UnityWebRequest Get(string uri)
		{
			return new UnityWebRequest(uri, "GET") { downloadHandler = new DownloadHandlerBuffer() };
		}

		public static UnityWebRequest Delete(string uri)
		{
			return new UnityWebRequest(uri, "DELETE");
		}

		public static UnityWebRequest Put(string uri, string bodyData)
		{
			return new UnityWebRequest(uri, "PUT") { downloadHandler = new DownloadHandlerBuffer(), uploadHandler = new UploadHandlerRaw(Encoding.UTF8.GetBytes(bodyData)) };
		}

		public static UnityWebRequest Post(string uri, string postData)
		{
			return PostForm(uri, WWW.EscapeURL(postData));
		}

		public static UnityWebRequest Post(string uri, Dictionary<string, string> formFields)
		{
			return PostForm(uri, string.Join("&", formFields.Select(p => WWW.EscapeURL(p.Key) + "=" + WWW.EscapeURL(p.Value))));
		}

		private static UnityWebRequest PostForm(string uri, string form)
		{
			UploadHandlerRaw upload = new UploadHandlerRaw(Encoding.UTF8.GetBytes(form)) { contentType = "application/x-www-form-urlencoded" };
			return new UnityWebRequest(uri, "POST") { downloadHandler = new DownloadHandlerBuffer(), uploadHandler = upload };
		}

		public static UnityWebRequest GetAssetBundle(string uri)
		{
			return new UnityWebRequest(uri, "GET") { downloadHandler = new DownloadHandlerAssetBundle(uri) };
		}

		public static UnityWebRequest GetAssetBundle(string uri, Hash128 hash, uint crc)
		{
			// The crc is ignored here; Unity fails the load when a non-zero crc does not match the
			// bundle.
			return new UnityWebRequest(uri, "GET") { downloadHandler = new DownloadHandlerAssetBundle(uri), cacheHash = hash };
		}

		public void SetRequestHeader(string name, string value)
		{
			requestHeaders[name] = value;
		}

		public string GetRequestHeader(string name)
		{
			string value;
			return requestHeaders.TryGetValue(name, out value) ? value : "";
		}

		public UnityWebRequestAsyncOperation SendWebRequest()
		{
			if (operation != null)
			{
				throw new InvalidOperationException("UnityWebRequest has already been sent; its method and URL cannot be changed");
			}
			operation = new UnityWebRequestAsyncOperation();
			string contentType;
			if (!requestHeaders.TryGetValue("Content-Type", out contentType))
			{
				contentType = uploadHandler?.contentType;
			}
			WebTransport.Start(method, url, requestHeaders, uploadHandler?.data, contentType, cancel, downloadHandler is DownloadHandlerAssetBundle, cacheHash, Finish);
			return operation;
		}

		public UnityWebRequestAsyncOperation Send()
		{
			return SendWebRequest();
		}

		private void Finish(WebReply response)
		{
			if (aborted)
			{
				response = new WebReply { error = "Request aborted" };
			}
			if (response.error != null && response.code == 0)
			{
				isNetworkError = true;
				responseCode = 0;
				error = response.error;
			}
			else
			{
				responseCode = response.code;
				received = (ulong)response.body.Length;
				error = response.error ?? (response.code >= 400 ? "HTTP/1.1 " + response.status : null);
				downloadHandler?.Receive(response);
			}
			isDone = true;
			operation.Finish();
		}

		public void Abort()
		{
			aborted = true;
			cancel.Cancel();
		}

		public void Dispose()
		{
			cancel.Cancel();
		}
	}
}
