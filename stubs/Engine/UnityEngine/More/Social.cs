// Stand-in for UnityEngine.Social (Game Center): the local user authenticates, and reported scores are recorded.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class LocalUser
	{
		public bool authenticated { get; private set; }
		public void Authenticate(Action<bool> callback)
		{
			// Always succeeds here; in Unity the platform decides, and it can fail.
			authenticated = true;
			callback(true);
		}
	}

	public static class Social
	{
		public static LocalUser localUser { get; } = new LocalUser();
		public static readonly List<KeyValuePair<string, long>> ReportedScores = new List<KeyValuePair<string, long>>();
		public static void ReportScore(long score, string board, Action<bool> callback)
		{
			ReportedScores.Add(new KeyValuePair<string, long>(board, score));
			callback(localUser.authenticated);
		}
	}
}
