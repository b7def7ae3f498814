/*
 * Loads the dungeon configuration once per game and serves it to the rest of the game. The
 * component is a singleton: the first instance survives scene loads and duplicates destroy
 * themselves. The XML is downloaded from the config URL, with the bundled TextAsset as the
 * fallback. It is parsed into card packs, a mission-object table, a catalogue of dungeons and a
 * table of named parameters. Each Dungeon starts its own coroutine and may download an exp formula
 * file. The static Done flag turns true only after the main parse and every pending dungeon
 * coroutine have finished.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Linq;
using System.Text;

using System.Globalization;

/// <summary>
/// Keep a single instance in the scene. Dungeon code reads _instance directly to reach the
/// background prefabs, the text assets and the pending-load counter, so no Dungeon can be built
/// before Awake has run.
/// </summary>
public class ANIMAL_DungeonGameData : MonoBehaviour {
	
	/// <summary>
	/// Pairs a name, as written in the XML, with an Inspector-assigned prefab. Background lookups
	/// compare this Name to the name they are given.
	/// </summary>
	[System.Serializable]
	public class ObjectsPrefabs
	{
		[Header("Name prefabs")]
		[Tooltip("Nome del prefabs impostato nell'XML")]
		public string Name;

		[Header("GameObject Prefabs")]
		[Tooltip("Prefabs per gli oggetti delle missioni")]
		public GameObject Prefabs;
	}

	/// <summary>
	/// Pairs an exp file name, as written in a dungeon's exp element, with a bundled copy of that
	/// file. It is used when the download of that file fails.
	/// </summary>
	[System.Serializable]
	public class TextAssetPrefabs
	{
		[Header("Name file")]
		[Tooltip("Nome salvato nel file XML del dungeon per calcolare l'exp")]
		public string Name;

		[Header("TextAsset")]
		[Tooltip("TextAsset dei files con le forumle")]
		public TextAsset Prefabs;
	}

	/// <summary>
	/// Bundled copy of dungeon.xml. It is parsed whenever the download fails or returns no text.
	/// </summary>
	[Tooltip("File XML per i parametri del dungeon")]
	[Space(1)][Header("File XML")]
	public TextAsset _dungeonXML;

	[Header("Prefabs Objects")]
	public List<ObjectsPrefabs> _prefabsObjects;

	/// <summary>
	/// GetRandomRoom indexes this list with a draw sized by a dungeon's background count, so it
	/// must hold at least as many entries as any dungeon has backgrounds.
	/// </summary>
	[Header("Prefabs Dungeon")]
	[Tooltip("Sono i prefabs per creare le stanze dei dungeons")]
	public List<ObjectsPrefabs> _prefabsBackground;	

	[Space(1)]
	public List<TextAssetPrefabs> _prefabsTextAssets;

	/// <summary>
	/// Static, so it is shared across scenes. It is reset to false at the start of every load and
	/// set to true only at the very end of __load.
	/// </summary>
	public static bool Done = false;

	/*
	 * PRIVATE REGION
	 */

	Dictionary<string, CardPack> _cardsPack = new Dictionary<string, CardPack>();

	Objects _objects;

	Paramaters _parameters;

	List<Dungeon> _dungeons = new List<Dungeon>();

	/// <summary>
	/// Holds -1 until a caller assigns an id through CurrentDungeonID; nothing in this class reads
	/// it.
	/// </summary>
	int _idCurrentDungeon = -1;

	bool _dungeonFinished = false;

	/// <summary>
	/// Number of Dungeon load coroutines that have started but not yet reached their decrement.
	/// __load waits for it to return to zero before setting Done.
	/// </summary>
	int _pendingDungeonLoads = 0;

	/// <summary>
	/// Each call to SpecialGiftFrequency first reloads all eight of these fields from Parameters.
	/// Values set here, or by __load from treasurefrequency elements, therefore never reach the
	/// list it returns.
	/// </summary>
	int _specialGiftFrequency_SpecialCard = 60;
	int _specialGiftFrequency_Exp250M 	  = 10;
	int _specialGiftFrequency_Exp500M 	  = 10;
	int _specialGiftFrequency_Exp1000M 	  = 10;
	int _specialGiftFrequency_Exp250F 	  = 10;
	int _specialGiftFrequency_Exp500F 	  = 10;
	int _specialGiftFrequency_Exp1000F 	  = 10;
	int _specialGiftFrequency_Animal 	  = 10;

	/// <summary>
	/// Reused buffer. SpecialGiftFrequency clears it and returns the same instance on every call,
	/// so a caller that keeps the reference sees it rewritten by the next call.
	/// </summary>
	private List<float> _specialGiftFrequency = new List<float>();

	private static ANIMAL_DungeonGameData _instance = null;

	/*
	 * PUBLIC REGION
	 */

	public static ANIMAL_DungeonGameData GetInstance()
	{
		return _instance;
	}


	/// <summary>
	/// Returns null, with a warning, for an unknown tag, so callers must check the result before
	/// using it.
	/// </summary>
	public CardPack GetCardPackByName(string tag)
	{
		if (_cardsPack.ContainsKey(tag))
		{
			return _cardsPack[tag];
		}
		
		Debug.LogWarning("*** Error cannot found card pack " + tag);
		return null;
	}

	public int GetCardPackCount()
	{
		return _cardsPack.Count;
	}

	public bool IsDungeonFinished {
		get {return _dungeonFinished;}
		set {_dungeonFinished = value;}
	}

	public int CurrentDungeonID {
		get {return _idCurrentDungeon;}
		set {_idCurrentDungeon = value;}
	}


	/// <summary>
	/// Builds the weight list for GetSpecialGiftCard. The order is fixed: special card, three M exp
	/// gifts, three F exp gifts, then an optional animal entry. The index drawn from the list
	/// selects one of these entries.
	/// </summary>
	List<float> SpecialGiftFrequency()
	{
		// The Dictionary indexer throws KeyNotFoundException if any of these eight parameter names
		// is missing from the loaded XML.
		_specialGiftFrequency_SpecialCard = GetInstance().GetParameters().Values["specialGiftFrequency_SpecialCard"]._int;
		_specialGiftFrequency_Exp250M 	  = GetInstance().GetParameters().Values["specialGiftFrequency_Exp250M"]._int;
		_specialGiftFrequency_Exp500M 	  = GetInstance().GetParameters().Values["specialGiftFrequency_Exp500M"]._int;
		_specialGiftFrequency_Exp1000M 	  = GetInstance().GetParameters().Values["specialGiftFrequency_Exp1000M"]._int;
		_specialGiftFrequency_Exp250F 	  = GetInstance().GetParameters().Values["specialGiftFrequency_Exp250F"]._int;
		_specialGiftFrequency_Exp500F 	  = GetInstance().GetParameters().Values["specialGiftFrequency_Exp500F"]._int;
		_specialGiftFrequency_Exp1000F 	  = GetInstance().GetParameters().Values["specialGiftFrequency_Exp1000F"]._int;
		_specialGiftFrequency_Animal 	  = GetInstance().GetParameters().Values["specialGiftFrequency_Animal"]._int;

		_specialGiftFrequency.Clear ();

		_specialGiftFrequency.Add((float)_specialGiftFrequency_SpecialCard);
		_specialGiftFrequency.Add((float)_specialGiftFrequency_Exp250M);
		_specialGiftFrequency.Add((float)_specialGiftFrequency_Exp500M);
		_specialGiftFrequency.Add((float)_specialGiftFrequency_Exp1000M);
		_specialGiftFrequency.Add((float)_specialGiftFrequency_Exp250F);
		_specialGiftFrequency.Add((float)_specialGiftFrequency_Exp500F);
		_specialGiftFrequency.Add((float)_specialGiftFrequency_Exp1000F);

		// The animal weight is included only for the filter-card and hard/master difficulties; for
		// other difficulties the list ends after seven entries. The filter-card branch doubles it:
		// a parameter of 10 adds a weight of 20.
		if (

			ANIMAL_DungeonMenu._lastMissionDifficulty == DungeonMissionType.kHardFilterCard ||
			ANIMAL_DungeonMenu._lastMissionDifficulty == DungeonMissionType.kEasyFilterCard ||
			ANIMAL_DungeonMenu._lastMissionDifficulty == DungeonMissionType.kNormalFilterCard
			
			)
		{
			
			// The doubling does not compound across calls, because the field was re-read from
			// Parameters a few lines above.
			_specialGiftFrequency_Animal = (int)(_specialGiftFrequency_Animal * 2f);
			_specialGiftFrequency.Add((float)_specialGiftFrequency_Animal);
		}
		else if (ANIMAL_DungeonMenu._lastMissionDifficulty == DungeonMissionType.kHard ||
		         ANIMAL_DungeonMenu._lastMissionDifficulty == DungeonMissionType.kMaster)
		{
			_specialGiftFrequency.Add((float)_specialGiftFrequency_Animal);
		}

		return _specialGiftFrequency;
	}

	public Objects GetObjects()
	{
		return _objects;
	}

	/// <summary>
	/// Returns a fresh copy of a random catalogue entry, so callers can change its mission without
	/// touching the catalogue. Find missions get their target object chosen on the copy.
	/// </summary>
	public Dungeon GetDungeon()
	{
		int dc = _dungeons.Count;
		if (dc == 0)
			return null;

		// The range is scaled by 1000 so that the integer draw has many values per dungeon. With 3
		// dungeons the draw covers 0..2999, and integer division maps it to indices 0..2 when the
		// value stays inside that range.
		int i = RandomFromDistribution.RandomRangeNormalDistribution(0, dc * 1000 - 1, RandomFromDistribution.ConfidenceLevel_e._60) / 1000;

		Dungeon d = _dungeons[i].Copy();
		if (d.GetMissionType() == Dungeon.MissionType.kFindObjects)
		{
			d.CreateObjectsForMission();
		}

		return d;
	}

	public List<Dungeon> GetDungeons()
	{
		return _dungeons;
	}

	/// <summary>
	/// Unlike GetDungeon(), this returns the catalogue instance itself, so any change made to it is
	/// seen by later copies.
	/// </summary>
	public Dungeon GetDungeon(string tag)
	{
		int dc = _dungeons.Count;
		if (dc == 0)
			return null;

		foreach (Dungeon d in _dungeons)
		{
			if (d.Name == tag)
				return d;
		}		

		return null;
	}

	/// <summary>
	/// Returns the position chosen from SpecialGiftFrequency's list. The meaning of each value
	/// follows that list's order, and the animal entry exists only for some difficulties.
	/// </summary>
	public int GetSpecialGiftCard()
	{
		return RandomFromDistribution.RandomChoiceFollowingDistribution (SpecialGiftFrequency());
	}

	public Paramaters GetParameters()
	{
		return _parameters;
	}

	/// <summary>
	/// A second instance destroys its whole GameObject. The first one is kept across scene loads,
	/// so it loads data once unless Load is called again.
	/// </summary>
	void Awake()
	{
		if (_instance != null)
		{
			DestroyObject(gameObject);
		}
		else
		{
			_instance = this;
			DontDestroyOnLoad(gameObject);
		}
	}

	
	void OnEnable()
	{
	}

	/// <summary>
	/// Waits a frame, then tries the remote dungeon.xml. Any failure falls back to the bundled
	/// _dungeonXML: an error, empty text, or an XmlException while parsing the download.
	/// </summary>
	private IEnumerator __load()
	{
		Done = false;

		yield return new WaitForEndOfFrame();
		
		WWW www = new WWW(ANIMAL_Urls.kDungeonFileConfig + "dungeon.xml");
		yield return www;

		Debug.Log("*** Downloaded dungeon");
		XDocument doc = null;

		// Parsing of the bundled text is not wrapped in a try, so a malformed local file throws
		// out of the coroutine and Done stays false.
		if(!string.IsNullOrEmpty(www.error) || string.IsNullOrEmpty(www.text)) 
		{
			// Probabili problemi di connessione
			// quindi leggiamo dal file prefabs
			doc = XDocument.Parse(_dungeonXML.text);
			Debug.Log("*** Downloaded dungeon from LOCAL parameters");
		}
		else if (www.text.Length > 0)
		{
			try 
			{
				doc = XDocument.Parse(www.text);

			} 
			catch (System.Xml.XmlException e) 
			{
				Debug.LogError(e.Message + "\n" + www.text);
				doc = XDocument.Parse(_dungeonXML.text);
			}
			Debug.Log("*** Downloaded dungeon from WWW");
		}
		else
		{
			doc = XDocument.Parse(_dungeonXML.text);
			Debug.Log("*** Downloaded dungeon from LOCAL parameters");
		}

		if (doc != null)
		{
			// Clearing makes a repeated Load rebuild the data rather than append to it.
			// Dictionary.Add still throws if two cards elements in the same document share a tag.
			_cardsPack.Clear();
			_dungeons.Clear();
			
			IEnumerable<XElement> cards = doc.Root.Elements("cards");
			foreach (XElement node in cards)
			{
				string name = node.Attribute("tag").Value;
				CardPack card = new CardPack(node);
				_cardsPack.Add(name, card);				
			}

			var objects = doc.Root.Element("objects");
			// Objects reads its child elements straight away, so a document without an objects
			// element throws here.
			_objects = new Objects(objects);

			// Each Dungeon constructor raises _pendingDungeonLoads and starts its own coroutine.
			// Dungeons without an exp file finish that coroutine synchronously inside the
			// constructor.
			var dungeons = doc.Root.Elements("dungeon");
			foreach (var dungeon in dungeons)
			{
				Dungeon d = new Dungeon(dungeon);
				_dungeons.Add(d);
			}

			// Unrecognised treasurefrequency names are ignored. A value that is not an integer
			// makes int.Parse throw.
			var treasures = doc.Root.Elements("treasurefrequency");

			foreach (var treasure in treasures)
			{
				string name = treasure.Attribute("name").Value;
				int val     = int.Parse(treasure.Attribute("value").Value);

				switch (name)
				{
				case "kSpecial":  _specialGiftFrequency_SpecialCard = val; break;
				case "kExpM_250": _specialGiftFrequency_Exp250M     = val; break;
				case "kExpM_500": _specialGiftFrequency_Exp500M     = val; break;
				case "kExpM_1000": _specialGiftFrequency_Exp1000M   = val; break;
				case "kExpF_250": _specialGiftFrequency_Exp250F     = val; break;
				case "kExpF_500": _specialGiftFrequency_Exp500F     = val; break;
				case "kExpF_1000": _specialGiftFrequency_Exp1000F   = val; break;
				}
			}

			// The whole root is passed, so every parameters element directly under it becomes an
			// entry of Values.
			_parameters = new Paramaters(doc.Root);
		}

		// Waits for the dungeon coroutines that are still downloading exp files. A dungeon
		// coroutine that throws before its decrement keeps this loop waiting, and Done stays
		// false.
		while (_pendingDungeonLoads > 0)
			yield return null;

		Done = true;
	}
	
	public void Load()
    {
        StartCoroutine (__load ());
    }

	/// <summary>
	/// Declared as a coroutine only to yield one frame; the loading continues in the coroutine that
	/// Load starts.
	/// </summary>
	private IEnumerator  Start()
	{
		Done = false;

		Load ();

		yield return new WaitForEndOfFrame();
	}

	void Update()
	{
	}
	/// <summary>
	/// Maps object names to prefab names for the once and more groups of the objects element.
	/// Either group is left null when its element is missing.
	/// </summary>
	public class Objects
	{
		/// <summary>
		/// Holds the object entries of the once group in the same name-to-prefab form.
		/// </summary>
		public class Once
		{
			private Dictionary<string, string> _objects;

			public Once(XElement e)
			{
				Parse(e, out _objects);
			}

			/// <summary>
			/// Returns null in every case; the parsed table is not read here.
			/// </summary>
			public GameObject GetRandomObject()
			{
				return null;
			}
		}

		public class More
		{
			public Dictionary<string, string> _objects = new Dictionary<string, string>();

			public More(XElement e)
			{
				Parse(e, out _objects);
			}

			public GameObject GetRandomObject()
			{
				return null;
			}
		}

		private Once _onceObjects;
		private More _moreObjects;

		public Objects(XElement e)
		{
			var once = e.Element("once");
			if (once != null)
			{
				_onceObjects = new Once(once);
			}

			var more = e.Element("more");
			if (more != null)
			{
				_moreObjects = new More(more);
			}
		}

		/// <summary>
		/// Throws NullReferenceException when the XML had no more element. GetRandomMoreOnce does
		/// the same when there is no once element.
		/// </summary>
		public GameObject GetRandomMoreObject()
		{
			return _moreObjects.GetRandomObject();
		}

		public GameObject GetRandomMoreOnce()
		{
			return _onceObjects.GetRandomObject();
		}

		/// <summary>
		/// Each object element needs both name and prefabs attributes; a missing one throws
		/// NullReferenceException. A repeated name makes Dictionary.Add throw.
		/// </summary>
		static void Parse(XElement e, out Dictionary<string, string> ret)
		{
			ret = new Dictionary<string, string>();

			IEnumerable<XElement> objects = e.Elements("object");
			foreach (var obj in objects)
			{
				string name 		= obj.Attribute("name").Value;
				string prefabsName 	= obj.Attribute("prefabs").Value;
				ret.Add(name, prefabsName);
			}
		}
	}

	/// <summary>
	/// A card pack is the list of card lines from one cards element plus a 0-based index range per
	/// animal type. The ranges are used to draw random cards from that list.
	/// </summary>
	public class CardPack
	{
		public enum Type
		{
			kAll = 0,
			kLand,
			kAmphibia,
			kWater,
			kFlying,
			kInsects,
			kPrehistoric,
			kSpecial
		}
		/// <summary>
		/// Names in the same order as Type, so typeName[(int)type] gives a type's text for log
		/// messages.
		/// </summary>
		public static string[] typeName = { "kAll", "kLand", "kAmphibia", "kWater", "kFlying", "kInsects", "kPrehistoric", "kSpecial" };

		/// <summary>
		/// Card lines in document order; their positions are the indices the ranges refer to.
		/// </summary>
		public List<string> _data = new List<string>();

		Dictionary<Type, Vector2> _rangeCardByType = new Dictionary<Type, Vector2>();

		public CardPack(XElement node)
		{
			// Only lines of the element's text that contain '@' are kept, so blank lines and other
			// text do not shift the indices.
			string lines = node.Value;
			string[] splitter = lines.Split('\n'); 
			for (int ii = 0; ii < splitter.Length; ++ii)
			{
				if (splitter[ii].Contains("@"))
				{
					_data.Add(splitter[ii]);
				}
			}

			// Vector2 is a struct, so reusing v stores an independent copy in the dictionary on
			// each Add.
			Vector2 v;

			v = new Vector2();
			CultureInfo ci = (CultureInfo)CultureInfo.CurrentCulture.Clone();
			ci.NumberFormat.CurrencyDecimalSeparator = ".";
			
			// The XML ranges are 1-based and the subtraction makes them 0-based: min 1 and max 50
			// become 0 and 49. The kAll range is parsed with the current culture (null provider);
			// the other types use ci.
			v.x = Float.Parse(node.Element("all").Attribute("min").Value, NumberStyles.Any, null) - 1;
			v.y = Float.Parse(node.Element("all").Attribute("max").Value, NumberStyles.Any, null) - 1;		
			_rangeCardByType.Add(Type.kAll, v);
			
			// Every type element from all to special must exist, or the Element lookup returns
			// null and the constructor throws.
			v.x = Float.Parse(node.Element("land").Attribute("min").Value, NumberStyles.Any, ci) - 1;
			v.y = Float.Parse(node.Element("land").Attribute("max").Value, NumberStyles.Any, ci) - 1;		
			_rangeCardByType.Add(Type.kLand, v);
			
			v.x = Float.Parse(node.Element("amphibia").Attribute("min").Value, NumberStyles.Any, ci) - 1;
			v.y = Float.Parse(node.Element("amphibia").Attribute("max").Value, NumberStyles.Any, ci) - 1;		
			_rangeCardByType.Add(Type.kAmphibia, v);
			
			v.x = Float.Parse(node.Element("water").Attribute("min").Value, NumberStyles.Any, ci) - 1;
			v.y = Float.Parse(node.Element("water").Attribute("max").Value, NumberStyles.Any, ci) - 1;		
			_rangeCardByType.Add(Type.kWater, v);
			
			v.x = Float.Parse(node.Element("flying").Attribute("min").Value, NumberStyles.Any, ci) - 1;
			v.y = Float.Parse(node.Element("flying").Attribute("max").Value, NumberStyles.Any, ci) - 1;		
			_rangeCardByType.Add(Type.kFlying, v);
			
			v.x = Float.Parse(node.Element("insects").Attribute("min").Value, NumberStyles.Any, ci) - 1;
			v.y = Float.Parse(node.Element("insects").Attribute("max").Value, NumberStyles.Any, ci) - 1;		
			_rangeCardByType.Add(Type.kInsects, v);
			
			v.x = Float.Parse(node.Element("prehistoric").Attribute("min").Value, NumberStyles.Any, ci) - 1;
			v.y = Float.Parse(node.Element("prehistoric").Attribute("max").Value, NumberStyles.Any, ci) - 1;		
			_rangeCardByType.Add(Type.kPrehistoric, v);
			
			v.x = Float.Parse(node.Element("special").Attribute("min").Value, NumberStyles.Any, ci) - 1;
			v.y = Float.Parse(node.Element("special").Attribute("max").Value, NumberStyles.Any, ci) - 1;		
			_rangeCardByType.Add(Type.kSpecial, v);
		}

		/// <summary>
		/// Reports a range as truncated ints, for example (0, 49). A type with no range gives 0 and
		/// 0.
		/// </summary>
		public void GetRangeCardByType(Type type, ref int min, ref int max)
		{
			min = 0;
			max = 0;

			if (_rangeCardByType.ContainsKey(type))
			{
				min = (int)_rangeCardByType[type].x;
				max = (int)_rangeCardByType[type].y;
			}
		}

		/// <summary>
		/// An index at or past the end falls back to the first card. A negative index, or an empty
		/// list, still throws from List.
		/// </summary>
		public string this[int index]
		{
			get 
			{
				if (index < _data.Count)
				{
					return _data[index];
				}

				return _data[0];
			}
		}

		public string GetRandomCard()
		{
			int idx;
			// The range is scaled by 1000 as in GetDungeon. With range (0, 49) the draw covers
			// 0..48999, and dividing by 1000 gives indices 0..48 when the draw stays inside it.
			idx = (int)((float)RandomFromDistribution.RandomRangeNormalDistribution(_rangeCardByType[Type.kAll].x * 1000f, _rangeCardByType[Type.kAll].y * 1000f - 1f, RandomFromDistribution.ConfidenceLevel_e._60) / 1000f);
			return this[idx];
		}

		/// <summary>
		/// Draws inside the type's range. When the type has no range, it logs an error and falls
		/// back to index 0.
		/// </summary>
		public string GetRandomCardByType(Type type)
		{
			int idx = 0;

			try
			{
				idx = (int)((float)RandomFromDistribution.RandomRangeNormalDistribution(_rangeCardByType[type].x  * 1000f, _rangeCardByType[type].y * 1000f - 1f, RandomFromDistribution.ConfidenceLevel_e._60) / 1000f);
			}
			catch(System.Collections.Generic.KeyNotFoundException e)
			{
				Debug.LogWarning(e.Message);
				Debug.LogError("*** The key is not present in the Dictionary: " + type);
			}

			string str = this[idx];
			// A special card drawn for a specific non-special type is rejected and drawn again.
			// The recursion ends only when a card without "special_" in it comes up.
			if (str.Contains("special_") && type != Type.kSpecial && type != Type.kAll)
			{
				Debug.LogWarning("**** Errore: ho tornato una carta speciale quando invece dovevo avere una carta: " + typeName[(int)type]);
				return GetRandomCardByType(type);
			}

			return this[idx];
		}
	}


	/// <summary>
	/// One dungeon definition: its room backgrounds, mission, avatar and totem rules, and exp
	/// formula text. The catalogue holds one per XML dungeon element, and games work on copies made
	/// by Copy.
	/// </summary>
	public class Dungeon
	{
		public enum MissionType
		{
			kkillThemAll = 0,
			kFindObjects
		}

		private List<string> _backgrounds = new List<string>();
		private MissionType _missionType;
		/// <summary>
		/// Both object ids stay -1 until SetMission, InitFromXML or CreateObjectsForMission assigns
		/// them.
		/// </summary>
		private int _objectToFindType = -1;
		private int _objectToFindName = -1;
		private int _objectsCountToFind;
		private int _minAvatarForRoom = 3;
		private int _maxAvatarForRoom = 4;
		private int _totemEnableFrequencyMin;
		private int _totemEnableFrequencyMax;
		private bool _onlyTotem = false;
		/// <summary>
		/// The text "-1" means no allavatar element was given; otherwise it holds that element's
		/// skin attribute.
		/// </summary>
		private string _onlyAvatar = "-1";
		private bool _totemAndAvatar = false;

		/// <summary>
		/// Holds only the totem types listed in the XML, so GetTotemFrequencyByType throws for any
		/// other type.
		/// </summary>
		private Dictionary<ANIMAL_DungeonMapNode.TotemType, int> _totemRatioFrequency = new Dictionary<ANIMAL_DungeonMapNode.TotemType, int>();

		private string _xmlComputeExp = string.Empty;
		private string _name = string.Empty;
		private string _cardsPack = string.Empty;
		/// <summary>
		/// For "kNone" or an unlisted value the switch assigns nothing, and the field keeps its
		/// default enum value.
		/// </summary>
		private ANIMAL_DungeonMapNode.TotemType _type;

		/// <summary>
		/// name, cardspack and type attributes are required; a missing one throws
		/// NullReferenceException. The rest of the element is read by the __load coroutine, which
		/// is counted in the singleton's _pendingDungeonLoads.
		/// </summary>
		public Dungeon(XElement e)
		{
			_name      = e.Attribute("name").Value;
			_cardsPack = e.Attribute("cardspack").Value;

			switch (e.Attribute("type").Value)
			{
			case "kNone": 		break;
			case "kLand": 		_type = ANIMAL_DungeonMapNode.TotemType.kLand; break;
			case "kAmphibia": 	_type = ANIMAL_DungeonMapNode.TotemType.kAmphibia; break;
			case "kWater": 		_type = ANIMAL_DungeonMapNode.TotemType.kWater; break;
			case "kFlying": 	_type = ANIMAL_DungeonMapNode.TotemType.kFlying; break;
			case "kInsects": 	_type = ANIMAL_DungeonMapNode.TotemType.kInsects; break;
			case "kPrehistoric":_type = ANIMAL_DungeonMapNode.TotemType.kPrehistoric; break;
			}

			// The counter is raised before StartCoroutine because the coroutine runs up to its
			// first yield at once and may already reach its decrement inside this call.
			ANIMAL_DungeonGameData._instance._pendingDungeonLoads++;
			ANIMAL_DungeonGameData._instance.StartCoroutine ( __load (e));
		}

		/// <summary>
		/// Anything other than "find", including "kill", gives the kill-them-all mission;
		/// TypeToString writes the matching text back.
		/// </summary>
		MissionType StringToType(string type)
		{
			if (type == "kill")
			{
				return MissionType.kkillThemAll;
			}
			else if (type == "find")
			{
				return MissionType.kFindObjects;
			}
			return MissionType.kkillThemAll;
		}

		string TypeToString(MissionType type)
		{
			switch (type)
			{
			case MissionType.kkillThemAll: return "kill";
			case MissionType.kFindObjects: return "find";
			}

			return "kill";
		}

		// the map's own copy: its mission and name change (SetMission, InitFromXML), the catalogue's do not
		public Dungeon Copy()
		{
			// MemberwiseClone is shallow: the copy gets its own value fields and strings but
			// shares the background list and the totem ratio dictionary with the catalogue entry.
			return (Dungeon)MemberwiseClone();
		}

		public void SetMission(string type, int findName, int findObject, int count)
		{
			_objectToFindName = findName;
			_objectToFindType = findObject;
			_objectsCountToFind = count;
			_missionType = StringToType(type);
		}

		public int GetMissionObjectName()
		{
			return _objectToFindName;
		}

		public int GetMissionObjectType()
		{
			return _objectToFindType;
		}

		public int GetMissionObjectCount()
		{
			return _objectsCountToFind;
		}

		/// <summary>
		/// Overwrites the remaining count with the given value; IsFoundEveryObjects reports
		/// completion once it is 0.
		/// </summary>
		public void SetFoundObject(int index)
		{
			_objectsCountToFind = index;
		}

		public bool IsFoundEveryObjects()
		{
			return _objectsCountToFind == 0;
		}

		public bool IsOnlyTotem 
		{
			get {return _onlyTotem;}
		}

		public bool IsAvatarAndTotem5050
		{
			get { return _totemAndAvatar; }
		}

		public string IsOnlyAvatar
		{
			get {return _onlyAvatar;}
		}

		public void AddBackground(string name)
		{
			_backgrounds.Add(name);
		}

		/// <summary>
		/// Integer draw over 0..Count-1, so unlike GetDungeon no scaling by 1000 is applied.
		/// </summary>
		public string GetRandomBackground()
		{
			return _backgrounds[RandomFromDistribution.RandomRangeNormalDistribution(0, _backgrounds.Count - 1, RandomFromDistribution.ConfidenceLevel_e._60)];
		}

		public int GetRandomBackgroundIndex()
		{
			return RandomFromDistribution.RandomRangeNormalDistribution(0, _backgrounds.Count - 1, RandomFromDistribution.ConfidenceLevel_e._60);
		}

		/// <summary>
		/// Fixed index bands by environment: ruins draw 0..4999 and divide down to 0..4, lava draws
		/// 5000..8999 and divides down to 5..8. With five dungeonfile entries, indices 5..8 fall on
		/// the four lava rooms that __load appends.
		/// </summary>
		public int GetRandomBackgroundIndex(ANIMAL_DungeonMenu.TypeEnviromentMission env)
		{
			switch (env)
			{
			case  ANIMAL_DungeonMenu.TypeEnviromentMission.kRovine:
					return RandomFromDistribution.RandomRangeNormalDistribution(0, 4999, RandomFromDistribution.ConfidenceLevel_e._60)  / 1000;

			case ANIMAL_DungeonMenu.TypeEnviromentMission.kLava:
					return RandomFromDistribution.RandomRangeNormalDistribution(5000, 8999, RandomFromDistribution.ConfidenceLevel_e._60) / 1000;
			}

			// Environments other than ruins and lava always get index 0.
			return 0;
		}



		public string GetBackgroundNameByIndex(int index)
		{
			return _backgrounds[index];
		}

		/// <summary>
		/// Returns the first matching position, or -1 when the name is absent.
		/// </summary>
		public int GetIndexBackgroundByName(string name)
		{
			for (int ii = 0; ii < _backgrounds.Count; ++ii)
			{
				if (_backgrounds[ii] == name)
				{
					return ii;
				}
			}

			return -1;
		}


		public int MaxAvatarPerRoom
		{
			get { return _maxAvatarForRoom; }
		}

		public int MinAvatarPerRoom
		{
			get { return _minAvatarForRoom; }
		}

		/// <summary>
		/// Both this and ComputeCardExpByXML work on the exp text loaded in __load or restored by
		/// InitFromXML. That text is empty when no exp file was found.
		/// </summary>
		public void ParseVariable()
		{
			Util_XML.ParseVariables(_xmlComputeExp);
		}

		/// <summary>
		/// The evaluated float is truncated toward zero, so a value of 12.9 yields 12.
		/// </summary>
		public int ComputeCardExpByXML
		{
			get
			{
				float c = Util_XML.ParseMathExpression(_xmlComputeExp, 1.0f);
				return (int)c;
			}
		}

		public ANIMAL_DungeonMapNode.TotemType Type {
			get {return _type;}
		}

		public int GetTotemPossibilityMin
		{
			get { return _totemEnableFrequencyMin; }
		}

		public int GetTotemPossibilityMax
		{
			get { return _totemEnableFrequencyMax; }
		}

		public int GetTotemFrequencyByType(ANIMAL_DungeonMapNode.TotemType type)
		{
			return _totemRatioFrequency[type];
		}

        public string Name
        {
            get
            {
                return _name;
            }
        }

       

		public string CardsPack
		{
			get 
			{
				return _cardsPack;
			}
		}

        /// <summary>
        /// Instantiates a new scene object on every call. The index is drawn over this dungeon's
        /// background count but used on the singleton's _prefabsBackground list.
        /// </summary>
        public GameObject GetRandomRoom()
        {
			int rIdx = (int)RandomFromDistribution.RandomRangeNormalDistribution(0f, _backgrounds.Count - 1, RandomFromDistribution.ConfidenceLevel_e._60);
            GameObject resource = ANIMAL_DungeonGameData._instance._prefabsBackground[rIdx].Prefabs;
            return GameObject.Instantiate(resource) as GameObject;
        }

        /// <summary>
        /// Returns the prefab asset itself, not an instance, from the first entry whose Name
        /// matches, or null.
        /// </summary>
        public GameObject GetBackgroundByName(string name)
        {
            for (int ii = 0; ii < ANIMAL_DungeonGameData._instance._prefabsBackground.Count; ++ii)
            {
                if (ANIMAL_DungeonGameData._instance._prefabsBackground[ii].Name == name)
                {
                    return ANIMAL_DungeonGameData._instance._prefabsBackground[ii].Prefabs;
                }
            }

            return null;
        }

		public MissionType GetMissionType()
		{
			return _missionType;
		}

        /// <summary>
        /// Finishes building the dungeon from its XML element. It reads background files, mission,
        /// avatar and totem rules, and the exp formula file, then lowers the singleton's pending
        /// counter.
        /// </summary>
        private IEnumerator __load (XElement e)
        {
            IEnumerable<XElement> backgrounds = e.Elements("dungeonfile");
            foreach (var element in backgrounds)
            {
                string value = element.Attribute("value").Value;
                this._backgrounds.Add(value);
            }

			// These four lava rooms are always appended after the XML's dungeonfile entries, which
			// gives them the positions the lava band of GetRandomBackgroundIndex draws from.
			AddBackground("room.lava.01");
			AddBackground("room.lava.02");
			AddBackground("room.lava.03");
			AddBackground("room.lava.04"); 


			// Object ids are set to -1 here and chosen later by CreateObjectsForMission on the
			// copy that GetDungeon returns.
			var mission = e.Element("mission");
            if (mission != null)
            {
                var missionType = mission.Attribute("type").Value;
				var count = "0";

				if(mission.Attribute("count")!= null) {	count = mission.Attribute("count").Value;	}
                
                SetMission(missionType, -1, -1, int.Parse(count));

				// A missing or zero count becomes 1, so a mission always needs at least one
				// object.
				if (_objectsCountToFind == 0) _objectsCountToFind = 1;
            }

            var avatars = e.Element("avatars");
            if (avatars != null)
            {
                // parsing avatars

				if (avatars.Attribute("available") != null) 
				{
					// The format is "min/max", for example "3/4", which gives 3 to 4 avatars per
					// room. Empty parts are dropped, so a value without a second number throws
					// IndexOutOfRangeException.
					string asd = avatars.Attribute("available").Value;
					char[] splitters = {'/'};
					string[] v = asd.Split(splitters, System.StringSplitOptions.RemoveEmptyEntries);
					_minAvatarForRoom = int.Parse(v[0]);
					_maxAvatarForRoom = int.Parse(v[1]);
				}

				// alltotem and totem_avatar_50_50 act as flags by their presence alone; their
				// attributes are not read.
				var v1 = avatars.Element ("alltotem");
				if (v1 != null) {
					_onlyTotem = true;
				}	

				var v2 = avatars.Element ("allavatar");
				if (v2 != null) {
					_onlyAvatar = v2.Attribute ("skin").Value;
				}	

				var v3 = avatars.Element ("totem_avatar_50_50");
				if (v3 != null) {
					_totemAndAvatar = true;
				}		

				// enableRatioYesNo uses the same "a/b" form as available, and the two numbers go
				// to the min and max totem fields.
				var v4 = avatars.Element ("totem");
				if (v4 != null) 
				{
					var enableRatio = v4.Attribute("enableRatioYesNo").Value;
					char[] splitters = {'/'};
					string[] v = enableRatio.Split(splitters, System.StringSplitOptions.RemoveEmptyEntries);
					_totemEnableFrequencyMin = int.Parse(v[0]);
					_totemEnableFrequencyMax = int.Parse(v[1]);

					IEnumerable<XElement> types = v4.Elements("totemtype");
					foreach (var type in types)
					{
						string ele = type.Attribute("value").Value;
						int ratio = int.Parse (type.Attribute("ratio").Value);
						ANIMAL_DungeonMapNode.TotemType t = ANIMAL_DungeonMapNode.TotemType.kNone;

						// An unrecognised value maps to kNone. Two entries that resolve to the
						// same type make Dictionary.Add throw.
						switch (ele)
						{
						case "kNone": t = ANIMAL_DungeonMapNode.TotemType.kNone; break;
						case "kLand": 		t = ANIMAL_DungeonMapNode.TotemType.kLand; break;
						case "kAmphibia": 	t = ANIMAL_DungeonMapNode.TotemType.kAmphibia; break;
						case "kWater": 		t = ANIMAL_DungeonMapNode.TotemType.kWater; break;
						case "kFlying": 	t = ANIMAL_DungeonMapNode.TotemType.kFlying; break;
						case "kInsects": 	t = ANIMAL_DungeonMapNode.TotemType.kInsects; break;
						case "kPrehistoric":t = ANIMAL_DungeonMapNode.TotemType.kPrehistoric; break;
						}

						_totemRatioFrequency.Add(t, ratio);
					}
				}

				// exp file

				var exp = avatars.Element ("exp");
				// The exp file is fetched from the same base URL as dungeon.xml. This is the only
				// yield that waits on a download, and it is why __load waits on
				// _pendingDungeonLoads.
				if (exp != null) 
				{
					string fromFile = exp.Attribute("file").Value;

					WWW www = new WWW (ANIMAL_Urls.kDungeonFileConfig + fromFile);
					yield return www;
					// Only a download error triggers the local lookup; a successful download is
					// used as it is, even when its text is empty.
					if (!string.IsNullOrEmpty (www.error)) 
					{
						Debug.LogWarning("*** ERRORE caricamento file " + fromFile);
						// Cerca in locale
						foreach (TextAssetPrefabs ta in ANIMAL_DungeonGameData._instance._prefabsTextAssets)
						{
							// The first bundled asset with the same name wins. With no match, the
							// exp text stays empty.
							if (ta.Name == fromFile)
							{
								_xmlComputeExp = ta.Prefabs.text;
								break;
							}
						}
					}
					else {
						_xmlComputeExp = www.text;
					}

				}
            }

			// Every return path reaches this decrement unless an exception is thrown earlier in
			// the coroutine.
			ANIMAL_DungeonGameData._instance._pendingDungeonLoads--;

			yield return new WaitForEndOfFrame();
        }

        /// <summary>
        /// Restores the name, mission and exp text from a string produced by ToString. Backgrounds,
        /// avatar and totem settings are not in that string and keep their current values.
        /// </summary>
        public void InitFromXML(string buffer)
        {
            try
            {
                // Fields are assigned one by one, so a failure partway leaves the earlier ones
                // updated.
                XDocument document = Util_XML.Load(buffer);
                _name = document.Root.Attribute("name").Value;

				var mission = document.Root.Element("mission");
				_missionType		= StringToType(mission.Attribute("type").Value);
				_objectToFindName	= int.Parse(mission.Attribute("objectToFindName").Value);
				_objectToFindType	= int.Parse(mission.Attribute("objectToFindType").Value);
				_objectsCountToFind = int.Parse(mission.Attribute("objectToFindCount").Value);

				var exp = document.Root.Element("exp");
				// Reverses ToString's encoding: Base64, then decompress, then convert the bytes to
				// a string.
				byte[] _base64bufferExp = System.Convert.FromBase64String(exp.Attribute("value").Value);		
				byte[] _uncompressExp	= Util_Compress.Decompress(_base64bufferExp);
				_xmlComputeExp = Util_File.GetString(_uncompressExp);
            }
            catch (System.Xml.XmlException e)
            {
                // Only XML and null-reference errors are logged here. A FormatException from
                // int.Parse or FromBase64String passes out to the caller.
                Debug.LogWarning(buffer);
                Debug.LogError(e);
            }
            catch (System.NullReferenceException e)
            {
                Debug.LogWarning(buffer);
                Debug.LogError(e);
            }
        }

        /// <summary>
        /// Picks the object to find for a find mission and keeps the count at least 1. GetDungeon
        /// calls it on each copy of a find dungeon.
        /// </summary>
        public void CreateObjectsForMission()
        {
			_objectToFindName = ANIMAL_DungeonMissionObjects.GetObjectName();
			_objectToFindType = ANIMAL_DungeonMissionObjects.GetObjectType();
			if (_objectsCountToFind == 0) _objectsCountToFind = 1;
        }

        /// <summary>
        /// Serialises only what InitFromXML reads back: the name, the four mission values, and the
        /// exp text, compressed and Base64-encoded.
        /// </summary>
        public override string ToString()
        {
            Util_XML root = new Util_XML();
            var n = root.CreateRoot("root");
			n.AddAttribute("name", _name);
            
			var nn = n.AddChild("mission");
			nn.AddAttribute("type", TypeToString(_missionType));
			nn.AddAttribute("objectToFindName", _objectToFindName);
			nn.AddAttribute("objectToFindType", _objectToFindType);
			nn.AddAttribute("objectToFindCount", _objectsCountToFind);

			var nnn = n.AddChild("exp");
			nnn.AddAttribute("value", System.Convert.ToBase64String(Util_Compress.Compress(Util_File.GetBytes(_xmlComputeExp))));

            return root.Save(string.Empty, true);
        }
	}

	/// <summary>
	/// Named values read from parameters elements. Each element can carry any mix of float, int,
	/// string and bool attributes.
	/// </summary>
	public class Paramaters
	{
		public struct Data
		{
			public float _float;
			public int _int;
			public string _string;
			public bool _bool;
		}

		/// <summary>
		/// Keyed by the name attribute. SpecialGiftFrequency reads eight int entries from it, so
		/// those names must be present.
		/// </summary>
		public Dictionary<string, Data> Values = new Dictionary<string, Data>();

		public Paramaters(XElement node)
		{
			IEnumerable<XElement> parameters = node.Elements("parameters");
			foreach (var element in parameters)
			{
				Data d = new Data();
				CultureInfo ci = (CultureInfo)CultureInfo.CurrentCulture.Clone();
				ci.NumberFormat.CurrencyDecimalSeparator = ".";

				string name = element.Attribute("name").Value;
				// Attributes that are absent leave their field at its default: 0, null or false.
				// For example, name="x" int="10" gives _int 10 and _float 0.
				if (element.Attribute("float") != null)
				{
					d._float = Float.Parse(element.Attribute("float").Value,  NumberStyles.Any, ci);
				}
				if (element.Attribute("int") != null)
				{
					d._int = int.Parse(element.Attribute("int").Value);
				}
				if (element.Attribute("string") != null)
				{
					d._string = element.Attribute("string").Value;
				}
				if (element.Attribute("bool") != null)
				{
					d._bool = bool.Parse(element.Attribute("bool").Value);
				}
				// A repeated name makes Dictionary.Add throw, which stops the load before Done is
				// set.
				Values.Add(name, d);
			}
		}
	}
}
