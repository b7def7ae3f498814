/*
 * Holds the local player's server record and deck. Its getters fall back to -1 and a default name
 * when no record is set, and it reads and writes the id in a two-integer file format.
 */
using UnityEngine;

public class ANIMAL_Player
{
    public static int TEMP_ID = -1;
    public int _coins;

    private ANIMAL_ServerProtocol.PLAYER _properties;
    private ANIMAL_Deck _deck = new ANIMAL_Deck();
    bool _thereAreIncompatibleCards;

    public ANIMAL_Deck Deck
    {
        get { return _deck; }
    }

    public bool TheAreIncompatibleCard
    {
        get { return _thereAreIncompatibleCards; }
        set { _thereAreIncompatibleCards = value; }
    }

    public int GetID()
    {
        if (_properties != null)
            return _properties._avatar._id;
        return -1;
    }

    public void SetID(int id)
    {
        // Unlike the getters, this does not check for a missing record, so Properties must be set
        // first.
        _properties._avatar._id = id;
    }
    
    public string GetName()
    {
        if (_properties != null)
            return _properties._avatar._name;
        return "Giocatore 1";
    }

    public void SetName(string name)
    {
        if (_properties != null)
            _properties._avatar._name = name;
    }

    public ANIMAL_ServerProtocol.PLAYER Properties
    {
        get { return _properties; }
        set { _properties = value; }
    }

    public void Save(string file)
    {
        // Writes the avatar id and then a 0; Load reads the same two integers in this order and
        // only logs the second.
        Util_File fp = Util_File.OpenWrite(file);
        if (fp != null)
        {
            fp.Write(_properties._avatar._id);
            fp.Write(0);

            fp.Close();
        }
    }

    public void Load(string file)
    {
        Util_File fp = Util_File.OpenRead(file);
        if (fp != null)
        {
            // Also requires Properties to be set; the id is overwritten in place.
            _properties._avatar._id = fp.ReadInt32();
            Debug.Log(fp.ReadInt32().ToString());

            fp.Close();
        }
    }

	// Use this for initialization
	void Start ()
    {
	}

	// Update is called once per frame
	void Update ()
    {

	}
}
