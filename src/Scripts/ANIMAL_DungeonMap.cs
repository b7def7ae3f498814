/*
 * Builds, stores and queries a grid-based dungeon map whose cells hold optional room nodes.
 * MapData is the serialisable state: grid sizes, room count and limit, current room coordinates,
 * chest count, the room array and a card list. ANIMAL_DungeonMap's constructor allocates that
 * grid, then either reloads it from a save named after the dungeon or generates a new layout from
 * a fixed start cell, scatters chests and saves. The last constructed map is exposed through
 * GetInstance, and Load relies on that instance already being the object under construction.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Security.Cryptography;
using System.Runtime.InteropServices.ComTypes;
using System.Xml.Linq;

/// <summary>
/// Serialised map state. Write and Read must keep the same field order, and Read expects _rooms to
/// be allocated at least _dungeonWidth by _dungeonHeight before it is called.
/// </summary>
public class MapData
{
    public int _gridWidth = 10;
    public int _gridHeight = 10;
    public int _countRoom;
    public int _maxRooms;
    /// <summary>
    /// -1 in both coordinates means there is no current room yet; GetCurrentRoom then falls back to
    /// the start cell.
    /// </summary>
    public int _currentRoomX = -1;
    public int _currentRoomY = -1;
    public int _dungeonWidth;
    public int _dungeonHeight;
    public int _findObjectsCount;
    public ANIMAL_DungeonMapNode[,] _rooms;
    public List<string> _cards = new List<string>();

    /// <summary>
    /// Counts visited rooms, scanning the dungeon size rather than the grid size.
    /// </summary>
    public int GetUnLock()
    {
        int visited = 0;
        for (int y = 0; y < _dungeonHeight; y++)
        {
            for (int x = 0; x < _dungeonWidth; x++)
            {
                if (_rooms[x, y] != null && _rooms[x, y].Visited)
                {
                    ++visited;
                }
            }
        }
        return visited;
    }

    /// <summary>
    /// Fraction of existing rooms that are visited, e.g. 3 of 12 gives 0.25; with no rooms the
    /// float division 0/0 yields NaN.
    /// </summary>
    public float GetRatioUnLock()
    {
        int total = 0;
        int visited = 0;
        for (int y = 0; y < _dungeonHeight; y++)
        {
            for (int x = 0; x < _dungeonWidth; x++)
            {
                if (_rooms[x, y] != null)
                {
                    if (_rooms[x, y].Visited) ++visited;
                    ++total;
                }
            }
        }

        return (float)visited / (float)total;
    }

    public void Write(Util_File handle)
    {
        handle.Write(_gridWidth);
        handle.Write(_gridHeight);
        handle.Write(_countRoom);
        handle.Write(_maxRooms);
        handle.Write(_currentRoomX);
        handle.Write(_currentRoomY);
        handle.Write(_findObjectsCount);
        handle.Write(_dungeonWidth);
        handle.Write(_dungeonHeight);
        // Each cell is prefixed by a presence flag: 1 followed by the node data, or 0 alone. A 10
        // by 10 map therefore writes 9 header ints and 100 flags, plus the node payloads.
        for (int y = 0; y < _dungeonHeight; y++)
        {
            for (int x = 0; x < _dungeonWidth; x++)
            {
                ANIMAL_DungeonMapNode d = _rooms[x, y];
                if (d != null)
                {
                    int count = 1;
                    handle.Write(count);
                    d.Write(handle);
                }
                else
                {
                    int count = 0;
                    handle.Write(count);
                }
            }
        }
    }

    public void Read(Util_File handle)
    {
        _gridWidth = handle.ReadInt32();
        _gridHeight = handle.ReadInt32();
        _countRoom = handle.ReadInt32();
        _maxRooms = handle.ReadInt32();
        _currentRoomX = handle.ReadInt32();
        _currentRoomY = handle.ReadInt32();
        _findObjectsCount = handle.ReadInt32();
        _dungeonWidth = handle.ReadInt32();
        _dungeonHeight = handle.ReadInt32();
        // Cells with flag 0 are skipped and keep whatever the array already held.
        for (int y = 0; y < _dungeonHeight; y++)
        {
            for (int x = 0; x < _dungeonWidth; x++)
            {
                int count = handle.ReadInt32();
                if (count == 0) continue;
                _rooms[x, y] = new ANIMAL_DungeonMapNode();
                _rooms[x, y].Read(handle);
            }
        }
    }
}

public class ANIMAL_DungeonMap {
    static ANIMAL_DungeonMap _instance;
    public MapData _data = new MapData();
    public string _nameDungeon = string.Empty;

    /// <summary>
    /// Obtained fresh on generation or rebuilt by Load, and serialised into the data2 node by Save.
    /// </summary>
    ANIMAL_DungeonGameData.Dungeon _dungeonGameData;
    bool _forceFinished;

    /// <summary>
    /// Cards arrive as one string split on newline or semicolon, with empty pieces dropped, so
    /// "a;b\n\nc" gives three cards. rooms is the target room count; generation stops once at least
    /// 70 percent of it exists.
    /// </summary>
    public ANIMAL_DungeonMap(
        string name,
        string cards, 
        int rooms,
        int maxWidth = 10,
        int maxHeight = 10,
        bool forceCreateNew = false)
    {
        _instance = this;
        _nameDungeon = name;
        _data._dungeonWidth = maxWidth;
        _data._dungeonHeight = maxHeight;
        _data._countRoom = 0; 
        _data._maxRooms = rooms;
        _data._rooms = new ANIMAL_DungeonMapNode[maxWidth, maxHeight];

        //check if map is big enough
        if (maxWidth* maxHeight < rooms)
        {
            DebugConsole.LogError("Errore creazione stanze dungeon, mappa troppo piccola");
            return;
        }

        _data._gridWidth = maxWidth;
        _data._gridHeight = maxHeight;
        // assign cards to class
        string[] roomsStr = cards.Split(new char[] { '\n', ';' }, StringSplitOptions.RemoveEmptyEntries);
        foreach(var r in roomsStr)
        {
            _data._cards.Add(r);
        }

        // The start cell is the middle column of the bottom row: width 10 and height 10 give (5,
        // 9).
        int gridWidthStartPoint = (int)((float)maxWidth * 0.5f);
        int gridHeightStartPoint = maxHeight - 1;


        if (forceCreateNew || !Load())
        {
            _dungeonGameData = ANIMAL_DungeonGameData.GetInstance().GetDungeon();

            //create map
            do
            {
                // Each attempt replaces the start node and grows the layout from it with no
                // parent. This file does not reset CountRooms between attempts, and the loop ends
                // only when CountRooms reaches 0.7 times _maxRooms, for example 14 when 20 rooms
                // are requested.
                _data._rooms[gridWidthStartPoint, gridHeightStartPoint] = new ANIMAL_DungeonMapNode();
                _data._rooms[gridWidthStartPoint, gridHeightStartPoint].Create(null, gridWidthStartPoint, gridHeightStartPoint);
            } while (CountRooms < (float)_data._maxRooms * 0.7f);

            _data._rooms[gridWidthStartPoint, gridHeightStartPoint].SetAsVisited(_data._cards);
            _data._currentRoomX = gridWidthStartPoint;
            _data._currentRoomY = gridHeightStartPoint;

            // Clears every room's bonus so the chest placement below sees all rooms as free.
            for (int y = 0; y < Height; y++)
            {
                for (int x = 0; x < Width; x++)
                {
                    if (_data._rooms[x, y] != null)
                        _data._rooms[x, y]._bonus = ANIMAL_TypeBonus.kBonusNo;
                }
            }

            //decido quanti scrigni creare
            int objectToFind = 0;
            if (ANIMAL_DungeonMenu.CurrentMission._mode == DungeonMissionMode.kFindObjects)
            {
                //find Object Mission
                _data._findObjectsCount = ANIMAL_DungeonMenu.CurrentMission._findObjectsCount;
                objectToFind = _data._findObjectsCount;

            }
            else
            {
                // Outside find-objects missions the chest count depends on map size, and integer
                // Random.Range excludes its upper bound. Under 5 rooms, a roll of 51 to 99 gives
                // one chest, about 49 percent. Under 10 rooms, 1..3998 divided by 1000 gives 0 to
                // 3. Under 15 rooms the result is 0 to 5, and 15 or more rooms leave the count at
                // 0.
                if (CountRooms < 5)
                {//map molto piccola   
                    if (UnityEngine.Random.Range(0, 100) > 50)
                    {
                        objectToFind = 1;
                    }
                }
                else if (CountRooms < 10)
                {
                    objectToFind = UnityEngine.Random.Range(1, 3999) / 1000;
                }
                else if (CountRooms < 15)
                {
                    objectToFind = UnityEngine.Random.Range(2, 5999) / 1000;
                }
            }

            // Capping at the room count keeps the placement loop from asking for more chests than
            // there are rooms.
            objectToFind = Mathf.Min(objectToFind, CountRooms);
            while (objectToFind > 0)
            {
                // Picks an index from 0 to CountRooms-1, and the scan below counts it down on
                // every room, row by row. With rnd 2, the third room in scan order gets the chest
                // if it is free. If it already has one, rnd stays negative and the next free room
                // in scan order is chosen. If no free room follows, the pass places nothing and
                // the while loop draws again.
                int rnd = UnityEngine.Random.Range(0, (CountRooms * 1000) - 1) / 1000;
                for (int y = 0; y < Height; y++)
                {
                    // Stops scanning further rows once a chest has been placed in this pass.
                    if (rnd < 0) break;

                    for (int x = 0; x < Width; x++)
                    {
                        bool exit = false;

                        if (_data._rooms[x, y] != null)
                        {
                            --rnd;
                            if (_data._rooms[x, y]._bonus != ANIMAL_TypeBonus.kBonusNo)
                                continue;

                            if (rnd < 0)
                            {
                                //creo scrigno
                                --objectToFind;
                                _data._rooms[x, y]._bonus = ANIMAL_TypeBonus.kBonus;
                                exit = true;
                                break;
                            }
                        }

                        if (exit) break;
                    }
                }
            }

            // Counts rooms whose bonus equals 0 against objectToFind, which the placement loop
            // above has already counted down to 0.
            bool res = ValidateDungeon(objectToFind);
            if (!res)
            {
                UnityEngine.Debug.LogError("*** Errore scrigni non creati corretatmente");
            }

            // Saving immediately means the next construction with the same name reloads this
            // layout unless forceCreateNew is set.
            Save();
        }
    }

    public ANIMAL_DungeonGameData.Dungeon DungeonGameData { get { return _dungeonGameData; } }

    public int Width { get { return _data._gridWidth; } }
    public int Height { get { return _data._gridHeight; } }
    public int CountRooms { get { return _data._countRoom; } set { _data._countRoom = value; } }
    public int MaxRooms { get { return _data._maxRooms; } }

    public static ANIMAL_DungeonMap GetInstance()
    {
        return _instance;
    }

    string FileName
    {
        get
        {
            return _nameDungeon + ".dat";
        }
    }

    /// <summary>
    /// Write-only switch; when set, IsFinished reports true regardless of the rooms.
    /// </summary>
    public bool ForceFinished
    {
        set
        {
            _forceFinished = value;
        }
    }

    /// <summary>
    /// The map is unfinished while any room is unvisited or any visited room still has an avatar
    /// with _defeat false. An empty grid counts as finished.
    /// </summary>
    public bool IsFinished()
    {
        if (_forceFinished) return true;

        for (int y = 0; y < Height; y++)
        {
            for (int x = 0; x < Width; x++)
            {
                ANIMAL_DungeonMapNode room = _data._rooms[x, y];
                if (room != null && !room.IsVisited)
                {
                    return false;
                }
                if (room != null && room.IsVisited)
                {
                    foreach (ANIMAL_DungeonMapNode.Avatar a in room._avatar)
                    {
                        if (a._defeat == false)
                            return false;
                    }
                }
            }
        }
        return true;
    }

    /// <summary>
    /// Returns true when at least objectToFind rooms have a bonus value of 0.
    /// </summary>
    public bool ValidateDungeon(int objectToFind)
    {
        int objectCount = 0;
        for (int y = 0; y < Height; y++)
        {
            for (int x = 0; x < Width; x++)
            {
                if (_data._rooms[x, y] != null && _data._rooms[x, y]._bonus == 0)
                {
                    ++objectCount;
                }
            }
        }

        return objectCount >= objectToFind;
    }
    /// <summary>
    /// Forwards the per-frame update to every existing room, and does nothing before the room array
    /// exists.
    /// </summary>
    public void Update()
    {
        if (_data._rooms == null) return;

        for (int y = 0; y < Height; y++)
        {
            for (int x = 0; x < Width; x++)
            {
                if (_data._rooms[x, y] != null)
                {
                    _data._rooms[x, y].Update();
                }
            }
        }
    }

    /// <summary>
    /// Produces one text row per grid row, top row first, using each room's door count or 'o' for
    /// an empty cell.
    /// </summary>
    public override string ToString()
    {
        string ris = string.Empty;
        for (int y = 0; y < _data._gridHeight; y++)
        {
            string line = string.Empty;
            for (int x = 0; x < _data._gridWidth; x++)
            {
                line += _data._rooms[x, y] != null ? _data._rooms[x, y].DoorsCount.ToString() : "o";
            }
            ris += line + "\n";
        }
        return ris;
    }

    /// <summary>
    /// The binary map is written through Util_File, and the string returned by Close becomes the
    /// value attribute of data1. The dungeon game data text is compressed and Base64-encoded into
    /// data2, which gets no value when there is no game data.
    /// </summary>
    public void Save()
    {
        var handle = Util_File.OpenWrite(FileName, 32768);
        _data.Write(handle);
        string str = handle.Close(false, true);
        Util_XML map = new Util_XML();
        Util_XML.Node root = map.CreateRoot("root");
        Util_XML.Node data1 = root.AddChild("data1");
        Util_XML.Node data2 = root.AddChild("data2");
        data1.AddAttribute("value", str);

        if (_dungeonGameData != null) 
        {
            string dataGameStr = Convert.ToBase64String(Util_Compress.Compress(Util_File.GetBytes(_dungeonGameData.ToString())));
            data2.AddAttribute("value", dataGameStr);
        }

        map.Save(FileName, false);
    }

    /// <summary>
    /// Reverses Save: data1 is fed back through Util_File into _data, and data2 is decompressed
    /// into game data, or replaced by a fresh dungeon when missing. Returns false only when no save
    /// file exists. Needs _rooms allocated and _nameDungeon set, which the constructor does first.
    /// </summary>
    public bool Load()
    {
        if (Util_File.Exists(FileName, true))
        {
            string str = string.Empty;
            XDocument doc = Util_XML.Load(FileName);

            if (doc != null) Debug.Log(doc.ToString());

            XElement root = doc.Root;
            XElement nodeData1 = root.Element("data1");
            str = nodeData1.Attribute("value").Value;
            var handle = Util_File.OpenRead(str, true, true);
            _data.Read(handle);
            handle.Close(false, false);

            XElement nodeData2 = root.Element("data2");
            
            if (nodeData2 == null)
            {
                _dungeonGameData = ANIMAL_DungeonGameData.GetInstance().GetDungeon();
            }
            else
            {
                string enc = nodeData2.Attribute("value").Value;
                
                byte[] byteBase64 = Convert.FromBase64String(enc);
                byte[] gzData = Util_Compress.Decompress(byteBase64);
                string dataXML = Util_File.GetString(gzData);                
                _dungeonGameData = ANIMAL_DungeonGameData.GetInstance().GetDungeon();
                _dungeonGameData.InitFromXML(dataXML);
            }

            // Copies the saved chest count back into the current mission; during construction
            // GetInstance already returns this map.
            ANIMAL_DungeonMenu.CurrentMission._findObjectsCount = ANIMAL_DungeonMap.GetInstance()._data._findObjectsCount;
            return true;
        }
        return false;
    }

    /// <summary>
    /// There is no bounds check here: out-of-range coordinates are stored as given, GetCurrentRoom
    /// then returns null, and no room is marked visited.
    /// </summary>
    public void SetCurrentRoom(int x, int y)
    {
        _data._currentRoomX = x;
        _data._currentRoomY = y;

        ANIMAL_DungeonMapNode r = GetCurrentRoom();
        if (r != null)
            r.SetAsVisited(_data._cards);

    }

    /// <summary>
    /// Out-of-range coordinates, negative ones included, log a warning and return null instead of
    /// throwing. An in-range empty cell also returns null.
    /// </summary>
    public ANIMAL_DungeonMapNode GetRoom(int x, int y)
    {
        try
        {
            return _data._rooms[x, y];
        }
        catch (IndexOutOfRangeException ec)
        {
            UnityEngine.Debug.LogWarning(ec.Message + ": [" + x + "," + y + "]");
        }
        return null;
    }

    public ANIMAL_DungeonMapNode GetCurrentRoom()
    {
        try
        {
            // The fallback applies only when both coordinates are negative. A single negative
            // coordinate falls through to the exception, and the method returns null.
            if (_data._currentRoomX < 0 && _data._currentRoomY < 0)
            {
                int gridWidthStartPoint = (int)((float)_data._dungeonWidth * 0.5f);
                int gridHeightStartPoint = _data._dungeonHeight - 1;

                _data._currentRoomX = gridWidthStartPoint;
                _data._currentRoomY = gridHeightStartPoint;
            }

            return _data._rooms[_data._currentRoomX, _data._currentRoomY];
        }
        catch (IndexOutOfRangeException ec)
        {
            UnityEngine.Debug.LogWarning(ec.Message + ": [" + _data._currentRoomX + "," + _data._currentRoomY + "]");
        }
        return null;
    }

    public void SetAsFinished()
    {

    }
}
