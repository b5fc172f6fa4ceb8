// The host's handle on the engine stand-in: registers scenes and prefabs, chooses the folders, runs frames and resets between runs.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public static class EngineHost
	{
		public static readonly Dictionary<string, string> hostTable = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

		public static bool quitRequested { get { return Application.quitRequested; } }

		public static void SetFolders(string dataFolder, string resourcesFolder)
		{
			Application.dataFolder = dataFolder;
			Resources.resourcesFolder = resourcesFolder;
		}

		public static void RegisterScene(string name, Action build)
		{
			if (!SceneManager.buildScenes.Contains(name))
			{
				SceneManager.buildScenes.Add(name);
			}
			SceneManager.builders[name] = build;
		}

		public static void RegisterAsset(string path, Func<Object> build)
		{
			Resources.builders[path] = build;
		}

		/// <summary>
		/// What the immediate-mode GUI drew in the last frame: "text <label>" and "button <text>".
		/// </summary>
		public static IReadOnlyList<string> guiDrawn { get { return GUILayout.drawn; } }

		/// <summary>
		/// A touch on the GUI button of that text: it is clicked when next drawn.
		/// </summary>
		public static void PressGUIButton(string text)
		{
			GUILayout.pressed = text;
		}

		public static void RunFrame()
		{
			PlayerLoop.RunFrame();
		}

		public static void Reset()
		{
			// An OnDestroy may make an object anew (an on-demand singleton); that one goes too.
			while (GameObject.liveObjects.Exists(go => go.transform.parent == null))
			{
				GameObject.liveObjects.Find(go => go.transform.parent == null).DestroyNow();
			}
			GameObject.liveObjects.Clear();
			ScriptableObject.liveInstances.Clear();
			PlayerLoop.Reset();
			SceneManager.Reset();
			Resources.Reset();
			Application.Reset();
			Time.Reset();
			TouchScreenKeyboard.current = null;
			GUILayout.drawn.Clear();
			GUILayout.pressed = null;
			Input.Reset();
			AndroidDevice.Reset();
			AkSoundEngine.Reset();
		}
	}
}
