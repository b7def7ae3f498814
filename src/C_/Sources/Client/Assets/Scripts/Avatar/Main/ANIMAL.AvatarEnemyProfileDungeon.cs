/*
 * Shows an opponent card on dungeon screens in two forms. SetData with a dungeon map node hides
 * the character and shows totem and dungeon artwork, while SetData with a plain avatar record
 * hides the totems and dresses the character from the record's indices. Both overloads take power,
 * wins, draws and losses from the caller's arguments. The __getInfo coroutine can instead fill the
 * card from the user-info reply, the same way the plain profile card does. Message boxes,
 * challenges and the static favourite-deletion events toggle button input through BoxColliders,
 * and OnExit, OnChallenge and OnLoaded report to the owner.
 */
using System.Collections;
using System.Collections.Generic;
using System.Xml.Linq;
using System.Globalization;
using UnityEngine;

public class ANIMAL_AvatarEnemyProfileDungeon : MonoBehaviour
{
    public delegate void DelegateOnExit();
    public delegate void DelegateOnChallenge(ANIMAL_ServerProtocol.AVATAR data);
    public delegate void DelegateLoaded();

    //----------------------------------------------------------------------
    //---- PUBLIC PROPERTIES -----------------------------------------------
    //----------------------------------------------------------------------
    public event DelegateOnExit OnExit;
    public event DelegateOnChallenge OnChallenge;
    public event DelegateLoaded OnLoaded;
    /// <summary>
    /// Write-only shortcut to the name label. Neither SetData overload writes the name, so this
    /// setter and __getInfo are what set it.
    /// </summary>
    public string Name
    {
        set { _name.text = value; }
    }

    //----------------------------------------------------------------------
    //---- PUBLIC VARIABLES ------------------------------------------------
    //----------------------------------------------------------------------	
    public GameObject _prefabsDialogMessageBox;
    public tk2dTextMesh _name;
    public tk2dTextMesh _expGiocatore;
    public tk2dTextMesh _partiteTotali;
    public tk2dTextMesh _partiteVinte;
    public tk2dTextMesh _partitePerse;
    public tk2dTextMesh _partitePareggiate;
    public tk2dTextMesh _numeroCarte;
    public ANIMAL_AvatarCharacterSetup _avatar;
    public tk2dSprite _background;
    public List<GameObject> _buttons;
    //----------------------------------------------------------------------
    //---- PRIVATE VARIABLES -----------------------------------------------
    //----------------------------------------------------------------------
    private GameObject _messageBox;
    private ANIMAL_ServerProtocol.AVATAR _data;
    /// <summary>
    /// Node passed to the dungeon overload of SetData. Its _totemType picks which totem child is
    /// shown, and its _data becomes _data.
    /// </summary>
    private ANIMAL_DungeonMapNode.Avatar _dataDungeon;
    private GameObject _favourite;
    /// <summary>
    /// Container whose children 1 to 6 are the per-type totem images. Start and the avatar overload
    /// take it as child 0, while the dungeon overload looks it up by the name totems.
    /// </summary>
    private GameObject _totems;
    private GameObject _dungeons;
    //----------------------------------------------------------------------
    //---- GAMEOBJECT'S METHODS --------------------------------------------
    //----------------------------------------------------------------------

    #region GAMEOBJECT'S METHODS
    // Use this for initialization
    void Awake()
    {
        // The favourite child is optional here, and every later use of _favourite checks it for
        // null.
        if (this.transform.FindChild("favourite") != null)
        {
            this._favourite = this.transform.FindChild("favourite").gameObject;
        }
    }

    // Use this for initialization
    void Start()
    {
        // Child 0 is taken as the totems container. Start runs only before the first frame update,
        // so SetData can run earlier, and both overloads assign _totems themselves.
        this._totems = this.transform.GetChild(0).gameObject;
    }

    // Update is called once per frame
    void Update()
    {

    }
    #endregion

    //----------------------------------------------------------------------
    //---- PUBLIC METHODS --------------------------------------------------
    //----------------------------------------------------------------------
    public void Enable()
    {
        // Every entry in _buttons must carry a BoxCollider; its enabled flag is how input is
        // allowed or blocked.
        foreach (GameObject button in _buttons)
        {
            button.GetComponent<BoxCollider>().enabled = true;
        }
    }

    public void Disable()
    {
        foreach (GameObject button in _buttons)
        {
            button.GetComponent<BoxCollider>().enabled = false;
        }
    }
    //----------------------------------------------------------------------
    //---- PRIVATE METHODS -------------------------------------------------
    //----------------------------------------------------------------------
    void Handle_OnExit()
    {
        if (this.OnExit != null)
            this.OnExit();
    }

    void Handle_OnSave()
    {
        Enable();
    }

    void HandleAvatarSetup_OnSaveError(string error)
    {
        ShowMessageBox(string.Empty, error);
    }

    /// <summary>
    /// _data is whichever record the last call stored, either the node's inner record or the avatar
    /// passed directly.
    /// </summary>
    void Handle_OnSfida()
    {
        if (this.OnChallenge != null)
            this.OnChallenge(this._data);
        Disable();
    }

    /// <summary>
    /// Confirming any message box, including an error, raises OnExit rather than re-enabling the
    /// buttons.
    /// </summary>
    void HandleMessageBox_OnOK()
    {
        if (this.OnExit != null)
            this.OnExit();
    }

    /// <summary>
    /// Buttons go off before a new dialog instance is created, and the dialog's OK routes to
    /// HandleMessageBox_OnOK.
    /// </summary>
    void ShowMessageBox(string caption, string text)
    {
        Disable();
        _messageBox = (GameObject)Instantiate(_prefabsDialogMessageBox);
        _messageBox.GetComponent<ANIMAL_FormMessageBox>().setText(text);
        _messageBox.GetComponent<ANIMAL_FormMessageBox>().setCaption(caption);
        _messageBox.GetComponent<ANIMAL_FormMessageBox>().OnOK += HandleMessageBox_OnOK;
        _messageBox.SetActive(true);
    }

    /// <summary>
    /// Same request and parsing as the plain profile card: wait for the end of the frame, post
    /// user_id, then dress the character and fill the labels from the avatar attributes. OnLoaded
    /// fires for any reply without a transport error, and _avatar.Show runs at the end in every
    /// case.
    /// </summary>
    IEnumerator __getInfo(int idPlayer)
    {
        string url = ANIMAL_Urls.kGetUserInfo;

        yield return new WaitForEndOfFrame();
        WWWForm form = new WWWForm();
        form.AddField("user_id", idPlayer);

        Debug.Log("*** WWW:__getInfo");
        WWW www = new WWW(url, form);
        float t = Time.time;
        yield return www;

        Debug.LogWarning("*** query time: " + (Time.time - t).ToString() + "sec");

        if (!string.IsNullOrEmpty(www.error))
        {
            DebugConsole.LogError(www.error);
            ShowMessageBox("Error", www.error);
        }
        else
        {
            Debug.Log(www.text);

            XDocument xml = XDocument.Parse(www.text);
            if (xml != null)
            {
                XElement nodesResult = xml.Element("result");

                if (nodesResult != null)
                {
                    XElement nodeResult = nodesResult;

                    if (nodeResult != null)
                    {
                        XElement messageNode = nodeResult.Element("message");
                        if (messageNode != null)
                        {

                        }

                        XElement errorNode = nodeResult.Element("error");
                        if (errorNode != null)
                        {

                        }

                        XElement avatarNode = nodeResult.Element("avatar");
                        if (avatarNode != null)
                        {
                            // Each of these attributes is required. A missing one makes Attribute
                            // return null, reading Value throws, and OnLoaded and Show are then
                            // skipped.
                            string avatar_hair = avatarNode.Attribute("avatar_hair").Value;
                            string avatar_face = avatarNode.Attribute("avatar_face").Value;
                            string avatar_dressup = avatarNode.Attribute("avatar_dressup").Value;
                            string avatar_dressdown = avatarNode.Attribute("avatar_dressdown").Value;
                            string avatar_gadget = avatarNode.Attribute("avatar_gadget").Value;
                            string avatar_sex = avatarNode.Attribute("avatar_sex").Value;
                            string avatar_win = avatarNode.Attribute("avatar_win").Value;
                            string avatar_lose = avatarNode.Attribute("avatar_lose").Value;
                            string avatar_draw = avatarNode.Attribute("avatar_draw").Value;
                            string avatar_color = avatarNode.Attribute("avatar_color").Value;
                            string avatar_power = avatarNode.Attribute("avatar_power").Value;
                            bool avatarBot = false;

                            if (avatarNode.Attribute("avatar_bot") != null)
                            {
                                string avatar_bot = avatarNode.Attribute("avatar_bot").Value;
                                // Optional attribute; when present its text must read true or
                                // false in any letter case, or bool.Parse throws.
                                avatarBot = bool.Parse(avatar_bot.ToLower());
                                this._data._isBot = avatarBot;
                            }

                            // The version is parsed with a cloned culture whose currency decimal
                            // separator is a dot. Without the attribute, _data._version keeps its
                            // earlier value.
                            CultureInfo ci = (CultureInfo)CultureInfo.CurrentCulture.Clone();
                            ci.NumberFormat.CurrencyDecimalSeparator = ".";

                            float version = 0.0f;
                            if (avatarNode.Attribute("avatar_version") != null)
                            {
                                string avatar_version = avatarNode.Attribute("avatar_version").Value;
                                version = float.Parse(avatar_version, NumberStyles.Any, ci);
                                this._data._version = version;
                            }

                            int grender = 0;
                            // Only the exact string M maps to 1; any other value, such as F, maps
                            // to 2.
                            if (avatar_sex == "M")
                                grender = 1;
                            else
                                grender = 2;

                            this._avatar.UpdateAll(grender, int.Parse(avatar_hair), int.Parse(avatar_face), int.Parse(avatar_dressup), int.Parse(avatar_dressdown), int.Parse(avatar_gadget), int.Parse(avatar_color));
                            // The dash depends on the local player's deck power, not on the
                            // fetched avatar's attributes.
                            if (ANIMAL_GameData.Instance != null && ANIMAL_GameData.Instance.Player.Deck.ExpFromCardsPower() < 0)
                                this._expGiocatore.text = "-";
                            else
                                this._expGiocatore.text = avatar_power.ToString();
                            this._partiteVinte.text = avatar_win;
                            this._partitePerse.text = avatar_lose;
                            this._partitePareggiate.text = avatar_draw;
                            // For example, win 5, lose 3 and draw 0 show a total of 8.
                            this._partiteTotali.text = (int.Parse(avatar_win) + int.Parse(avatar_lose) + int.Parse(avatar_draw)).ToString();
                            this._name.text = _data._name;
                            this._background.GetComponent<Renderer>().enabled = true;
                            this.gameObject.transform.position = Vector3.zero;
                        }
                        else
                        {
                            ShowMessageBox(Util_Texts.getText(20014), Util_Texts.getText(20035));
                        }

                        // The favourite child is optional in this class, so the check runs only
                        // when it was found in Awake.
                        if (this._favourite != null)
                        {
                            this._favourite.GetComponent<ANIMAL_FavoriteStar>().Check(this._data._id);
                        }
                    }
                }
            }
            else
                ShowMessageBox(Util_Texts.getText(20014), Util_Texts.getText(20036) + idPlayer.ToString());

            if (this.OnLoaded != null)
                this.OnLoaded();
        }

        _avatar.Show();
    }

    /// <summary>
    /// Dungeon overload: the character is hidden, and the totem and dungeon containers are looked
    /// up by child name on every call. The arguments come in the order forza, vinte, pareggiate,
    /// perse, so draws come before losses.
    /// </summary>
    public void SetData(ANIMAL_DungeonMapNode.Avatar data, int forza, int vinte, int pareggiate, int perse)
    {
        this._avatar.gameObject.SetActive(false);
        // The search stops at the first match. If no child is named totems, _totems keeps the
        // value set by Start or an earlier call.
        for (int i = 0; i < this.transform.childCount; i++)
        {
            if (this.transform.GetChild(i).name == "totems")
            {
                this._totems = this.transform.GetChild(i).gameObject;
                break;
            }
        }
        for (int i = 0; i < this.transform.childCount; i++)
        {
            if (this.transform.GetChild(i).name == "dungeons")
            {
                this._dungeons = this.transform.GetChild(i).gameObject;
                break;
            }
        }

        // This overload only ever turns these containers on; the avatar overload is what hides the
        // totems.
        if (data._isTotem)
        {
            this._totems.SetActive(true);
        }
        // _dungeonGfxID indexes the children of the dungeons container, and a negative value means
        // no dungeon artwork; for example, 2 turns on the third child. A non-negative index
        // requires a child named dungeons.
        if (data._dungeonGfxID >= 0)
        {
            this._dungeons.SetActive(true);
            this._dungeons.transform.GetChild(data._dungeonGfxID).gameObject.SetActive(true);
        }
        this._dataDungeon = data;
        // _data takes the avatar record held by the node, so challenges and the favourite star use
        // that record's _id.
        this._data = data._data;
        this._expGiocatore.text = forza.ToString();
        this._partiteVinte.text = vinte.ToString();
        this._partitePerse.text = perse.ToString();
        this._partitePareggiate.text = pareggiate.ToString();
        // The total is the sum of the three counts; for example, vinte 4, perse 1 and pareggiate 2
        // show 7.
        this._partiteTotali.text = (vinte + perse + pareggiate).ToString();
        if (this._favourite != null)
        {
            this._favourite.GetComponent<ANIMAL_FavoriteStar>()._idAvatar = this._data._id;
        }

        // All six type images are switched off first, so only the one for the current type stays
        // on when the card is reused. Child 0 is left untouched, and the totems container needs at
        // least seven children.
        this._totems.transform.GetChild(1).gameObject.SetActive(false);
        this._totems.transform.GetChild(2).gameObject.SetActive(false);
        this._totems.transform.GetChild(3).gameObject.SetActive(false);
        this._totems.transform.GetChild(4).gameObject.SetActive(false);
        this._totems.transform.GetChild(5).gameObject.SetActive(false);
        this._totems.transform.GetChild(6).gameObject.SetActive(false);

        // Each type maps to one child; for example, kWater turns on child 3. A type not listed
        // here leaves all six off.
        switch (this._dataDungeon._totemType)
        {
            case ANIMAL_DungeonMapNode.TotemType.kLand:
                this._totems.transform.GetChild(1).gameObject.SetActive(true);
                break;
            case ANIMAL_DungeonMapNode.TotemType.kAmphibia:
                this._totems.transform.GetChild(2).gameObject.SetActive(true);
                break;
            case ANIMAL_DungeonMapNode.TotemType.kWater:
                this._totems.transform.GetChild(3).gameObject.SetActive(true);
                break;
            case ANIMAL_DungeonMapNode.TotemType.kFlying:
                this._totems.transform.GetChild(4).gameObject.SetActive(true);
                break;
            case ANIMAL_DungeonMapNode.TotemType.kInsects:
                this._totems.transform.GetChild(5).gameObject.SetActive(true);
                break;
            case ANIMAL_DungeonMapNode.TotemType.kPrehistoric:
                this._totems.transform.GetChild(6).gameObject.SetActive(true);
                break;
        }
    }


    /// <summary>
    /// Avatar overload: child 0 is taken as the totems container and hidden, and the character is
    /// shown and dressed from the record. The indices fill the same UpdateAll positions that
    /// __getInfo fills from the hair, face, dressup, dressdown, gadget and colour attributes.
    /// </summary>
    public void SetData(ANIMAL_ServerProtocol.AVATAR data, int forza, int vinte, int pareggiate, int perse)
    {
        this._data = data;
        this._totems = this.transform.GetChild(0).gameObject;
        this._totems.SetActive(false);
        this._avatar.gameObject.SetActive(true);
        this._avatar.UpdateAll(data._grender, data._index_hair, data._index_head, data._index_body, data._index_legs, data._index_gadget, data._index_color);
        this._expGiocatore.text = forza.ToString();
        this._partiteVinte.text = vinte.ToString();
        this._partitePerse.text = perse.ToString();
        this._partitePareggiate.text = pareggiate.ToString();
        this._partiteTotali.text = (vinte + perse + pareggiate).ToString();
        if (this._favourite != null)
        {
            this._favourite.GetComponent<ANIMAL_FavoriteStar>()._idAvatar = this._data._id;
        }
    }

    /// <summary>
    /// Subscribes to the static favourite-deletion events on each enable. OnDisable removes them,
    /// so handlers do not pile up or reach disabled cards.
    /// </summary>
    void OnEnable()
    {
        ANIMAL_FavoriteStar.OnFavoriteAfterDelete += HandleOnFavorite_AfterDelete;
        ANIMAL_FavoriteStar.OnFavoriteBeforeDelete += HandleOnFavorite_BeforeDelete;
    }

    /// <summary>
    /// The buttons stay off from the start of a favourite deletion until the after-delete event
    /// re-enables them.
    /// </summary>
    void HandleOnFavorite_BeforeDelete()
    {
        this.Disable();
    }

    void HandleOnFavorite_AfterDelete()
    {
        this.Enable();
    }

    void OnDisable()
    {
        ANIMAL_FavoriteStar.OnFavoriteAfterDelete -= HandleOnFavorite_AfterDelete;
        ANIMAL_FavoriteStar.OnFavoriteBeforeDelete -= HandleOnFavorite_BeforeDelete;
    }
}
