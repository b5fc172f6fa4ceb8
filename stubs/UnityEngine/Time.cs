// Stand-in for the engine's Time: a fixed step per frame, scaled by timeScale, so that runs repeat exactly.
namespace UnityEngine
{
	public static class Time
	{
		public const float frameStep = 1f / 30f;

		public static float time { get; private set; }
		public static float deltaTime { get; private set; }
		public static float unscaledTime { get; private set; }
		public static float unscaledDeltaTime { get; private set; }
		public static float realtimeSinceStartup { get; private set; }
		public static float timeSinceLevelLoad { get { return time - levelLoadTime; } }
		public static float fixedTime { get; internal set; }
		public static float fixedDeltaTime { get; set; } = 0.02f;
		/// <summary>
		/// Equals deltaTime here; Unity gives a smoothed average over frames.
		/// </summary>
		public static float smoothDeltaTime { get { return deltaTime; } }
		public static float maximumDeltaTime { get; set; } = 0.3333333f;
		public static float timeScale { get; set; } = 1f;
		public static int frameCount { get; private set; }
		internal static float levelLoadTime;

		internal static void Advance()
		{
			frameCount++;
			unscaledDeltaTime = frameStep;
			unscaledTime += frameStep;
			realtimeSinceStartup += frameStep;
			deltaTime = frameStep * timeScale;
			time += deltaTime;
		}

		internal static void Reset()
		{
			time = deltaTime = unscaledTime = unscaledDeltaTime = realtimeSinceStartup = fixedTime = levelLoadTime = 0f;
			timeScale = 1f;
			fixedDeltaTime = 0.02f;
			frameCount = 0;
		}
	}
}
