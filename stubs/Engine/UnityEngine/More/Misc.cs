// Stand-in for UnityEngine.ScriptableObject, MissingReferenceException, Ping (sends nothing), Profiler and GUI (OnGUI is never called).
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
		public static string TextArea(Rect position, string text) { return text; }
	}
}
