// Stand-in for UnityEngine.Time: a fixed step per frame (1/30 s), so runs repeat.
namespace UnityEngine
{
	public static class Time
	{
		public const float Step = 1f / 30f;
		public static float time { get; private set; }
		public static float deltaTime { get { return Step; } }
		public static float realtimeSinceStartup { get; private set; }
		public static int frameCount { get; private set; }

		internal static void Advance()
		{
			frameCount++;
			time += deltaTime;
			realtimeSinceStartup += Step;
		}
		internal static void Reset()
		{
			time = realtimeSinceStartup = 0;
			frameCount = 0;
		}
	}
}
