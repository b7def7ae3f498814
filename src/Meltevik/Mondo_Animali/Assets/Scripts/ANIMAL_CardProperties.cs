/*
 * Holds one animal card's stats, experience level and display codes, and converts it to and from
 * an '@'-separated text record and a binary record. Level-derived values (Attack, Defence, Power,
 * Evolution) are computed on read from _experience against the limits in
 * ANIMAL_GameProperties.Instance; without that instance they fall back to base stats and the pet
 * stage. Experience is gained either at once through AddExperience(now: true), or queued by
 * AddExperience and then drained one point per step by calling UpdateProgressBar each frame, which
 * raises the level-up and progress events. ToString and InitFromString share the same field order
 * and type and gender codes, so the text form can be parsed back.
 */
using UnityEngine;
using System;

public class ANIMAL_CardProperties {

	[Serializable]
	public enum AAcard_Evolution : int {
		kNone = 0,
		kPet,
		kAdult,
		kEvolved
	}

	[Serializable]
	public enum AAcard_Grender : int {
		kNone = 0,
		kMale,
		kFemale,
		kSpecial,
		kBlack,
		kBustine
	}

	/// <summary>
	/// kBlack_Bear has the same value as kBlack_Caos, so every switch on this enum treats them as
	/// one case. kLast equals kSpecial_Power_5_Prehistoric, which is not the highest value
	/// declared.
	/// </summary>
	public enum AAcard_Type : int {
		kNone = 0,
		kLand,
		kAmphibia,
		kWater,
		kFlying,
		kInsects,
		kPrehistoric,
		kSpecial_Power_1_Land,
		kSpecial_Power_1_Amphibia,
		kSpecial_Power_1_Water,
		kSpecial_Power_1_Flying,
		kSpecial_Power_1_Insects,
		kSpecial_Power_1_Prehistoric,
		kSpecial_Power_2_Land,
		kSpecial_Power_2_Amphibia,
		kSpecial_Power_2_Water,
		kSpecial_Power_2_Flying,
		kSpecial_Power_2_Insects,
		kSpecial_Power_2_Prehistoric,
		kSpecial_Power_3_Land,
		kSpecial_Power_3_Amphibia,
		kSpecial_Power_3_Water,
		kSpecial_Power_3_Flying,
		kSpecial_Power_3_Insects,
		kSpecial_Power_3_Prehistoric,
		kSpecial_Power_1_All,
		kSpecial_Power_3_All,
		kSpecial_Handicap_1_Opponent,
		kSpecial_Power_2_All,
		kSpecial_Power_5_All,
		kSpecial_Power_4_Land,
		kSpecial_Power_4_Amphibia,
		kSpecial_Power_4_Water,
		kSpecial_Power_4_Flying,
		kSpecial_Power_4_Insects,
		kSpecial_Power_4_Prehistoric,
		kSpecial_Power_5_Land,
		kSpecial_Power_5_Amphibia,
		kSpecial_Power_5_Water,
		kSpecial_Power_5_Flying,
		kSpecial_Power_5_Insects,
		kSpecial_Power_5_Prehistoric,
		kBlack_Caos,
		kBlack_Bear = kBlack_Caos,
		kBlack_Double,
		kBlack_Duplice,
		kBlack_Forza,
		kBlack_Involuzione,
		kBlack_Veleno,
		kBlack_Zombie,
		kCustom,
		kLast = kSpecial_Power_5_Prehistoric,
	}

	/// <summary>
	/// _ID is filled from the first text field or from the binary record, and InitFromString
	/// returns it.
	/// </summary>
	public int _ID;
	public string _name;
	public AAcard_Type _type;
	public AAcard_Grender _grender;
	public string _fileBackground;
	public string _fileAnimal;
	public int _attack;
	public int _defence;
	/// <summary>
	/// Card level, starting at 1. The Experience setter caps it at _MAX_CARD_LEVEL, but direct
	/// writes in this class do not.
	/// </summary>
	private int _experience = 1;
	public float _expPetMult = 1.0f;
	public float _expAdultMult = 1.0f;
	public float _expEvoMult = 1.0f;
	public int _maxAttack;
	public int _maxDefence;
	/// <summary>
	/// Running total of points credited, which AddExperience increases. _expProgressValue, next,
	/// holds the points inside the current level and goes back down by MAX_POINT at each level-up.
	/// </summary>
	public float _expProgress;
	public float _expProgressValue;
	public int _feeding_count_bread;
	public float _feeding_counter_bread;
	public int _feeding_count_water;
	public float _feeding_counter_water;
	public bool _selected;
	public bool _digital = true;
	/// <summary>
	/// InitFromString overwrites both usage values with the two feeding counts, so after parsing
	/// they equal the feeding fields.
	/// </summary>
	public int _counter_usage = 10;
	public int _total_usage = 10;
	public string _customParameter = String.Empty;

	/// <summary>
	/// Points queued by AddExperience and not yet applied. UpdateProgressBar takes one point per
	/// step until the value is zero or less.
	/// </summary>
	float _expProgressToAdd = 0;
	/// <summary>
	/// Seconds gathered since the last progress step. _counter, next, counts steps so OnAddedExp
	/// fires only every fourth one.
	/// </summary>
	float _waiting = 0;
	int _counter = 0;

	public delegate void DelegateNextLevel();
	public delegate void DelegateNextLevelAttack();
	public delegate void DelegateNextLevelDefence();
	public delegate void DelegateAddedExp(int point);
	public delegate void DelegateEndAddedExpPoints();

	public event DelegateNextLevel OnNextLevel;
	public event DelegateNextLevelAttack OnNextLevelAttack;
	public event DelegateNextLevelDefence OnNextLevelDefence;
	public event DelegateAddedExp OnAddedExp;
	public event DelegateEndAddedExpPoints OnEndAddedExpPoints;

	/// <summary>
	/// Shared by every instance. InitFromString increments it to make up an ID for records that are
	/// too short.
	/// </summary>
	private static int _index = 0;



	/// <summary>
	/// Takes over the source's event subscribers and clears them on the source, so a handler stays
	/// attached to only one of the two objects. All other listed fields are copied by value.
	/// _customParameter is not among them.
	/// </summary>
	public void Clone(ANIMAL_CardProperties src) 
	{
		OnNextLevel = src.OnNextLevel;
		OnNextLevelAttack = src.OnNextLevelAttack;
		OnNextLevelDefence = src.OnNextLevelDefence;
		OnAddedExp = src.OnAddedExp;
		OnEndAddedExpPoints = src.OnEndAddedExpPoints;

		src.OnNextLevel = null;
		src.OnNextLevelAttack = null;
		src.OnNextLevelDefence = null;
		src.OnAddedExp = null;
		src.OnEndAddedExpPoints = null;

		_ID = src._ID;
		_name = src._name;
		_type = src._type;
		_grender = src._grender;
		_fileBackground = src._fileBackground;
		_fileAnimal = src._fileAnimal;
		_attack = src._attack;
		_defence = src._defence;
		_experience = src._experience;
		_expPetMult = src._expPetMult;
		_expAdultMult = src._expAdultMult;
		_expEvoMult = src._expEvoMult;
		_maxAttack = src._maxAttack;
		_maxDefence = src._maxDefence;
		_expProgress = src._expProgress;
		_expProgressValue = src._expProgressValue;
		_feeding_count_bread = src._feeding_count_bread;
		_feeding_counter_bread = src._feeding_counter_bread;
		_feeding_count_water = src._feeding_count_water;
		_feeding_counter_water = src._feeding_counter_water;
		_selected = src._selected;
		_digital = src._digital;
		_counter_usage = src._counter_usage;
		_total_usage = src._total_usage;
		_expProgressToAdd = src._expProgressToAdd;
		_waiting = src._waiting;
		_counter = src._counter;
	}

	/// <summary>
	/// Returns the Italian display name for base and black types and for kCustom. Every
	/// special-power type and kNone fall through to "non conosciuto".
	/// </summary>
	public static string GetNameType(AAcard_Type type)
	{
		switch(type)
		{
			case AAcard_Type.kLand:		
				return "Terrestri";
			case AAcard_Type.kAmphibia:		
				return "Rettili & Anfibi";
			case AAcard_Type.kFlying:		
				return "Volatili";
			case AAcard_Type.kInsects:		
				return "Insetti";
			case AAcard_Type.kPrehistoric:		
				return "Presistorici";
			case AAcard_Type.kWater:		
				return "Acquatici";
			case AAcard_Type.kBlack_Caos:		
				return "Caos";
			case AAcard_Type.kBlack_Double:		
				return "Double";
			case AAcard_Type.kBlack_Duplice:		
				return "Duplice";
			case AAcard_Type.kBlack_Forza:		
				return "Forza";
			case AAcard_Type.kBlack_Involuzione:		
				return "Involuzione";
			case AAcard_Type.kBlack_Veleno:		
				return "Veleno";
			case AAcard_Type.kBlack_Zombie:		
				return "Zombie";
			case AAcard_Type.kCustom:
				return "Custom";
		}
		return "non conosciuto";
	}

	public int Experience {
		get {
			return _experience;
		}
		// The upper cap applies only when the game properties instance exists. No lower bound is
		// enforced.
		set {
			_experience = value;

			if (ANIMAL_GameProperties.Instance != null)
			{
				if (_experience > ANIMAL_GameProperties.Instance._MAX_CARD_LEVEL)
				{
					_experience = ANIMAL_GameProperties.Instance._MAX_CARD_LEVEL;
				}
			}
		}
	}

	public int Attack {
		get {
			// Adds the level share of _maxAttack to the base value, truncated toward zero.
			// Example: _attack 5, _maxAttack 10, level 3 of 10 gives 0.3 * 10 = 3, so the result
			// is 8.
			int attack_1 = (int)(TotalExpProgress * _maxAttack);
			return (_attack + attack_1);
		}
	}

	public int Defence {
		get {
			// Same scheme as Attack. Example: _defence 4, _maxDefence 5, level 3 of 10 gives 0.3 *
			// 5 = 1.5, truncated to 1, so the result is 5.
			int defence_1 = (int)(TotalExpProgress * _maxDefence);
			return (_defence + defence_1);
		}
	}

	public int Power {
		get {
			// Mean of the scaled stats, truncated. Attack 8 and Defence 5 give 6.5, so the result
			// is 6.
			return (int)((Attack + Defence) * 0.5f);
		}
	}

	/* Props */

	public int Exp {
		get {
			return _experience;
		}
	}

	public float ExpProgress {
		get {
			return _expProgressValue;
		}
		set {
			_expProgressValue = value;
		}
	}

	public float TotalExpProgress {
		get {
			if (ANIMAL_GameProperties.Instance == null)
			{
				return 0;
			}
			// (Experience / MAX Experience)
			float exp = (float)Exp;
			// Fraction of the maximum level reached, capped at 1. Example: level 4 with
			// _MAX_CARD_LEVEL 20 gives 0.2. A non-positive level gives 0 or less, since there is
			// no lower clamp.
			float total = exp / (float)(ANIMAL_GameProperties.Instance._MAX_CARD_LEVEL);
			if (total > 1)
			{
				total = 1;
			}
			return total;
		}
	}

	/* Props */

	public int ID {
		get {
			return _ID;
		}
	}

	public AAcard_Evolution Evolution {
		get {
			if (ANIMAL_GameProperties.Instance == null)
			{
				return AAcard_Evolution.kPet;
			}

			// Thresholds are inclusive upper bounds checked in order. A level above
			// _MAX_LEVEL_FOR_EVOLUTED still counts as kEvolved.
			if (_experience <= ANIMAL_GameProperties.Instance._MAX_LEVEL_FOR_PET)
			{
				return AAcard_Evolution.kPet;
			}
			else if (_experience <= ANIMAL_GameProperties.Instance._MAX_LEVEL_FOR_ADULT)
			{
				return AAcard_Evolution.kAdult;
			}
			else if (_experience <= ANIMAL_GameProperties.Instance._MAX_LEVEL_FOR_EVOLUTED)
			{
				return AAcard_Evolution.kEvolved;
			}
			return AAcard_Evolution.kEvolved;
		}
	}

	public AAcard_Type Type {
		get {
			return _type;
		}
	}

	public AAcard_Grender Grender {
		get {
			return _grender;
		}
	}

	/// <summary>
	/// Inverse of the gender switch in InitFromString. kNone and unknown values are written as "m",
	/// so they read back as kMale.
	/// </summary>
	private string GrenderToString(AAcard_Grender grender)
	{
		switch (grender) {
			case AAcard_Grender.kMale:
				return "m";
			case AAcard_Grender.kFemale:
				return "f";
			case AAcard_Grender.kSpecial:
				return "s";
			case AAcard_Grender.kBlack:
				return "b";
			case AAcard_Grender.kBustine:
				return "x";
		}
		return "m";
	}

	public string TypeDesc {
		get {
			return TypeToString(_type);
		}
	}

	/// <summary>
	/// Produces the type code that InitFromString parses. kCustom writes back the stored
	/// _customParameter, which InitFromString has already lowercased, and kNone gives an empty
	/// string.
	/// </summary>
	private string TypeToString(AAcard_Type type)
	{
		switch (type) {
			case AAcard_Type.kLand:
				return "l";
			case AAcard_Type.kAmphibia:
				return "a";
			case AAcard_Type.kWater:
				return "w";
			case AAcard_Type.kFlying:
				return "f";
			case AAcard_Type.kInsects:
				return "i";
			case AAcard_Type.kPrehistoric:
				return "p";
			case AAcard_Type.kSpecial_Power_1_Land:
				return "l1";
			case AAcard_Type.kSpecial_Power_2_Land:
				return "l2";
			case AAcard_Type.kSpecial_Power_3_Land:
				return "l3";
			case AAcard_Type.kSpecial_Power_1_Amphibia:
				return "a1";
			case AAcard_Type.kSpecial_Power_2_Amphibia:
				return "a2";
			case AAcard_Type.kSpecial_Power_3_Amphibia:
				return "a3";
			case AAcard_Type.kSpecial_Power_1_Water:
				return "w1";
			case AAcard_Type.kSpecial_Power_2_Water:
				return "w2";
			case AAcard_Type.kSpecial_Power_3_Water:
				return "w3";
			case AAcard_Type.kSpecial_Power_1_Flying:
				return "f1";
			case AAcard_Type.kSpecial_Power_2_Flying:
				return "f2";
			case AAcard_Type.kSpecial_Power_3_Flying:
				return "f3";
			case AAcard_Type.kSpecial_Power_1_Insects:
				return "i1";
			case AAcard_Type.kSpecial_Power_2_Insects:
				return "i2";
			case AAcard_Type.kSpecial_Power_3_Insects:
				return "i3";
			case AAcard_Type.kSpecial_Power_1_Prehistoric:
				return "p1";
			case AAcard_Type.kSpecial_Power_2_Prehistoric:
				return "p2";
			case AAcard_Type.kSpecial_Power_3_Prehistoric:
				return "p3";
			case AAcard_Type.kSpecial_Power_1_All:
				return "all1";
			case AAcard_Type.kSpecial_Power_3_All:
				return "all3";
			case AAcard_Type.kSpecial_Handicap_1_Opponent:
				return "min1";
			case AAcard_Type.kSpecial_Power_2_All:
				return "all2";
			case AAcard_Type.kSpecial_Power_5_All:
				return "all5";
			case AAcard_Type.kSpecial_Power_4_Land:
				return "l4";
			case AAcard_Type.kSpecial_Power_5_Land:
				return "l5";
			case AAcard_Type.kSpecial_Power_4_Amphibia:
				return "a4";
			case AAcard_Type.kSpecial_Power_5_Amphibia:
				return "a5";
			case AAcard_Type.kSpecial_Power_4_Water:
				return "w4";
			case AAcard_Type.kSpecial_Power_5_Water:
				return "w5";
			case AAcard_Type.kSpecial_Power_4_Flying:
				return "f4";
			case AAcard_Type.kSpecial_Power_5_Flying:
				return "f5";
			case AAcard_Type.kSpecial_Power_4_Insects:
				return "i4";
			case AAcard_Type.kSpecial_Power_5_Insects:
				return "i5";
			case AAcard_Type.kSpecial_Power_4_Prehistoric:
				return "p4";
			case AAcard_Type.kSpecial_Power_5_Prehistoric:
				return "p5";
			case AAcard_Type.kBlack_Zombie:
				return "bkzb";
			case AAcard_Type.kBlack_Caos:
				return "bkcs";
			case AAcard_Type.kBlack_Double:
				return "bkdb";
			case AAcard_Type.kBlack_Duplice:
				return "bkdp";
			case AAcard_Type.kBlack_Forza:
				return "bkfz";
			case AAcard_Type.kBlack_Involuzione:
				return "bkiz";
			case AAcard_Type.kBlack_Veleno:
				return "bkvn";
			case AAcard_Type.kCustom:
				return _customParameter;
		}
		return String.Empty;
	}

	/* Debug Methods */

	public void TestIncrementFeedingCountWater(int index)
	{
		// Sets the water feeding count directly to the given value rather than adding to it.
		_feeding_count_water = index;
	}

	/* Public Methods */

	public override string ToString ()
	{
		// Builds the 17-field text record: each field is prefixed by '@', in the order that
		// InitFromString reads back. The _digital flag is not included, so parsing this output
		// leaves it at the default "1".
		string ID = _ID.ToString();
		string Name = _name;
		string Grender = GrenderToString(_grender);
		string Type = TypeToString(_type);
		string ModelID = _fileAnimal;
		// An empty model name is replaced by "none" in the field itself, not only in the output.
		// Empty fields are dropped when the record is split, which would shift every later field.
		if (_fileAnimal == null || _fileAnimal == string.Empty)
		{
			_fileAnimal = "none";
			ModelID = _fileAnimal;
		}
		string BackID = _fileBackground;
		string Attack = _attack.ToString();
		string Defence = _defence.ToString();
		string Experience = _experience.ToString();
		string ExpPetMult = _expPetMult.ToString();
		string ExpAdultMult = _expAdultMult.ToString();
		string ExpEvoMult = _expEvoMult.ToString();
		string MaxAttack = _maxAttack.ToString();
		string MaxDefence = _maxDefence.ToString();
		string ExpProgressValue = _expProgressValue.ToString();
		string FeedingCount = _feeding_count_bread.ToString();
		string FeedingCountWater = _feeding_count_water.ToString();
		return "@" + ID + "@" + Grender + "@" + Name + "@" + Type + "@" + ModelID + "@" + BackID + "@" + Attack + "@" + Defence + "@" + Experience + "@" + ExpPetMult + "@" + ExpAdultMult + "@" + ExpEvoMult + "@" + MaxAttack + "@" + MaxDefence + "@" + ExpProgressValue + "@" + FeedingCount + "@" + FeedingCountWater; 
	}

	public int InitFromString(string arg0)
	{
		try
		{
			Char[] delimiter = {'@'};

			string content = arg0;
			// RemoveEmptyEntries drops the empty part before the leading '@' and any empty field,
			// so split[0] is the ID.
			string[] split = content.Split(delimiter, System.StringSplitOptions.RemoveEmptyEntries);
			// A short record gets the next static counter value prepended as its ID. Example: a
			// 16-field line without an ID becomes 17 fields, with the counter in split[0]. If it
			// is still short, indexing raises IndexOutOfRangeException, which the FormatException
			// handler does not catch.
			if (split.Length < 17)
			{
				Debug.LogWarning("Errore parsing data: " + content);

				// Error correct
				_index ++;
				content = "@" + _index + arg0;
				split = content.Split(delimiter, System.StringSplitOptions.RemoveEmptyEntries);
			}

			string ID = split[0].Trim();
			string grender = split[1].Trim();
			string Name = split[2].Trim();
			string Type = split[3].Trim();
			string ModelID = split[4].Trim();
			string BackID = split[5].Trim();
			string Attack = split[6].Trim();
			string Defence = split[7].Trim();
			string Experience = split[8].Trim();
			string ExpPetMult = split[9].Trim();
			string ExpAdultMult = split[10].Trim();
			string ExpEvoMult = split[11].Trim();
			string MaxAttack = split[12].Trim();
			string MaxDefence = split[13].Trim();
			string ExpProgressValue = split[14].Trim();
			// Fields 15 to 17 are optional. Feeding counts default to 0, and the digital flag
			// defaults to "1".
			string isDigital = "1";
			if(split.Length > 17)
				isDigital = split[17].Trim();

			string FeedingCount = "0";
			string FeedingCountWater = "0";
			if (split.Length > 15)
				FeedingCount = split[15].Trim();
			if (split.Length > 16)
				FeedingCountWater = split[16].Trim();
			try
			{
				// A bad ID is only logged. Parsing continues and _ID keeps its previous value.
				_ID = int.Parse(ID);
			}
			catch (FormatException e)
			{
				Debug.LogError("*** Format Exception: " + ID + "\n" + e.Message + "\n" + arg0);
			}
			_name = Name;
			string type_low = Type.ToLower();
			type_low = type_low.Trim();
			string grender_low = grender.ToLower();
			grender_low = grender_low.Trim();
		
			// An unknown gender code leaves _grender unchanged.
			switch(grender_low)
			{
				case "m":
					_grender = AAcard_Grender.kMale;
					break;
				case "f":
					_grender = AAcard_Grender.kFemale;
					break;
				case "s":
					_grender = AAcard_Grender.kSpecial;
					break;
				case "b":
					_grender = AAcard_Grender.kBlack;
					break;
				case "x":
					_grender = AAcard_Grender.kBustine;
					break;				
			}

			switch(type_low)
			{
				case "l":
					_type = AAcard_Type.kLand;
					break;
				case "a":
					_type = AAcard_Type.kAmphibia;
					break;
				case "w":
					_type = AAcard_Type.kWater;
					break;
				case "f":
					_type = AAcard_Type.kFlying;
					break;
				case "i":
					_type = AAcard_Type.kInsects;
					break;
				case "p":
					_type = AAcard_Type.kPrehistoric;
					break;
				case "l1":
					_type = AAcard_Type.kSpecial_Power_1_Land;
					break;
				case "l2":
					_type = AAcard_Type.kSpecial_Power_2_Land;
					break;
				case "l3":
					_type = AAcard_Type.kSpecial_Power_3_Land;
					break;
				case "a1":
					_type = AAcard_Type.kSpecial_Power_1_Amphibia;
					break;
				case "a2":
					_type = AAcard_Type.kSpecial_Power_2_Amphibia;
					break;
				case "a3":
					_type = AAcard_Type.kSpecial_Power_3_Amphibia;
					break;
				case "w1":
					_type = AAcard_Type.kSpecial_Power_1_Water;
					break;
				case "w2":
					_type = AAcard_Type.kSpecial_Power_2_Water;
					break;
				case "w3":
					_type = AAcard_Type.kSpecial_Power_3_Water;
					break;
				case "f1":
					_type = AAcard_Type.kSpecial_Power_1_Flying;
					break;
				case "f2":
					_type = AAcard_Type.kSpecial_Power_2_Flying;
					break;
				case "f3":
					_type = AAcard_Type.kSpecial_Power_3_Flying;
					break;
				case "i1":
					_type = AAcard_Type.kSpecial_Power_1_Insects;
					break;
				case "i2":
					_type = AAcard_Type.kSpecial_Power_2_Insects;
					break;
				case "i3":
					_type = AAcard_Type.kSpecial_Power_3_Insects;
					break;
				case "p1":
					_type = AAcard_Type.kSpecial_Power_1_Prehistoric;
					break;
				case "p2":
					_type = AAcard_Type.kSpecial_Power_2_Prehistoric;
					break;
				case "p3":
					_type = AAcard_Type.kSpecial_Power_3_Prehistoric;
					break;
				case "all1":
					_type = AAcard_Type.kSpecial_Power_1_All;
					break;
				case "all3":
					_type = AAcard_Type.kSpecial_Power_3_All;
					break;
				case "min1":
					_type = AAcard_Type.kSpecial_Handicap_1_Opponent;
					break;
				case "l4":
					_type = AAcard_Type.kSpecial_Power_4_Land;
					break;
				case "l5":
					_type = AAcard_Type.kSpecial_Power_5_Land;
					break;
				case "a4":
					_type = AAcard_Type.kSpecial_Power_4_Amphibia;
					break;
				case "a5":
					_type = AAcard_Type.kSpecial_Power_5_Amphibia;
					break;
				case "w4":
					_type = AAcard_Type.kSpecial_Power_4_Water;
					break;
				case "w5":
					_type = AAcard_Type.kSpecial_Power_5_Water;
					break;
				case "f4":
					_type = AAcard_Type.kSpecial_Power_4_Flying;
					break;
				case "f5":
					_type = AAcard_Type.kSpecial_Power_5_Flying;
					break;
				case "i4":
					_type = AAcard_Type.kSpecial_Power_4_Insects;
					break;
				case "i5":
					_type = AAcard_Type.kSpecial_Power_5_Insects;
					break;
				case "p4":
					_type = AAcard_Type.kSpecial_Power_4_Prehistoric;
					break;
				case "p5":
					_type = AAcard_Type.kSpecial_Power_5_Prehistoric;
					break;
				case "all2":
					_type = AAcard_Type.kSpecial_Power_2_All;
					break;
				case "all5":
					_type = AAcard_Type.kSpecial_Power_5_All;
					break;
				case "bkzb":
					_type = AAcard_Type.kBlack_Zombie;
					break;
				case "bkcs":
					_type = AAcard_Type.kBlack_Caos;
					break;
				case "bkdb":
					_type = AAcard_Type.kBlack_Double;
					break;
				case "bkdp":
					_type = AAcard_Type.kBlack_Duplice;
					break;
				case "bkfz":
					_type = AAcard_Type.kBlack_Forza;
					break;
				case "bkiz":
					_type = AAcard_Type.kBlack_Involuzione;
					break;
				case "bkvn":
					_type = AAcard_Type.kBlack_Veleno;
					break;
				// Any unknown code becomes kCustom, and its lowercased text is kept so
				// TypeToString can write it back.
				default:
					_type = AAcard_Type.kCustom;
					_customParameter = type_low;
					break;
			}

			_fileAnimal = ModelID.Trim();
			_fileBackground = BackID.Trim();
			// A FormatException from any parse below ends the method with -1, but the fields
			// already assigned stay changed.
			_attack = int.Parse(Attack);
			_defence = int.Parse(Defence);
			_experience = int.Parse(Experience);
			System.Globalization.CultureInfo discountFormat = (System.Globalization.CultureInfo)System.Globalization.CultureInfo.CurrentCulture.Clone();
			discountFormat.NumberFormat.CurrencyDecimalSeparator = ".";

			_expPetMult = Float.Parse(ExpPetMult, System.Globalization.NumberStyles.Any, null);
			_expAdultMult = Float.Parse(ExpAdultMult, System.Globalization.NumberStyles.Any, null);
			_expEvoMult = Float.Parse(ExpEvoMult, System.Globalization.NumberStyles.Any, null);

			_maxAttack = int.Parse(MaxAttack);
			_maxDefence = int.Parse(MaxDefence);
			_expProgress = Float.Parse(ExpProgressValue, System.Globalization.NumberStyles.Any, null);
			_expProgressValue = _expProgress;
			// The chained assignment stores each feeding count in both the feeding field and a
			// usage field.
			_feeding_count_bread = _counter_usage = int.Parse(FeedingCount);
			_feeding_count_water = _total_usage = int.Parse(FeedingCountWater);
			// Any integer above zero means digital. Zero or a negative value means physical.
			_digital = Boolean.Parse (int.Parse(isDigital)>0?"true":"false");

			// The name is parsed as an integer text key. A non-numeric name throws FormatException
			// here, so the method returns -1 even though every field has already been set.
			DebugConsole.Log("* InitFromString: creato carta " + Util_Texts.getText(int.Parse(_name)));
		}
		catch (FormatException)
		{
			UnityEngine.Debug.LogWarning("* Carta non inserita: " + arg0);
			return -1;
		}

		return _ID;
	}

	public void Save(System.IO.BinaryWriter bw) 
	{
		// BinaryWriter.Write(string) length-prefixes the text record, so BinaryReader.ReadString
		// can read it back.
		bw.Write(ToString());
	}

	/// <summary>
	/// With now set, points are applied at once. Otherwise they are queued for UpdateProgressBar.
	/// The queued amount uses the multiplier of the current stage, while the immediate path always
	/// uses _expPetMult.
	/// </summary>
	public void AddExperience(float EXP, bool now = false, bool anim = true, bool noMult = false) 
	{
		AAcard_Evolution _old = Evolution;

		if (now)
		{
			float MAX_POINT = 10;
			if (ANIMAL_GameProperties.Instance)
			{
				MAX_POINT = ANIMAL_GameProperties.Instance._MAX_POINTS_FOR_LEVEL;
			}

			// In the immediate path, OnAddedExp fires once per call, before any points are
			// applied.
			if (_experience < ANIMAL_GameProperties.Instance._MAX_CARD_LEVEL && OnAddedExp != null && anim)
			{
				OnAddedExp(1);
			}

			// noMult adds one point per loop pass, so several levels can be gained in one call. A
			// level rolls over only when progress goes strictly above MAX_POINT. Example:
			// MAX_POINT 10, progress 9, EXP 3 gives 10, then 11 → 1 with the level +1, then 2.
			if (noMult)
			{
				// Plus one per volta...
				for(float i=0; i<EXP; i++)
				{
					// Incrementa progresso
					_expProgressValue += 1;

					// Passaggio di livello
					if (_expProgressValue > MAX_POINT)
					{
						_expProgressValue -= MAX_POINT;
						_experience ++;
						if (_experience >= ANIMAL_GameProperties.Instance._MAX_CARD_LEVEL)
						{
							_experience = ANIMAL_GameProperties.Instance._MAX_CARD_LEVEL;
							_expProgressValue = MAX_POINT;
							return;
						}
					}
				}
			}
			else
			{
				// This single add can raise the level by at most one per call. Any surplus above
				// MAX_POINT after subtracting stays in _expProgressValue.
				_expProgressValue += (EXP * _expPetMult); 
				_expProgress += (EXP * _expPetMult); 

				// Passaggio di livello
				if (_expProgressValue > MAX_POINT)
				{
					_expProgressValue -= MAX_POINT;
					_experience ++;
					// At the top level, progress is pinned full and the method returns before
					// anything else runs.
					if (_experience >= ANIMAL_GameProperties.Instance._MAX_CARD_LEVEL)
					{
						_experience = ANIMAL_GameProperties.Instance._MAX_CARD_LEVEL;
						_expProgressValue = MAX_POINT;
						return;
					}
				}
			}
		}
		else   
		{
			// The queued amount replaces any amount still pending rather than adding to it. The
			// clamp caps pets at 120 points per call and other stages at 20.
			switch(_old)
			{
				case AAcard_Evolution.kPet:
					_expProgressToAdd = (EXP * _expPetMult); 
					_expProgressToAdd = Mathf.Clamp(_expProgressToAdd, 0, 120);
					break;
				case AAcard_Evolution.kAdult:
					_expProgressToAdd = (EXP * _expAdultMult); 
					_expProgressToAdd = Mathf.Clamp(_expProgressToAdd, 0, 20);
					break;
				case AAcard_Evolution.kEvolved:
					_expProgressToAdd = (EXP * _expEvoMult); 
					_expProgressToAdd = Mathf.Clamp(_expProgressToAdd, 0, 20);
					break;
			}
			_expProgress += _expProgressToAdd;
		}
	}

	public bool IsAddExperience() {
		// True while UpdateProgressBar still has queued points to apply.
		return _expProgressToAdd > 0f;
	}

	/// <summary>
	/// Meant to be called every frame. It applies at most one queued point per 0.05 s of
	/// accumulated frame time and returns true only on the step where the level-up changes the
	/// evolution stage.
	/// </summary>
	public bool UpdateProgressBar()
	{
		if (ANIMAL_GameProperties.Instance == null)
		{
			return false;
		}

		if (_experience >= ANIMAL_GameProperties.Instance._MAX_CARD_LEVEL)
		{
			// A maxed card discards any queued points, and no progress events fire.
			_expProgressToAdd = 0;
			return false;
		}

		AAcard_Evolution _old = Evolution;
		
		if (_expProgressToAdd > 0)
		{
			// Time adds up across frames until it reaches 0.05 s, so at steady frame rates about
			// 20 points are applied per second.
			_waiting += Time.deltaTime;
			if (_waiting < 0.05f) 
			{
				return false;
			}
			_waiting = 0;

			if (!Util_AudioManager.IsSfxPlay("OttieniXp"))
			{
				Util_AudioManager.Play("OttieniXp", 0.0f);
			}
			
			// Incrementa progresso
			_expProgressToAdd -= 1;
			_expProgressValue += 1;
			
			float MAX_POINT = 10;
			if (ANIMAL_GameProperties.Instance)
			{
				MAX_POINT = ANIMAL_GameProperties.Instance._MAX_POINTS_FOR_LEVEL;
			}
			
			if (_experience < ANIMAL_GameProperties.Instance._MAX_CARD_LEVEL)
			{
				// OnAddedExp fires on every fourth step: _counter goes 1, 2, 3, 4, then resets to
				// 0.
				_counter ++;
				if (_counter > 3)
				{
					_counter = 0;
					if (OnAddedExp != null)
					{
						OnAddedExp(1);
					}
				}
			}

			// Passaggio di livello
			if (_expProgressValue > MAX_POINT)
			{
				_expProgressValue -= MAX_POINT;

				// Gestione aggiornamento effetti...
				int ATT = Attack;
				int DEF = Defence;
				_experience ++;
				if (ATT != Attack)
				{
					if (OnNextLevelAttack != null)
					{
						OnNextLevelAttack();
					}
				}
				if (DEF != Defence)
				{
					if (OnNextLevelDefence != null)
					{
						OnNextLevelDefence();
					}
				}

				if (OnNextLevel != null)
				{
					OnNextLevel();
				}
				
				// Gestione eol
				if (_experience >= ANIMAL_GameProperties.Instance._MAX_CARD_LEVEL)
				{
					_experience = ANIMAL_GameProperties.Instance._MAX_CARD_LEVEL;
					_expProgressValue = MAX_POINT;
					_expProgressToAdd = 0;
					// Salva dati carta
					ANIMAL_ServerControl.Instance.Deck_SaveCard(this.ToString());
					return false;
				}
				
				// Se parte cambia evoluzione ritorna true
				AAcard_Evolution _current = Evolution;
				// Returning true here also skips the end-of-points check below for this step.
				if (_old != _current)
				{
					return true;
				}
			}

			// OnEndAddedExpPoints fires on the step that empties the queue, unless that step
			// returned earlier.
			if (_expProgressToAdd <= 0)
			{
				if (OnEndAddedExpPoints != null)
				{
					OnEndAddedExpPoints();
				}
			}
		}

		return false;
	}

	/// <summary>
	/// Binary layout: enums are stored as int. _expProgressToAdd, the usage counters and
	/// _customParameter are not written, so Read leaves them unchanged.
	/// </summary>
	public void Write (Util_File handle)
	{
		handle.Write(_ID);
		handle.Write(_name);
		handle.Write((int)_type);
		handle.Write((int)_grender);
		handle.Write(_fileBackground);
		handle.Write(_fileAnimal);
		handle.Write(_attack);
		handle.Write(_defence);
		handle.Write(_experience);
		handle.Write(_expPetMult);
		handle.Write(_expAdultMult);
		handle.Write(_expEvoMult);
		handle.Write(_maxAttack);
		handle.Write(_maxDefence);
		handle.Write(_expProgress);
		handle.Write(_expProgressValue);
		handle.Write(_feeding_count_bread);
		handle.Write(_feeding_counter_bread);
		handle.Write(_feeding_count_water);
		handle.Write(_feeding_counter_water);
		handle.Write(_selected);
		handle.Write(_digital);
		handle.Write(_waiting);
		handle.Write(_counter);
	}  
	
	/// <summary>
	/// Must read the same types in the same order as Write, since the record has no field markers.
	/// </summary>
	public void Read (Util_File handle)
	{ 
		_ID = handle.ReadInt32();
		_name = handle.ReadString();
		_type = (AAcard_Type)handle.ReadInt32();
		_grender = (AAcard_Grender)handle.ReadInt32();
		_fileBackground = handle.ReadString();
		_fileAnimal = handle.ReadString();
		_attack = handle.ReadInt32();
		_defence = handle.ReadInt32();
		_experience = handle.ReadInt32();
		_expPetMult = handle.ReadSingle();
		_expAdultMult = handle.ReadSingle();
		_expEvoMult = handle.ReadSingle();
		_maxAttack = handle.ReadInt32();
		_maxDefence = handle.ReadInt32();
		_expProgress = handle.ReadSingle();
		_expProgressValue = handle.ReadSingle();
		_feeding_count_bread = handle.ReadInt32();
		_feeding_counter_bread = handle.ReadSingle();
		_feeding_count_water = handle.ReadInt32();
		_feeding_counter_water = handle.ReadSingle();
		_selected = handle.ReadBoolean();
		_digital = handle.ReadBoolean();
		_waiting = handle.ReadSingle();
		_counter = handle.ReadInt32();
	}
} // End Class
