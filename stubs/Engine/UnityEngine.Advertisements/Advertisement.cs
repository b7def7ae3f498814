// Stands in for Unity Ads (UnityEngine.Advertisements): always ready; Show plays an ad that ends at once.
namespace UnityEngine.Advertisements
{
	public static class Advertisement
	{
		// For tests: how many ads were shown.
		public static int StandInShowCount;

		public static bool isSupported { get { return true; } }
		public static bool isInitialized { get { return true; } }
		public static bool isShowing { get { return false; } }

		public static bool IsReady() { return true; }

		public static void Show() { StandInShowCount++; }
	}
}
