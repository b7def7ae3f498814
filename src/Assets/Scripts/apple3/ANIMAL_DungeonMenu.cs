using UnityEngine;

/// <summary>
/// Menu delle missioni del dungeon (scena FakeDungeonMenu): tiene la missione in corso.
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

	public static Mission CurrentMission;
	public static DungeonMissionType _lastMissionDifficulty;
}
