// Stand-in for the engine's AssetBundle, AssetBundleManifest, AssetBundleRequest, Hash128 and Caching: bundles are JSON files served over HTTP, cached on disk by hash.
//
// Bundle file format: UTF-8 JSON with "assets", "manifest" or both.
// {
//   "name": "cards",                                               the bundle's name; default: the last segment of its URL's path
//   "assets": [
//     { "name": "Assets/Configs/Cards.json", "text": "..." },       a TextAsset holding this text
//     { "name": "Assets/Sounds/Bank.bnk.bytes", "bytes": "AAEC" },  a TextAsset holding these base64 bytes
//     { "name": "Assets/Prefabs/Hero.prefab", "type": "GameObject" } no data: the object the host registered (EngineHost.RegisterAsset) under the
//   ],                                                               full name or the file name without extension, else a blank placeholder of
//                                                                    "type" (a UnityEngine type name; without it, of the type asked for)
//   "manifest": { "cards": { "hash": "<32 hex digits>", "dependencies": [ "shared" ] }, "shared": { "hash": "..." } }
// }
// An asset is found by its full name, or its file name with or without extension, ignoring case; GetAllAssetNames lists the full names
// in lower case. A bundle with a "manifest" holds one more asset, "AssetBundleManifest", listing every bundle with its hash and direct
// dependencies; a bundle named "name.variant" is a variant.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Newtonsoft.Json;

namespace UnityEngine
{
	public sealed class AssetBundle : Object
	{
		internal sealed class Contents
		{
			public string name;
			public List<Entry> assets;
			public Dictionary<string, ManifestEntry> manifest;

			internal static Contents Parse(byte[] body)
			{
				try
				{
					Contents contents = JsonConvert.DeserializeObject<Contents>(Encoding.UTF8.GetString(body));
					if (contents == null || (contents.assets == null && contents.manifest == null))
					{
						return null;
					}
					contents.assets = contents.assets ?? new List<Entry>();
					if (contents.manifest != null)
					{
						contents.assets.Add(new Entry { name = "AssetBundleManifest", type = "AssetBundleManifest" });
					}
					return contents;
				}
				catch (Exception)
				{
					return null;
				}
			}
		}

		internal sealed class Entry
		{
			public string name;
			public string text;
			public string bytes;
			public string type;
		}

		internal sealed class ManifestEntry
		{
			public string hash;
			public string[] dependencies;
		}

		private readonly Contents contents;
		private readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

		internal AssetBundle(Contents contents, string url)
		{
			this.contents = contents;
			string path = url.Split('?')[0];
			name = contents.name ?? path.Substring(path.LastIndexOf('/') + 1);
		}

		public Object LoadAsset(string name)
		{
			return LoadAsset(name, typeof(Object));
		}

		private Object LoadAsset(string name, Type type)
		{
			Entry entry = contents.assets.FirstOrDefault(e => Matches(e.name, name));
			return entry == null ? null : Load(entry, type);
		}

		public AssetBundleRequest LoadAssetAsync(string name)
		{
			return LoadAssetAsync(name, typeof(Object));
		}

		public AssetBundleRequest LoadAssetAsync(string name, Type type)
		{
			AssetBundleRequest request = new AssetBundleRequest { asset = LoadAsset(name, type) };
			request.SetDone();
			return request;
		}

		public T[] LoadAllAssets<T>() where T : Object
		{
			return contents.assets.Select(e => Load(e, typeof(T))).OfType<T>().ToArray();
		}

		public string[] GetAllAssetNames()
		{
			return contents.assets.Select(e => e.name.ToLowerInvariant()).ToArray();
		}

		public void Unload(bool unloadAllLoadedObjects)
		{
			if (unloadAllLoadedObjects)
			{
				foreach (Object asset in loaded.Values)
				{
					DestroyImmediate(asset);
				}
			}
			loaded.Clear();
			DestroyImmediate(this);
		}

		private static bool Matches(string stored, string name)
		{
			return stored.Equals(name, StringComparison.OrdinalIgnoreCase) || Path.GetFileName(stored).Equals(name, StringComparison.OrdinalIgnoreCase)
				|| Path.GetFileNameWithoutExtension(stored).Equals(name, StringComparison.OrdinalIgnoreCase);
		}

		private Object Load(Entry entry, Type type)
		{
			Type stored = entry.text != null || entry.bytes != null ? typeof(TextAsset) : entry.type == null ? null
				: typeof(Object).Assembly.GetType("UnityEngine." + entry.type) ?? typeof(Object).Assembly.GetType(entry.type);
			Type made = stored ?? type;
			if (!type.IsAssignableFrom(made) || (made == typeof(TextAsset) && stored == null))
			{
				return null;
			}
			string key = made.FullName + ":" + entry.name;
			Object asset;
			if (loaded.TryGetValue(key, out asset) && asset)
			{
				return asset;
			}
			string shortName = Path.GetFileNameWithoutExtension(entry.name);
			string builder = Resources.builders.ContainsKey(entry.name) ? entry.name : Resources.builders.ContainsKey(shortName) ? shortName : null;
			if (made == typeof(TextAsset))
			{
				byte[] data = entry.bytes != null ? Convert.FromBase64String(entry.bytes) : Encoding.UTF8.GetBytes(entry.text ?? "");
				asset = new TextAsset(data) { name = shortName };
			}
			else if (builder != null)
			{
				return Resources.Load(builder, made);
			}
			else if (made == typeof(AssetBundleManifest))
			{
				asset = new AssetBundleManifest(contents.manifest ?? new Dictionary<string, ManifestEntry>()) { name = entry.name };
			}
			else
			{
				asset = Resources.Placeholder(shortName, made);
			}
			if (asset != null)
			{
				loaded[key] = asset;
			}
			return asset;
		}
	}

	public sealed class AssetBundleManifest : Object
	{
		private readonly Dictionary<string, AssetBundle.ManifestEntry> bundles;

		internal AssetBundleManifest(Dictionary<string, AssetBundle.ManifestEntry> bundles)
		{
			this.bundles = bundles;
		}

		public string[] GetAllAssetBundles()
		{
			return bundles.Keys.ToArray();
		}

		public string[] GetAllAssetBundlesWithVariant()
		{
			return bundles.Keys.Where(b => b.Contains('.')).ToArray();
		}

		public string[] GetAllDependencies(string assetBundleName)
		{
			List<string> found = new List<string>();
			Stack<string> open = new Stack<string>();
			open.Push(assetBundleName);
			while (open.Count > 0)
			{
				AssetBundle.ManifestEntry entry;
				if (bundles.TryGetValue(open.Pop(), out entry) && entry.dependencies != null)
				{
					foreach (string dependency in entry.dependencies.Where(d => d != assetBundleName && !found.Contains(d)))
					{
						found.Add(dependency);
						open.Push(dependency);
					}
				}
			}
			return found.ToArray();
		}

		public Hash128 GetAssetBundleHash(string assetBundleName)
		{
			AssetBundle.ManifestEntry entry;
			return bundles.TryGetValue(assetBundleName, out entry) ? Hash128.Parse(entry.hash) : new Hash128();
		}
	}

	public sealed class AssetBundleRequest : AsyncOperation
	{
		public Object asset { get; internal set; }
	}

	public struct Hash128
	{
		private readonly ulong high;
		private readonly ulong low;

		private Hash128(ulong high, ulong low)
		{
			this.high = high;
			this.low = low;
		}

		internal static Hash128 Parse(string hashString)
		{
			string hex = (hashString ?? "").Trim();
			hex = hex.Length > 32 ? hex.Substring(0, 32) : hex.PadRight(32, '0');
			ulong high, low;
			if (!ulong.TryParse(hex.Substring(0, 16), System.Globalization.NumberStyles.HexNumber, null, out high)
				|| !ulong.TryParse(hex.Substring(16), System.Globalization.NumberStyles.HexNumber, null, out low))
			{
				return new Hash128();
			}
			return new Hash128(high, low);
		}

		public override string ToString()
		{
			return high.ToString("x16") + low.ToString("x16");
		}
	}

	public static class Caching
	{
		public static bool IsVersionCached(string url, Hash128 hash)
		{
			return File.Exists(FileFor(url, hash));
		}

		// Like the engine, the cache keeps a bundle under the last segment of its URL's path, one file per hash.
		internal static string FileFor(string url, Hash128 hash)
		{
			string path = url.Split('?')[0];
			string name = path.Substring(path.LastIndexOf('/') + 1);
			return Path.Combine(Application.temporaryCachePath, "UnityCache", name.Length == 0 ? "_" : name, hash.ToString());
		}
	}
}
