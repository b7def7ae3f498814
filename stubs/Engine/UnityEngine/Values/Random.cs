// Stands in for UnityEngine.Random: a seeded System.Random, so runs repeat.
namespace UnityEngine
{
	public static class Random
	{
		/// <summary>
		/// Unity seeds randomly at startup; this seed is fixed.
		/// </summary>
		const int kSeed = 20170101;
		static System.Random _random = new System.Random(kSeed);
		internal static void Reset() { _random = new System.Random(kSeed); }

		// min inclusive, max exclusive; max below min counts down as Unity does
		public static int Range(int min, int max)
		{
			if (min == max)
				return min;
			if (min < max)
				return _random.Next(min, max);
			return _random.Next(max + 1, min + 1);
		}

		// both ends inclusive
		public static float Range(float min, float max)
		{
			float t = _random.Next(0, (1 << 24) + 1) / (float)(1 << 24);
			return min + (max - min) * t;
		}
	}
}
