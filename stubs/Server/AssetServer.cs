// Stand-in for the game's asset server: the maintenance file, the in-game news, the bundle version, the asset list, the download lists, the bundles and their manifest, built from the folders of data/Server/AssetBundles.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json.Linq;

namespace DragonFireServer
{
	/// <summary>
	/// Every folder under AssetBundles that holds files is one bundle, named by its path ("cards",
	/// "localization/localization"). Text files (.json, .txt) are text assets, .bytes files binary
	/// ones, and any other file stands for an asset without data (a prefab, a sprite). The
	/// maintenance message is data/Server/maintenance.json while that file exists; the in-game
	/// news are the files of data/Server/InGameNews.
	/// </summary>
	public sealed class AssetServer
	{
		private const string DevelopmentProxy = "https://assets.gamestudio.example/firedragons_nest/fireproxy.php";

		/// <summary>
		/// Catalog, the field its entries are keyed by, and the part of the meta server's configs
		/// they form.
		/// </summary>
		private static readonly string[][] MetaCatalogs =
		{
			new[] { "CardsCatalog", "NameKey", "Cards" },
			new[] { "ColorCatalog", "Id", "Colors" },
			new[] { "GearCatalog", "Id", "Gear" },
			new[] { "AvatarPartsCatalog", "Id", "AvatarParts" },
			new[] { "LevelsCatalog", "LevelId", "Levels" }
		};

		private readonly string folder;
		private readonly JObject settings;
		private readonly SortedDictionary<string, List<string>> bundleFiles = new SortedDictionary<string, List<string>>(StringComparer.Ordinal);
		private readonly Dictionary<string, byte[]> bundles = new Dictionary<string, byte[]>();

		/// <summary>
		/// The version of the bundles served; new game data published raises it.
		/// </summary>
		public int bundleVersion;

		internal AssetServer(string dataFolder)
		{
			folder = dataFolder;
			settings = JObject.Parse(File.ReadAllText(Path.Combine(dataFolder, "assets.json")));
			bundleVersion = (int)settings["bundleVersion"];
			string root = Path.Combine(dataFolder, "AssetBundles");
			foreach (string directory in Directory.GetDirectories(root, "*", SearchOption.AllDirectories).OrderBy(d => d, StringComparer.Ordinal))
			{
				List<string> files = Directory.GetFiles(directory).OrderBy(f => f, StringComparer.Ordinal).ToList();
				if (files.Count > 0)
				{
					string name = Path.GetRelativePath(root, directory).Replace('\\', '/').ToLowerInvariant();
					bundleFiles[name] = files;
					bundles[name] = BuildBundle(name, files);
				}
			}
		}

		private static byte[] BuildBundle(string name, List<string> files)
		{
			JArray assets = new JArray();
			foreach (string file in files)
			{
				JObject asset = new JObject { ["name"] = "Assets/" + name + "/" + Path.GetFileName(file) };
				string extension = Path.GetExtension(file).ToLowerInvariant();
				if (extension == ".json" || extension == ".txt")
				{
					asset["text"] = File.ReadAllText(file);
				}
				else if (extension == ".bytes")
				{
					asset["bytes"] = Convert.ToBase64String(File.ReadAllBytes(file));
				}
				assets.Add(asset);
			}
			return Encoding.UTF8.GetBytes(new JObject { ["name"] = name, ["assets"] = assets }.ToString(Newtonsoft.Json.Formatting.None));
		}

		internal Reply Handle(Request request)
		{
			string path = request.path;
			if (path.EndsWith("/test.php"))
			{
				return Reply.Text(DevelopmentProxy);
			}
			if (path.EndsWith("/fireproxy.php"))
			{
				// The development proxy carries the asset path in its "url" parameter.
				Uri target;
				if (!Uri.TryCreate(request.query["url"] ?? string.Empty, UriKind.Absolute, out target))
				{
					return Reply.NotFound();
				}
				path = Uri.UnescapeDataString(target.AbsolutePath);
			}

			int bundlesAt = path.IndexOf("/AssetBundles/", StringComparison.Ordinal);
			if (bundlesAt >= 0)
			{
				// AssetBundles/<platform>/<bundle>; the manifest bundle is named after the platform.
				string[] rest = path.Substring(bundlesAt + "/AssetBundles/".Length).Split(new[] { '/' }, 2);
				byte[] bundle;
				if (rest.Length == 2 && rest[1] == rest[0])
				{
					return Reply.Bytes(BuildManifest(rest[0]), "application/octet-stream");
				}
				return rest.Length == 2 && bundles.TryGetValue(rest[1].ToLowerInvariant(), out bundle) ? Reply.Bytes(bundle, "application/octet-stream") : Reply.NotFound();
			}

			if (path.Contains("/InGameNews/"))
			{
				string news = Path.Combine(folder, "InGameNews", Path.GetFileName(path));
				return File.Exists(news) ? Reply.Bytes(File.ReadAllBytes(news), "application/json") : Reply.NotFound();
			}

			string file = path.Substring(path.LastIndexOf('/') + 1);
			string platform = file.Contains('_') ? file.Substring(file.LastIndexOf('_') + 1).Replace(".json", string.Empty) : string.Empty;
			string kind = file.Contains('_') ? file.Substring(0, file.LastIndexOf('_')) : file;
			if (kind == "maintenance")
			{
				string message = Path.Combine(folder, "maintenance.json");
				return File.Exists(message) ? Reply.Bytes(File.ReadAllBytes(message), "application/json") : Reply.NotFound();
			}
			if (kind == "bundleversion")
			{
				return Reply.Json(new JObject { ["version"] = bundleVersion });
			}
			if (kind == "AssetList" && platform.Length > 0)
			{
				return Reply.Json(AssetList());
			}
			if (kind == "FirstDownload" || kind == "SecondDownload")
			{
				return Reply.Json(DownloadList(kind));
			}
			if (file == "configs.json")
			{
				return Reply.Json(MetaConfigs());
			}
			return Reply.NotFound();
		}

		/// <summary>
		/// The manifest bundle, named after the platform, lists every bundle with the hash of its
		/// contents.
		/// </summary>
		private byte[] BuildManifest(string platform)
		{
			JObject manifest = new JObject();
			using (MD5 md5 = MD5.Create())
			{
				foreach (KeyValuePair<string, byte[]> bundle in bundles.OrderBy(b => b.Key, StringComparer.Ordinal))
				{
					string hash = string.Concat(md5.ComputeHash(bundle.Value).Select(b => b.ToString("x2")));
					manifest[bundle.Key] = new JObject { ["hash"] = hash, ["dependencies"] = settings["dependencies"]?[bundle.Key] ?? new JArray() };
				}
			}
			return Encoding.UTF8.GetBytes(new JObject { ["name"] = platform, ["manifest"] = manifest }.ToString(Newtonsoft.Json.Formatting.None));
		}

		/// <summary>
		/// Every asset by its file name without extension; a name already listed keeps its first
		/// bundle.
		/// </summary>
		private JObject AssetList()
		{
			JArray assets = new JArray();
			HashSet<string> seen = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
			foreach (KeyValuePair<string, List<string>> bundle in bundleFiles)
			{
				foreach (string file in bundle.Value)
				{
					string id = Path.GetFileNameWithoutExtension(file);
					if (seen.Add(id))
					{
						assets.Add(new JObject { ["Id"] = id, ["Bundle"] = bundle.Key, ["Name"] = id });
					}
				}
			}
			return new JObject { ["Assets"] = assets };
		}

		/// <summary>
		/// assets.json's "secondDownload" names the bundles left for the second stage; the first
		/// holds all the others.
		/// </summary>
		private JObject DownloadList(string label)
		{
			HashSet<string> second = new HashSet<string>((settings["secondDownload"] ?? new JArray()).Select(t => (string)t));
			JArray list = new JArray();
			foreach (KeyValuePair<string, byte[]> bundle in bundles.OrderBy(b => b.Key, StringComparer.Ordinal))
			{
				if (second.Contains(bundle.Key) == (label == "SecondDownload"))
				{
					list.Add(new JObject { ["name"] = bundle.Key, ["size"] = bundle.Value.Length });
				}
			}
			return new JObject { ["Assets"] = new JObject { ["Label"] = label, ["AssetBundles"] = list } };
		}

		/// <summary>
		/// The configs as the meta server gives them: the asset list, the general settings and
		/// metagame files, each catalog's entries keyed by their id, and the levels' own settings.
		/// </summary>
		private JObject MetaConfigs()
		{
			JObject configs = new JObject { ["Assets"] = AssetList() };
			JToken settingsCatalog = Asset("SettingsCatalog");
			foreach (JToken entry in settingsCatalog == null ? new JArray() : (JArray)settingsCatalog["FileList"])
			{
				string name = ((string)entry).Replace(".json", string.Empty);
				if (name.Contains("general_settings"))
				{
					configs["Player"] = Asset(name);
				}
				else if (name.Contains("metagame"))
				{
					configs["Metagame"] = Asset(name);
				}
			}
			foreach (string[] catalog in MetaCatalogs)
			{
				JObject part = new JObject();
				JToken fileList = Asset(catalog[0]);
				foreach (JToken entry in fileList == null ? new JArray() : (JArray)fileList["FileList"])
				{
					JToken item = Asset(((string)entry).Replace(".json", string.Empty));
					if (item != null)
					{
						part[(string)item[catalog[1]]] = item;
					}
				}
				configs[catalog[2]] = part;
			}
			// The settings of the levels that have their own, data/Server/levels/<level>.json, by level.
			JObject levels = new JObject();
			foreach (string file in Directory.GetFiles(Path.Combine(folder, "levels"), "*.json").OrderBy(f => f, StringComparer.Ordinal))
			{
				levels[Path.GetFileNameWithoutExtension(file)] = JToken.Parse(File.ReadAllText(file));
			}
			configs["GameSettings"] = levels;
			return configs;
		}

		private JToken Asset(string id)
		{
			string file = bundleFiles.Values.SelectMany(f => f).FirstOrDefault(f => Path.GetFileNameWithoutExtension(f).Equals(id, StringComparison.OrdinalIgnoreCase));
			return file == null ? null : JToken.Parse(File.ReadAllText(file));
		}
	}
}
