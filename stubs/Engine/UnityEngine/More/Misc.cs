// Stand-in for UnityEngine.ScriptableObject, MissingReferenceException, Ping (sends nothing), Profiler and GUI (what OnGUI draws in a frame is kept as text).
namespace UnityEngine
{
	public class ScriptableObject : Object { }

	public class MissingReferenceException : System.SystemException
	{
		public MissingReferenceException() { }
		public MissingReferenceException(string message) : base(message) { }
	}

	public sealed class Ping
	{
		public Ping(string address) { }
		public bool isDone { get { return true; } }
		public int time { get { return -1; } }
		public void DestroyPing() { }
	}

	public static class Profiler
	{
		public static int maxNumberOfSamplesPerFrame { get; set; }
	}

	public static class GUI
	{
		// What the last frame's OnGUI calls drew, for the host's screen.
		public static readonly System.Collections.Generic.List<string> Drawn = new System.Collections.Generic.List<string>();
		public static string TextArea(Rect position, string text) { Drawn.Add("text area \"" + text + "\""); return text; }
	}
}
