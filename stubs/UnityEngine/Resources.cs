// Stand-in for the engine's Resources: text assets read from data/Resources, prefabs and assets from the host's builders, blank placeholders for art.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		private readonly byte[] data;

		public TextAsset() : this("")
		{
		}

		public TextAsset(string text)
		{
			data = System.Text.Encoding.UTF8.GetBytes(text ?? "");
		}

		internal TextAsset(byte[] bytes)
		{
			data = bytes;
		}

		public string text
		{
			get
			{
				int skip = data.Length >= 3 && data[0] == 0xEF && data[1] == 0xBB && data[2] == 0xBF ? 3 : 0;
				return System.Text.Encoding.UTF8.GetString(data, skip, data.Length - skip);
			}
		}

		public byte[] bytes { get { return data; } }

		public override string ToString()
		{
			return text;
		}
	}

	public sealed class ResourceRequest : AsyncOperation
	{
		public Object asset { get; internal set; }
	}

	public static class Resources
	{
		internal static string resourcesFolder = "";
		internal static readonly Dictionary<string, Func<Object>> builders = new Dictionary<string, Func<Object>>();
		private static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

		public static T Load<T>(string path) where T : Object
		{
			return Load(path, typeof(T)) as T;
		}

		public static Object Load(string path)
		{
			return Load(path, typeof(Object));
		}

		public static Object Load(string path, Type systemTypeInstance)
		{
			Object asset;
			string key = systemTypeInstance.FullName + ":" + path;
			if (loaded.TryGetValue(key, out asset) && asset)
			{
				return asset;
			}
			asset = Build(path, systemTypeInstance);
			if (asset != null)
			{
				loaded[key] = asset;
			}
			return asset;
		}

		private static Object Build(string path, Type type)
		{
			Func<Object> builder;
			if (builders.TryGetValue(path, out builder))
			{
				GameObject.assetDepth++;
				try
				{
					Object built = builder();
					built.name = Path.GetFileName(path);
					return type.IsInstanceOfType(built) ? built : null;
				}
				finally
				{
					GameObject.assetDepth--;
				}
			}
			if (type.IsAssignableFrom(typeof(TextAsset)))
			{
				string dir = Path.Combine(resourcesFolder, Path.GetDirectoryName(path) ?? "");
				string file = Directory.Exists(dir) ? Directory.GetFiles(dir, Path.GetFileName(path) + ".*").OrderBy(f => f).FirstOrDefault() : null;
				if (file != null)
				{
					return new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileName(path) };
				}
				return null;
			}
			// Any other art type gives a blank new object even when no such asset exists, where
			// Unity returns null.
			return Placeholder(path, type);
		}

		internal static Object Placeholder(string path, Type type)
		{
			if (type.IsAbstract || typeof(Component).IsAssignableFrom(type) || type == typeof(GameObject) || typeof(ScriptableObject).IsAssignableFrom(type))
			{
				return null;
			}
			Object art = (Object)Activator.CreateInstance(type, true);
			art.name = Path.GetFileName(path);
			return art;
		}

		public static ResourceRequest LoadAsync<T>(string path) where T : Object
		{
			return LoadAsync(path, typeof(T));
		}

		public static ResourceRequest LoadAsync(string path, Type type)
		{
			// Loads at once and returns a finished request, where Unity loads in the background.
			ResourceRequest request = new ResourceRequest { asset = Load(path, type) };
			request.SetDone();
			return request;
		}

		public static T GetBuiltinResource<T>(string path) where T : Object
		{
			return (T)Placeholder(path, typeof(T));
		}

		public static void UnloadAsset(Object assetToUnload)
		{
			foreach (string key in loaded.Where(p => p.Value == assetToUnload).Select(p => p.Key).ToList())
			{
				loaded.Remove(key);
			}
		}

		public static AsyncOperation UnloadUnusedAssets()
		{
			AsyncOperation op = new AsyncOperation();
			op.SetDone();
			return op;
		}

		internal static void Reset()
		{
			loaded.Clear();
		}
	}
}
