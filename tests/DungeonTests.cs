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
}
