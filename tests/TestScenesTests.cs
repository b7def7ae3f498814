// The first commit's test scenes, started by name as the start program does, each doing what its script sets out to do.
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class TestScenesTests : GameTest
{
	static GameObject At(string path) { return Host.Shell.Find(path, true); }
	/// <summary>
	/// Each click runs through a fresh shell whose output is discarded.
	/// </summary>
	static void Click(string path) { new Host.Shell(TextWriter.Null).Run("click " + path); }

	[Fact]
	public void TestArabicShowsTheTextAndTheFixShapesIt()
	{
		Host.Scenes.Start("TestArabo");
		Host.Shell.Frames(1);
		// The scene draws exactly one GUI text area with the raw text, while the two fixed
		// components receive the reshaped forms.
		Assert.Equal("text area \"أهْلاً وَسَهْلاً\"", GUI.Drawn.Single());
		Assert.Equal("ﻼًﻬْﺳَﻭَ ﻼًﻫْﺃ", At("Fix3dText").GetComponent<TextMesh>().text);
		Assert.EndsWith("Will appear correctly as:\nﻼﻬﺳﻭ ﻼﻫﺃ", At("SetArabicText").GetComponent<GUIText>().text);
	}

	[Fact]
	public void TestLoginAsksForTheMissingUserThenPassword()
	{
		Host.Scenes.Start("TestLogin");
		Host.Shell.Frames(1);
		Click("Login");
		Assert.Equal("Missing User name", At("_prefabsDialogMessageBox(Clone)/_text").GetComponent<UnityEngine.UI.Text>().text);
		// While the message box is shown, the login button is disabled; OK closes the box, and
		// once a user name is typed, the next missing field reported is the password.
		Assert.False(At("_prefabsDialogLogin(Clone)/Login").GetComponent<UnityEngine.UI.Button>().enabled);
		Click("OK");
		new Host.Shell(TextWriter.Null).Run("type _username pippo");
		Click("Login");
		Assert.Equal("Missing password", At("_prefabsDialogMessageBox(Clone)/_text").GetComponent<UnityEngine.UI.Text>().text);
	}

	[Fact]
	public void TheRegExpAndBadWordTestsLogTheirVerdict()
	{
		Host.Scenes.Start("TestRegExp");
		Host.Shell.Frames(2);
		Assert.Contains("Log: True", Log);
		Host.Scenes.Start("ANIMAL_TestBadWords");
		Wait(1.5f);
		// The wait lets the bad-word check finish before its warning is looked for in the log.
		Assert.Contains("Warning:  parola non valida ", Log);
	}

	[Fact]
	public void TestDownloadSpriteSavesThePictureAndShowsItFromDisk()
	{
		Host.Scenes.Start("Test_DownloadSprite");
		Wait(1.5f);
		// Bytes 1 to 3 of a PNG file's signature spell "PNG", so this checks that the saved
		// picture is a real PNG.
		Assert.Equal("PNG", System.Text.Encoding.ASCII.GetString(File.ReadAllBytes(Path.Combine(_data, "1001.png")), 1, 3));
		Assert.NotNull(At("Test_DownloadSprite/Sprite").GetComponent<SpriteRenderer>().sprite);
	}

	[Fact]
	public void TestDungeonMapShowsTheTouchedRoomAndSavesIt()
	{
		Host.Scenes.Start("ANIMAL_TestDungeonMap");
		Wait(1);
		Click("NewDungeon");
		ANIMAL_DungeonMap map = ANIMAL_DungeonMap.GetInstance();
		// This picks the first unvisited room, skipping the null cells of the room grid.
		ANIMAL_DungeonMapNode room = map._data._rooms.Cast<ANIMAL_DungeonMapNode>().First(r => r != null && !r.Visited);
		Click("Map/Room" + room._x + "_" + room._y);
		Assert.True(room.Visited);
		Assert.Equal(room.ToString(), At("TestDungeonMap/_info").GetComponent<tk2dTextMesh>().text);
		Click("CreateDungeon");	// the map saved by the touch
		// The current room after recreating the map matches the touched room, which shows that the
		// touch saved it.
		Assert.Equal(room._x + "," + room._y, ANIMAL_DungeonMap.GetInstance()._data._currentRoomX + "," + ANIMAL_DungeonMap.GetInstance()._data._currentRoomY);
	}

	[Fact]
	public void TestParserAndMenuTestDeckRun()
	{
		Host.Scenes.Start("TestParser");
		Host.Shell.Frames(1);
		Host.Scenes.Start("ANIMAL_MenuTestDeck");
		Host.Shell.Frames(1);
		// The deck menu fills in 100 entries, and neither scene logs an error or exception line.
		Assert.Equal(100, At("MenuTestDeck/_contentDeckContainer").transform.childCount);
		Assert.DoesNotContain(Log, l => l.StartsWith("Error") || l.StartsWith("Exception"));
	}
}
