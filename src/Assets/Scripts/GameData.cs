/*
 * Holds session state that must survive scene loads in a persistent singleton: the local player
 * object, the remote opponent's id and name, match ids and per-match points, plus static mode
 * flags and the current dungeon enemy. Awake keeps the first instance, marks it DontDestroyOnLoad
 * and creates its ANIMAL_Player. Any later copy that arrives with a newly loaded scene destroys
 * itself. The local id and name read and write through that player object, so they depend on the
 * surviving instance's Awake having run.
 */
using UnityEngine;
using ArabicSupport;

public class ANIMAL_GameData : MonoBehaviour {

    public static bool FromOS = true;
    
    bool _fromMainMenuDeck;
    public bool FromMainMenuDeck
    {
        get { return _fromMainMenuDeck; }
        set { _fromMainMenuDeck = value; }
    }

    // DUNGEON
    public static bool Logon = false;
    public static bool OFFLINE = false;
    public static bool DUNGEONMODE = false;
    public static bool ARENAMODE = false;
    public static bool DUNGEONCHALLENGEWON = false;
    public static bool DUNGEONMASTERDEFEAT = false;
    public static bool DUNGEONARENAMASTERDEFEAT = false;
    public static bool DUNGEONARENARESET = false;
    /// <summary>
    /// Starts at -1 and only changes through MatchId; ResetGame leaves it alone.
    /// </summary>
    private int _matchID = -1;
    private string _matchCardsID = string.Empty;

    private int _playerRemoteID = -1;
    private string _playerRemoteName = string.Empty;

    

    private ANIMAL_Player _player;
    private int _pointsGameLocal;
    private int _pointsGameRemote;

    public static ANIMAL_Avatar DungeonCurrentEnemy;
    public static ANIMAL_DungeonMapNode.Avatar DungeonArenaCurrentEnemy;
    public static uint DungeonCurrentEnemyID = 0;

    public ANIMAL_Player Player { get { return _player; } }

    public int MatchId
    {
        get { return _matchID; }
        set { _matchID = value; }
    }

    public string MatchCardsId
    {
        get { return _matchCardsID; }
        set { _matchCardsID = value; }
    }

    public int IdPlayerLocal
    {
        // Reads through to _player, which is created only in the surviving instance's Awake; a
        // destroyed duplicate never gets one.
        get { return _player.GetID(); }
        set { _player.SetID(value); }
    }

    public int IdPlayerRemote
    {
        get { return _playerRemoteID; }
        set { _playerRemoteID = value; }
    }

    public string PlayerLocalName
    {
        get { return _player.GetName(); }
        set { _player.SetName(value); }
    }

    public string PlayerRemoteName
    {
        get { return _playerRemoteName; }
        set { _playerRemoteName = value; }
    }

    public int PointsLocal
    {
        get { return _pointsGameLocal; }
        set { _pointsGameLocal = value; }
    }

    public int PointsRemote
    {
        get { return _pointsGameRemote; }
        set { _pointsGameRemote = value; }
    }

    static ANIMAL_GameData _instance;
    public static ANIMAL_GameData Instance
    {
        get { return _instance; }
    }

    void Awake()
    {
        if (_instance == null)
        {
            DontDestroyOnLoad(gameObject);
            _instance = this;
            _player = new ANIMAL_Player();
        }
        else if(_instance != this)
        {
            Destroy(gameObject);
        }
    }

    // Use this for initialization
    void Start()
    {        
    }

    /// <summary>
    /// Clears only the two point counters; match ids, remote player data and the static flags keep
    /// their values.
    /// </summary>
    public void ResetGame()
    {
        _pointsGameLocal = 0;
        _pointsGameRemote = 0;
    }
}
