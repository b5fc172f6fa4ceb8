// Stand-in for the engine's Application: an Android player whose folders the host chooses; Quit ends the frame loop.
using System;

namespace UnityEngine
{
	public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }

	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

	public enum SystemLanguage { Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese, Finnish, French, German, Greek, Hebrew, Hugarian, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown, Hungarian = 18 }

	public static class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);

		public static event LogCallback logMessageReceived;
		public static event LogCallback logMessageReceivedThreaded;

		internal static string dataFolder = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "DragonFire");
		internal static bool quitRequested;

		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
		public static bool isPlaying { get { return true; } }
		public static bool isEditor { get { return false; } }
		public static bool isMobilePlatform { get { return true; } }
		public static bool isConsolePlatform { get { return false; } }
		public static bool isWebPlayer { get { return false; } }
		/// <summary>
		/// Settable here; in Unity, version and productName are read-only.
		/// </summary>
		public static string version { get; set; } = "1.0";
		public static string productName { get; set; } = "DragonFire";
		public static string bundleIdentifier { get; set; } = "com.privotro.dragonfire";
		public static string absoluteURL { get { return ""; } }
		public static int targetFrameRate { get; set; } = 30;
		public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
		public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
		public static string persistentDataPath { get { return Folder("persistent"); } }
		public static string temporaryCachePath { get { return Folder("cache"); } }
		public static string streamingAssetsPath { get { return Folder("streaming"); } }

		private static string Folder(string name)
		{
			string path = System.IO.Path.Combine(dataFolder, name);
			System.IO.Directory.CreateDirectory(path);
			return path;
		}

		public static void Quit()
		{
			Debug.Log("Application.Quit");
			if (!quitRequested)
			{
				quitRequested = true;
				PlayerLoop.BroadcastApplicationMessage("OnApplicationQuit", null);
			}
		}

		public static void OpenURL(string url)
		{
			// Only logs; Unity hands the URL to the system to open.
			Debug.Log("Application.OpenURL " + url);
		}

		internal static void RaiseLog(string condition, string stackTrace, LogType type)
		{
			logMessageReceived?.Invoke(condition, stackTrace, type);
			logMessageReceivedThreaded?.Invoke(condition, stackTrace, type);
		}

		internal static void Reset()
		{
			quitRequested = false;
			logMessageReceived = null;
			logMessageReceivedThreaded = null;
		}
	}
}
