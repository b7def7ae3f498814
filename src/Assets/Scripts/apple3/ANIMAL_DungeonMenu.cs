/*
 * Runs the dungeon mission menu. Start waits for the dungeon data, gives the prize for a finished
 * mission, then labels each map node with a dungeon. A node press checks for a saved map and may
 * ask whether to continue or erase it. StartMission then builds CurrentMission, picks the target
 * scene and opens the door animation. The end of that animation calls OnLoadingOpened, which loads
 * the scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Menu delle missioni del dungeon (scena FakeDungeonMenu): mostra le missioni di dungeon.xml sui nodi della mappa,
/// la scelta imposta la missione in corso e apre le porte verso la stanza (o l'arena per il nodo kMaster).
/// </summary>
public class ANIMAL_DungeonMenu : MonoBehaviour {

	/// <summary>
	/// Ambiente delle stanze: rovine (sfondi 0..4) o lava (sfondi 5..8).
	/// </summary>
	public enum TypeEnviromentMission {
		kRovine,
		kLava,
	}

	/// <summary>
	/// Una missione del dungeon.
	/// </summary>
	public class Mission {
		public string _name = string.Empty;		// l'ultima parola e' il nome del nemico
		public string _file = string.Empty;		// la mappa e' salvata in _file+".dat"
		public DungeonMissionType _type;
		public DungeonMissionMode _mode;
		public TypeEnviromentMission _enviroment;

		public int _findObjectName1;			// tipo oggetto: ANIMAL_DungeonMissionObjects.Type / gfx
		public int _findObjectName2;			// nome oggetto: ANIMAL_DungeonMissionObjects.Name
		public int _findObjectsIndex;			// sprite dell'oggetto
		public int _findObjectsCount;			// oggetti ancora da trovare

		public int _filterCardType1;			// tipi di carta ammessi (ANIMAL_CardProperties.AAcard_Type)
		public int _filterCardType2;

		public int _masterExp;
		public int _masterType;					// ANIMAL_DungeonGameData.CardPack.Type

		public void Save(Util_File handle) {
			handle.Write(_name);
			handle.Write(_file);
			handle.Write((int) _type);
			handle.Write((int) _mode);
			handle.Write((int) _enviroment);
			handle.Write(_findObjectName1);
			handle.Write(_findObjectName2);
			handle.Write(_findObjectsIndex);
			handle.Write(_findObjectsCount);
			handle.Write(_filterCardType1);
			handle.Write(_filterCardType2);
			handle.Write(_masterExp);
			handle.Write(_masterType);
		}

		public void Load(Util_File handle) {
			_name = handle.ReadString();
			_file = handle.ReadString();
			_type = (DungeonMissionType) handle.ReadInt32();
			_mode = (DungeonMissionMode) handle.ReadInt32();
			_enviroment = (TypeEnviromentMission) handle.ReadInt32();
			_findObjectName1 = handle.ReadInt32();
			_findObjectName2 = handle.ReadInt32();
			_findObjectsIndex = handle.ReadInt32();
			_findObjectsCount = handle.ReadInt32();
			_filterCardType1 = handle.ReadInt32();
			_filterCardType2 = handle.ReadInt32();
			_masterExp = handle.ReadInt32();
			_masterType = handle.ReadInt32();
		}
	}

	/// <summary>
	/// Static, so it survives the scene change; Start reads it again when the menu is reopened.
	/// </summary>
	public static Mission CurrentMission;
	public static DungeonMissionType _lastMissionDifficulty;

	[Header ("Missioni sulla mappa")]
	public List<ANIMAL_DungeonMapNodeMission> _missions;

	[Header ("Premio della missione completata")]
	public GameObject _prefabsWinSpecialCard;

	[Header ("Missione gia' iniziata: continua o cancella")]
	public GameObject _prefabsEraseMission;

	[Header ("Porte che si chiudono prima di cambiare scena")]
	public ANIMAL_LoadingOpening _loadingOpened;

	/// <summary>
	/// The scene chosen by StartMission or OnExit, loaded once the door animation ends.
	/// </summary>
	private string _toScene = string.Empty;
	/// <summary>
	/// Stays false until Start has labelled the nodes, and becomes false again once a choice is
	/// made, so repeated presses are ignored.
	/// </summary>
	private bool _enable = false;

	private IEnumerator Start() {
		ANIMAL_MusicManager.Dungeon();

		// Polls once per frame until the data instance exists and reports Done.
		while (ANIMAL_DungeonGameData.GetInstance() == null || !ANIMAL_DungeonGameData.Done) {
			yield return new WaitForEndOfFrame();
		}

		// missione completata nella stanza: il premio, la mappa si cancella e il nodo torna libero
		if (ANIMAL_DungeonGameData.GetInstance().IsDungeonFinished && CurrentMission != null) {
			// The flag is cleared first, so the prize is not given again. The deleted file name
			// matches the FileName result plus ".dat", so the node then shows as unused.
			ANIMAL_DungeonGameData.GetInstance().IsDungeonFinished = false;
			Util_File.RemoveFile(CurrentMission._file+".dat", true);
			GameObject prize = (GameObject) Instantiate(_prefabsWinSpecialCard);
			prize.SetActive(true);
		}

		List<ANIMAL_DungeonGameData.Dungeon> dungeons = ANIMAL_DungeonGameData.GetInstance().GetDungeons();
		for (int i = 0; i < _missions.Count; i++) {
			ANIMAL_DungeonMapNodeMission node = _missions[i];
			if (node._type == DungeonMissionType.kMaster) {
				node.Text = Util_Texts.getText(30312);
				continue;
			}
			// Nodes map to dungeons by index modulo the count. With 3 dungeons, node 4 uses
			// dungeon 1. At least one dungeon is needed.
			ANIMAL_DungeonGameData.Dungeon d = dungeons[i % dungeons.Count];
			node._mode = (DungeonMissionMode) (int) d.GetMissionType();
			node.Text = d.Name;
			// A saved map file marks the node as a mission already started.
			node.Used = Util_File.Exists(FileName(d)+".dat", true);
			node.VerticalBounce();
		}
		_enable = true;
	}

	/// <summary>
	/// Spaces become underscores and ".bin" is appended; callers then add ".dat". For example, "Two
	/// Words" is stored as "Two_Words.bin.dat".
	/// </summary>
	private static string FileName(ANIMAL_DungeonGameData.Dungeon d) {
		return d.Name.Replace(" ", "_")+".bin";
	}

	/**
	 * Nodo missione premuto (ANIMAL_DungeonMapNodeMission._pressed).
	 */
	public void OnMissionPressed(ANIMAL_DungeonMapNodeMission node) {
		if (!_enable) {
			return;
		}
		_enable = false;

		// missione gia' iniziata: si chiede se continuarla o cancellarla
		List<ANIMAL_DungeonGameData.Dungeon> started = ANIMAL_DungeonGameData.GetInstance().GetDungeons();
		// Master nodes never prompt. Other nodes use the same index-modulo mapping as Start to
		// find their saved map.
		if (node._type != DungeonMissionType.kMaster && Util_File.Exists(FileName(started[_missions.IndexOf(node) % started.Count])+".dat", true)) {
			string file = FileName(started[_missions.IndexOf(node) % started.Count])+".dat";
			GameObject box = (GameObject) Instantiate(_prefabsEraseMission);
			box.SetActive(true);
			ANIMAL_FormMessageBoxDungeonEraseMission form = box.GetComponent<ANIMAL_FormMessageBoxDungeonEraseMission>();
			form.setCaption(node.transform.FindChild("Sprite").FindChild("Label").GetComponent<tk2dTextMesh>().text);
			form.setText(Util_Texts.getText(20042));
			// Continue keeps the saved map. The box is not destroyed here.
			form.OnOK += () => StartMission(node);
			// Erase deletes the map before starting, so the mission begins with no saved map.
			form.OnERASE += () => {
				Util_File.RemoveFile(file, true);
				Destroy(box);
				StartMission(node);
			};
			// Cancel only re-enables presses.
			form.OnNO += () => _enable = true;
			return;
		}
		StartMission(node);
	}

	private void StartMission(ANIMAL_DungeonMapNodeMission node) {

		Mission mission = new Mission();
		mission._type = node._type;
		mission._mode = node._mode;
		// Every mission built here uses the ruins environment.
		mission._enviroment = TypeEnviromentMission.kRovine;

		List<ANIMAL_DungeonGameData.Dungeon> dungeons = ANIMAL_DungeonGameData.GetInstance().GetDungeons();
		// Arena: the mission is saved to "_dungeonarena_mission.bin", and its experience comes
		// from the deck's card power when game data exists.
		if (node._type == DungeonMissionType.kMaster) {
			mission._name = dungeons[0].Name;
			mission._file = "_dungeonarena";
			if (ANIMAL_GameData.Instance != null) {
				mission._masterExp = ANIMAL_GameData.Instance.Player.Deck.ExpFromCardsPower();
			}
			mission._masterType = (int) ANIMAL_DungeonGameData.CardPack.Type.kAll;
			Util_File handle = Util_File.OpenWrite("_dungeonarena_mission.bin");
			mission.Save(handle);
			handle.Close(true, false);
			_toScene = ANIMAL_ITALIAN.IsItalian ? "FakeDungeonArena.IT" : "FakeDungeonArena";
		} else if (node._type == DungeonMissionType.kCerbero) {
			// il guardiano si sfida subito dal deck, senza stanze (ANIMAL_DungeonMapNode: nelle stanze si entra solo con i dungeon)
			mission._name = dungeons[_missions.IndexOf(node) % dungeons.Count].Name;
			if (ANIMAL_GameData.Instance != null) {
				mission._masterExp = ANIMAL_GameData.Instance.Player.Deck.ExpFromCardsPower();
			}
			// The guardian has no map file. It sets dungeon mode and goes straight to the deck
			// scene.
			ANIMAL_GameData.DUNGEONMODE = true;
			_toScene = "FakeMainMenuDeck";
		} else {
			ANIMAL_DungeonGameData.Dungeon d = dungeons[_missions.IndexOf(node) % dungeons.Count];
			mission._name = d.Name;
			mission._file = FileName(d);
			// The object type and name are random indices into the ANIMAL_DungeonMissionObjects
			// arrays. The count comes from the dungeon.
			if (mission._mode == DungeonMissionMode.kFindObjects) {
				mission._findObjectName1 = ANIMAL_DungeonMissionObjects.GetObjectType();
				mission._findObjectName2 = ANIMAL_DungeonMissionObjects.GetObjectName();
				mission._findObjectsCount = d.GetMissionObjectCount();
			}
			ANIMAL_GameData.DUNGEONMODE = true;
			ANIMAL_DungeonMain._showOnceTitle = true;
			// Resets the static room coordinates and the title flag left by an earlier mission.
			ANIMAL_DungeonMain._lastRoomX = -1;
			ANIMAL_DungeonMain._lastRoomY = -1;
			_toScene = ANIMAL_ITALIAN.IsItalian ? "FakeDungeonGame.IT" : "FakeDungeonGame";
		}

		CurrentMission = mission;
		_lastMissionDifficulty = mission._type;
		// Activating the doors starts their animation. The scene loads only when the animation
		// calls OnLoadingOpened.
		_loadingOpened.gameObject.SetActive(true);
	}

	/**
	 * Pulsante uscita: si torna alla hall.
	 */
	private void OnExit() {
		if (!_enable) {
			return;
		}
		_enable = false;
		// Clears the dungeon flag that StartMission sets, before going back to the hall.
		ANIMAL_GameData.DUNGEONMODE = false;
		_toScene = ANIMAL_ITALIAN.IsItalian ? "FakeMainMenu.IT" : "FakeMainMenu";
		_loadingOpened.gameObject.SetActive(true);
	}

	/**
	 * Fine dell'animazione delle porte (ANIMAL_LoadingOpening._function).
	 */
	public void OnLoadingOpened() {
		SceneManager.LoadScene(_toScene);
	}
}
