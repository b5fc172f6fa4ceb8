// Stand-in for the engine's HTTP transport behind UnityWebRequest and WWW: real HTTP through HttpClient, every host redirected by EngineHost.hostTable, requests sent one after another in the order they are made (so runs repeat exactly), results handed over at the end of the frame after the request's.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
	internal sealed class WebReply
	{
		public long code;
		public byte[] body = new byte[0];
		public readonly Dictionary<string, string> headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
		public string status = "";
		public string error;
		public AssetBundle.Contents bundle;

		public bool ok { get { return error == null && code < 400; } }
	}

	internal static class WebTransport
	{
		private static Task previous = Task.CompletedTask;

		/// <summary>
		/// Redirects are never followed here, while UnityWebRequest follows up to 32 by default.
		/// </summary>
		private static readonly HttpClient client = new HttpClient(new SocketsHttpHandler { AllowAutoRedirect = false, UseProxy = false, UseCookies = false }) { Timeout = Timeout.InfiniteTimeSpan };

		// Starts the request at once; apply runs on the main thread at the end of the next frame, once the request is over, as a network takes a while.
		internal static void Start(string method, string url, Dictionary<string, string> headers, byte[] body, string contentType, CancellationTokenSource cancel, bool bundle, Hash128? cacheHash, Action<WebReply> apply)
		{
			// Every request is cancelled after 60 seconds, unlike UnityWebRequest, whose default
			// timeout of 0 means it never times out.
			cancel.CancelAfter(TimeSpan.FromSeconds(60));
			HttpRequestMessage request = Map(method, url, headers, body, contentType);
			string cacheFile = cacheHash.HasValue ? Caching.FileFor(url, cacheHash.Value) : null;
			Task<WebReply> task = previous.ContinueWith(_ => Fetch(request, cancel.Token, bundle, cacheFile), TaskScheduler.Default).Unwrap();
			previous = task;
			PlayerLoop.pendingTasks.Add(task);
			Action finish = null;
			int frames = 0;
			finish = () =>
			{
				if (frames++ < 1)
				{
					return;
				}
				PlayerLoop.endOfFrame -= finish;
				try
				{
					apply(task.Result);
				}
				catch (Exception e)
				{
					Debug.LogException(e);
				}
			};
			PlayerLoop.endOfFrame += finish;
		}

		// Null when the URL's host is not in the host table: such a request is refused.
		private static HttpRequestMessage Map(string method, string url, Dictionary<string, string> headers, byte[] body, string contentType)
		{
			Uri uri;
			string target;
			if (!Uri.TryCreate(url, UriKind.Absolute, out uri) || (uri.Scheme != "http" && uri.Scheme != "https") || !EngineHost.hostTable.TryGetValue(uri.Host, out target))
			{
				return null;
			}
			HttpRequestMessage request = new HttpRequestMessage(new HttpMethod(method), "http://" + target + uri.PathAndQuery);
			request.Headers.TryAddWithoutValidation("X-Original-Host", uri.Host);
			foreach (KeyValuePair<string, string> header in headers)
			{
				if (!header.Key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase))
				{
					request.Headers.TryAddWithoutValidation(header.Key, header.Value);
				}
			}
			if (body != null)
			{
				request.Content = new ByteArrayContent(body);
				request.Content.Headers.TryAddWithoutValidation("Content-Type", contentType ?? "application/octet-stream");
			}
			return request;
		}

		private static async Task<WebReply> Fetch(HttpRequestMessage request, CancellationToken cancel, bool bundle, string cacheFile)
		{
			WebReply response = new WebReply();
			try
			{
				if (cacheFile != null && File.Exists(cacheFile))
				{
					response.code = 200;
					response.body = File.ReadAllBytes(cacheFile);
				}
				else if (request == null)
				{
					response.error = "Cannot resolve destination host";
				}
				else
				{
					await Send(response, request, cancel);
				}
				if (bundle && response.ok)
				{
					response.bundle = AssetBundle.Contents.Parse(response.body);
					if (response.bundle == null)
					{
						response.error = "Failed to decode the AssetBundle";
					}
					else if (cacheFile != null && !File.Exists(cacheFile))
					{
						Directory.CreateDirectory(Path.GetDirectoryName(cacheFile));
						File.WriteAllBytes(cacheFile, response.body);
					}
				}
			}
			catch (Exception e)
			{
				response.error = e.Message;
			}
			return response;
		}

		private static async Task Send(WebReply response, HttpRequestMessage request, CancellationToken cancel)
		{
			try
			{
				using (HttpResponseMessage reply = await client.SendAsync(request, cancel))
				{
					response.code = (long)reply.StatusCode;
					response.status = response.code + " " + reply.ReasonPhrase;
					response.body = await reply.Content.ReadAsByteArrayAsync(cancel);
					foreach (KeyValuePair<string, IEnumerable<string>> header in reply.Headers)
					{
						response.headers[header.Key] = string.Join(", ", header.Value);
					}
					foreach (KeyValuePair<string, IEnumerable<string>> header in reply.Content.Headers)
					{
						response.headers[header.Key] = string.Join(", ", header.Value);
					}
				}
			}
			catch (OperationCanceledException)
			{
				response.error = "Request timeout";
			}
			catch (Exception)
			{
				response.error = "Cannot connect to destination host";
			}
		}
	}
}
