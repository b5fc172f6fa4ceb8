// Stand-in for the game's servers: one local HTTP server on 127.0.0.1 that answers as the backend services and as the asset server, seeded from data/Server.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Newtonsoft.Json.Linq;

namespace DragonFireServer
{
	/// <summary>
	/// Start it, then point each of HostNames at Address in the engine's host table. The game's
	/// requests keep their original host in the X-Original-Host header, which chooses the service.
	/// </summary>
	public sealed class LocalServer : IDisposable
	{
		public static readonly string[] AssetHosts = { "cdn.gamestudio.example", "assets.gamestudio.example", "203.0.113.30" };
		public static readonly string[] ServiceHosts = { "api-services.example", "uat-api-services.example" };
		public static readonly string[] MobileHosts = { "dev-gamecfg-mob.example", "dev-gamesrv-mob.example", "iap-mob.example", "dev-iap-mob.example", "accounts.google.com" };

		public static IEnumerable<string> HostNames
		{
			get { return AssetHosts.Concat(ServiceHosts).Concat(MobileHosts); }
		}

		private readonly HttpListener listener = new HttpListener();
		private readonly AssetServer assets;
		private readonly Backend backend;
		private readonly Thread thread;

		/// <summary>
		/// "127.0.0.1:port", the form the host table takes.
		/// </summary>
		public string Address { get; private set; }

		public Backend Backend
		{
			get { return backend; }
		}

		public AssetServer Assets
		{
			get { return assets; }
		}

		private LocalServer(string dataFolder)
		{
			assets = new AssetServer(dataFolder);
			backend = new Backend(dataFolder);
			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			Address = "127.0.0.1:" + port;
			listener.Prefixes.Add("http://" + Address + "/");
			listener.Start();
			thread = new Thread(Serve) { IsBackground = true, Name = "LocalServer" };
			thread.Start();
		}

		/// <summary>
		/// dataFolder holds the server's files (data/Server): its state starts from them afresh.
		/// </summary>
		public static LocalServer Start(string dataFolder)
		{
			return new LocalServer(dataFolder);
		}

		public void Dispose()
		{
			listener.Close();
		}

		private void Serve()
		{
			while (listener.IsListening)
			{
				HttpListenerContext context;
				try
				{
					context = listener.GetContext();
				}
				catch (Exception)
				{
					return;
				}
				Reply reply;
				try
				{
					Request request = new Request(context.Request);
					lock (backend)
					{
						reply = Array.IndexOf(AssetHosts, request.host) >= 0 ? assets.Handle(request)
							: Array.IndexOf(ServiceHosts, request.host) >= 0 ? backend.HandleServices(request)
							: backend.HandleMobile(request);
					}
				}
				catch (Exception e)
				{
					reply = Reply.Json(new JObject { ["error"] = 10, ["message"] = e.Message }, 500);
				}
				Send(context.Response, reply);
			}
		}

		private static void Send(HttpListenerResponse response, Reply reply)
		{
			try
			{
				response.StatusCode = reply.status;
				response.ContentType = reply.contentType;
				foreach (KeyValuePair<string, string> header in reply.headers)
				{
					response.Headers[header.Key] = header.Value;
				}
				response.ContentLength64 = reply.body.Length;
				response.OutputStream.Write(reply.body, 0, reply.body.Length);
				response.Close();
			}
			catch (Exception)
			{
			}
		}
	}

	/// <summary>
	/// One request as the services see it: the original host, the unescaped path segments, the
	/// query and the body.
	/// </summary>
	public sealed class Request
	{
		public readonly string method;
		public readonly string host;
		public readonly string path;
		public readonly string[] segments;
		public readonly NameValueCollection query;
		public readonly NameValueCollection headers;
		public readonly string body;

		internal Request(HttpListenerRequest request)
		{
			method = request.HttpMethod;
			host = (request.Headers["X-Original-Host"] ?? request.Url.Host).ToLowerInvariant();
			segments = request.Url.AbsolutePath.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries).Select(Uri.UnescapeDataString).ToArray();
			path = "/" + string.Join("/", segments);
			query = request.QueryString;
			headers = request.Headers;
			using (StreamReader reader = new StreamReader(request.InputStream, Encoding.UTF8))
			{
				body = reader.ReadToEnd();
			}
		}

		/// <summary>
		/// The body as JSON, or an empty object when it is empty or not JSON.
		/// </summary>
		public JToken Json()
		{
			try
			{
				return string.IsNullOrWhiteSpace(body) ? new JObject() : JToken.Parse(body);
			}
			catch (Exception)
			{
				return new JObject();
			}
		}

		/// <summary>
		/// The body as form fields (name=value pairs joined by &amp;).
		/// </summary>
		public NameValueCollection Form()
		{
			return System.Web.HttpUtility.ParseQueryString(body);
		}
	}

	public sealed class Reply
	{
		public int status = 200;
		public byte[] body = new byte[0];
		public string contentType = "application/json";
		public readonly Dictionary<string, string> headers = new Dictionary<string, string>();

		public static Reply Json(JToken json, int status = 200)
		{
			return new Reply { status = status, body = Encoding.UTF8.GetBytes(json.ToString(Newtonsoft.Json.Formatting.None)) };
		}

		public static Reply Bytes(byte[] body, string contentType)
		{
			return new Reply { body = body, contentType = contentType };
		}

		public static Reply Text(string text)
		{
			return new Reply { body = Encoding.UTF8.GetBytes(text), contentType = "text/plain" };
		}

		public static Reply NotFound()
		{
			return new Reply { status = 404, body = Encoding.UTF8.GetBytes("404 Not Found"), contentType = "text/plain" };
		}
	}
}
