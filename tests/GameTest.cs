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

	protected static void Wait(float seconds) { Host.Shell.Frames((int)Math.Ceiling(seconds / UnityEngine.Time.Step)); }
	protected static T Find<T>() where T : Component { return Runtime.AllObjects().SelectMany(g => g.GetComponents<T>()).FirstOrDefault(); }
}
