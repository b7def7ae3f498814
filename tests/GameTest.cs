// Each test starts from a fresh scene, ANIMAL_DATA folder and game server; the game's statics live on, so tests run one at a time.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class GameTest : IDisposable
{
	static readonly int Port = GameServer.Server.FreePort();
	protected GameServer.Server Server = new GameServer.Server();
	protected readonly List<string> Log = new List<string>();
	protected readonly List<string> ScenesLoaded = new List<string>();
	protected readonly string _data = Path.Combine(Path.GetTempPath(), "animal-test-" + Guid.NewGuid().ToString("N"));

	static GameTest()
	{
		Environment.SetEnvironmentVariable("ANIMAL_SERVER", "http://127.0.0.1:" + Port);
		Host.Scenes.Register();
	}

	protected GameTest()
	{
		Environment.SetEnvironmentVariable("ANIMAL_DATA", _data);
		Runtime.Reset();
		Server.Start(Port);
		Application.logMessageReceived += Logged;
		Runtime.SceneBuilt += ScenesLoaded.Add;
	}
	void Logged(string text, string stack, LogType type) { Log.Add(type + ": " + text); }

	public void Dispose()
	{
		Application.logMessageReceived -= Logged;
		Runtime.SceneBuilt -= ScenesLoaded.Add;
		Runtime.Reset();
		Server.Stop();
		if (Directory.Exists(_data)) Directory.Delete(_data, true);
	}

	// A new server with fresh state, on the same address.
	protected void Restart()
	{
		Server.Stop();
		Server = new GameServer.Server();
		Server.Start(Port);
	}

	// The server answers from a copy of the data files with one file changed, so a value can only have come from it.
	protected void Serve(string file, string from, string to)
	{
		string dir = Path.Combine(_data, "resources");
		Directory.CreateDirectory(dir);
		foreach (string f in Directory.GetFiles(Server.ResourcesPath)) File.Copy(f, Path.Combine(dir, Path.GetFileName(f)));
		string path = Path.Combine(dir, file);
		File.WriteAllText(path, File.ReadAllText(path).Replace(from, to));
		System.Environment.SetEnvironmentVariable("ANIMAL_RESOURCES", dir);
		Restart();
		System.Environment.SetEnvironmentVariable("ANIMAL_RESOURCES", null);
	}

	protected static void Wait(float seconds) { Host.Shell.Frames((int)Math.Ceiling(seconds / UnityEngine.Time.Step)); }
	protected static T Find<T>() where T : Component { return Runtime.AllObjects().SelectMany(g => g.GetComponents<T>()).FirstOrDefault(); }
	// Game time runs until the condition holds (at most the given seconds); whether it holds.
	protected static bool WaitFor(Func<bool> condition, float seconds)
	{
		for (int i = 0; i < seconds / UnityEngine.Time.Step && !condition(); i++) Host.Shell.Frames(1);
		return condition();
	}
	// Typed commands, as a player types them (click, type, send, key, wait...); returns what they print.
	protected static string Cmd(params string[] lines)
	{
		var output = new StringWriter();
		var shell = new Host.Shell(output);
		foreach (string line in lines) shell.Run(line);
		return output.ToString();
	}
	// An active object by its path (or the end of it), null when there is none.
	protected static GameObject Active(string path)
	{
		try { return Host.Shell.Find(path, true); } catch (Host.HostException) { return null; }
	}
}
