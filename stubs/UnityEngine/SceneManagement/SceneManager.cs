// Stand-in for the engine's SceneManager: each scene is built by the builder the host registered under its name.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single, Additive }

	public struct Scene
	{
		internal int handleValue;

		public int handle { get { return handleValue; } }

		public string name { get { return SceneManager.Info(this)?.name; } }

		/// <summary>
		/// The path is just the scene name here, where Unity gives the scene's asset path.
		/// </summary>
		public string path { get { return name; } }

		public int buildIndex { get { SceneManager.SceneInfo info = SceneManager.Info(this); return info == null ? -1 : info.buildIndex; } }

		public bool isLoaded { get { return SceneManager.Info(this) != null && SceneManager.Info(this).loaded; } }

		public int rootCount { get { return GetRootGameObjects().Length; } }

		public bool IsValid()
		{
			return SceneManager.Info(this) != null;
		}

		public GameObject[] GetRootGameObjects()
		{
			int h = handleValue;
			return GameObject.liveObjects.Where(g => g.transform.parent == null && g.sceneValue.handleValue == h).ToArray();
		}

		public override bool Equals(object other)
		{
			return other is Scene && ((Scene)other).handleValue == handleValue;
		}

		public override int GetHashCode()
		{
			return handleValue;
		}

		public static bool operator ==(Scene lhs, Scene rhs)
		{
			return lhs.handleValue == rhs.handleValue;
		}

		public static bool operator !=(Scene lhs, Scene rhs)
		{
			return lhs.handleValue != rhs.handleValue;
		}
	}

	public static class SceneManager
	{
		internal sealed class SceneInfo
		{
			public string name;
			public int buildIndex;
			public bool loaded;
		}

		private sealed class PendingLoad
		{
			public string name;
			public LoadSceneMode mode;
			public AsyncOperation operation;
		}

		internal static readonly List<string> buildScenes = new List<string>();
		internal static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
		private static readonly Dictionary<int, SceneInfo> scenes = new Dictionary<int, SceneInfo>();
		private static readonly List<PendingLoad> pending = new List<PendingLoad>();
		private static int nextHandle = 1;
		private static Scene activeScene;
		internal static Scene dontDestroyOnLoadScene;
		internal static Scene sceneForNewObjects;

		public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
		public static event UnityAction<Scene> sceneUnloaded;
		public static event UnityAction<Scene, Scene> activeSceneChanged;

		static SceneManager()
		{
			Reset();
		}

		internal static void Reset()
		{
			scenes.Clear();
			pending.Clear();
			sceneLoaded = null;
			sceneUnloaded = null;
			activeSceneChanged = null;
			dontDestroyOnLoadScene = NewScene("DontDestroyOnLoad", -1);
			activeScene = NewScene("", -1);
			sceneForNewObjects = activeScene;
		}

		private static Scene NewScene(string name, int buildIndex)
		{
			Scene s = new Scene { handleValue = nextHandle++ };
			scenes[s.handleValue] = new SceneInfo { name = name, buildIndex = buildIndex, loaded = true };
			return s;
		}

		internal static SceneInfo Info(Scene scene)
		{
			SceneInfo info;
			return scenes.TryGetValue(scene.handleValue, out info) ? info : null;
		}

		public static int sceneCount { get { return scenes.Count(p => p.Value.loaded && p.Key != dontDestroyOnLoadScene.handleValue); } }

		public static Scene GetActiveScene()
		{
			return activeScene;
		}

		public static Scene GetSceneAt(int index)
		{
			return new Scene { handleValue = scenes.Where(p => p.Value.loaded && p.Key != dontDestroyOnLoadScene.handleValue).Select(p => p.Key).ElementAt(index) };
		}

		public static Scene GetSceneByName(string name)
		{
			return new Scene { handleValue = scenes.Where(p => p.Value.name == name && p.Value.loaded).Select(p => p.Key).FirstOrDefault() };
		}

		public static void LoadScene(string sceneName)
		{
			LoadScene(sceneName, LoadSceneMode.Single);
		}

		public static void LoadScene(string sceneName, LoadSceneMode mode)
		{
			Queue(sceneName, mode);
		}

		public static void LoadScene(int sceneBuildIndex)
		{
			LoadScene(buildScenes[sceneBuildIndex], LoadSceneMode.Single);
		}

		public static AsyncOperation LoadSceneAsync(string sceneName)
		{
			return LoadSceneAsync(sceneName, LoadSceneMode.Single);
		}

		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
		{
			return Queue(sceneName, mode);
		}

		private static AsyncOperation Queue(string sceneName, LoadSceneMode mode)
		{
			if (!builders.ContainsKey(sceneName))
			{
				Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
				return null;
			}
			// Progress is 0.9 from the start, the value Unity holds at while activation is held
			// back.
			AsyncOperation op = new AsyncOperation { progress = 0.9f };
			pending.Add(new PendingLoad { name = sceneName, mode = mode, operation = op });
			return op;
		}

		public static bool UnloadScene(string sceneName)
		{
			Scene scene = GetSceneByName(sceneName);
			if (!scene.IsValid())
			{
				return false;
			}
			Unload(scene);
			return true;
		}

		public static AsyncOperation UnloadSceneAsync(string sceneName)
		{
			// Unloads at once and hands back a finished operation even when no scene had the name,
			// where Unity unloads over later frames.
			UnloadScene(sceneName);
			AsyncOperation op = new AsyncOperation();
			op.SetDone();
			return op;
		}

		private static void Unload(Scene scene)
		{
			foreach (GameObject go in scene.GetRootGameObjects())
			{
				go.DestroyNow();
			}
			scenes[scene.handleValue].loaded = false;
			scenes.Remove(scene.handleValue);
			sceneUnloaded?.Invoke(scene);
		}

		internal static void ProcessPendingLoads()
		{
			foreach (PendingLoad load in pending.ToArray())
			{
				if (!load.operation.allowSceneActivation)
				{
					continue;
				}
				pending.Remove(load);
				Load(load.name, load.mode);
				load.operation.SetDone();
			}
		}

		private static void Load(string sceneName, LoadSceneMode mode)
		{
			Scene previous = activeScene;
			if (mode == LoadSceneMode.Single)
			{
				foreach (int handle in scenes.Keys.ToArray())
				{
					if (handle != dontDestroyOnLoadScene.handleValue)
					{
						Unload(new Scene { handleValue = handle });
					}
				}
			}
			Scene scene = NewScene(sceneName, buildScenes.IndexOf(sceneName));
			Scene outer = sceneForNewObjects;
			sceneForNewObjects = scene;
			bool outerDefer = PlayerLoop.deferLifecycle;
			PlayerLoop.deferLifecycle = true;
			try
			{
				builders[sceneName]();
			}
			finally
			{
				PlayerLoop.deferLifecycle = outerDefer;
				sceneForNewObjects = mode == LoadSceneMode.Single ? scene : outer;
			}
			if (mode == LoadSceneMode.Single)
			{
				activeScene = scene;
				Time.levelLoadTime = Time.time;
			}
			foreach (GameObject root in scene.GetRootGameObjects())
			{
				if (root.activeInHierarchy)
				{
					PlayerLoop.Activate(root);
				}
			}
			sceneLoaded?.Invoke(scene, mode);
			if (mode == LoadSceneMode.Single)
			{
				activeSceneChanged?.Invoke(previous, scene);
			}
		}
	}
}
