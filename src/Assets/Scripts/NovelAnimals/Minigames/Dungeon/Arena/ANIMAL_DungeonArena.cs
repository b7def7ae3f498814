/*
 * Runs an eight-opponent arena: each slot under the "Masters" child has a "Ghost" placeholder and
 * a hidden "Master" avatar, and the slots are unlocked one at a time. On the first visit, Start
 * draws distinct random names and graphics for the eight slots and builds the first master from
 * the player's deck. Otherwise it restores that progress from "_dungeonarena.bin". Pressing a
 * master opens a profile panel with a challenge option. When ShowCurrentMaster runs with the
 * defeat flag set, __defeatCurrentMaster removes the beaten master and builds and saves the next
 * one, or opens the treasure chest after the eighth. The Enable setter gates all input and is
 * switched off while a panel, animation or coroutine is busy.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using static ANIMAL_ServerProtocol;

public class ANIMAL_DungeonArena : MonoBehaviour
{
    [HideInInspector]
    public GameObject[] _masters = new GameObject[8];
    [Space(5)]
    public GameObject _loadingToGame;
    [Space(5)]
    public GameObject _loadingToDungeonMenu;
    [HideInInspector]
    public GameObject _prefabsAvatar;
    [Space(5)]
    [Header("Prefabs Avatar Skin")]
    [Tooltip("Prefabs che mostra le statistiche (fake) dell'avatar selezionato")]
    public GameObject _prefabsAvatarSkin;
    [Space(2)]
    [Header("Treasure Arena")]
    [Tooltip("Oggetto tesoro")]
    public GameObject _treasure;
    [Tooltip("MessageBox prefabs")]
    [Space(2)]
    [Header("Message Box GameObject")]
    public GameObject _prefabsMessageBox;
    [Space(2)]
    [Tooltip("MessageBox prefabs")]
    [Header("Skin win special card")]
    public GameObject _prefabsWinSpecialCardCerbero;
    [Space(2)]
    public BoxCollider _buttonExit;
    [Space(2)]
    public tk2dTextMesh _counterChallenge;
    [Space(2)]
    [Header("Title arena")]
    [Space(5)]
    public tk2dTextMesh _title;

    private GameObject _forziere;
    /// <summary>
    /// Slot index 0..7 of the master now on offer. It is saved and restored, and every slot below
    /// it counts as beaten.
    /// </summary>
    private int _currentMaster;
    private bool[] _avatarsLocators = new bool[18];
    private ANIMAL_DungeonMapNode.Avatar _master;
    private String[] names = new String[]{
        "Gamble",
        "Ox",
        "Amneste",
        "Dariun",
        "Tenu",
        "Adelan",
        "Ronvia",
        "Satron",
        "Fosma",
        "Beyron",
        "Karvon",
        "Aragan",
        "Tedoran",
        "Kaleste",
        "Immes",
        "Molar",
        "Cuvar",
        "Rode",
        "Meryam",
        "Mastax",
        "Kyvlon",
        "Radron",
        "Stolex",
        "Atenolx",
        "Ganstara",
        "Rumion",
        "Mostras",
        "Poyton",
        "Xola",
        "Xanarkon",
        "Kandora",
        "Castian",
        "Columen",
        "Precedon",
        "Bastion",
        "Pox",
        "Amamex",
        "Midoras",
        "Jasa",
        "Jakalist",
        "Soutera",
        "Rastona",
        "Lessatan",
        "Xadan",
        "Zero",
        "Nulstar",
        "Quors",
        "Quendon",
        "Bandara",
        "Mylasto"
    };

    /// <summary>
    /// Graphics ID per slot, 0..17 once drawn. -1 means not chosen yet and can never clash with a
    /// drawn ID.
    /// </summary>
    private int[] _currentAvatars = new int[] { -1, -1, -1, -1, -1, -1, -1, -1 };
    /// <summary>
    /// Index into names for each slot, distinct across slots, and -1 until filled.
    /// </summary>
    private int[] _currentAvatarsName = new int[] { -1, -1, -1, -1, -1, -1, -1, -1 };
    /// <summary>
    /// Only written to and read back from the save file in this class.
    /// </summary>
    private int _currentMasterID = -1;
    private string _currentTitle = string.Empty;

    private GameObject _avatarSkin;
    private GameObject _messageBox;
    private bool _finished = false;

    /// <summary>
    /// Loaded from PlayerPrefs in Start, cleared by DefeatMaster and ResetDefeatMaster, and
    /// overwritten by __defeatCurrentMaster.
    /// </summary>
    public static Boolean _destroyMaster = false;

    private enum State
    {
        kIdle,
        kDefeatCurrentMaster,
        kWait
    }

    /// <summary>
    /// Set to kDefeatCurrentMaster by __defeatCurrentMaster. Update switches on it but does nothing
    /// in any state.
    /// </summary>
    private State _state = State.kIdle;

    // Use this for initialization
    private IEnumerator Start()
    {
        int id = 0;

        // These are static events, so OnDisable must remove the handlers again or the chest keeps
        // calling this instance.
        ANIMAL_Forziere.OnEventPressed += ANIMAL_Forziere_OnEventPressed;
        ANIMAL_Forziere.OnEventClosedPressed += ANIMAL_Forziere_OnEventClosedPressed;

        // Both singletons are needed before the slots and the player ID can be read, so each is
        // polled once per frame.
        while (ANIMAL_DungeonGameData.GetInstance() == null)
            yield return new WaitForEndOfFrame();

        while (ANIMAL_GameData.Instance == null)
            yield return new WaitForEndOfFrame();

        Transform enemies = transform.FindChild("Masters");
        for (int i = 0; i < enemies.childCount; ++i)
        {
            _masters[i] = enemies.GetChild(i).gameObject;
        }

        if (ANIMAL_GameData.Instance != null)
            id = ANIMAL_GameData.Instance.Player.GetID();

        // The title is text 30312 followed by the saved mission's name, or "test!" when there is
        // no mission file.
        this._currentTitle = Util_Texts.getText(30312) + " ";
        string fileTitle = "_dungeonarena_mission.bin";
        Util_File handleTitle = Util_File.OpenRead(fileTitle, true, false);
        if (handleTitle != null)
        {
            ANIMAL_DungeonMenu.Mission tmp = new ANIMAL_DungeonMenu.Mission();
            tmp.Load(handleTitle);
            this._currentTitle += tmp._name;
            handleTitle.Close(false, false);
        }
        else
        {
            this._currentTitle += "test!";
        }

        _destroyMaster = CheckDefeatedMaster();
        string file = "_dungeonarena.bin";

        // A reset request discards the saved arena and the persisted defeat flag, so the open
        // below then takes the fresh-arena path.
        if (ANIMAL_GameData.DUNGEONARENARESET)
        {
            Util_File.RemoveFile(file, true);
            ResetDefeatMaster();
            ANIMAL_GameData.DUNGEONARENARESET = false;
        }

        // Input stays off until __unlockMaster or __defeatCurrentMaster turns it back on.
        Enable = false;
        Util_File handle = Util_File.OpenRead(file, true, false);
        if (handle == null)
        {
            // __createAndFillName only starts the name coroutine and does not wait for it, so the
            // names are drawn alongside __createNew.
            yield return __createAndFillName();

            yield return __createNew();
        }
        else
        {
            // Load reads into this object, so it must exist before the call.
            _master = new ANIMAL_DungeonMapNode.Avatar(ANIMAL_DungeonMapNode.TotemType.kNone);

            Load(handle);
        }
    }

    /// <summary>
    /// OK handler of the message box. It unsubscribes before destroying the form, restores input
    /// and removes the blur that ShowMessageBox added.
    /// </summary>
    private void InfoOK()
    {
        _messageBox.GetComponent<ANIMAL_FormMessageBox>().OnOK -= InfoOK;
        _messageBox.SetActive(false);
        GameObject.Destroy(_messageBox);
        Enable = true;

        Util_CameraBlur.getInstance().FadeOut(0.5f);
    }

    /// <summary>
    /// The copy is placed under the prefab's parent at the local origin. If it lacks
    /// ANIMAL_FormMessageBox it is discarded and input returns at once, because InfoOK could never
    /// fire.
    /// </summary>
    private void ShowMessageBox(string text)
    {
        _messageBox = (GameObject)GameObject.Instantiate(_prefabsMessageBox);
        _messageBox.transform.parent = _prefabsMessageBox.transform.parent;
        _messageBox.transform.localPosition = Vector3.zero;

        ANIMAL_FormMessageBox form = _messageBox.GetComponent<ANIMAL_FormMessageBox>();
        if (!form)
        {
            GameObject.Destroy(_messageBox);
            Enable = true;
            return;
        }

        form.OnOK += InfoOK;
        form.setCaption(string.Empty);
        form.setText(text);
        form.SetTextButton(Util_Texts.getText(20059));

        _messageBox.SetActive(true);

        Util_CameraBlur.getInstance().FadeIn(0.5f);
    }

    /// <summary>
    /// Rejection sampling: draws a random index into names and, one frame later, retries if any
    /// slot already uses it. With 50 names and at most 8 taken, it ends quickly. The free index is
    /// handed back through result.
    /// </summary>
    private IEnumerator __getFreeIndexName(System.Action<int> result)
    {
        yield return new WaitForEndOfFrame();
        int index;

        while (true)
        {
            index = UnityEngine.Random.Range(0, names.Length);
            foreach (int i in _currentAvatarsName)
            {
                if (i == index)
                {

                    index = -1;
                    break;
                }
            }
            yield return new WaitForEndOfFrame();
            if (index == -1)
                continue;

            result.Invoke(index);
            yield break;
        }
    }

    /// <summary>
    /// Same retry loop as __getFreeIndexName, but for graphics IDs checked against _currentAvatars.
    /// </summary>
    private IEnumerator __getFreeIndexGfx(System.Action<int> result)
    {
        yield return new WaitForEndOfFrame();
        int index;

        while (true)
        {
            // Range(0, 17999) returns 0..17998, so dividing by 1000 gives 0..17; for example,
            // 12345 gives 12. ID 17 covers only 999 raw values, the others 1000 each.
            index = UnityEngine.Random.Range(0, 17999) / 1000;
            foreach (int i in _currentAvatars)
            {
                if (i == index)
                {

                    index = -1;
                    break;
                }
            }
            yield return new WaitForEndOfFrame();
            if (index == -1)
                continue;

            result.Invoke(index);
            yield break;
        }
    }

    /// <summary>
    /// The lambda captures the shared loop variable i. It still writes the right slot only because
    /// yield return waits for each draw to finish before i advances.
    /// </summary>
    private IEnumerator __createAvartarsGfxID()
    {
        for (int i = 0; i < 8; ++i)
        {
            yield return StartCoroutine(__getFreeIndexGfx((int result) =>
            {
                _currentAvatars[i] = result;
            }));
        }
    }

    /// <summary>
    /// Same pattern as __createAvartarsGfxID: each name is written before i advances, which keeps
    /// the captured index correct.
    /// </summary>
    private IEnumerator __createAvatarNames()
    {
        for (int i = 0; i < 8; ++i)
        {
            yield return StartCoroutine(__getFreeIndexName((int result) =>
            {
                _currentAvatarsName[i] = result;
            }));
        }
    }

    private IEnumerator __createAndFillName()
    {
        yield return new WaitForEndOfFrame();
        StartCoroutine(__createAvatarNames());
    }

    /// <summary>
    /// Write-only switch for all arena input: each master's click handler, the exit button collider
    /// and the treasure collider. Empty slots are skipped.
    /// </summary>
    public bool Enable
    {
        set
        {
            foreach (GameObject obj in _masters)
            {
                if (obj != null)
                    obj.GetComponent<ANIMAL_DungeonArenaMaster>().Enable = value;
            }
            _buttonExit.enabled = value;
            _treasure.GetComponent<BoxCollider>().enabled = value;
        }
    }

    public void OnPressedAvatar()
    {
        ShowAvatarSkin();
    }

    /// <summary>
    /// Builds a fresh arena by drawing graphics IDs for all eight slots, then unlocking slot 0.
    /// </summary>
    private IEnumerator __createNew()
    {
        yield return new WaitForEndOfFrame();

        int _levelExpStart = 20;

        if (ANIMAL_GameData.Instance != null && ANIMAL_GameData.Instance.Player.Properties != null)
        {
            _levelExpStart = ANIMAL_GameData.Instance.Player.Properties._avatar._exp - 2;
        } 

        yield return __createAvartarsGfxID();

        _currentMaster = 0;

        yield return __unlockMaster();
    }

    /// <summary>
    /// Opens the profile panel for the current master. It also publishes _master as
    /// ANIMAL_GameData's current enemy and calls SetRandom on its data before the stored name and
    /// statistics are put on the panel.
    /// </summary>
    private void ShowAvatarSkin()
    {
        Enable = false;
        _avatarSkin = (GameObject)GameObject.Instantiate(_prefabsAvatarSkin);

        ANIMAL_GameData.DungeonArenaCurrentEnemy = _master;
        _master._data._dungeon = true;

        _master._data.SetRandom();

        ANIMAL_DungeonMapNode.Avatar node = _master;

        // Needs this slot's entry in _currentAvatarsName to be filled, since it indexes names
        // directly.
        string name = names[_currentAvatarsName[_currentMaster]];
        _master._data._name = name;
        _avatarSkin.GetComponent<ANIMAL_AvatarEnemyProfileDungeon>().Name = Util_Texts.getText(31027) + " " + name;
        if (node != null)
        {
            _avatarSkin.GetComponent<ANIMAL_AvatarEnemyProfileDungeon>().SetData(_master, node._data._exp,
                                                                                         node._data._challenge_win,
                                                                                         node._data._challenge_draw,
                                                                                         node._data._challenge_lose);
        }
        else
        {
            Enable = true;
            DebugConsole.LogError("*** Errore reperimento dati avatar");
            return;
        }

		if (_avatarSkin != null)
		{
			_avatarSkin.GetComponent<ANIMAL_AvatarEnemyProfileDungeon>().OnChallenge += HandleAvatarSkin_OnChallenge;
			_avatarSkin.GetComponent<ANIMAL_AvatarEnemyProfileDungeon>().OnExit += HandleAvatarSkin_OnExit;
			_avatarSkin.transform.parent = _prefabsAvatarSkin.transform.parent;
            _avatarSkin.transform.localPosition = Vector3.zero;
            _avatarSkin.SetActive(true);

            Util_CameraBlur.getInstance().FadeIn(0.5f);
		}
    }

	/// <summary>
	/// Only shows the loading-to-game object; the avatar argument is not used.
	/// </summary>
	void HandleAvatarSkin_OnChallenge(AVATAR avatar)
    {
        _loadingToGame.SetActive(true);
    }

    /// <summary>
    /// Undoes ShowAvatarSkin: removes the panel, restores input and clears the blur over one
    /// second.
    /// </summary>
    private void HandleAvatarSkin_OnExit()
    {
        GameObject.DestroyObject(_avatarSkin);
        Enable = true;

        Util_CameraBlur.getInstance().FadeOut(1);
    }

    /// <summary>
    /// Reveals the current slot and generates its master. The target experience is the mean of the
    /// five highest card experiences in the deck, padded with 30s; for example, 50, 40, 35 becomes
    /// 50, 40, 35, 30, 30 and averages 37. Five random cards from "pack0" get experience near that
    /// target, and the master's win, draw and loss counts are drawn from it.
    /// </summary>
    private IEnumerator __unlockMaster()
    {
        yield return new WaitForEndOfFrame();

        GameObject currentMasterObject = _masters[_currentMaster];
        currentMasterObject.transform.FindChild("Ghost").gameObject.SetActive(false);

        GameObject master = FindChild(currentMasterObject.transform, "Master");

        ANIMAL_Avatar avatar = master.GetComponent<ANIMAL_Avatar>();
        int expAvatar = 0;
        int powerMedia = 0;
        _master = new ANIMAL_DungeonMapNode.Avatar(ANIMAL_DungeonMapNode.TotemType.kNone);
        // Without game data the experience stays 0 and is replaced by 30 below.
        if (ANIMAL_GameData.Instance != null)
        {
            List<int> avatarPower = new List<int>();
            List<int> avatarExp = new List<int>();
            if (ANIMAL_GameData.Instance.Player.Deck.Count > 0)
            {
                for (int i = 0; i < ANIMAL_GameData.Instance.Player.Deck.Count; ++i)
                {
                    ANIMAL_CardProperties card = ANIMAL_GameData.Instance.Player.Deck[i];
                    if (card == null)
                        continue;
                    // Only cards whose type sorts before kSpecial_Power_1_Land count toward power,
                    // but every non-null card counts toward experience.
                    if (card.Type < ANIMAL_CardProperties.AAcard_Type.kSpecial_Power_1_Land)
                        avatarPower.Add(card.Power);
                    avatarExp.Add(card.Exp);
                }
            }
            else {
                for (int i = 0; i < 5; ++i)
                {
                    avatarPower.Add(20);
                }
                for (int i = 0; i < 5; ++i)
                {
                    avatarExp.Add(30);
                }
            }
            while (avatarPower.Count < 5)
                avatarPower.Add(20);
            while (avatarExp.Count < 5)
                avatarExp.Add(30);
            // Descending order, so the first five summed below are the largest values.
            avatarPower.Sort((x, y) =>
            {
                if (x < y) return 1;
                if (x > y) return -1;
                return 0;
            });
            avatarExp.Sort((x, y) =>
            {
                if (x < y) return 1;
                if (x > y) return -1;
                return 0;
            });
            for (int i = 0; i < 5; ++i)
            {
                powerMedia += avatarPower[i];
            }
            for (int i = 0; i < 5; ++i)
            {
                expAvatar += avatarExp[i];
            }
            powerMedia /= 5;
            expAvatar /= 5;
        }
        else {
            powerMedia = 40;
        }

        if (expAvatar == 0)
            expAvatar = 30;
        // "pack0" is read next, so this waits until the dungeon data holds card packs, checking
        // each physics step.
        while (ANIMAL_DungeonGameData.GetInstance().GetCardPackCount() == 0)
            yield return new WaitForFixedUpdate();
        ANIMAL_DungeonGameData.CardPack cardPack = ANIMAL_DungeonGameData.GetInstance().GetCardPackByName("pack0");
        int exp = 0;
        for (int i = 0; i < 5; ++i)
        {
            string card = string.Empty;
            // The int overload excludes the upper bound, so the card type is 1..5.
            card = cardPack.GetRandomCardByType((ANIMAL_DungeonGameData.CardPack.Type)UnityEngine.Random.Range(1, 6));
            ANIMAL_CardProperties properties = new ANIMAL_CardProperties();
            properties.InitFromString(card);
            // The window around the target shifts up with the slot: slots 0-3 give
            // target-5..target+1, and slots 4-7 give target-4..target+2, since for example 7*0.25
            // truncates to 1.
            int min = 5 - (int)(_currentMaster * 0.25f);
            int max = 1 + (int)(_currentMaster * 0.25f);
            properties.Experience = RandomFromDistribution.RandomRangeNormalDistribution(expAvatar - (min), expAvatar + (max), RandomFromDistribution.ConfidenceLevel_e._60);
            int currentPower = properties.Power;

            _master._cards[i] = properties;
            exp += properties.Experience;
        }
        // The average card experience plus a slot bonus of int(slot*0.3): 0 for slots 0-3, 1 for
        // slots 4-6 and 2 for slot 7.
        _master._data._exp = (exp / 5) + (int)(_currentMaster * 0.3f);
            

        // Wins fall between exp and 1.2 times exp (exp 40 gives 40..48), while losses and draws
        // fall between 0 and exp.
        _master._data._challenge_win = RandomFromDistribution.RandomRangeNormalDistribution(_master._data._exp, (int)(_master._data._exp + _master._data._exp * 0.2f), RandomFromDistribution.ConfidenceLevel_e._60);
        _master._data._challenge_lose = RandomFromDistribution.RandomRangeNormalDistribution(0, _master._data._exp, RandomFromDistribution.ConfidenceLevel_e._60);
        _master._data._challenge_draw = RandomFromDistribution.RandomRangeNormalDistribution(0, _master._data._exp, RandomFromDistribution.ConfidenceLevel_e._60);
        _master._dungeonGfxID = _currentAvatars[_currentMaster];
        avatar.SetData(_master._data);
        avatar.SetDataDungeon(_master);

        avatar.gameObject.SetActive(true);

        yield return new WaitForSeconds(1f);

        Enable = true;

        // Saved only once the master is complete, so a reload restores this exact master.
        Save();
    }

    /// <summary>
    /// Writes progress in a fixed order: avatar count, graphics IDs, current slot, master ID,
    /// master record, then eight name indices. Load reads the same sequence, so both must change
    /// together.
    /// </summary>
    private void Save()
    {
        int id = 0;
        if (ANIMAL_GameData.Instance != null)
            id = ANIMAL_GameData.Instance.Player.GetID();

        string file = "_dungeonarena.bin";
        Util_File handle = Util_File.OpenWrite(file, 32 << 10);
        if (handle != null)
        {
            int size = _currentAvatars.Length;
            handle.Write(size);
            foreach (int current in _currentAvatars)
                handle.Write(current);

            handle.Write(_currentMaster);
            handle.Write(_currentMasterID);

            _master.Write(handle);

            for (int i = 0; i < 8; ++i)
                handle.Write(_currentAvatarsName[i]);

            handle.Close(true, false);
        }
    }

    /// <summary>
    /// Reads the layout written by Save and closes the handle. The stored count decides how many
    /// graphics IDs are read and must not exceed eight. Slots below the current one are hidden, and
    /// the counter shows the 1-based slot, e.g. "3/8" for slot 2.
    /// </summary>
    private void Load(Util_File handle)
    {
        int id = 0;
        if (ANIMAL_GameData.Instance != null)
            id = ANIMAL_GameData.Instance.Player.GetID();

        int size = handle.ReadInt32();
        for (int i = 0; i < size; ++i)
        {
            _currentAvatars[i] = handle.ReadInt32();
        }

        _currentMaster = handle.ReadInt32();
        _currentMasterID = handle.ReadInt32();

        _master.Read(handle);

        for (int i = 0; i < 8; ++i)
        {
            _currentAvatarsName[i] = handle.ReadInt32();
        }

        handle.Close(false, false);

        for (int i = 0; i < _currentMaster; ++i)
        {
            _masters[i].SetActive(false);
        }

        _counterChallenge.text = (_currentMaster + 1).ToString() + "/8";
    }

    /// <summary>
    /// Searches direct children only and returns the first exact name match, or null if none
    /// matches.
    /// </summary>
    private GameObject FindChild(Transform t, string name)
    {
        for (int i = 0; i < t.childCount; ++i)
        {
            if (t.GetChild(i).name == name)
                return t.GetChild(i).gameObject;
        }
        return null;
    }

    /// <summary>
    /// Re-shows the current master and starts __defeatCurrentMaster. That coroutine waits half a
    /// second before clearing DUNGEONARENAMASTERDEFEAT, so the check below still sees the flag.
    /// </summary>
    public void ShowCurrentMaster()
    {
        if (_master == null)
            return;

        GameObject currentMasterObject = _masters[_currentMaster];
        currentMasterObject.transform.FindChild("Ghost").gameObject.SetActive(false);

        GameObject master = FindChild(currentMasterObject.transform, "Master");

        ANIMAL_Avatar avatar = master.GetComponent<ANIMAL_Avatar>();
        avatar.SetData(_master._data);
        avatar.SetDataDungeon(_master);
        avatar.gameObject.SetActive(true);

        StartCoroutine(__defeatCurrentMaster());

        // With a pending defeat the title names the next slot, and past the last slot no title is
        // set. Slots 6 and 7 use their own texts; others show text 30311 and a 1-based number, so
        // beating slot 2 shows 4.
        int tmpMaster = _currentMaster;
        if (ANIMAL_GameData.DUNGEONARENAMASTERDEFEAT)
        {
            tmpMaster++;
            if (tmpMaster >= 8)
            {
                tmpMaster = 7;
                return;
            }
        }
        switch (tmpMaster)
        {
            default:
                _title.text = _currentTitle + "\n" + Util_Texts.getText(30311) + " " + (tmpMaster + 1).ToString();
                _title.gameObject.SetActive(true);
                break;
            case 6:
                _title.text = _currentTitle + "\n" + Util_Texts.getText(30316);
                _title.gameObject.SetActive(true);
                break;
            case 7:
                _title.text = _currentTitle + "\n" + Util_Texts.getText(30317);
                _title.gameObject.SetActive(true);
                break;
        }
    }

    /// <summary>
    /// Reads the persisted flag under "&lt;playerID&gt;_ArenaDestroyMaster", with ID 0 when there
    /// is no game data. A missing key reads as 0, which means false.
    /// </summary>
    private bool CheckDefeatedMaster()
    {
        int id = 0;
        if (ANIMAL_GameData.Instance != null)
            id = ANIMAL_GameData.Instance.Player.GetID();

        int res = PlayerPrefs.GetInt(id.ToString() + "_" + "ArenaDestroyMaster");

        bool result = (res != 0) ? true : false;

        return result;
    }
    /// <summary>
    /// Clears the static flag and persists 1 for the current player. Nothing is persisted without
    /// game data.
    /// </summary>
    public static void DefeatMaster()
    {
        _destroyMaster = false;

        int id = 0;
        if (ANIMAL_GameData.Instance != null)
        {
            id = ANIMAL_GameData.Instance.Player.GetID();

            PlayerPrefs.SetInt(id.ToString() + "_" + "ArenaDestroyMaster", 1);
        }
    }

    /// <summary>
    /// Same as DefeatMaster but persists 0.
    /// </summary>
    public static void ResetDefeatMaster()
    {
        _destroyMaster = false;

        int id = 0;
        if (ANIMAL_GameData.Instance != null)
        {
            id = ANIMAL_GameData.Instance.Player.GetID();

            PlayerPrefs.SetInt(id.ToString() + "_" + "ArenaDestroyMaster", 0);
        }
    }

    private IEnumerator __unlockTreasure()
    {
        yield return new WaitForSeconds(0.5f);
    }

    /// <summary>
    /// Consumes the defeat flag. When set, it enables the master's scale tween, waits for it, hides
    /// the slot and advances. Slots 0 to 6 then get their successor built; after slot 7 the index
    /// stays 7 and the treasure chest opens. Without a defeat it only restores input.
    /// </summary>
    private IEnumerator __defeatCurrentMaster()
    {
        _state = State.kDefeatCurrentMaster;
        yield return new WaitForSeconds(0.5f);

        _destroyMaster = ANIMAL_GameData.DUNGEONARENAMASTERDEFEAT;

        ANIMAL_GameData.DUNGEONARENAMASTERDEFEAT = false;
        if (_destroyMaster)
        {
            GameObject master = FindChild(_masters[_currentMaster].transform, "Master");

            Util_iTweenScale tween = master.GetComponent<Util_iTweenScale>();
            tween.enabled = true;

            // A destroyed Unity component compares equal to null, so this loops until the tween
            // component has been destroyed.
            while (tween != null)
            {
                yield return new WaitForEndOfFrame();
            }
            _masters[_currentMaster].SetActive(false);
            yield return new WaitForSeconds(0.5f);

            _currentMaster++;

            // Clamped so _currentMaster stays a valid index into _masters and the counter reads
            // 8/8.
            if (_currentMaster > 7)
            {
                _finished = true;
                _currentMaster = 7;
            }

            _counterChallenge.text = (_currentMaster + 1).ToString() + "/8";

            if (_currentMaster < 8 && !_finished)
            {
                yield return __unlockMaster();
                Enable = true;
            }
            else
            {
                _currentMaster = 7;
                _treasure.GetComponent<ANIMAL_Forziere>().OpenWithAnimation();
                // The collider is switched off next, but Enable = true turns it back on once the
                // opening animation finishes.
                _treasure.GetComponent<ANIMAL_Forziere>().OnAnimationFinished += () =>
                {
                    Enable = true;
                };
                _treasure.GetComponent<BoxCollider>().enabled = false;

                Save();
            }
        }
        else
        {
            Enable = true;
        }
    }

    /// <summary>
    /// Chest handler: blocks input and spawns the special-card prize prefab. mapNode is not used.
    /// </summary>
    private void ANIMAL_Forziere_OnEventPressed(ANIMAL_DungeonMapNode mapNode)
    {
        Enable = false;

        _gameobjectSpecialCard = (GameObject)GameObject.Instantiate(_prefabsWinSpecialCardCerbero);
        _gameobjectSpecialCard.SetActive(true);
    }

    /// <summary>
    /// Shows text 30310; InfoOK later restores input.
    /// </summary>
    private void ANIMAL_Forziere_OnEventClosedPressed(ANIMAL_DungeonMapNode mapNode)
    {
        Enable = false;

        ShowMessageBox(Util_Texts.getText(30310));
    }

    private GameObject _gameobjectSpecialCard;

    /// <summary>
    /// Ends the arena run: selects the player's file tag when game data exists and deletes the
    /// title, progress and mission files, so the next Start builds a new arena. Then it shows the
    /// loading-to-menu object.
    /// </summary>
    public void SpecialCardsEarned()
    {
        int id = 0;
        if (ANIMAL_GameData.Instance != null)
        {
            id = ANIMAL_GameData.Instance.Player.GetID();
            Util_File.UseTag(id.ToString());
        }
        Enable = false;

        string fileTitle = "_dungeonarenatitle.bin";
        string file = "_dungeonarena.bin";
        string fileMission = "_dungeonarena_mission.bin";
        Util_File.RemoveFile(fileTitle, true);
        Util_File.RemoveFile(file, true);
        Util_File.RemoveFile(fileMission, true);

        _loadingToDungeonMenu.SetActive(true);
    }

    /// <summary>
    /// Leaves arena mode and loads the Italian or the default dungeon menu scene.
    /// </summary>
    public void OnLoadingDungeonMenu()
    {
        ANIMAL_GameData.ARENAMODE = false;
        if (ANIMAL_ITALIAN.IsItalian)
        {
            SceneManager.LoadScene("FakeDungeonMenu.IT");
        }
        else {
            SceneManager.LoadScene("FakeDungeonMenu");
        }
    }

    /// <summary>
    /// Sets arena mode before loading the deck scene.
    /// </summary>
    public void OnLoadingGame()
    {
        ANIMAL_GameData.ARENAMODE = true;
        SceneManager.LoadScene("FakeMainMenuDeck");
    }

    public void OnExit()
    {
        Enable = false;
        _loadingToDungeonMenu.SetActive(true);
    }

    /// <summary>
    /// Detaches from the static chest events subscribed in Start.
    /// </summary>
    void OnDisable()
    {
        CancelInvoke();
        ANIMAL_Forziere.OnEventPressed -= this.ANIMAL_Forziere_OnEventPressed;
        ANIMAL_Forziere.OnEventClosedPressed -= this.ANIMAL_Forziere_OnEventClosedPressed;
    }

    // Update is called once per frame
    private void Update()
    {
        switch (_state)
        {
            case State.kIdle:
                break;

            case State.kDefeatCurrentMaster:
                break;

            case State.kWait:

                break;
        }
    }

    void OnEnable()
    {
        ANIMAL_GameData.DUNGEONMODE = false;
    }
}
