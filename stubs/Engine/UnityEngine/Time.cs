// Stand-in for UnityEngine.Time: a fixed step per frame (1/30 s), so runs repeat.
namespace UnityEngine
{
	public static class Time
	{
		public const float Step = 1f / 30f;
		static float _levelLoadedAt;
		public static float time { get; private set; }
		public static float deltaTime { get { return Step * timeScale; } }
		public static float unscaledDeltaTime { get { return Step; } }
		public static float smoothDeltaTime { get { return deltaTime; } }
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static float timeScale { get; set; } = 1;
		public static float realtimeSinceStartup { get; private set; }
		public static float unscaledTime { get { return realtimeSinceStartup; } }
		public static float timeSinceLevelLoad { get { return time - _levelLoadedAt; } }
		public static int frameCount { get; private set; }

		internal static void Advance()
		{
			frameCount++;
			time += deltaTime;
			realtimeSinceStartup += Step;
		}
		internal static void LevelLoaded() { _levelLoadedAt = time; }
		internal static void Reset()
		{
			time = realtimeSinceStartup = _levelLoadedAt = 0;
			frameCount = 0;
			timeScale = 1;
		}
	}
}
