// Stand-in for the engine's Screen, SystemInfo, Handheld and Profiler: a fixed portrait phone (1080x1920) with plenty of memory; settings the game changes are kept.
using System;

namespace UnityEngine
{
	public enum ScreenOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, AutoRotation, Landscape = 3 }

	public enum DeviceOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, FaceUp, FaceDown }

	public enum FullScreenMovieControlMode { Full, Minimal, CancelOnInput, Hidden }

	public struct Resolution
	{
		public int width { get; set; }
		public int height { get; set; }
	}

	public static class Screen
	{
		public static int width { get { return 1080; } }
		public static int height { get { return 1920; } }
		public static float dpi { get { return 420f; } }
		public static ScreenOrientation orientation { get; set; } = ScreenOrientation.Portrait;

		/// -2 is the system's setting, -1 never sleep, as the engine's SleepTimeout constants say.
		public static int sleepTimeout { get; set; } = -2;

		public static Resolution currentResolution { get { return new Resolution { width = width, height = height }; } }
	}

	public static class SystemInfo
	{
		public static string deviceModel { get { return "StandIn Phone X1"; } }
		public static string deviceName { get { return "StandIn Phone"; } }
		public static string deviceUniqueIdentifier { get { return "5f1c2a9e8b3d4c7f9a0e6b2d1c3f4a5b"; } }
		public static string operatingSystem { get { return "Android OS 9 / API-28"; } }
		public static int systemMemorySize { get { return 4096; } }
	}

	public static class Handheld
	{
		/// No video plays here; the call returns at once as if the movie ended.
		public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode)
		{
			return true;
		}
	}

	public static class Profiler
	{
		/// Bytes the managed heap holds now.
		public static long GetTotalAllocatedMemory()
		{
			return GC.GetTotalMemory(false);
		}
	}
}
