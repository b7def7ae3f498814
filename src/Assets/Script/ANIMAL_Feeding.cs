/*
 * Keeps per-card cooldown timers for two feeding actions, bread and water, in a single instance
 * that survives scene loads. Add* starts a timer at the configured feeding time, Update counts
 * every timer down each frame and drops expired ones, and Get* reports progress for a card. The
 * lists are loaded from a binary file in Awake and written back when the live instance is
 * destroyed, so timers persist between sessions but do not advance while the game is not running.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections.Generic;

public class ANIMAL_Feeding : MonoBehaviour {

    [Serializable]
    private class FeedingItem
    {
        public int _id;
        public float _timer;
    }

    private static ANIMAL_Feeding _instance = null;

    // pane
    // se aggiornate aggiungere in save e in load
    private List<FeedingItem> _itemsBread = new List<FeedingItem>();
    // acqua
    private List<FeedingItem> _itemsWater = new List<FeedingItem>();

    public static ANIMAL_Feeding Instance
    {
        get
        {
            return _instance;
        }
    }

    /// <summary>
    /// Adding the same id twice keeps both entries; GetBread then reports the first one.
    /// </summary>
    public void AddBread(int idcard)
    {
        FeedingItem item = new FeedingItem();
        item._id = idcard;
        item._timer = ANIMAL_GameProperties.Instance._FEEDING_TIMER_TO_ENABLE_CARD;

        _itemsBread.Add(item);
    }

    public void AddWater(int idcard)
    {
        FeedingItem item = new FeedingItem();
        item._id = idcard;
        item._timer = ANIMAL_GameProperties.Instance._FEEDING_TIMER_TO_ENABLE_CARD;

        _itemsWater.Add(item);
    }

    /// <summary>
    /// Returns the remaining fraction of the cooldown, from 1 just after AddBread down toward 0;
    /// with a 60-second setting, 15 seconds in gives 45/60 = 0.75. A result of -1 means the card
    /// has no running timer.
    /// </summary>
    public float GetBread(int idcard)
    {
        for (int c=0; c<_itemsBread.Count; c++)
        {
            if(_itemsBread[c]._id == idcard)
            {
                return _itemsBread[c]._timer / ANIMAL_GameProperties.Instance._FEEDING_TIMER_TO_ENABLE_CARD;
            }
        }

        return -1.0f;
    }

    public float GetWater(int idcard)
    {
        for (int c = 0; c < _itemsWater.Count; c++)
        {
            if (_itemsWater[c]._id == idcard)
            {
                return _itemsWater[c]._timer / ANIMAL_GameProperties.Instance._FEEDING_TIMER_TO_ENABLE_CARD;
            }
        }

        return -1.0f;
    }

    /************************  SAVE UTILS FUNCTIONS ************************/

    void Save()
    {
        // Layout: bread count as Int32, then an Int32 id and a Single timer per item, then the
        // same for water. Load must read in exactly this order.
        String filename = Application.persistentDataPath + "/feeding.bin";
        FileStream file = File.Open(filename, FileMode.Create);
        BinaryWriter writer = new BinaryWriter(file);

        writer.Write(_itemsBread.Count);
        foreach (FeedingItem item in _itemsBread)
        {
            writer.Write(item._id);
            writer.Write(item._timer);
        }
        writer.Write(_itemsWater.Count);
        foreach (FeedingItem item in _itemsWater)
        {
            writer.Write(item._id);
            writer.Write(item._timer);
        }
        writer.Close();
        file.Close();
    }

    void Load()
    {
        String filename = Application.persistentDataPath + "/feeding.bin";
        if (File.Exists(filename))
        {
            FileStream file = File.Open(filename, FileMode.Open);
            BinaryReader reader = new BinaryReader(file);

            try
            {
                // A truncated file raises EndOfStreamException, which is an IOException, so both
                // lists end up empty rather than half loaded.
                int count = reader.ReadInt32();
                _itemsBread.Clear();
                for (int c=0; c<count; c++)
                {
                    FeedingItem item = new FeedingItem();
                    item._id = reader.ReadInt32();
                    item._timer = reader.ReadSingle();
                    _itemsBread.Add(item);
                }
                count = reader.ReadInt32();
                _itemsWater.Clear();
                for (int c = 0; c < count; c++)
                {
                    FeedingItem item = new FeedingItem();
                    item._id = reader.ReadInt32();
                    item._timer = reader.ReadSingle();
                    _itemsWater.Add(item);
                }
            }
            catch (IOException)
            {
                _itemsBread.Clear();
                _itemsWater.Clear();
            }
            reader.Close();
            file.Close();
        }
    }

    void OnDestroy()
    {
        // al caricamento nuovo, sovrascrivo a quello precedente
        if (_instance == this)
            Save();
    }

    // Use this for initialization
    void Awake () {
	    // A second copy, for example from reloading the scene that holds this object, destroys
	    // itself; the check in OnDestroy keeps it from saving over the live data.
	    if(_instance != null)
        {
            GameObject.Destroy(this.gameObject);
        }
        else
        {
            _instance = this;
            GameObject.DontDestroyOnLoad(this.gameObject);

            // carichiamo i timers per dare e dare acqua
            Load();
        }
	}

    void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	    // diminuiamo il timer di blocco delle carte in collection

        for(int c=_itemsBread.Count-1; c>=0; c--)
        {
            // The loop runs backwards so removing an expired item does not shift entries still to
            // be visited.
            FeedingItem item = _itemsBread[c];
            item._timer -= Time.deltaTime;
            _itemsBread[c] = item;
            
            if (item._timer < 0.0f)
            {
                _itemsBread.Remove(item);
            }
        }
        for (int c = _itemsWater.Count - 1; c >= 0; c--)
        {
            FeedingItem item = _itemsWater[c];
            item._timer -= Time.deltaTime;
            _itemsWater[c] = item;

            if (item._timer < 0.0f)
            {
                _itemsWater.Remove(item);
            }
        }
    }
}
