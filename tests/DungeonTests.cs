// The dungeon: its config, the mission menu, the rooms (moving, map, chests, avatars), mission end, the arena.
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// The static helpers ToDungeonMenu and Play are shared: the Cerbero test of GameTests calls them
/// to reach the dungeon menu and start a battle.
/// </summary>
public class DungeonTests : GameTest
{
	// From the hall's training button to the dungeon menu.
	internal static void ToDungeonMenu()
	{
		// Each test registers its own user, and the hall's buttons must be on before Training can
		// be clicked.
		ReachHall();
		Cmd("click Training");
		// WaitFor runs game frames for up to 10 seconds; the message names the step that never
		// came when the assertion fails.
		Assert.True(WaitFor(() => Runtime.ActiveScene == "DungeonMenu", 10), "the dungeon menu");
		Cmd("wait 0.5");
	}
	// Into the first room of a mission, through its first tutorial (a touch shows a text whole, the next goes on).
	internal static void EnterMission(string node)
	{
		ToDungeonMenu();
		// The three seconds let the room scene load, and Through then taps the tutorial's hand
		// until the room is enabled.
		Cmd("click " + node, "wait 3");
		Assert.True(Through(() => Find<ANIMAL_DungeonMain>().Enable, 20), "in the room, its tutorial tapped through");
	}
	// On the deck screen: Play with five animals of the deck.
	internal static void Play()
	{
		// The deck screen's tutorial is tapped through first, so Play is only clicked once no
		// object tagged Tutorial is left.
		Assert.True(Through(() => Active("Menu/Play") != null && GameObject.FindWithTag("Tutorial") == null, 20), "the deck screen");
		ANIMAL_GameData data = ANIMAL_GameData.Instance;
		// Takes the first five deck cards whose _type value is under 7 and joins their ids, each
		// with a leading '@': ids 3, 8, 12, 20 and 31 give "@3@8@12@20@31". With fewer qualifying
		// cards, fewer ids are sent.
		data.MatchCardsId = string.Concat(data.Player.Deck.Cards().Where(c => (int)c._type < 7).Take(5).Select(c => "@" + c.ID));
		Cmd("click Menu/Play");
	}
	// What a won battle does to each avatar of the room, then the room again.
	protected void WinRoom()
	{
		// Every avatar of the current room is marked defeated in the map data before the room is
		// built again, so it comes back empty.
		ANIMAL_DungeonMapNode room = ANIMAL_DungeonMap.GetInstance().GetCurrentRoom();
		foreach (ANIMAL_DungeonMapNode.Avatar a in room._avatar) room.SetAvatarDefeat(a._data);
		// FakeDungeonGame leads on to DungeonGame, as the scene order checked in the map test
		// shows.
		SceneManager.LoadScene("FakeDungeonGame");
		// Wait runs Ceiling(6 / Time.Step) frames.
		Wait(6);
		Assert.True(Through(() => Find<ANIMAL_DungeonMain>().Enable, 20), "the room again, its tutorial tapped through");
	}

	[Fact]
	public void TheDungeonConfigLoadsFromTheServerOrElseFromTheLocalFile()
	{
		// The program's start loads the dungeon config from the test server whose address GameTest
		// sets.
		Host.Scenes.Start();
		Wait(0.5f);
		Assert.True(ANIMAL_DungeonGameData.Done);
		Assert.Contains("Log: *** Downloaded dungeon from WWW", Log);
		var dungeons = ANIMAL_DungeonGameData.GetInstance().GetDungeons();
		// The names come in the config's order, so index 1 is the find mission that later tests
		// enter through Mission2.
		Assert.Equal(new[] { "Rovine della Tigre", "Tempio del Serpente", "Torre del Drago" }, dungeons.Select(d => d.Name));
		Assert.Equal(ANIMAL_DungeonGameData.Dungeon.MissionType.kFindObjects, dungeons[1].GetMissionType());
		Assert.Equal(2, dungeons[1].GetMissionObjectCount());
		Assert.Equal("pack0", ANIMAL_DungeonGameData.GetInstance().GetParameters().Values["cardpack_easy"]._string);

		// With the server down, Load falls back to the local file, and the log line tells the two
		// sources apart.
		Server.Stop();
		ANIMAL_DungeonGameData.GetInstance().Load();
		Wait(0.5f);
		Assert.Contains("Log: *** Downloaded dungeon from LOCAL parameters", Log);
		Assert.Equal(3, ANIMAL_DungeonGameData.GetInstance().GetDungeons().Count);
		Assert.Equal(16, ANIMAL_DungeonGameData.GetInstance().GetCardPackByName("pack0")._data.Count);

		// Serve copies the data files, changes dungeon.xml and restarts the server on the same
		// port.
		Runtime.Reset();
		Serve("dungeon.xml", "</dungeons>", "");	// a cut answer: the local file again
		Host.Scenes.Start();
		Wait(0.5f);
		// Three dungeons again, so the cut answer was replaced by the local file.
		Assert.Equal(3, ANIMAL_DungeonGameData.GetInstance().GetDungeons().Count);
	}

	[Fact]
	public void ChoosingAMissionEntersItsFirstRoom()
	{
		ToDungeonMenu();
		// The menu's second mission node shows the name of dungeon index 1.
		Assert.Equal("Tempio del Serpente", Find<ANIMAL_DungeonMenu>()._missions[1].transform.Find("Sprite/Label").GetComponent<tk2dTextMesh>().text);
		Cmd("click Mission2", "wait 3");
		Assert.Equal("DungeonGame", ScenesLoaded.Last());
		ANIMAL_DungeonMenu.Mission m = ANIMAL_DungeonMenu.CurrentMission;
		// Four fields are compared as one tuple; the count of 2 matches GetMissionObjectCount of
		// the config.
		Assert.Equal(("Tempio del Serpente", DungeonMissionType.kNormal, DungeonMissionMode.kFindObjects, 2), (m._name, m._type, m._mode, m._findObjectsCount));
		Assert.Equal(DungeonMissionType.kNormal, ANIMAL_DungeonMenu._lastMissionDifficulty);
		Assert.True(ANIMAL_GameData.DUNGEONMODE);
		ANIMAL_DungeonMapNode room = ANIMAL_DungeonMap.GetInstance().GetCurrentRoom();
		// Every mission here starts at (5, 9); the map test checks this room again after moving
		// and after reloading.
		Assert.Equal((5, 9), (room._x, room._y));
		Assert.True(room.IsVisited);
		Assert.Equal(room._avatar.Count, Find<ANIMAL_DungeonMain>().Avatars.Count);
		Assert.NotNull(Find<ANIMAL_DungeonRoom>());
		// The map file is written on entry; the leave and erase tests check it by the same name.
		Assert.True(Util_File.Exists(m._file + ".dat", true), "the map is saved");
	}

	[Fact]
	public void MovingToTheNextRoomUpdatesTheMapAndTheSaveRestoresIt()
	{
		EnterMission("Mission1");
		// WinRoom empties the room, which opens its door.
		WinRoom();
		Assert.True(ANIMAL_DungeonMap.GetInstance().GetCurrentRoom().RoomEmpty);
		ANIMAL_DungeonDoor door = Active<ANIMAL_DungeonDoor>();
		Assert.True(door.transform.Find("IconDoorOpenClose/Open").gameObject.activeSelf, "the door opened once the room was empty");
		(int x, int y) next = (door._room._x, door._room._y);
		Cmd("click Open", "wait 3");
		ANIMAL_DungeonMapNode room = ANIMAL_DungeonMap.GetInstance().GetCurrentRoom();
		Assert.Equal(next, (room._x, room._y));
		Assert.True(room.IsVisited);
		// _lastRoomX and _lastRoomY keep the room that was left.
		Assert.Equal((5, 9), (ANIMAL_DungeonMain._lastRoomX, ANIMAL_DungeonMain._lastRoomY));
		// The room left is tinted with this colour, from RGB 194, 134, 30 over 255.
		Assert.Equal(new Color(194f / 255, 134f / 255, 30f / 255), Shell("Room5_9").GetComponent<tk2dSprite>().color);
		Assert.True(Shell("Room" + next.x + "_" + next.y).GetComponent<Renderer>().enabled);
		// Room0_0, not reached here, stays hidden on the map.
		Assert.False(Shell("Room0_0").GetComponent<Renderer>().enabled);
		// Polls up to 30 times, 0.1 seconds apart (3 seconds at most); Any stops at the first
		// frame with a Particle(Clone).
		Assert.True(Enumerable.Range(0, 30).Any(i => { Wait(0.1f); return Runtime.AllObjects().Any(g => g.name == "Particle(Clone)"); }), "the fog drifts");

		// After exiting with YES and back in the menu, clicking the started mission again opens
		// the erase-or-continue box.
		Cmd("click _buttonExit", "wait 1", "click _prefabsMessageBox(Clone)/_buttonYES", "wait 3", "click Mission1", "wait 0.5");
		Assert.Equal("Rovine della Tigre", Active<ANIMAL_FormMessageBoxDungeonEraseMission>()._caption.text);	// started: go on or erase
		// _button continues, loading the saved map instead of erasing it.
		Cmd("click _prefabsEraseMission(Clone)/_button", "wait 4");
		Assert.Equal(new[] { "DungeonMenu", "FakeDungeonGame", "DungeonGame" }, ScenesLoaded.Skip(ScenesLoaded.Count - 3));
		room = ANIMAL_DungeonMap.GetInstance().GetCurrentRoom();
		Assert.Equal(next, (room._x, room._y));
		// The reloaded map keeps the first room empty, as it was saved.
		Assert.True(ANIMAL_DungeonMap.GetInstance().GetRoom(5, 9).RoomEmpty);
	}

	[Fact]
	public void LeavingTheDungeonGoesBackToTheMenuAndThenToTheHall()
	{
		EnterMission("Mission1");
		// NO keeps the player in the room, with the room still enabled.
		Cmd("click _buttonExit", "wait 1", "click _prefabsMessageBox(Clone)/_buttonNO", "wait 1");
		Assert.Equal("DungeonGame", ScenesLoaded.Last());
		Assert.True(Find<ANIMAL_DungeonMain>().Enable);
		Cmd("click _buttonExit", "wait 1", "click _prefabsMessageBox(Clone)/_buttonYES", "wait 3");
		Assert.Equal("DungeonMenu", ScenesLoaded.Last());
		Assert.True(ANIMAL_GameData.DUNGEONMODE);
		// The file name is taken now, so its absence can be checked after Erase.
		string file = ANIMAL_DungeonMenu.CurrentMission._file + ".dat";
		// _buttonNo only closes the box: no scene is loaded.
		Cmd("click Mission1", "wait 0.5", "click _prefabsEraseMission(Clone)/_buttonNo", "wait 0.5");
		Assert.Equal("DungeonMenu", ScenesLoaded.Last());
		Cmd("click Mission1", "wait 0.5", "click _prefabsEraseMission(Clone)/Erase", "wait 0.5");
		Assert.False(Util_File.Exists(file, true), "erased: the mission starts anew");
		// The erased mission starts anew in its first room; exiting returns to the menu, and Exit
		// then goes to the main menu.
		Cmd("wait 3", "click _buttonExit", "wait 1", "click _prefabsMessageBox(Clone)/_buttonYES", "wait 3");
		Cmd("click Exit", "wait 2");
		Assert.Equal(new[] { "FakeMainMenu", "MainMenu" }, ScenesLoaded.Skip(ScenesLoaded.Count - 2));
		Assert.False(ANIMAL_GameData.DUNGEONMODE);
	}
	[Fact]
	public void AChestOfAFindMissionHoldsAnObjectAndOneOfAKillMissionAPrize()
	{
		EnterMission("Mission2");
		// A chest is put in the first room; it can be opened once WinRoom has emptied the room.
		ANIMAL_DungeonMap.GetInstance().GetCurrentRoom()._bonus = ANIMAL_TypeBonus.kBonus;
		WinRoom();
		Cmd("click _prefabsTesoro(Clone)", "wait 1");
		Assert.NotNull(Active<ANIMAL_DungeonMissionObject>());
		// The count to find drops from 2 to 1, both in the mission and in the map data.
		Assert.Equal(1, ANIMAL_DungeonMenu.CurrentMission._findObjectsCount);
		Assert.Equal(1, ANIMAL_DungeonMap.GetInstance()._data._findObjectsCount);
		Assert.Equal(ANIMAL_TypeBonus.kUsed, ANIMAL_DungeonMap.GetInstance().GetCurrentRoom()._bonus);
		Wait(3);
		Assert.Null(Active<ANIMAL_DungeonMissionObject>());
		Assert.True(Find<ANIMAL_DungeonMain>().Enable);

		// Mission1 (Rovine della Tigre) is entered the same way, with a chest set in its first
		// room.
		Cmd("click _buttonExit", "wait 1", "click _prefabsMessageBox(Clone)/_buttonYES", "wait 3", "click Mission1", "wait 3");
		Assert.True(Through(() => Find<ANIMAL_DungeonMain>().Enable, 20));
		ANIMAL_DungeonMap.GetInstance().GetCurrentRoom()._bonus = ANIMAL_TypeBonus.kBonus;
		WinRoom();
		// The total experience of female deck cards before the chest, compared after it.
		int females = ANIMAL_GameData.Instance.Player.Deck.Cards().Where(c => c.Grender == ANIMAL_CardProperties.AAcard_Grender.kFemale).Sum(c => c.Exp);
		// A fixed seed makes the chest's prize draw repeat, which the "+250 EXP" check relies on.
		RandomFromDistribution.StandInReseed(2);
		Cmd("click _prefabsTesoro(Clone)", "wait 1");
		Assert.Equal("+250 EXP", Active<ANIMAL_DungeonWinSpecialCardGame>()._text.text);
		Assert.True(ANIMAL_GameData.Instance.Player.Deck.Cards().Where(c => c.Grender == ANIMAL_CardProperties.AAcard_Grender.kFemale).Sum(c => c.Exp) > females);
		Wait(3);
		Assert.Null(Active<ANIMAL_DungeonWinSpecialCardGame>());
		// The prize's tutorial is recorded in PlayerPrefs and shown.
		Assert.Equal(1, PlayerPrefs.GetInt("_tutorialspecialcardexp"));
		Assert.NotNull(Active<ANIMAL_Tutorial>());
	}

	[Fact]
	public void MissionInfoShowsTheObjectsToFind()
	{
		EnterMission("Mission2");
		Cmd("click _buttonInfo", "wait 1");
		ANIMAL_FormMessageBoxDungeon info = Active<ANIMAL_FormMessageBoxDungeon>();
		Assert.Equal("Tempio del Serpente", info._caption.text);
		Assert.StartsWith("Find in the chests:", info._text.text);
		Assert.Equal("x2", info.transform.Find("Object/Count").GetComponent<tk2dTextMesh>().text);
		Assert.False(Find<ANIMAL_DungeonMain>().Enable);
		Cmd("click _prefabsMessageBoxInfo(Clone)/_buttonYES", "wait 1");
		Assert.Null(Active<ANIMAL_FormMessageBoxDungeon>());
		Assert.True(Find<ANIMAL_DungeonMain>().Enable);
	}

	[Fact]
	public void ARoomAvatarIsChallengedAndFoughtInDungeonModeAndAfterAWinItIsDefeated()
	{
		EnterMission("Mission1");
		ANIMAL_DungeonMapNode.Avatar enemy = ANIMAL_DungeonMap.GetInstance().GetCurrentRoom()._avatar[0];
		string avatar = Host.Shell.Path(Find<ANIMAL_DungeonMain>().Avatars[0]);
		// Each click is a separate command, so the second touch lands after the first has shown
		// the name.
		Cmd("click " + avatar, "click " + avatar, "wait 1");	// a touch shows its name, a second its profile
		ANIMAL_AvatarEnemyProfileDungeon profile = Active<ANIMAL_AvatarEnemyProfileDungeon>();
		Assert.StartsWith(enemy._isTotem ? "Totem of" : "Guardian of", profile._name.text);
		Assert.Equal(enemy._forza.ToString(), profile._expGiocatore.text);
		Assert.Equal(enemy.ID, ANIMAL_GameData.DungeonCurrentEnemyID);
		Cmd("click _prefabsAvatarSkin(Clone)/Sfida");
		Play();
		ANIMAL_GameData data = ANIMAL_GameData.Instance;
		Assert.True(WaitFor(() => Runtime.ActiveScene == "Game", 10), "the battle");
		Assert.True(Through(() => Runtime.ActiveScene == "DungeonGame", 120), "back to the room");
		string remote = Log.First(l => l.StartsWith("Log: *** create remote cards: "));
		// Cuts the log line at its first '@', splits it into lines and parses the field after the
		// first '@' of each: "@12@m@..." gives 12.
		int[] ids = remote.Substring(remote.IndexOf('@')).Split('\n', System.StringSplitOptions.RemoveEmptyEntries).Select(c => int.Parse(c.Split('@')[1])).ToArray();
		Assert.Equal(5, ids.Length);
		Assert.All(ids, id => Assert.Contains(id, enemy._cards.Select(c => c.ID)));	// drawn from the avatar's cards
		// A draw counts as not won, as in the avatar and count checks below.
		bool won = data.PointsLocal > data.PointsRemote;
		Assert.Equal(won, ANIMAL_DungeonMap.GetInstance().GetCurrentRoom()._avatar[0]._defeat);
		Assert.True(Through(() => Find<ANIMAL_DungeonMain>().Enable, 10));
		// A defeated avatar is no longer shown in the room.
		Assert.Equal(won ? 0 : 1, Find<ANIMAL_DungeonMain>().Avatars.Count);
	}

	[Fact]
	public void AMissionIsCompletedByFindingItsObjectsOrDefeatingEveryAvatarAndItsPrizeIsGiven()
	{
		EnterMission("Mission2");
		ANIMAL_DungeonMap map = ANIMAL_DungeonMap.GetInstance();
		string file = ANIMAL_DungeonMenu.CurrentMission._file + ".dat";
		// Both counts are set to 1, so the next object found completes the mission.
		ANIMAL_DungeonMenu.CurrentMission._findObjectsCount = map._data._findObjectsCount = 1;	// one object left
		map.GetCurrentRoom()._bonus = ANIMAL_TypeBonus.kBonus;
		WinRoom();
		Cmd("click _prefabsTesoro(Clone)", "wait 4");
		// IsDungeonFinished holds until the menu is reached, where it is false again.
		Assert.True(ANIMAL_DungeonGameData.GetInstance().IsDungeonFinished);
		Assert.NotNull(Active<ANIMAL_Tutorial>());	// "You found every object: mission complete!"
		int id = ANIMAL_GameData.Instance.Player.GetID();
		Assert.True(Through(() => Runtime.ActiveScene == "DungeonMenu", 20), "back to the menu");
		Wait(0.5f);
		// The key joins the player's id and a name; it counts completed missions, 2 after the kill
		// mission below.
		Assert.Equal(1, PlayerPrefs.GetInt(id + "dungeonMissioniCompletate"));
		Assert.False(Util_File.Exists(file, true), "the finished mission's map is erased");
		Assert.NotNull(Active<ANIMAL_DungeonWinSpecialCardGame>());
		Assert.False(ANIMAL_DungeonGameData.GetInstance().IsDungeonFinished);
		Wait(4);
		Assert.Null(Active<ANIMAL_DungeonWinSpecialCardGame>());

		// kill them all: every room visited and every avatar defeated (as moving and fighting do), then the room again
		Cmd("click Mission1", "wait 3");
		Assert.True(Through(() => Find<ANIMAL_DungeonMain>().Enable, 20));
		map = ANIMAL_DungeonMap.GetInstance();
		ANIMAL_DungeonMapNode start = map.GetCurrentRoom();
		// Null grid cells are skipped; SetCurrentRoom marks each room visited, as moving does.
		foreach (ANIMAL_DungeonMapNode room in map._data._rooms)
			if (room != null)
			{
				map.SetCurrentRoom(room._x, room._y);
				foreach (ANIMAL_DungeonMapNode.Avatar a in room._avatar) room.SetAvatarDefeat(a._data);
			}
		// The start room is restored and the map saved, so continuing reloads this state from the
		// file.
		map.SetCurrentRoom(start._x, start._y);
		map.Save();
		Cmd("click _buttonExit", "wait 1", "click _prefabsMessageBox(Clone)/_buttonYES", "wait 3", "click Mission1", "wait 0.5", "click _prefabsEraseMission(Clone)/_button", "wait 3");
		// A new map instance shows the state came from the saved file, and it counts as finished.
		Assert.True(map != ANIMAL_DungeonMap.GetInstance() && ANIMAL_DungeonMap.GetInstance().IsFinished());
		Assert.True(Through(() => Runtime.ActiveScene == "DungeonMenu" && Active<ANIMAL_DungeonWinSpecialCardGame>() != null, 30), "the prize in the menu");
		Assert.Equal(2, PlayerPrefs.GetInt(id + "dungeonMissioniCompletate"));
	}

	[Fact]
	public void TheArenaMastersAreFoughtInTurnAWinUnlocksTheNextAndALossResetsIt()
	{
		ToDungeonMenu();
		Cmd("click Arena", "wait 5");
		Assert.Equal("DungeonArena", Runtime.ActiveScene);
		ANIMAL_DungeonArena arena = Find<ANIMAL_DungeonArena>();
		// The title joins the dungeon's name and the current master.
		Assert.Equal("Arena Rovine della Tigre\nMaster 1", arena._title.text);
		Cmd("click Place1/Master", "wait 1");
		Assert.NotNull(Active<ANIMAL_AvatarEnemyProfileDungeon>());
		Cmd("click _prefabsAvatarSkin(Clone)/Sfida");
		Assert.True(Through(() => Active("Menu/Play") != null && GameObject.FindWithTag("Tutorial") == null, 20), "the deck screen");
		Assert.True(ANIMAL_GameData.ARENAMODE);
		ANIMAL_GameData data = ANIMAL_GameData.Instance;
		data.MatchCardsId = string.Concat(data.Player.Deck.Cards().Where(c => (int)c._type < 7).Take(5).Select(c => "@" + c.ID));
		Cmd("click Menu/Play");
		Assert.True(Through(() =>
		{
			// The loss message box must be closed before the arena scene comes back.
			if (Active("_prefabsMessageBox(Clone)/_button") != null) Cmd("click _prefabsMessageBox(Clone)/_button");	// "you lost"
			return Runtime.ActiveScene == "DungeonArena";
		}, 120), "back to the arena");
		Wait(5);
		arena = Find<ANIMAL_DungeonArena>();
		bool won = data.PointsLocal > data.PointsRemote;
		// After a win, the counter shows the next challenge of 8; after a loss, it is empty.
		Assert.Equal(won ? "2/8" : "", arena._counterChallenge.text);
		Assert.EndsWith(won ? "Master 2" : "Master 1", arena._title.text);
		Assert.False(ANIMAL_GameData.DUNGEONARENARESET);

		// a lost match, as the battle leaves it: the arena starts again from its first master, once
		ANIMAL_GameData.DUNGEONARENARESET = true;
		// Reloading through FakeDungeonArena makes the arena read the flag.
		SceneManager.LoadScene("FakeDungeonArena");
		Wait(5);
		Assert.EndsWith("Master 1", Find<ANIMAL_DungeonArena>()._title.text);
		// The flag is cleared once it has been used, so the reset happens once.
		Assert.False(ANIMAL_GameData.DUNGEONARENARESET);
		Cmd("click _buttonExit", "wait 2");
		Assert.Equal("DungeonMenu", Runtime.ActiveScene);
		// Leaving the arena clears ARENAMODE.
		Assert.False(ANIMAL_GameData.ARENAMODE);
	}

	/// <summary>
	/// Unlike Find&lt;T&gt;, this skips inactive objects; it returns the first matching component,
	/// or null.
	/// </summary>
	static T Active<T>() where T : Component { return Runtime.AllObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.GetComponents<T>()).FirstOrDefault(); }
	/// <summary>
	/// Unlike GameTest's Active(string), this does not catch HostException, so a missing object
	/// makes the test fail.
	/// </summary>
	static GameObject Shell(string path) { return Host.Shell.Find(path, true); }
}
