// Stands in for the DebugConsole script (on-screen log console): each line goes to standard output with a tag.
using System;

public static class DebugConsole
{
	public static void Log(string message) { Console.WriteLine("[Console] " + message); }

	public static void LogWarning(string message) { Console.WriteLine("[Console warning] " + message); }

	public static void LogError(string message) { Console.WriteLine("[Console error] " + message); }
}
