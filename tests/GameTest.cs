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
	/// <summary>
	/// One port per process: the address set in the static constructor stays valid for every test
	/// and every restarted server.
	/// </summary>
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
		// the game's statics that earlier tests change: each test starts online, outside the dungeon and the arena, with no coins
		ANIMAL_GameData.OFFLINE = ANIMAL_GameData.DUNGEONMODE = ANIMAL_GameData.ARENAMODE = false;
		ANIMAL_BazarUserMonay._coins = 0;
		Server.Start(Port);
		// Handlers are removed in Dispose; otherwise earlier test instances would keep collecting
		// logs and scene names.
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
		// Each test's data folder has a GUID name and is deleted recursively.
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
		// File.Copy does not overwrite, so a second Serve in the same test throws because the
		// copies already exist.
		foreach (string f in Directory.GetFiles(Server.ResourcesPath)) File.Copy(f, Path.Combine(dir, Path.GetFileName(f)));
		string path = Path.Combine(dir, file);
		File.WriteAllText(path, File.ReadAllText(path).Replace(from, to));
		// The variable is set only across Restart, so the server made there is the one that picks
		// up the copy.
		System.Environment.SetEnvironmentVariable("ANIMAL_RESOURCES", dir);
		Restart();
		System.Environment.SetEnvironmentVariable("ANIMAL_RESOURCES", null);
	}

	// What the server answers to a form (the game's own address of the endpoint).
	protected static string Post(string url, params string[] fields)
	{
		WWWForm form = new WWWForm();
		// Fields come as name/value pairs, so an odd count throws on the last name; ("user_id",
		// "7", "version", "1.5") adds two fields.
		for (int i = 0; i < fields.Length; i += 2) form.AddField(fields[i], fields[i + 1]);
		return new WWW(url, form).text;
	}
	/// <summary>
	/// Frames = seconds / Step, rounded up; with a Step of 0.02, 0.5 s gives 25 frames.
	/// </summary>
	protected static void Wait(float seconds) { Host.Shell.Frames((int)Math.Ceiling(seconds / UnityEngine.Time.Step)); }
	protected static T Find<T>() where T : Component { return Runtime.AllObjects().SelectMany(g => g.GetComponents<T>()).FirstOrDefault(); }
	// Game time runs until the condition holds (at most the given seconds); whether it holds.
	protected static bool WaitFor(Func<bool> condition, float seconds)
	{
		// The condition is checked once more after the loop, so the result is its final state;
		// with zero seconds it is checked once and no frame runs.
		for (int i = 0; i < seconds / UnityEngine.Time.Step && !condition(); i++) Host.Shell.Frames(1);
		return condition();
	}
	// Typed commands, as a player types them (click, type, send, key, wait...); returns what they print.
	protected static string Cmd(params string[] lines)
	{
		var output = new StringWriter();
		var shell = new Host.Shell(output);
		// Every call uses a new shell, and its lines run in order.
		foreach (string line in lines) shell.Run(line);
		return output.ToString();
	}
	// Shared helper: starts the program and, as a player does, registers a new user through the start dialog and
	// the register form, logs in (remember me on, if asked) and waits until the hall is filled: the hall avatars from the
	// server, the deck loaded, the black-card bar; the daily reward (shown once per run) is closed and so is the Facebook
	// question that ends the new-challenge check, so the hall's buttons are on. Tutorials are tapped through.
	protected static void ReachHall(string name = "tester", string password = "secret1", bool rememberMe = false)
	{
		StartDialog();
		Register(name, password);
		LogIn(name, password, rememberMe);
	}
	// From the start dialog: registers a new user (secret answer "answer") and waits for the login dialog.
	protected static void Register(string name, string password)
	{
		Cmd("click _prefabsMainMenu(Clone)/Register", "type _prefabsDialogRegister/_username " + name, "type _prefabsDialogRegister/_password " + password,
			"type _prefabsDialogRegister/_rispostaSegreta answer", "click _buttonRegiter");
		Assert.True(Through(() => Active("_prefabsDialogLogin(Clone)/ButtonLogin") != null, 10), "the login dialog after registering");
	}
	// The program's start, with the game's statics as a new process has them (an earlier test's run changed them).
	protected static void StartProgram()
	{
		ANIMAL_GameData.FromOS = true;
		// Resets private statics by field name through reflection; if a field is renamed, GetField
		// returns null and this line throws.
		foreach (string once in new[] { "_daily", "_checkAlertMessage", "_thereAreIncompatibleCard" })
			typeof(ANIMAL_MainMenuController).GetField(once, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, false);
		Host.Scenes.Start();
	}
	// The program's start up to the start dialog (log in, register, exit), the administrator message closed.
	protected static void StartDialog()
	{
		StartProgram();
		Assert.True(Through(() => Active("_prefabsDialogMessageBox(Clone)") != null, 10), "the administrator message");
		Cmd("click _prefabsDialogMessageBox(Clone)/_button");
		Assert.True(Through(() => Active("_prefabsMainMenu(Clone)/Register") != null, 10), "the start dialog");
	}
	// In the login dialog: logs in and waits until the hall is filled (see ReachHall).
	protected static void LogIn(string name, string password, bool rememberMe = false)
	{
		Cmd("type _prefabsDialogLogin(Clone)/_username " + name, "type _prefabsDialogLogin(Clone)/_password " + password);
		if (rememberMe) Cmd("click _prefabsDialogLogin(Clone)/_ricordami");
		Cmd("click ButtonLogin");
		HallFilled();
	}
	// Waits until the hall is filled (its avatars placed, the wait overlay gone), then answers no to the Facebook question
	// that follows the new-challenge check the first time; then the card pictures' download, whose update fills the hall again.
	protected static void HallFilled()
	{
		Func<bool> filled = () => Active("_avatarsLocators/Locator0") != null && Active("_avatarsLocators").GetComponentsInChildren<ANIMAL_Avatar>().Length > 0
			&& Active("_prefabsAttendere(Clone)") == null && Active("_prefabsDialogDownload(Clone)") == null && Active("_prefabsDialogUpdate(Clone)") == null;
		Assert.True(Through(filled, 20), "the hall filled");
		// The Facebook question is waited for only 2 s; when it does not appear, nothing is
		// answered.
		if (Through(() => Active("_prefabsDialogMessageBoxFacebook(Clone)") != null, 2))
			Cmd("send _prefabsDialogMessageBoxFacebook(Clone) NO");
		// download.bin in the persistent data path marks that the pictures have been downloaded.
		Assert.True(Through(() => File.Exists(Path.Combine(Application.persistentDataPath, "download.bin")) && filled(), 20), "the pictures downloaded, the hall filled again");
		Cmd("wait 1");
	}
	// Game time runs, tutorials are tapped through and the daily reward is closed once given, until the condition holds.
	protected static bool Through(Func<bool> condition, float seconds)
	{
		return WaitFor(() =>
		{
			if (Active("Skin/Hand") != null) Cmd("click Skin/Hand", "wait 0.1");
			GameObject daily = Active("_prefabsDaily(Clone)");
			// The daily reward is closed only once a reward shows (a rock's first child active) or
			// the no-reward message is on.
			if (daily != null && (daily.GetComponent<ANIMAL_RewardFidelity>()._rocks.Any(r => r.transform.GetChild(0).gameObject.activeSelf)
				|| daily.GetComponent<ANIMAL_RewardFidelity>()._noRewardMessage.activeSelf))
				Cmd("click _prefabsDaily(Clone)/Panel/OK");
			return condition();
		}, seconds);
	}
	// An active object by its path (or the end of it), null when there is none.
	protected static GameObject Active(string path)
	{
		// The shell's Find throws HostException when nothing matches; that becomes null here.
		try { return Host.Shell.Find(path, true); } catch (Host.HostException) { return null; }
	}
}
