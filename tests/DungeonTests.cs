// The dungeon: its config, the mission menu, the rooms (moving, map, chests, avatars), mission end, the arena.
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class DungeonTests : GameTest
{
	// What the hall holds when its training button loads the dungeon menu: a logged-in player with a deck.
	protected void ToDungeonMenu()
	{
		Host.Scenes.Start();
		Wait(0.5f);
		ANIMAL_Player p = ANIMAL_GameData.Instance.Player;
		p.Properties = new ANIMAL_ServerProtocol.PLAYER { _avatar = new ANIMAL_ServerProtocol.AVATAR { _id = 7, _name = "Tester", _exp = 30 } };
		foreach (string card in File.ReadAllLines(Path.Combine(Server.ResourcesPath, "_cards.txt")).Where(c => c.Split('@')[2] != "s" && c.Split('@')[2] != "b"))
			p.Deck.AddCardFromString(card);
		SceneManager.LoadScene("FakeDungeonMenu");
		Wait(1);
	}
	protected static void Run(string commands)
	{
		var shell = new Host.Shell(System.Console.Out);
		foreach (string line in commands.Split('\n')) shell.Run(line);
	}
	// Into the first room of a mission, through its first tutorial (a touch shows a text whole, the next goes on).
	protected void EnterMission(string node)
	{
		ToDungeonMenu();
		Run("click " + node + "\nwait 5\n" + string.Concat(Enumerable.Repeat("click Map\nwait 0.2\n", 8)));
	}
	// What a won battle does to each avatar of the room, then the room again.
	protected static void WinRoom()
	{
		ANIMAL_DungeonMapNode room = ANIMAL_DungeonMap.GetInstance().GetCurrentRoom();
		foreach (ANIMAL_DungeonMapNode.Avatar a in room._avatar) room.SetAvatarDefeat(a._data);
		SceneManager.LoadScene("FakeDungeonGame");
		Wait(6);
	}

	[Fact]
	public void TheDungeonConfigLoadsFromTheServerOrElseFromTheLocalFile()
	{
		Host.Scenes.Start();
		Wait(0.5f);
		Assert.True(ANIMAL_DungeonGameData.Done);
		Assert.Contains("Log: *** Downloaded dungeon from WWW", Log);
		var dungeons = ANIMAL_DungeonGameData.GetInstance().GetDungeons();
		Assert.Equal(new[] { "Rovine della Tigre", "Tempio del Serpente" }, dungeons.Select(d => d.Name));
		Assert.Equal(ANIMAL_DungeonGameData.Dungeon.MissionType.kFindObjects, dungeons[1].GetMissionType());
		Assert.Equal(2, dungeons[1].GetMissionObjectCount());
		Assert.Equal("pack0", ANIMAL_DungeonGameData.GetInstance().GetParameters().Values["cardpack_easy"]._string);

		Server.Stop();
		ANIMAL_DungeonGameData.GetInstance().Load();
		Wait(0.5f);
		Assert.Contains("Log: *** Downloaded dungeon from LOCAL parameters", Log);
		Assert.Equal(2, ANIMAL_DungeonGameData.GetInstance().GetDungeons().Count);
		Assert.Equal(16, ANIMAL_DungeonGameData.GetInstance().GetCardPackByName("pack0")._data.Count);
	}

	[Fact]
	public void ChoosingAMissionEntersItsFirstRoom()
	{
		ToDungeonMenu();
		Assert.Equal("Tempio del Serpente", Find<ANIMAL_DungeonMenu>()._missions[1].transform.Find("Sprite/Label").GetComponent<tk2dTextMesh>().text);
		Run("click Mission2\nwait 3");
		Assert.Equal("DungeonGame", ScenesLoaded.Last());
		ANIMAL_DungeonMenu.Mission m = ANIMAL_DungeonMenu.CurrentMission;
		Assert.Equal(("Tempio del Serpente", DungeonMissionType.kNormal, DungeonMissionMode.kFindObjects, 2), (m._name, m._type, m._mode, m._findObjectsCount));
		Assert.Equal(DungeonMissionType.kNormal, ANIMAL_DungeonMenu._lastMissionDifficulty);
		Assert.True(ANIMAL_GameData.DUNGEONMODE);
		ANIMAL_DungeonMapNode room = ANIMAL_DungeonMap.GetInstance().GetCurrentRoom();
		Assert.Equal((5, 9), (room._x, room._y));
		Assert.True(room.IsVisited);
		Assert.Equal(room._avatar.Count, Find<ANIMAL_DungeonMain>().Avatars.Count);
		Assert.NotNull(Find<ANIMAL_DungeonRoom>());
		Assert.True(Util_File.Exists(m._file + ".dat", true), "the map is saved");
	}

	[Fact]
	public void MovingToTheNextRoomUpdatesTheMapAndTheSaveRestoresIt()
	{
		EnterMission("Mission1");
		WinRoom();
		Assert.True(ANIMAL_DungeonMap.GetInstance().GetCurrentRoom().RoomEmpty);
		ANIMAL_DungeonDoor door = Active<ANIMAL_DungeonDoor>();
		Assert.True(door.transform.Find("IconDoorOpenClose/Open").gameObject.activeSelf, "the door opened once the room was empty");
		(int x, int y) next = (door._room._x, door._room._y);
		Run("click Open\nwait 3");
		ANIMAL_DungeonMapNode room = ANIMAL_DungeonMap.GetInstance().GetCurrentRoom();
		Assert.Equal(next, (room._x, room._y));
		Assert.True(room.IsVisited);
		Assert.Equal((5, 9), (ANIMAL_DungeonMain._lastRoomX, ANIMAL_DungeonMain._lastRoomY));
		Assert.Equal(new Color(194f / 255, 134f / 255, 30f / 255), Shell("Room5_9").GetComponent<tk2dSprite>().color);
		Assert.True(Shell("Room" + next.x + "_" + next.y).GetComponent<Renderer>().enabled);
		Assert.False(Shell("Room0_0").GetComponent<Renderer>().enabled);
		Assert.True(Enumerable.Range(0, 30).Any(i => { Wait(0.1f); return Runtime.AllObjects().Any(g => g.name == "Particle(Clone)"); }), "the fog drifts");

		Run("click _buttonExit\nwait 1\nclick _prefabsMessageBox(Clone)/_buttonYES\nwait 3\nclick Mission1\nwait 4");
		Assert.Equal(new[] { "DungeonMenu", "FakeDungeonGame", "DungeonGame" }, ScenesLoaded.Skip(ScenesLoaded.Count - 3));
		room = ANIMAL_DungeonMap.GetInstance().GetCurrentRoom();
		Assert.Equal(next, (room._x, room._y));
		Assert.True(ANIMAL_DungeonMap.GetInstance().GetRoom(5, 9).RoomEmpty);
	}

	[Fact]
	public void LeavingTheDungeonGoesBackToTheMenuAndThenToTheHall()
	{
		EnterMission("Mission1");
		Run("click _buttonExit\nwait 1\nclick _prefabsMessageBox(Clone)/_buttonNO\nwait 1");
		Assert.Equal("DungeonGame", ScenesLoaded.Last());
		Assert.True(Find<ANIMAL_DungeonMain>().Enable);
		Run("click _buttonExit\nwait 1\nclick _prefabsMessageBox(Clone)/_buttonYES\nwait 3");
		Assert.Equal("DungeonMenu", ScenesLoaded.Last());
		Assert.True(ANIMAL_GameData.DUNGEONMODE);
		Run("click Exit\nwait 2");
		Assert.Equal(new[] { "FakeMainMenu", "MainMenu" }, ScenesLoaded.Skip(ScenesLoaded.Count - 2));
		Assert.False(ANIMAL_GameData.DUNGEONMODE);
	}
	[Fact]
	public void AChestOfAFindMissionHoldsAnObjectAndOneOfAKillMissionAPrize()
	{
		EnterMission("Mission2");
		ANIMAL_DungeonMap.GetInstance().GetCurrentRoom()._bonus = ANIMAL_TypeBonus.kBonus;
		WinRoom();
		Run("click _prefabsTesoro(Clone)\nwait 1");
		Assert.NotNull(Active<ANIMAL_DungeonMissionObject>());
		Assert.Equal(1, ANIMAL_DungeonMenu.CurrentMission._findObjectsCount);
		Assert.Equal(1, ANIMAL_DungeonMap.GetInstance()._data._findObjectsCount);
		Assert.Equal(ANIMAL_TypeBonus.kUsed, ANIMAL_DungeonMap.GetInstance().GetCurrentRoom()._bonus);
		Wait(3);
		Assert.Null(Active<ANIMAL_DungeonMissionObject>());
		Assert.True(Find<ANIMAL_DungeonMain>().Enable);

		Run("click _buttonExit\nwait 1\nclick _prefabsMessageBox(Clone)/_buttonYES\nwait 3\nclick Mission1\nwait 5\n" + string.Concat(Enumerable.Repeat("click Map\nwait 0.2\n", 8)));
		ANIMAL_DungeonMap.GetInstance().GetCurrentRoom()._bonus = ANIMAL_TypeBonus.kBonus;
		WinRoom();
		int females = ANIMAL_GameData.Instance.Player.Deck.Cards().Where(c => c.Grender == ANIMAL_CardProperties.AAcard_Grender.kFemale).Sum(c => c.Exp);
		RandomFromDistribution.StandInReseed(2);
		Run("click _prefabsTesoro(Clone)\nwait 1");
		Assert.Equal("+250 EXP", Active<ANIMAL_DungeonWinSpecialCardGame>()._text.text);
		Assert.True(ANIMAL_GameData.Instance.Player.Deck.Cards().Where(c => c.Grender == ANIMAL_CardProperties.AAcard_Grender.kFemale).Sum(c => c.Exp) > females);
		Wait(3);
		Assert.Null(Active<ANIMAL_DungeonWinSpecialCardGame>());
		Assert.Equal(1, PlayerPrefs.GetInt("_tutorialspecialcardexp"));
		Assert.NotNull(Active<ANIMAL_Tutorial>());
	}

	[Fact]
	public void MissionInfoShowsTheObjectsToFind()
	{
		EnterMission("Mission2");
		Run("click _buttonInfo\nwait 1");
		ANIMAL_FormMessageBoxDungeon info = Active<ANIMAL_FormMessageBoxDungeon>();
		Assert.Equal("Tempio del Serpente", info._caption.text);
		Assert.StartsWith("Find in the chests:", info._text.text);
		Assert.Equal("x2", info.transform.Find("Object/Count").GetComponent<tk2dTextMesh>().text);
		Assert.False(Find<ANIMAL_DungeonMain>().Enable);
		Run("click _prefabsMessageBoxInfo(Clone)/_buttonYES\nwait 1");
		Assert.Null(Active<ANIMAL_FormMessageBoxDungeon>());
		Assert.True(Find<ANIMAL_DungeonMain>().Enable);
	}

	static T Active<T>() where T : Component { return Runtime.AllObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.GetComponents<T>()).FirstOrDefault(); }
	static GameObject Shell(string path) { return Host.Shell.Find(path, true); }
}
