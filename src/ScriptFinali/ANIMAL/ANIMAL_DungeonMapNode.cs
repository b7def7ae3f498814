/*
 * Models one room of a grid dungeon: its cell coordinates, up to four doors to neighbouring cells,
 * a bonus chest state, and the opponents (avatars or totems) generated inside it. Create carves
 * the map recursively from a room, linking doors on both sides and registering new nodes in the
 * shared ANIMAL_DungeonMap room grid until the map's room counter reaches MaxRooms. SetAsVisited
 * fills the room once with randomly built opponents whose five cards and experience come from the
 * current mission, the player's deck and values read through Util_XML. Write and Read persist the
 * room and its avatars in a fixed field order through Util_File, so the two must stay in step.
 * RoomEmpty raises static events shared by every room, and Update drops doors whose target cell no
 * longer holds a room.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class ANIMAL_DungeonMapNode
{
    #region Events
    /// <summary>
    /// Raised through the static events below; since they are static, a subscriber hears every
    /// room's change without being told which room fired.
    /// </summary>
    public delegate void DelegateRoomUnlocked();
    public static event DelegateRoomUnlocked OnRoomUnLocked;

    public delegate void DelegateRoomUnlockedWithAnimation();
    /// <summary>
    /// Uses the DelegateRoomUnlocked signature, the same as OnRoomUnLocked, and is raised only when
    /// RoomEmpty goes from false to true.
    /// </summary>
    public static event DelegateRoomUnlocked OnRoomUnLockedWithAnimation;

    #endregion

    #region ENUM
    /// <summary>
    /// The integer values are relied on in this file: the totem frequency list in SetAsVisited is
    /// built in this exact order so a chosen index casts straight to TotemType, and a totem type is
    /// cast to a card pack type when picking totem cards. Reordering or inserting members changes
    /// both mappings and the int saved by Avatar.Write.
    /// </summary>
    public enum TotemType
    {
        kNone = 0,
        kLand,
        kAmphibia,
        kWater,
        kFlying,
        kInsects,
        kPrehistoric,
    };
    #endregion

    #region data

    /// <summary>
    /// One opponent in a room: either a plain avatar or a totem of a given kind, with five cards,
    /// an aggregate strength and match stats. Every constructor draws a fresh persistent ID.
    /// </summary>
    public class Avatar
    {
        /// <summary>
        /// Set to true only by the TotemType constructor with a value other than kNone, or restored
        /// by Read.
        /// </summary>
        public bool _isTotem;
        public TotemType _totemType;
        /// <summary>
        /// Set by SetAvatarDefeat on the owning room and persisted by Write.
        /// </summary>
        public bool _defeat;

        /// <summary>
        /// Integer average of the five cards' Experience, computed in SetAsVisited and copied into
        /// _data._exp.
        /// </summary>
        public int _forza;
        public int _partiteVinte;
        public int _partitePerse;
        public int _partitePareggiate;
        public uint _ID;
        public ANIMAL_ServerProtocol.AVATAR _data = new ANIMAL_ServerProtocol.AVATAR();
        /// <summary>
        /// Fixed at five slots; Write calls Write on each slot, and SetAsVisited and Read both fill
        /// all five.
        /// </summary>
        public ANIMAL_CardProperties[] _cards = new ANIMAL_CardProperties[5];
        /// <summary>
        /// Stays -1 unless the index constructor was used or Read restored it; SetAsVisited passes
        /// the chosen avatar graphic index here.
        /// </summary>
        public int _dungeonGfxID = -1;
        public string _locator = string.Empty;

        private Avatar()
        {
            CreateID();
        }

        public Avatar(TotemType totem = TotemType.kNone)
        {
            CreateID();

            if (totem != TotemType.kNone)
            {
                _isTotem = true;
                _totemType = totem;
            }
        }

        public Avatar(int indexAvatar)
        {
            CreateID();
            _dungeonGfxID = indexAvatar;
        }

        private void CreateID()
        {
            // Uses a counter kept in PlayerPrefs so IDs keep rising across sessions: with no
            // stored key the default is 1, so the first avatar ever created gets ID 2 and the key
            // then holds 2. Save runs on every creation, including avatars built only to be filled
            // by Read, whose ID is then overwritten.
            int ID = PlayerPrefs.GetInt("__dungeonAvatarID", 1);
            ID++;
            PlayerPrefs.SetInt("__dungeonAvatarID", ID);
            PlayerPrefs.Save();

            _ID = (uint)ID;
        }

        public uint ID
        {
            get { return _ID; }
        }

        /// <summary>
        /// Write dungeon room avatar
        /// </summary>
        /// <param name="handle"></param>
        public void Write(Util_File handle)
        {
            // Layout: avatar data, five cards, then ID, totem flag, totem type as int, graphic
            // index, locator, defeat flag, strength and the three match counters; Read consumes
            // the same order, so any change must be made in both.
            _data.Write(handle);

            for (int i = 0; i < 5; i++)
            {
                _cards[i].Write(handle);
            }

            handle.Write(_ID);
            handle.Write(_isTotem);
            handle.Write((int)_totemType);
            handle.Write(_dungeonGfxID);
            handle.Write(_locator);
            handle.Write(_defeat);

            handle.Write(_forza);
            handle.Write(_partiteVinte);
            handle.Write(_partitePerse);
            handle.Write(_partitePareggiate);
        }

        /// <summary>
        /// Read dungeon avatar room
        /// </summary>
        /// <param name="handle"></param>
        public void Read(Util_File handle)
        {
            // Cards are recreated before reading, so existing card objects are replaced rather
            // than reused.
            _data.Read(handle);

            for (int i = 0; i < 5; i++)
            {
                _cards[i] = new ANIMAL_CardProperties();
                _cards[i].Read(handle);
            }

            _ID = handle.ReadUInt32();
            _isTotem = handle.ReadBoolean();
            _totemType = (TotemType)handle.ReadInt32();
            _dungeonGfxID = handle.ReadInt32();
            _locator = handle.ReadString();
            _defeat = handle.ReadBoolean();
            _forza = handle.ReadInt32();
            _partiteVinte = handle.ReadInt32();
            _partitePerse = handle.ReadInt32();
            _partitePareggiate = handle.ReadInt32();
        }
    };

    /// <summary>
    /// Grid column of the room; -1 until Create or Read assigns it.
    /// </summary>
    [Tooltip("Coordinata cartesiana X della stanza dentro il labirinto")]
    [Header("Coordinata X")]
    public int _x = -1;

    [Tooltip("Coordinata cartesiana Y della stanza dentro il labirinto")]
    [Header("Coordinata Y"), Space(10)]
    public int _y = -1;

    /// <summary>
    /// Stays -1 until SetAsVisited picks a background for the current mission environment; there,
    /// values below 5 are treated as light rooms when choosing avatar graphics.
    /// </summary>
    [Header("Indice stanza"), Space(10)]
    [Tooltip("Indice stanza per la grafica della stanza usata nella lista ANIMAL_Dungeon._listRooms")]
    public int _indexGfxRoom = -1;

    [Header("Bonus stanza"), Space(10)]
    [Tooltip("Indica se dentro la stanza abbiamo uno scrigno")]
    public ANIMAL_TypeBonus _bonus = ANIMAL_TypeBonus.kNone;

    [Header("Avatar Differenza di potenza Min"), Space(10)]
    [Tooltip("Differenza minima di EXP rispetto al player")]
    public int _deltaExpAvatarMin = 4;

    [Header("Avatar Differenza di potenza Max"), Space(10)]
    [Tooltip("Differenza massima di EXP rispetto al player")]
    public int _deltaExpAvatarMax = 8;

    /// <summary>
    /// Both flags are persisted by Write and only ever set to true by the methods below.
    /// </summary>
    bool _bonusOpened = false;
    bool _bonusUsed = false;

    private string _bonusLocator = string.Empty;
    
    //protected
    protected bool _roomVisited;
    /// <summary>
    /// Read assigns this without events; the RoomEmpty setter is the path that raises the unlock
    /// events.
    /// </summary>
    protected bool _roomEmpty;
    

    /// <summary>
    /// A door stores only the grid coordinates of the room it leads to, not a reference, so the
    /// neighbour is looked up in the map's room grid.
    /// </summary>
    public class DOOR
    {
        public int _x;
        public int _y;

        public DOOR()
        { }
    };
    /// <summary>
    /// Slots are positional: 0 left (lower x), 1 right (higher x), 2 up (lower y), 3 down (higher
    /// y); null means no door.
    /// </summary>
    public List<DOOR> _doors = new List<DOOR>();

    /// <summary>
    /// Filled once by SetAsVisited or by Read, in creation order.
    /// </summary>
    public List<Avatar> _avatar = new List<Avatar>();
    
    #endregion

    #region Properties

    public ANIMAL_DungeonMapNode()
    {
        // The four null slots are required: Create, Read and Update index _doors[0..3] directly,
        // and Read assigns into existing slots instead of adding.
        _doors = new List<DOOR>();

        _doors.Add(null);
        _doors.Add(null);
        _doors.Add(null);
        _doors.Add(null);
    }

    public bool IsBonusOpened
    {
        get { return _bonusOpened; }
    }

    public void BonusOpened()
    {
        _bonusOpened = true;
    }

    public bool IsBonusUsed
    {
        get { return _bonusUsed; }
    }

    public string BonusLocator
    {
        get { return _bonusLocator; }
        set { _bonusLocator = value; }
    }

    public void BonusUsed()
    {
        // Also overwrites the bonus kind with kUsed, so after this call the room's original bonus
        // type is no longer held here.
        _bonusUsed = true;
        _bonus = ANIMAL_TypeBonus.kUsed;
    }

    public bool IsVisited { get { return _roomVisited; } }
	
	public bool IsEmpty()
    {
        // True only when the room has been visited and also marked empty; an unvisited room
        // reports false even if _roomEmpty is set.
        if (IsVisited && RoomEmpty)
        {
            return true;
        }

        return false;
    }
    
    /// <summary>
    /// Ritorna se la stanza è vuota o no, se c'è bisogno di dire che la stanza diventa vuota bisogna settare il
    /// valore -> isEmpty = true, altrimenti le trappole  che aprono nuove stanze scatteranno di nuovo violando il design
    /// delle regole di gioco
    /// </summary>
    public bool RoomEmpty
    {
        get { return _roomEmpty; }
        set
        {
            // Event choice by transition: false to true raises OnRoomUnLockedWithAnimation, true
            // to true raises OnRoomUnLocked, and assigning false raises nothing. Example: the
            // first RoomEmpty = true plays the animated unlock, while a later assignment of true
            // only raises the plain event.
            if (!_roomEmpty && value)
            {
                if (OnRoomUnLockedWithAnimation != null) OnRoomUnLockedWithAnimation();
            }
            else if (value)
            {
                 if (OnRoomUnLocked != null) OnRoomUnLocked();
            }

            // Stored after the events fire, so a handler reading RoomEmpty during the event still
            // sees the old value.
            _roomEmpty = value;
        } 
    }
    /// <summary>
    /// Salva dungeon room data
    /// </summary>
    /// <param name="handle"></param>
    public void Write(Util_File handle)
    {
        // Field order must mirror Read exactly: coordinates, bonus as int, the two bonus flags,
        // locator, graphic index, visited and empty as ints, doors, then avatars.
        handle.Write(_x);
        handle.Write(_y);
        handle.Write((int)_bonus);
        handle.Write(_bonusOpened);
        handle.Write(_bonusUsed);
        handle.Write(_bonusLocator);
        handle.Write(_indexGfxRoom);

        int v = 0;
        if (_roomVisited) v = 1;
        handle.Write(v);
        v = _roomEmpty ? 1 : 0;
        handle.Write(v);

        // Each door slot is written as a validity int followed by its coordinates only when valid,
        // so null slots keep their position on reload.
        int size = _doors.Count;
        handle.Write(size);
        for (int i = 0; i < size; i++)
        {
            if (_doors[i] != null)
            {
                int x = _doors[i]._x;
                int y = _doors[i]._y;
                int valid = 1;

                handle.Write(valid);
                handle.Write(x);
                handle.Write(y);
            }
            else
            {
                int valid = 0;
                handle.Write(valid);
            }
        }

        // Avatars are written after their count so Read knows how many to rebuild.
        size = _avatar.Count;
        handle.Write(size);
        for (int i = 0; i < size; i++)
        {
            _avatar[i].Write(handle);
        }
    }

    /// <summary>
    /// Legge le info salvate sulla dungeon room
    /// </summary>
    /// <param name="handle"></param>
    public void Read(Util_File handle)
    {
        // Expects a node freshly built by the constructor: door slots must already exist for index
        // assignment, and avatars are appended to _avatar.
        _x = handle.ReadInt32();
        _y = handle.ReadInt32();
        _bonus = (ANIMAL_TypeBonus)handle.ReadInt32();

        _bonusOpened = handle.ReadBoolean();
        _bonusUsed = handle.ReadBoolean();

        _bonusLocator = handle.ReadString();

        _indexGfxRoom = handle.ReadInt32();

        int v = handle.ReadInt32();
        // Any positive int counts as true, matching Write's 1/0 encoding.
        _roomVisited = (v > 0) ? true : false;
        v = handle.ReadInt32();
        _roomEmpty = (v > 0) ? true : false;

        int size = handle.ReadInt32();
        for (int i = 0; i < size; i++)
        {
            // An entry flagged 0 leaves the slot untouched, which on a new node means it stays
            // null.
            int valid = handle.ReadInt32();
            if (valid != 0)
            {
                DOOR door = new DOOR();
                door._x = handle.ReadInt32();
                door._y = handle.ReadInt32();

                _doors[i] = door;
            }
        }

        //load avatar
        size = handle.ReadInt32();
        for (int i = 0; i < size; i++)
        {
            // Built with the kNone constructor, which draws a new ID from PlayerPrefs that Read
            // then replaces with the saved one.
            Avatar opponent = new Avatar(TotemType.kNone);
            opponent.Read(handle);

            _avatar.Add(opponent);
        }
    }
    #endregion
	
    public bool Visited
    {
        // Returns the same flag as IsVisited.
        get { return _roomVisited; }
    }

    /// <summary>
    /// Ritorna il numero di porte aperte dentro la stanza
    /// </summary>
    public int DoorsCount
    {
        get
        {
            // Counts non-null slots; a node fresh from the constructor reports 0.
            int count = 0;
            foreach (var door in _doors)
            {
                if (door != null)
                {
                    count++;
                }
            }

            return count;
        }
    }

    /// <summary>
    /// Crea una nuova stanza cartica nel labirinto sfruttando una connessione piu lunga possibile.
    /// Il procedimento è ricorsivo
    /// </summary>
    /// <param name="parent">Stanza genitore alla quale connettersi</param>
    /// <param name="x">Coordinata Cartesiana X della nuova stanza</param>
    /// <param name="y">Coordinata Cartesiana Y</param>
    public bool Create(ANIMAL_DungeonMapNode parent, int x, int y)
    {
        // Returns true when the carving beneath this room finished without hitting the room limit
        // or a dead end, false otherwise.
        _x = x;
        _y = y;

        //first room create door
        if (parent != null)
        {
            //left room door
            if (x > parent._x)
            {
                // The new room lies right of its parent, so its left door (0) points back and the
                // parent's right door (1) points here; the three blocks below apply the same
                // reciprocal rule for the other directions.
                _doors[0] = new DOOR();
                _doors[0]._x = parent._x;
                _doors[0]._y = parent._y;

                parent._doors[1] = new DOOR();
                parent._doors[1]._x = _x;
                parent._doors[1]._y = _y;
            }

            //right room door
            if (x < parent._x)
            {
                _doors[1] = new DOOR();
                _doors[1]._x = parent._x;
                _doors[1]._y = parent._y;

                parent._doors[0] = new DOOR();
                parent._doors[0]._x = _x;
                parent._doors[0]._y = _y;
            }

            //up room
            if (y > parent._y)
            {
                _doors[2] = new DOOR();
                _doors[2]._x = parent._x;
                _doors[2]._y = parent._y;

                parent._doors[3] = new DOOR();
                parent._doors[3]._x = _x;
                parent._doors[3]._y = _y;
            }

            //down room
            if (y < parent._y)
            {
                _doors[3] = new DOOR();
                _doors[3]._x = parent._x;
                _doors[3]._y = parent._y;

                parent._doors[2] = new DOOR();
                parent._doors[2]._x = _x;
                parent._doors[2]._y = _y;
            }
        }

        //create new room


        ANIMAL_DungeonMap map = ANIMAL_DungeonMap.GetInstance();

        // CountRooms lives on the shared map and is pre-incremented, so every Create call, the
        // first room included, uses up one unit. Example: with MaxRooms 10, the tenth call yields
        // 10, takes this branch and stops carving from that room, though its link to the parent is
        // already set.
        int countRooms = ++map.CountRooms;
        int maxRooms = ANIMAL_DungeonMap.GetInstance().MaxRooms;

        if (countRooms >= maxRooms)
        {
            countRooms = maxRooms;
            return false;
        }

        //rnd free doors
        List<Door> rndDoors = new List<Door>();
        // Only empty slots whose neighbour cell lies inside the map's Width and Height become
        // candidates.
        if (_doors[0] == null)
        {
            if ((x - 1) >= 0)
                rndDoors.Add(Door.kLeft);
        }

        if (_doors[1] == null)
        {
            if ((x + 1) < ANIMAL_DungeonMap.GetInstance().Width)
                rndDoors.Add(Door.kRight);
        }

        if (_doors[2] == null)
        {
            if ((y - 1) >= 0)
                rndDoors.Add(Door.kUp);
        }

        if (_doors[3] == null)
        {
            if ((y + 1) < ANIMAL_DungeonMap.GetInstance().Height)
                rndDoors.Add(Door.kDown);
        }

        // A room boxed in by map edges and existing doors ends this branch of the carving.
        if (rndDoors.Count == 0)
        {
            return false;
        }

        if (rndDoors.Count == 1) //se ho una sola porta libera
        {
            // The Door value is used directly as the _doors index and compared with 0 to 3 below,
            // so its values must follow the slot order left, right, up, down.
            int rnd = (int)rndDoors[0];
            int newX = -1;
            int newY = -1;

            //left door
            if (rnd == (int)Door.kLeft)
            {
                newX = _x - 1;
                newY = _y;
            }

            //right door
            if (rnd == (int)Door.kRight)
            {
                newX = _x + 1;
                newY = _y;
            }

            //up door
            if (rnd == (int)Door.kUp)
            {
                newX = _x;
                newY = _y - 1;
            }

            //down door
            if (rnd == (int)Door.kDown)
            {
                newX = _x;
                newY = _y + 1;
            }

            // The neighbour cell is looked up in the shared grid; an existing room is joined
            // rather than replaced, which lets the maze contain loops.
            ANIMAL_DungeonMapNode node = ANIMAL_DungeonMap.GetInstance()._data._rooms[newX, newY];
            if (node != null)
            {
                // Reciprocal door on the neighbour: moving left (0) means the neighbour's right
                // door (1) points back here, and likewise for the other directions.
                if (rnd == 0)
                {
                    node._doors[1] = new DOOR();
                    node._doors[1]._x = _x;
                    node._doors[1]._y = _y;
                }
                if (rnd == 1)
                {
                    node._doors[0] = new DOOR();
                    node._doors[0]._x = _x;
                    node._doors[0]._y = _y;
                }
                if (rnd == 2)
                {
                    node._doors[3] = new DOOR();
                    node._doors[3]._x = _x;
                    node._doors[3]._y = _y;
                }
                if (rnd == 3)
                {
                    node._doors[2] = new DOOR();
                    node._doors[2]._x = _x;
                    node._doors[2]._y = _y;
                }

                _doors[rnd] = new DOOR();
                _doors[rnd]._x = node._x;
                _doors[rnd]._y = node._y;
            }
            else
            {
                // The new node goes into the grid before recursing so that deeper calls see the
                // cell as occupied.
                var mapNode = new ANIMAL_DungeonMapNode();
             
                _doors[rnd] = new DOOR();
                _doors[rnd]._x = mapNode._x;
                _doors[rnd]._y = mapNode._y;

                ANIMAL_DungeonMap.GetInstance()._data._rooms[newX, newY] = mapNode;
                // In the single-door case, a true result here comes only from the new child's own
                // Create.
                if (mapNode.Create(this, newX, newY))
                    return true;
            }

            return false;
        }
        else //se ho una serie di connessioni posso collegarle tutte
        {
            // Marks the candidate slots picked in this pass.
            bool[] isSelect = new bool[rndDoors.Count];
            // Picks how many of the n candidate doors to open, from 1 to n. Random.Range with ints
            // excludes the maximum, so for n = 3 it returns 0..2998; dividing by 1000 gives 0..2
            // and adding 1 gives 1..3.
            int rnd = UnityEngine.Random.Range(0, rndDoors.Count * 1000 - 1) / 1000 + 1;

            for (int i = 0; i < rnd; i++)
            {
                int rndIndex = -1;
                while (rndIndex < 0)
                {
                    // The same scale-by-1000 draw maps to a candidate index 0..n-1.
                    rndIndex = UnityEngine.Random.Range(0, rndDoors.Count * 1000 - 1) / 1000;
                    if (!isSelect[rndIndex])
                        break;
                }

                isSelect[rndIndex] = true;


                Door door = rndDoors[rndIndex];

                int newX = -1;
                int newY = -1;

                int dir = (int)door;

                //left door
                if (dir == (int)Door.kLeft)
                {
                    newX = _x - 1;
                    newY = _y;
                }

                //right door
                if (dir == (int)Door.kRight)
                {
                    newX = _x + 1;
                    newY = _y;
                }

                //up door
                if (dir == (int)Door.kUp)
                {
                    newX = _x;
                    newY = _y - 1;
                }

                //down door
                if (dir == (int)Door.kDown)
                {
                    newX = _x;
                    newY = _y + 1;
                }


                // Joining an existing room writes doors on both sides, then stores the same node
                // back in its cell.
                ANIMAL_DungeonMapNode node = ANIMAL_DungeonMap.GetInstance()._data._rooms[newX, newY];
                if (node != null)
                {
                    if (dir == 0)
                    {
                        node._doors[1] = new DOOR();
                        node._doors[1]._x = _x;
                        node._doors[1]._y = _y;
                    }
                    if (dir == 1)
                    {
                        node._doors[0] = new DOOR();
                        node._doors[0]._x = _x;
                        node._doors[0]._y = _y;
                    }
                    if (dir == 2)
                    {
                        node._doors[3] = new DOOR();
                        node._doors[3]._x = _x;
                        node._doors[3]._y = _y;
                    }
                    if (dir == 3)
                    {
                        node._doors[2] = new DOOR();
                        node._doors[2]._x = _x;
                        node._doors[2]._y = _y;
                    }

                    _doors[dir] = new DOOR();
                    _doors[dir]._x = node._x;
                    _doors[dir]._y = node._y;

                    ANIMAL_DungeonMap.GetInstance()._data._rooms[newX, newY] = node;
                }
                else
                {
                    var mapNode = new ANIMAL_DungeonMapNode();

                    // Registered before recursion so nested Create calls treat this cell as taken.
                    ANIMAL_DungeonMap.GetInstance()._data._rooms[newX, newY] = mapNode;

                    _doors[dir] = new DOOR();
                    _doors[dir]._x = newX;
                    _doors[dir]._y = newY;

                    // A failing child stops the remaining doors of this room and passes false up
                    // the recursion.
                    if (!mapNode.Create(this, newX, newY))
                        return false;
                }

                
            }
        }

        // Reached when every selected door was joined or carved without a failure.
        return true;
    }

    /// <summary>
    /// Segna la stanza come visitata
    /// </summary>
    public void SetAsVisited(List<string> cards)
    {
        // Population happens once: the flag is set before generation, so later calls return here.
        if (_roomVisited) return;

        ANIMAL_DungeonGameData.Dungeon dungeonData = ANIMAL_DungeonMap.GetInstance().DungeonGameData;
        if (dungeonData == null)
        {
            // Only logs; the method goes on and reads dungeonData below.
            Debug.LogError("*** Errore dungeon game data non caricato");
        }

        _roomVisited = true;

        List<float> avatarPossibility = new List<float>();
        // Index 1 (weight 60) is read as "an opponent", index 0 as not.
        avatarPossibility.Add(40); //40%  rnd presence avatar
        avatarPossibility.Add(60);  //60%

        List<float> totemPossibility = new List<float>();
        // Weights for the totem draw: index 0 takes the max value, and index 1, which means "is a
        // totem", takes the min value.
        float totemPossibilityMax = dungeonData.GetTotemPossibilityMax;
        float totemPossibilityMin = dungeonData.GetTotemPossibilityMin;
        totemPossibility.Add(totemPossibilityMax);
        totemPossibility.Add(totemPossibilityMin);


        // Bounds are scaled by 1000 and divided back so the integer draw spreads over whole
        // counts. Example: Min 1 and Max 3 draw between 1000 and 3000, and integer division yields
        // 1 to 3 opponents.
        int count = RandomFromDistribution.RandomRangeNormalDistribution(dungeonData.MinAvatarPerRoom * 1000, dungeonData.MaxAvatarPerRoom * 1000) / 1000;

        Debug.Log("**** Crea " + count + " avatars.");

        //senza giocatore
        int exp = 45;
        // Without a game data instance the reference experience falls back to 45.
        if (ANIMAL_GameData.Instance)
        {
            exp = ANIMAL_GameData.Instance.Player.Deck.ExpFromCardsPower();
        }

        // Read once and used below to scale the additional experience for each difficulty.
        float ratioExp = ANIMAL_DungeonMap.GetInstance()._data.GetRatioUnLock();

        
        //dungeon with totems only     
        List<float> totemFrequency = new List<float>();
        // Order must follow TotemType so the index chosen later casts directly; index 0 (kNone) is
        // the weight for getting no totem.
        totemFrequency.Add(dungeonData.GetTotemFrequencyByType(TotemType.kNone)); //nessun totem
        totemFrequency.Add(dungeonData.GetTotemFrequencyByType(TotemType.kLand)); //totem terra
        totemFrequency.Add(dungeonData.GetTotemFrequencyByType(TotemType.kAmphibia)); //totem anfibi
        totemFrequency.Add(dungeonData.GetTotemFrequencyByType(TotemType.kWater)); //totem acqua
        totemFrequency.Add(dungeonData.GetTotemFrequencyByType(TotemType.kFlying)); //totem volanti
        totemFrequency.Add(dungeonData.GetTotemFrequencyByType(TotemType.kInsects)); //totem insetti
        totemFrequency.Add(dungeonData.GetTotemFrequencyByType(TotemType.kPrehistoric)); //totem preistorici

        // A background is chosen only the first time, so a room restored from save keeps its own.
        if (_indexGfxRoom < 0)
        {
            _indexGfxRoom = ANIMAL_DungeonMap.GetInstance().DungeonGameData.GetRandomBackgroundIndex(ANIMAL_DungeonMenu.CurrentMission._enviroment);
        }


        for (int i = 0; i < count; i++) //creo numero rnd di avatar
        {
            Avatar opponent = null;

            bool isOppenent = RandomFromDistribution.RandomChoiceFollowingDistribution(avatarPossibility) == 1 ? true : false;
            bool isTotem = RandomFromDistribution.RandomChoiceFollowingDistribution(totemPossibility) == 1 ? true : false;

            // Overrides apply in order: only-totem forces a totem, 50/50 mode sets one of the two
            // flags, a non-empty only-avatar id forces an opponent unless only-totem is on, and
            // the forceAllNewDungeonAvatars parameter forces an opponent. Each one only sets a
            // flag to true, so flags already true from the draws above stay true.
            if (dungeonData.IsOnlyTotem)
            {
                isTotem = true;
            }

            if (dungeonData.IsAvatarAndTotem5050)
            {
                if (RandomFromDistribution.RandomRangeNormalDistribution(0, 100) > 50)
                {
                    isOppenent = true;
                }
                else
                {
                    isTotem = true;
                }
            }


            if (dungeonData.IsOnlyAvatar != string.Empty && !dungeonData.IsOnlyTotem)
            {
                isOppenent = true;
            }

            ANIMAL_DungeonGameData.Paramaters.Data paramaters = ANIMAL_DungeonGameData.GetInstance().GetParameters().Values["forceAllNewDungeonAvatars"];

            //force all new
            if (paramaters._bool)
            {
                isOppenent = true;
            }

            // Neither flag gives an avatar with no totem and no graphic index; an opponent with
            // only-totem off gives a regular avatar; every other case builds a totem.
            if(!isTotem && !isOppenent)
                opponent = new Avatar(TotemType.kNone);
            else if (isOppenent && !dungeonData.IsOnlyTotem) //avatar rnd
            {
                // IsOnlyAvatar must hold an integer string here. A negative id asks for a random
                // graphic; otherwise the graphic index is id - 1.
                int id = int.Parse(dungeonData.IsOnlyAvatar);
                if (id < 0)
                {
                    int indexGfx = 0;
                    // Light backgrounds draw graphic 0..2 and dark ones 3..5, using the same
                    // scale-by-1000 draw: 0..2999 divided by 1000 gives 0..2.
                    if (_indexGfxRoom < 5) //chiaro
                    {
                        indexGfx = RandomFromDistribution.RandomRangeNormalDistribution(0, (3000 - 1)) / 1000; //cavalli - volpe - scimmieDX - scimmieSX
                    }
                    else//scuro
                    {
                        indexGfx = RandomFromDistribution.RandomRangeNormalDistribution(3000, (6000 - 1)) / 1000; //giraffe - gorilla - scheletri
                    }

                    // On this roll the base graphic i is swapped for 6 + 2i or 7 + 2i. Example:
                    // base 2 draws 10000..11999, giving 10 or 11; base 5 gives 16 or 17.
                    if (UnityEngine.Random.Range(0, 100) > 50) //se sei fortunato anche camaleonte - ragno - draghetto - millepiedi - gufo - dromedario
                    {
                        switch (indexGfx)
                        {
                            case 0: indexGfx = RandomFromDistribution.RandomRangeNormalDistribution(6000, (8000 - 1)) / 1000; break;
                            case 1: indexGfx = RandomFromDistribution.RandomRangeNormalDistribution(8000, (10000 - 1)) / 1000; ; break;
                            case 2: indexGfx = RandomFromDistribution.RandomRangeNormalDistribution(10000, (12000 - 1)) / 1000; ; break;
                            case 3: indexGfx = RandomFromDistribution.RandomRangeNormalDistribution(12000, (14000 - 1)) / 1000; ; break;
                            case 4: indexGfx = RandomFromDistribution.RandomRangeNormalDistribution(14000, (16000 - 1)) / 1000; ; break;
                            case 5: indexGfx = RandomFromDistribution.RandomRangeNormalDistribution(16000, (18000 - 1)) / 1000; ; break;
                        }
                    }

                    opponent = new Avatar(indexGfx);
                }
                else
                {
                    opponent = new Avatar(id - 1);
                }
            }
            else //totem rnd
            {
                // Index into totemFrequency, cast to TotemType because the list follows the enum's
                // order.
                int rnd = RandomFromDistribution.RandomChoiceFollowingDistribution(totemFrequency);
                TotemType totem = (TotemType)rnd;
                switch (totem)
                {
                    case TotemType.kNone: //nessun totem vale anche per le trappole dungeon
                        // Drawing kNone in a totem-only dungeon still yields a totem, fixed to
                        // kAmphibia.
                        if (dungeonData.IsOnlyTotem)
                        {
                            totem = TotemType.kAmphibia;

                            Debug.Log("Creato totem " + totem.ToString());
                            opponent = new Avatar(totem);
                        }
                        else
                        {
                            // Otherwise kNone makes a plain avatar even on the totem path.
                            opponent = new Avatar(TotemType.kNone);
                        }
                        break;

                    default:
                        Debug.Log("Creato totem " + totem.ToString());
                        opponent = new Avatar(totem);
                        break;
                }
            }
            
            //indipendentemente devo generare il mazzetto dell avatar
            opponent._data.SetRandom();
            
            //altri valori
            int totPower = 0;
            string assetName = string.Empty;

            // Picks the card pack asset name from the parameters by mission type; other types and
            // empty values fall back to pack0.
            switch (ANIMAL_DungeonMenu.CurrentMission._type)
            {
                case DungeonMissionType.kMaster:
                    assetName = ANIMAL_DungeonGameData.GetInstance().GetParameters().Values["cardpack_master"]._string;
                    break;
                case DungeonMissionType.kCerbero:
                    assetName = ANIMAL_DungeonGameData.GetInstance().GetParameters().Values["cardpack_cerbero"]._string;
                    break;

                case DungeonMissionType.kEasyFilterCard:
                    assetName = ANIMAL_DungeonGameData.GetInstance().GetParameters().Values["cardpack_easyfilter"]._string;
                    break;

                case DungeonMissionType.kNormalFilterCard:
                    assetName = ANIMAL_DungeonGameData.GetInstance().GetParameters().Values["cardpack_normalfilter"]._string;
                    break;

                case DungeonMissionType.kHardFilterCard:
                    assetName = ANIMAL_DungeonGameData.GetInstance().GetParameters().Values["cardpack_hardfilter"]._string;
                    break;

                case DungeonMissionType.kEasy:
                    assetName = ANIMAL_DungeonGameData.GetInstance().GetParameters().Values["cardpack_easy"]._string;
                    break;

                case DungeonMissionType.kNormal:
                    assetName = ANIMAL_DungeonGameData.GetInstance().GetParameters().Values["cardpack_normal"]._string;
                    break;

                case DungeonMissionType.kHard:
                    assetName = ANIMAL_DungeonGameData.GetInstance().GetParameters().Values["cardpack_hard"]._string;
                    break;

                default:
                    assetName = "pack0";
                    break;
            }

            if (string.IsNullOrEmpty(assetName))
                assetName = "pack0";

            ANIMAL_DungeonGameData.CardPack dungeonCardPack = ANIMAL_DungeonGameData.GetInstance().GetCardPackByName(assetName);

            // Recomputes the reference experience for some mission types; plain Easy, Normal and
            // Hard keep the deck-wide value taken above.
            switch (ANIMAL_DungeonMenu.CurrentMission._type)
            {
                case DungeonMissionType.kMaster:
                case DungeonMissionType.kCerbero:
                    // Master and Cerbero take the mission's fixed experience and log a warning
                    // that this path is meant only for dungeons.
                    exp = ANIMAL_DungeonMenu.CurrentMission._masterExp;
                    Debug.LogWarning("**** ERRORE, non dovresti essere qui dentro perche' qui si entra solo con i dungeon ***");
                    break;

                case DungeonMissionType.kEasyFilterCard:
                case DungeonMissionType.kNormalFilterCard:
                case DungeonMissionType.kHardFilterCard:
                    // Filter missions average the Experience of the player's five best cards among
                    // the two filtered types. Example: matches 30, 20 and 50 sort to 50, 30, 20;
                    // the sum 100 divided by min(5, 3) = 3 gives 33. With no match the divisor is
                    // clamped to 1 and exp becomes 0.
                    List<int> expList = new List<int>();
                    for (int i1 = 0; i1 < ANIMAL_GameData.Instance.Player.Deck.Count; i1++)
                    {
                        var card = ANIMAL_GameData.Instance.Player.Deck[i1];
                        if ((int)card._type == ANIMAL_DungeonMenu.CurrentMission._filterCardType1 ||
                            (int)card._type == ANIMAL_DungeonMenu.CurrentMission._filterCardType2)
                        {
                            expList.Add(card.Experience);
                        }
                    }
                    // Comparator returns 1 when x < y, so the list sorts in descending order.
                    expList.Sort((int x, int y) =>
                    {
                        if (x < y)
                        {
                            return 1;
                        }
                        else if (x > y)
                        {
                            return -1;
                        }
                        return 0;
                    });

                    exp = 0;
                    for (int i1 = 0; i1 < 5 && i1 < expList.Count; i1++)
                    {
                        exp += expList[i1];
                    }
                    exp /= Math.Max(1, Math.Min(5, expList.Count));
                    break;
            }

            // Registered before dungeonData.ParseVariable runs; the tuning values are then read
            // back through GetVariables.
            Util_XML.AddVariables("$expPlayer", exp);
            Util_XML.AddVariables("$ratioUnlock", ratioExp);
            Util_XML.AddVariables("$difficulty", (int)ANIMAL_DungeonMenu.CurrentMission._type);

            int expBonus = 0;
            // These defaults stay only when the mission type matches none of the cases below.
            int minExpRnd = -5;
            int maxExpRnd = 2;

            dungeonData.ParseVariable();
            int additionalExp = 0;
            switch (ANIMAL_DungeonMenu.CurrentMission._type)
            {
                case DungeonMissionType.kEasy:
                case DungeonMissionType.kEasyFilterCard:

                    // Each difficulty sets a flat bonus and a random range from exp plus its min
                    // offset to exp plus its max offset; the additional experience is its base
                    // value times the unlock ratio.
                    additionalExp = (int)(Util_XML.GetVariables("$baseAdditionalExpEasy") * ratioExp);

                    expBonus = (int)Util_XML.GetVariables("$addition_exp_easy");
                    minExpRnd = exp + (int)Util_XML.GetVariables("$random_min_exp_easy");
                    maxExpRnd = exp + (int)Util_XML.GetVariables("$random_max_exp_easy");
                    break;

                case DungeonMissionType.kNormal:
                case DungeonMissionType.kNormalFilterCard:
                    additionalExp = (int)(Util_XML.GetVariables("$baseAdditionalExpNormal") * ratioExp);

                    expBonus = (int)Util_XML.GetVariables("$addition_exp_normal");
                    minExpRnd = exp + (int)Util_XML.GetVariables("$random_min_exp_normal");
                    maxExpRnd = exp + (int)Util_XML.GetVariables("$random_max_exp_normal");
                    break;

                case DungeonMissionType.kHard:
                case DungeonMissionType.kHardFilterCard:
                    additionalExp = (int)(Util_XML.GetVariables("$baseAdditionalExpHard") * ratioExp);

                    expBonus = (int)Util_XML.GetVariables("$addition_exp_hard");
                    minExpRnd = exp + (int)Util_XML.GetVariables("$random_min_exp_hard");
                    maxExpRnd = exp + (int)Util_XML.GetVariables("$random_max_exp_hard");
                    break;
            }

            // Target experience for this opponent's cards: a normal draw within the range plus
            // both bonuses.
            int rndExp = RandomFromDistribution.RandomRangeNormalDistribution(minExpRnd, maxExpRnd);
            rndExp += additionalExp;
            rndExp += expBonus;

            //power base
            int basePower = 0;
            // Reference power for the cap below: the average Power of the player's five strongest
            // non-null cards whose Type is below 7, or 40 without game data.
            if (ANIMAL_GameData.Instance != null)
            {
                //worst card in deck for filter minor 7
                List<int> expList = new List<int>();
                for (int j = 0; j < ANIMAL_GameData.Instance.Player.Deck.Count; j++)
                {
                    var card = ANIMAL_GameData.Instance.Player.Deck[j];
                    if (card != null)
                        if ((int)card.Type < 7)
                            expList.Add(card.Power);
                }
                expList.Sort((int x, int y) =>
                {
                    if (x < y)
                    {
                        return 1;
                    }
                    else if (x > y)
                    {
                        return -1;
                    }
                    return 0;
                });

                for (int j = 0; j < 5 && j < expList.Count; j++)
                {
                    basePower += expList[j];
                }
                // The divisor is clamped to at least 1, so an empty list leaves basePower at 0.
                basePower /= Math.Max(1, Math.Min(5, expList.Count));
            }
            else
            {
                basePower = 40;
            }

            //dentro la stanza posso avere solo la tipologia di carte come da assetName, con un search ne ricavo id carta, rarity e power da li poi genero o scrigno o bonus o trap
            for (int cardIndex = 0; cardIndex < 5; cardIndex++)
            {
                string cardStr = string.Empty;

                // A non-zero dungeon type restricts cards to that pack type; a totem then
                // overrides it with its own type, cast by matching values.
                if ((int)dungeonData.Type != 0)
                    cardStr = dungeonCardPack.GetRandomCardByType((ANIMAL_DungeonGameData.CardPack.Type)dungeonData.Type);
                else
                    cardStr = dungeonCardPack.GetRandomCard();

                if (opponent._isTotem)
                {
                    cardStr = dungeonCardPack.GetRandomCardByType(
                        (ANIMAL_DungeonGameData.CardPack.Type) opponent._totemType);
                }

                //loadcard
                ANIMAL_CardProperties card = new ANIMAL_CardProperties();
                card.InitFromString(cardStr);

                // The default spread of 5 below and 0 above applies when the mission type is none
                // of the listed ones.
                int rndSub = 5;
                int rndAdd = 0;

                //exp finale
                switch (ANIMAL_DungeonMenu.CurrentMission._type)
                {
                    case DungeonMissionType.kEasy:
                    case DungeonMissionType.kEasyFilterCard:
                        rndSub = (int)Util_XML.GetVariables("$random_min_card_easy");
                        rndAdd = (int)Util_XML.GetVariables("$random_max_card_easy");
                        break;

                    case DungeonMissionType.kNormal:
                    case DungeonMissionType.kNormalFilterCard:
                        rndSub = (int)Util_XML.GetVariables("$random_min_card_normal");
                        rndAdd = (int)Util_XML.GetVariables("$random_max_card_normal");
                        break;

                    case DungeonMissionType.kHard:
                    case DungeonMissionType.kHardFilterCard:
                        rndSub = (int)Util_XML.GetVariables("$random_min_card_hard");
                        rndAdd = (int)Util_XML.GetVariables("$random_max_card_hard");
                        break;
                }

                // Each card's experience is drawn between rndExp - rndSub and rndExp + rndAdd.
                card.Experience = RandomFromDistribution.RandomRangeNormalDistribution(rndExp - rndSub, rndExp + rndAdd);
                int cardBasepower = card.Power;

                //se la carta generata ha exp uguale o maggiore di basePower subisce la subtrazione cosi da non avere carte impossibili
                if (cardBasepower > basePower)
                {
                    // A card whose Power exceeds the player's reference power loses a further
                    // random amount drawn at the 90% confidence level; the reduced value is kept
                    // only if it stays above zero.
                    rndSub = (int)Util_XML.GetVariables("$random_min_sub_exp");
                    rndAdd = (int)Util_XML.GetVariables("$random_max_sub_exp");

                    int calcExp = card.Experience - RandomFromDistribution.RandomRangeNormalDistribution(rndSub, rndAdd, RandomFromDistribution.ConfidenceLevel_e._90);

                    if (calcExp > 0)
                        card.Experience = calcExp;
                }

                opponent._cards[cardIndex] = card;
                totPower += card.Experience;
            }

            // Integer average of the five experiences. Example: 52, 48, 50, 47 and 55 sum to 252,
            // giving 50.
            opponent._forza = totPower / 5;

            //wins
            opponent._partiteVinte = RandomFromDistribution.RandomRangeNormalDistribution(opponent._forza, (int)(opponent._forza + opponent._forza * 0.2f));

            //loose
            opponent._partitePerse = RandomFromDistribution.RandomRangeNormalDistribution(0, opponent._forza);

            //pareggiate
            opponent._partitePareggiate = RandomFromDistribution.RandomRangeNormalDistribution(0, opponent._forza);

            // Strength and match stats are copied into the protocol data. Wins were drawn between
            // strength and 120% of it, for instance 50 to 60 for strength 50, and losses and draws
            // between 0 and strength.
            opponent._data._exp = opponent._forza;
            opponent._data._challenge_win = opponent._partiteVinte;
            opponent._data._challenge_lose = opponent._partitePerse;
            opponent._data._challenge_draw = opponent._partitePareggiate;

            _avatar.Add(opponent);
        }
    }

    public Avatar GetAvatarByData(ANIMAL_ServerProtocol.AVATAR avatar)
    {
        // Returns the first avatar whose _data compares equal with ==, or null when none does.
        foreach (var a in _avatar)
        {
            if (a._data == avatar)
            {
                return a;
            }
        }

        return null;
    }
    /// <summary>
    /// Segna l'avatar come sconfitto
    /// </summary>
    /// <param name="avatar"></param>
    public void SetAvatarDefeat(ANIMAL_ServerProtocol.AVATAR avatar)
    {
        // Only the first match is marked and the map is saved at once; when no avatar matches,
        // nothing is changed or saved.
        for (int i = 0;i < _avatar.Count;++i)
        {
            if(_avatar[i]._data == avatar)
            {
                _avatar[i]._defeat = true;

                //subito Salviamo
                ANIMAL_DungeonMap.GetInstance().Save();
                return;
            }
        }
    }

    public override string ToString()
    {
        // Debug text listing each avatar's five cards through their string conversion.
        string content = string.Empty;

        foreach(var a in _avatar)
        {
            content += "\ncards:\n";
            foreach (var card in a._cards)
            {
                content += card + "\n";
            }
        }

        return content + "\n";
    }

    /// <summary>
    /// Rimuove eventuali porte su stanze trappola
    /// </summary>
    public void Update()
    {
        // Checks each of the four slots against the shared grid and clears a door whose target
        // cell now holds no room. Coordinates outside the grid raise IndexOutOfRangeException,
        // which is logged, and that door is left in place.
        for (int i = 0; i < 4; i++)
        {
            //se non nullo rimuovo porta eventuale relativa alla trappola non piu' disponibile
            if (_doors[i] != null)
            {
                try
                {
                    if (ANIMAL_DungeonMap.GetInstance()._data._rooms[_doors[i]._x, _doors[i]._y] == null)
                    {
                        _doors[i] = null;
                    }
                }
                catch (IndexOutOfRangeException e)
                {
                    Debug.LogWarning(e.Message + ": [" + _doors[i]._x + "," + _doors[i]._y + "]");
                }
            }
        }
    }
}
