/*
 * Runs a card shop screen: it loads the offer list from a server, shows it as a horizontally
 * scrolling list, and lets the player inspect and buy cards. Start measures one row template and
 * builds a pool of hidden rows big enough to cover the visible area. It then starts
 * __createFromDeck, which posts to the server, parses the XML reply into BazarCard offers
 * (discount already applied) and wraps each kept offer as an ItemDef in _allItems. Filter methods
 * rebuild _currentItems, a list of indices into _allItems, and call UpdateListGraphics, which
 * moves pooled rows between the cached and unused lists and fills each newly visible one through
 * CustomizeListObject. _messageBox, _IAP and _tutorial act as shared modal markers: while one is
 * set, Update skips its label work and most filters and click handlers return early.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Linq;
using UnityEngine.SceneManagement;

/// <summary>
/// Animal bazar controller.
/// </summary>
public class ANIMAL_BazarController : tk2dUIBaseDemoController
{    
    /// <summary>
    /// Filter.
    /// </summary>
    public enum Filter
    {
        /// <summary>
        /// Initial value of _filter before any filter has run. Update's default branch paints every
        /// label white for it. Because kAll follows it, kAll is 0, kByAcqua is 1, and so on, and
        /// _filter stores these numbers as plain ints.
        /// </summary>
        kNone = -1,
        kAll,
        kByAcqua,
        kByAdult,
        kByAnfibi,
        kByBlacks,
        kByEvoluted,
        kByExp,
        kByInsetti,
        kByPet,
        kByPreistorici,
        kBySpecials,
        kByTerrestri,
        kByVolatili,
        kByBustine,
        kByNew,
        kByLegend,
        kByForti,        
        kByComuni,
    }
    
    /// <summary>
    /// If checkT ut0rial
    /// </summary>
    public bool _checkTutorial;
    
    /// <summary>
    /// If is deck management
    /// </summary>
    public bool _deckManagement;
    
    /// <summary>
    /// Are we doing the test?
    /// </summary>
    public bool _test;
      
    /// <summary>
    /// Scrollable area
    /// </summary>
    public tk2dUIScrollableArea _scrollableArea;
    
    /// <summary>
    /// Prefab item
    /// </summary>
    public tk2dUILayout _prefabItem;
    
    /// <summary>
    /// Prefab black card
    /// </summary>
    public GameObject _prefabBlackCard;
    
    /// <summary>
    /// Prefab animal card
    /// </summary>
    public GameObject _prefabAnimalCard;
    
    /// <summary>
    /// Prefab special card
    /// </summary>
    public GameObject _prefabSpecialCard;
    
    /// <summary>
    /// Prefab bustine card
    /// </summary>
    public GameObject _prefabBustineCard;
    
    /// <summary>
    /// Prefab tutorial
    /// </summary>
    public GameObject _prefabTutorial;
    
    /// <summary>
    /// Get the animals picked up for yhi test
    /// </summary>
    public TextAsset _debugTestCards;
    
    /// <summary>
    /// The _prefabs buy cards.
    /// </summary>
    public GameObject _prefabsBuyCards;
    
    /// <summary>
    /// _all list of items
    /// </summary>
    public List<ItemDef> _allItems = new List<ItemDef>();
    
    /// <summary>
    /// _current list item.
    /// </summary>
    public List<int> _currentItems = new List<int>();
    
    /// <summary>
    /// _offline cards.
    /// </summary>
    public TextAsset _offlineCards;
    
    /// <summary>
    /// _camera.
    /// </summary>
    public Camera _camera;
    
    /// <summary>
    /// References to released cards
    /// </summary>
    private List<GameObject> _cardUsed = new List<GameObject>();
    
    #region ANIMAL DeckItemTemplate virtualisation
    /// <summary>
    /// Activated content instances
    /// </summary>
    private List<Transform> cachedContentItems = new List<Transform>();
    
    /// <summary>
    /// Released instances
    /// </summary>
    private List<Transform> unusedContentItems = new List<Transform>();
    
    /// <summary>
    /// Index of the first cached item
    /// </summary>
    private int firstCachedItem = -1;
    
    /// <summary>
    /// Width of a single list item
    /// </summary>
    private float itemStride;
    
    /// <summary>
    /// The maximum number of visible items before/after recycling
    /// </summary>
    private int maxVisibleItems;
    
    /// <summary>
    /// aming enabled cards before message box.
    /// </summary>
    private List<int> _enabledBeforeMessagBox = new List<int>();
    
    /// <summary>
    /// The _content enabled before message box.
    /// </summary>
    private List<GameObject> _contentEnabledBeforeMessageBox = new List<GameObject>();
    #endregion
    
    /// <summary>
    /// The _prefabs dialog message box.
    /// </summary>
    public GameObject _prefabsDialogMessageBox;
    
    /// <summary>
    /// The _prefabs dialog message box no crystal.
    /// </summary>
    public GameObject _prefabsDialogMessageBoxNoCrystal;
    
    /// <summary>
    /// The _prefabs dialog double message box.
    /// </summary>
    public GameObject _prefabsDialogDoubleMessageBox;
    
    /// <summary>
    /// The current card selected.
    /// </summary>
    private GameObject _currentCardSelected;
    
    /// <summary>
    /// The _current card cloned.
    /// </summary>
    private GameObject _currentCardCloned;
    
    /// <summary>
    /// The _contents.
    /// </summary>
    public GameObject _contents;
    
    /// <summary>
    /// The _loading closed.
    /// </summary>
    public GameObject _loadingClosed;
    
    /// <summary>
    /// The _tutorial.
    /// </summary>
    private GameObject _tutorial;
    
    /// <summary>
    /// The _buttons.
    /// </summary>
    public List<tk2dUIItem> _buttons;
    
    /// <summary>
    /// The _message box.
    /// </summary>
    private GameObject _messageBox;
    
    /// <summary>
    /// The _current filter.
    /// </summary>
    public int _filter = (int) Filter.kNone;
    
    /// <summary>
    /// The card to destroy.
    /// </summary>
    private ANIMAL_CardProperties _cardToDestroy;
    
    /// <summary>
    /// The _user money.
    /// </summary>
    public ANIMAL_BazarUserMonay _userMoney;
    
    /// <summary>
    /// The _prefabs IAP.
    /// </summary>
    public GameObject _prefabsIAP;
    
    /// <summary>
    /// The _IAP.
    /// </summary>
    private GameObject _IAP;
    
    /// <summary>
    /// The _cards.
    /// </summary>
    public BazarCard[] _cards;
    
    /// <summary>
    /// The _max item for deck.
    /// </summary>
    public int _maxItemForDeck = 4;
    
    /// <summary>
    /// The _busy.
    /// </summary>
    private bool _busy;
    
    /// <summary>
    /// One shop offer as read from a server card element by ParseCard. Once parsing succeeds,
    /// _price already holds the discounted price, and the same object is shared by the ItemDef, the
    /// price label entry and the buy handlers.
    /// </summary>
    public class BazarCard
    {
        /// <summary>
        /// Card record string. ANIMAL_CardProperties.InitFromString reads it, and __buy splits it
        /// on '@' to send field 0 as id_card and field 8 as exp.
        /// </summary>
        public string _data;
        public int _price;
        public bool _new;
        public bool _leggendario;
        public string _file;
        /// <summary>
        /// Percent off. It is 0 when the attribute is missing or empty. CustomizeListObject has a
        /// badge sprite only for the multiples of ten from 10 to 90.
        /// </summary>
        public int _discount;
        /// <summary>
        /// __parse logs offers flagged true here and drops them, so they never reach _cards.
        /// </summary>
        public bool _incompatible;
    }
    #region HTCS
    /// <summary>
    /// In this class only HandleOnDisableScroll assigns it, and only to move from kIdle to
    /// kMoveCard.
    /// </summary>
    private enum State
    {
        kIdle,
        kMoveCard,
        kMovingCard,
    }
    
    /// <summary>
    /// The _current index scroll cards.
    /// </summary>
    public int _currentIndexScrollCards = 0;
    
    /// <summary>
    /// The _cards to delete.
    /// </summary>
    private List<ANIMAL_CardProperties> _cardsToDelete = new List<ANIMAL_CardProperties>();
    
    /// <summary>
    /// The _state.
    /// </summary>
    private State _state;
    
    /// <summary>
    /// The _item buttons.
    /// </summary>
    private List<tk2dUIItem> _itemButtons = new List<tk2dUIItem>();

    /// <summary>
    /// The current card to buy.
    /// </summary>
    private BazarCard _currentCardToBuy;

    /// <summary>
    /// Ties a shown card to its price label and offer. Update can then turn the label red when the
    /// coin balance drops below the price, and white again once it is enough. Each
    /// CustomizeListObject fill adds one entry. Update drops an entry after its card object has
    /// been destroyed.
    /// </summary>
    struct PriceOnScene
    {
        public GameObject _card;
        public tk2dTextMesh _text;
        public BazarCard _info;
    }

    /// <summary>
    /// The _prize on scene.
    /// </summary>
    private List<PriceOnScene> _prizeOnScene = new List<PriceOnScene>();

    /// <summary>
    /// The k text all.
    /// </summary>
    public tk2dTextMesh kTextAll;

    /// <summary>
    /// The k text by acqua.
    /// </summary>
    public tk2dTextMesh kTextByAcqua;

    /// <summary>
    /// The k text by adult.
    /// </summary>
    public tk2dTextMesh kTextByAdult;

    /// <summary>
    /// The k text by anfibi.
    /// </summary>
    public tk2dTextMesh kTextByAnfibi;

    /// <summary>
    /// The k text by blacks.
    /// </summary>
    public tk2dTextMesh kTextByBlacks;

    /// <summary>
    /// The k text by evoluted.
    /// </summary>
    public tk2dTextMesh kTextByEvoluted;

    /// <summary>
    /// The k text by exp.
    /// </summary>
    public tk2dTextMesh kTextByExp;

    /// <summary>
    /// The k text by insetti.
    /// </summary>
    public tk2dTextMesh kTextByInsetti;

    /// <summary>
    /// The k text by pet.
    /// </summary>
    public tk2dTextMesh kTextByPet;

    /// <summary>
    /// The k text by preistorici.
    /// </summary>
    public tk2dTextMesh kTextByPreistorici;

    /// <summary>
    /// The k text by specials.
    /// </summary>
    public tk2dTextMesh kTextBySpecials;

    /// <summary>
    /// The k text by terrestri.
    /// </summary>
    public tk2dTextMesh kTextByTerrestri;

    /// <summary>
    /// The k text by volatili.
    /// </summary>
    public tk2dTextMesh kTextByVolatili;

    /// <summary>
    /// The k text by bustine.
    /// </summary>
    public tk2dTextMesh kTextByBustine;

    /// <summary>
    /// The k text by new.
    /// </summary>
    public tk2dTextMesh kTextByNew;

    /// <summary>
    /// The k text by legend.
    /// </summary>
    public tk2dTextMesh kTextByLegend;

    /// <summary>
    /// The k text by comuni.
    /// </summary>
    public tk2dTextMesh kTextByComuni;

    /// <summary>
    /// The k text by piu forti.
    /// </summary>
    public tk2dTextMesh kTextByPiuForti;
    #endregion

    /// <summary>
    /// The _enabled.
    /// </summary>
    public bool Enabled 
    {
        // The getter simply reports the MonoBehaviour's own enabled flag. The setter does the real
        // work of blocking or restoring input.
        get { return enabled; }
        set 
        {
            // Toggles this component and every input surface the shop owns: buy buttons of rows
            // filled since the last list update, each existing card's skin collider, the filter
            // buttons, the card colliders inside cached rows, the scroll area, and every
            // tk2dUIItem under _contents. Buy handlers, BuyCard's cancel path, OpenIAP and
            // HandleMessageBox_OnOK set it false or true around modal windows.
            enabled = value; 
            foreach (tk2dUIItem Button in _itemButtons)            
                Button.gameObject.GetComponent<BoxCollider>().enabled = value;
            
            foreach (ItemDef Item in _allItems)
            {
                // Cards are created only when a row becomes visible and released when it leaves,
                // so only items that currently own a card object are touched.
                if (Item._card != null)
                    Item._card.transform.FindChild("skin").GetComponent<BoxCollider2D>().enabled = value;
            }

            foreach (tk2dUIItem Button in _buttons)
                Button.gameObject.GetComponent<BoxCollider>().enabled = value;

            // Cached rows are the ones currently shown. A row without a child named card is
            // skipped.
            foreach(Transform t in cachedContentItems)
            {
                if(t.FindChild("card")!=null)
                    t.FindChild("card").GetComponent<BoxCollider2D>().enabled = value;
            }

            _scrollableArea.gameObject.GetComponent<BoxCollider>().enabled = value;

            /// Se ci sono dei tutorial attivi in game, questo ciclo disabilita i pulsanti che illuminano e vanno
            /// con effetti
            tk2dUIItem[] l_effectButtons = _contents.GetComponentsInChildren<tk2dUIItem>();
            // These are switched as components rather than through their colliders, so highlighted
            // tutorial buttons under _contents stop responding as well.
            foreach (tk2dUIItem t in l_effectButtons)
                t.enabled = value;
        }
    }

    #region Helpers
    /// <summary>
    /// Handles the on disable scroll.
    /// </summary>
    /// <param name="pt">Point.</param>
    private void HandleOnDisableScroll(Vector3 pt)
    {
        // Does nothing until a card has been selected. It then marks that card's properties as
        // selected and moves the state from kIdle to kMoveCard. Later calls leave kMoveCard or
        // kMovingCard as they are.
        if (_currentCardSelected == null) return;
        ANIMAL_CardEntity card = _currentCardSelected.GetComponent<ANIMAL_CardEntity>();
        card.Properties._selected = true;
        if (_state == State.kIdle)
        {
            _state = State.kMoveCard;
        }
    }   
    /// <summary>
    /// Handles the end of the tutorial
    /// </summary>
    public void Handle_LoadingOpened()
    {      
        ///Non permetto di scrollare
        _scrollableArea.enabled = false;
        
        
        ///Per il deck managment
        if (_deckManagement)
        {
            // A positive _tutorial3 preference means the deck tutorial was shown before.
            // _checkTutorial forces the tutorial branch anyway.
            bool could_show_tutorial = PlayerPrefs.GetInt("_tutorial3") > 0;
            if (_checkTutorial)
                could_show_tutorial = false;
            
            if (could_show_tutorial)
            {//Tutorial finito già visualizzato una volta.
                // Scrolling was turned off at the top of the method. Only this branch turns it
                // back on at once; the tutorial branches leave that to
                // HandleTutorial_OnTutorialFinished.
                _scrollableArea.enabled = true;
            }
            else
            {
                // The flag is saved before the tutorial opens, so leaving halfway through still
                // counts it as seen.
                PlayerPrefs.SetInt("_tutorial3", 1);
                PlayerPrefs.Save();
                
                _tutorial = (GameObject)(Instantiate(_prefabTutorial));
                _tutorial.SetActive(true);
                // The integers are text ids shown page by page by ANIMAL_Tutorial.
                _tutorial.GetComponent<ANIMAL_Tutorial>().AddTexts(new int[] {3020, 3021});
                // The finish handler unsubscribes, clears _tutorial and re-enables scrolling
                // unless a tagged message box is present.
                _tutorial.GetComponent<ANIMAL_Tutorial>().OnTutorialFinished += 
                    HandleTutorial_OnTutorialFinished;
            }
        }
        else
        {//Da Scontro
            // Same pattern for the other mode, with its own preference key.
            bool could_show_tutorial = PlayerPrefs.GetInt("_tutorial4") > 0;
            if (_checkTutorial)
                could_show_tutorial = false;
            
            // In offline play the check is forced false, so this path always takes the tutorial
            // branch and saves the flag again.
            if (ANIMAL_GameData.OFFLINE)
                could_show_tutorial = false;
            
            if (could_show_tutorial)
            {//Tutorial finito
                _scrollableArea.enabled = true;
                // Once the tutorial has been seen, the first visit shows a one-time message box.
                // The next visit shows the one-page slots tutorial once. Later visits show
                // neither, and scrolling is already on.
                int deckmessage = PlayerPrefs.GetInt("_deckmessage");
                if (deckmessage == 0) 
                {
                    PlayerPrefs.SetInt("_deckmessage", 1);
                    PlayerPrefs.Save();

                    // The text-id overload also disables the scroll collider and visible card
                    // colliders. With no callback, its OK goes to HandleMessageBox_OnOK, which
                    // restores them.
                    ShowMessageBox(100, 5);                    
                }
                else
                {
                    int tutt = PlayerPrefs.GetInt("_tutorial4slots");
                    if (tutt == 0)
                    {
                        PlayerPrefs.SetInt("_tutorial4slots", 1);
                        PlayerPrefs.Save();
                        /// Tutorial slots
                        _tutorial = (GameObject)(Instantiate(_prefabTutorial));
                        _tutorial.SetActive(true);
                        _tutorial.GetComponent<ANIMAL_Tutorial>().AddTexts(new int[] { 3113 });
                        _tutorial.GetComponent<ANIMAL_Tutorial>().OnTutorialFinished +=
                            HandleTutorial_OnTutorialFinished;
                    }
                }
            }
            else
            {
                // Flag first, then tutorial, as in the deck management branch.
                PlayerPrefs.SetInt("_tutorial4", 1);
                PlayerPrefs.Save();

                _tutorial = (GameObject)(Instantiate(_prefabTutorial));
                _tutorial.SetActive(true);
                _tutorial.GetComponent<ANIMAL_Tutorial>().AddTexts(new int[] {3030,3031});
                _tutorial.GetComponent<ANIMAL_Tutorial>().OnTutorialFinished += 
                    HandleTutorial_OnTutorialFinished;
            }
        }
    }
    
    
    /// <summary>
    /// Handles the tutorial_ on tutorial finished.
    /// </summary>
    private void HandleTutorial_OnTutorialFinished ()
    {
        // Removes the subscription from this tutorial instance and clears _tutorial. Filters and
        // Update, which return early while _tutorial is set, then work again.
        _tutorial.GetComponent<ANIMAL_Tutorial>().OnTutorialFinished -= 
            HandleTutorial_OnTutorialFinished;
        _tutorial = null;
        
        /// Controllo se potrò adesso visualizzare dei messaggi sul deck
        GameObject obj = GameObject.FindWithTag("MessageBoxPartitaCreata");
        // If a message box tagged MessageBoxPartitaCreata exists, scrolling stays off; that box's
        // own flow is left to re-enable it.
        if (obj != null) return;
        
        ///Fine tutorial
        _scrollableArea.enabled = true;        
    }
    
    /// <summary>
    /// Parse the specified args.
    /// </summary>
    /// <param name="args">Arguments.</param>
    public IEnumerator __parse(string args, System.Action<
        int> result)
    {
        // Reads a root element named result and fills _cards from its cards/card children, waiting
        // one frame per card element. The callback gets the error id when an error child exists,
        // and -1 when the cards element yields no collection. On success it is never called, so
        // the caller's variable keeps its starting value.
        XDocument xml = XDocument.Parse(args);
        if (xml == null) 
        {
            result(-1);
            yield break;
        }
        
        // Any other root name leaves _cards untouched and calls no callback.
        var nodesResult = xml.Element("result");
        if (nodesResult != null)
        {
            XElement nodeResult = nodesResult;
            if (nodeResult != null)
            {
                XElement messageNode = nodeResult.Element("message");
                if (messageNode != null)
                {
                    // Logs the text of the whole result element, not only the message child.
                    DebugConsole.LogWarning(nodeResult.Value);
                }
                
                XElement errorNode = nodeResult.Element("error");
                if (errorNode != null)
                {
                    DebugConsole.LogWarning(nodeResult.Value);
                    // Parsing carries on after an error, so a reply that holds both an error and
                    // cards still fills _cards. An id that is not numeric makes int.Parse throw
                    // out of the coroutine.
                    result(int.Parse(errorNode.Attribute("id").Value));
                }
                
                XElement cardsNode = nodeResult.Element("cards");
                if (cardsNode != null)
                {
                    var cards = cardsNode.Elements("card");
                    if (cards != null)
                    {
                        // The elements are counted first so _cards can be allocated at full size.
                        // Elements() is lazy and is walked again in the loop below.
                        int count = 0;
                        foreach (XElement _ in cards)
                        {
                            ++count;
                        }
                        
                        this._cards = new BazarCard[count];
                        
                        int index = 0;
                        foreach (XElement node in cards)
                        {                            
                            // One frame is waited per card element, kept or skipped, so a reply
                            // with 40 cards takes 40 frames to parse.
                            BazarCard card = new BazarCard();
                            
                            // Offers missing a required attribute, and incompatible ones, do not
                            // advance index, so kept offers stay packed at the front of the array.
                            if (ParseCard(node, card))
                            {
                                if (card._incompatible)
                                {
                                    DebugConsole.LogWarning(string.Format("Incompatible card: {0}", card._data));
                                }
                                else
                                {
                                    _cards[index++] = card;                            
                                }
                            }
                            
                            //Next frame
                            yield return new WaitForEndOfFrame();
                        }
                        
                        // Trims the unused tail. For example, five elements, one incompatible and
                        // one without a price, leave index 3, so _cards becomes length 3.
                        System.Array.Resize(ref this._cards, index);
                    }
                    else
                    {
                        result(-1);
                    }
                }
            }
        }
    }
    
    /// <summary>
    /// Fills a bazar card from its xml node.
    /// </summary>
    /// <returns><c>true</c>, if all the required attributes were found.</returns>
    /// <param name="node">Node.</param>
    /// <param name="card">Card.</param>
    private bool ParseCard(XElement node, BazarCard card)
    {
        //Data
        XAttribute _xdata = node.Attribute("data");
        // data, price, new, legend, file and incompatible are required. Any missing one returns
        // false with at most _discount written.
        if (_xdata == null) return false;
        
        //Price
        XAttribute _xprice = node.Attribute("price");
        if (_xprice == null) return false;
        
        //New Card
        XAttribute _xnew = node.Attribute("new");
        if (_xnew == null) return false;
        
        //Leggendario Card
        XAttribute _xleggendario = node.Attribute("legend");
        if (_xleggendario == null) return false;
        
        //File
        XAttribute _xfile = node.Attribute("file");
        if (_xfile == null) return false;
        
        //Discount
        card._discount = 0;
        XAttribute _xdiscount = node.Attribute("discount");
        // Optional. A missing or empty value means no discount, but a non-numeric one makes
        // int.Parse throw.
        if (_xdiscount != null && !string.IsNullOrEmpty(_xdiscount.Value))
        {
            card._discount = int.Parse(_xdiscount.Value);                                
        }
        
        //Incompatible
        XAttribute _xincompatible = node.Attribute("incompatible");
        if(_xincompatible ==null) return false;
        
        // Conversion starts only after every required attribute is known to exist. bool.Parse
        // accepts true or false in any letter case and throws on other text such as 1 or 0.
        card._data = _xdata.Value;
        card._price = int.Parse(_xprice.Value);
        card._leggendario = bool.Parse(_xleggendario.Value);
        card._new = bool.Parse(_xnew.Value);
        card._file = _xfile.Value;
        card._incompatible = bool.Parse(_xincompatible.Value);
        
        //Calc discount
        if (card._discount != 0)
        {
            // Subtracts the truncated percentage. Price 250 at 30 percent gives 250 - 75 = 175.
            // Price 99 at 10 percent gives 99 - (int)9.9 = 99 - 9 = 90, so the reduction rounds
            // down and the final price rounds up.
            card._price = card._price - (int)((float)card._price * ((float)card._discount / 100f));
        }
        
        return true;
    }
    
    /// <summary>
    /// Handles the error creation cards_ ok.
    /// </summary>
    private void HandleErrorCreationCards_OK ()
    {        
        // When the offer list cannot be loaded, the only way on is back to the FakeMainMenu scene.
        Destroy(_messageBox);
        SceneManager.LoadScene("FakeMainMenu");
    }
    
    /// <summary>
    /// Creates from deck.
    /// </summary>
    /// <returns>The from deck.</returns>
    private IEnumerator __createFromDeck()
    {
        //Wait for results
        yield return new WaitForSeconds(1f);       
                        
        //Retrive cards from deck
        WWWForm form = new WWWForm();
        // Waits one second, then requests the offer list, sending only the game version. A request
        // error, an error or -1 from __parse, or a null _cards all end in a message box whose OK
        // leaves the scene.
        form.AddField("version", ANIMAL_GameVersion.Version.ToString());        
        WWW www = new WWW(ANIMAL_Urls.kBazarGetCards, form);        
        yield return www;
        if (!string.IsNullOrEmpty(www.error))
        {
            Debug.LogError(www.error);
            ShowMessageBox(39, 100, HandleErrorCreationCards_OK);
            yield break;
        }
        
        // The raw reply is logged in full before parsing.
        Debug.Log(www.text);        
        int count = 0;
        
        // Stays 0 unless __parse reports through the callback. __parse is yielded as a nested
        // coroutine below, so this method waits until every per-card frame has passed.
        int error = 0;

        //Parse the cards
        yield return __parse(www.text, (int result) => 
        {
            error = result;
        });
        
        // A reply with no cards element reports nothing through the callback. This null test is
        // what turns that case into a failure when _cards has never been filled.
        if (error < 0 || _cards == null) 
        {
            ShowMessageBox(39, 100, HandleErrorCreationCards_OK);
            yield break;
        }
        
        // From here on, count is the number of kept offers, not the number of card elements in the
        // reply.
        count = _cards.Length;
        
        // The loading bar gets one step per offer, so it fills whether an offer is listed or
        // skipped.
        if (_loadingClosed)
            _loadingClosed.GetComponent<ANIMAL_GameLoading>().SetMaxSteps(count);
        
        #region Add Cards
        for (int i = 0; i < count; ++i)
        {
            ANIMAL_CardProperties properties = new ANIMAL_CardProperties();
            properties.InitFromString(_cards[i]._data);
            
            ANIMAL_CardProperties.AAcard_Grender gender = properties.Grender;
            // Special and black cards are exempt. During a mission of one of the three filter-card
            // types, every other card is listed only if its Type equals one of the mission's two
            // filter types.
            if (gender != ANIMAL_CardProperties.AAcard_Grender.kSpecial && gender != ANIMAL_CardProperties.AAcard_Grender.kBlack)
            {
                if (ANIMAL_DungeonMenu.CurrentMission != null)
                {
                    if (ANIMAL_DungeonMenu.CurrentMission._type == DungeonMissionType.kEasyFilterCard ||
                        ANIMAL_DungeonMenu.CurrentMission._type == DungeonMissionType.kNormalFilterCard || 
                        ANIMAL_DungeonMenu.CurrentMission._type == DungeonMissionType.kHardFilterCard)
                    {
                        if (ANIMAL_DungeonMenu.CurrentMission._filterCardType1 != (int)properties.Type &&
                            ANIMAL_DungeonMenu.CurrentMission._filterCardType2 != (int)properties.Type)
                        {
                            if (_loadingClosed)
                                _loadingClosed.GetComponent<ANIMAL_GameLoading>().NextSteps();
                            // A skipped card still advances the loading bar but does not wait a
                            // frame.
                            continue;
                        }                            
                    }
                }
            }
            
            ItemDef item = new ItemDef();
            // _index keeps the offer's position in _cards. Once cards are skipped it no longer
            // matches the item's position in _allItems, which is what _currentItems refers to.
            item._index = i;
            item._properties = properties;
            item._name = properties._name;
            item._bazarInfo = _cards[i];        
            _allItems.Add(item);
            
            if (_loadingClosed)
                _loadingClosed.GetComponent<ANIMAL_GameLoading>().NextSteps();
            
            //Next frame
            yield return new WaitForEndOfFrame();
        }
        #endregion
        
        // Starts on the New filter and falls back to the Comuni filter when nothing is new. Both
        // return without listing if a message box, purchase window or tutorial is already open at
        // this point.
        if (count !=0)
        {
            ///Visualizzo i piu recenti
            FilterByNew();
            
            if (_currentItems.Count == 0)
            {
                FilterByComuni();
            }
        }
        
        // Hides the loading overlay only after the first filter has built the visible rows.
        _loadingClosed.GetComponent<ANIMAL_GameLoading>().Hide();
        
        // Frees assets that the parsing and card creation above no longer reference.
        Resources.UnloadUnusedAssets();        
    }
    
    /// <summary>
    /// Raises the scroll event.
    /// </summary>
    /// <param name="scrollableArea">Scrollable area.</param>
    private void OnScroll(tk2dUIScrollableArea scrollableArea)
    {
        // Every scroll event works out again which rows are visible, reusing the existing pool
        // without a refill.
        UpdateListGraphics();
    }
    #endregion
    
    /// <summary>
    /// Buys the card.
    /// </summary>
    /// <returns>The card.</returns>
    /// <param name="o">O.</param>
    private IEnumerator __buy(BazarCard info, GameObject o)
    {
        // Posts a purchase for one offer, shows the outcome in a message box and stays alive until
        // the player closes it. Coins are removed from _userMoney only when the reply parses as
        // XML; the reply's content is not inspected.
        yield return new WaitForEndOfFrame();
        WWWForm form = new WWWForm();
        form.AddField("version", ANIMAL_GameVersion.Version.ToString());
        if (ANIMAL_GameData.Instance != null)
        {
            // A negative player id, or no game data at all, sends a fixed user id instead.
            if (ANIMAL_GameData.Instance.Player.GetID() >= 0)
            {
                form.AddField("user_id", ANIMAL_GameData.Instance.Player.GetID().ToString());
            }
            else
            {
                form.AddField("user_id", "77940");
            }
        }
        else
        {
            form.AddField("user_id", "77940");
        }
        
        char[] splitters = { '@' };
        // The record is '@'-separated. RemoveEmptyEntries drops empty fields, so later field
        // positions count only non-empty ones.
        string[] cards = info._data.Split(splitters, System.StringSplitOptions.RemoveEmptyEntries);
        
        // An empty record shows the failure text and ends without any request. The OK delegate
        // nulls _messageBox, which ends the wait loop.
        if (cards.Length == 0)
        {
            ShowMessageBox(string.Empty, Util_Texts.getText(30321), 100, delegate {
                
                Destroy(_messageBox);
                _messageBox = null;
                Enabled = true;
            });
            
            // Every close delegate in this method sets _messageBox to null, so polling it once a
            // frame keeps the coroutine running until the player answers.
            while (_messageBox != null)
            {
                yield return new WaitForEndOfFrame();
            }
            yield break;            
        }
        
        // Field 0 goes out as id_card and field 8 as exp.
        form.AddField("id_card", cards[0]);
        form.AddField("exp", cards[8]);
        
        WWW www = new WWW(ANIMAL_Urls.kBazarBuyCards, form);
        yield return www;
        // A transport error uses the same failure text and the same wait for the player as the
        // empty-record case.
        if (!string.IsNullOrEmpty(www.error))
        {
            Debug.LogError(www.error);
            ShowMessageBox(string.Empty, Util_Texts.getText(30321), 100, delegate {
                
                Destroy(_messageBox);
                _messageBox = null;
                Enabled = true;
            });
            
            while (_messageBox != null)
            {
                yield return new WaitForEndOfFrame();
            }
            yield break;
        }
        
        Debug.Log(www.text);
        
        bool error = false;
        // Parsing here only checks that the reply is well-formed XML; the document is then
        // discarded.
        try
        {
            XDocument doc = XDocument.Parse(www.text);
        }
        catch (System.Exception e)
        {
            error = true;
            Debug.Log(e.Message);
            // A malformed reply shows its own text id, and no coins are removed.
            ShowMessageBox(string.Empty, Util_Texts.getText(30328), 100, delegate {
                
                Destroy(_messageBox);
                _messageBox = null;
                Enabled = true;
            });            
        }        
        if (!error)
        {
            // Remove is yielded as a nested routine, so it finishes before the success box
            // appears. The position passed is the clicked object's position offset by (3, -2.65,
            // 0).
            yield return _userMoney.Remove(info._price, true, o.transform.position + new Vector3(3f, -2.65f, 0f));
            ShowMessageBox(string.Empty, Util_Texts.getText(30322), 100, delegate {
                
                Destroy(_messageBox);
                _messageBox = null;
                Enabled = true;
            });                
        }
        
        // Both the malformed-reply and success paths come here and wait for the box to be closed.
        while (_messageBox != null)
        {
            yield return new WaitForEndOfFrame();
        }        
    }
    
    /// <summary>
    /// Buies the ncards.
    /// </summary>
    /// <returns>The ncards.</returns>
    /// <param name="info">Info.</param>
    /// <param name="o">O.</param>
    private IEnumerator __buyNcards(BazarCard info, GameObject o, ANIMAL_CardProperties properties)
    {        
        // For packs, the Attack value is reused as the number of cards to release. Coins are
        // removed here, with no server request in this method, before the ANIMAL_BazarBuyCards
        // window is created.
        int count = properties.Attack;
        string type = properties._customParameter;
        
        yield return _userMoney.Remove(info._price, true, o.transform.position + new Vector3(3f, -2.65f, 0f));        
        GameObject g = (GameObject)Instantiate(_prefabsBuyCards);
        
        // The pack properties and count are assigned before the window is activated.
        g.GetComponent<ANIMAL_BazarBuyCards>()._cardsToRelease = properties;
        g.GetComponent<ANIMAL_BazarBuyCards>()._count = count;        
        g.SetActive(true);
        yield return new WaitForEndOfFrame();
    }
    
    /// <summary>
    /// Buies the card.
    /// </summary>
    /// <param name="o">O.</param>
    /// <param name="info">Info.</param>
    private void BuyCard(GameObject o, BazarCard info)
    {
        // Ignored while the purchase window is open. The offer is stored in _currentCardToBuy
        // because the confirm delegate runs later, after the player answers.
        if (_IAP != null) 
            return;
        
        this._currentCardToBuy = info;
        ShowMessageQuestion(string.Empty, Util_Texts.getText(30320), 100, delegate {
            
            // On confirm, the record is parsed again to tell packs from single cards. Packs go to
            // __buyNcards and everything else to __buy, which asks the server.
            Destroy(_messageBox);
            
            ANIMAL_CardProperties properties = new ANIMAL_CardProperties();
            properties.InitFromString(_currentCardToBuy._data);
            if (properties._grender == ANIMAL_CardProperties.AAcard_Grender.kBustine)
            {
                StartCoroutine(__buyNcards(_currentCardToBuy, o, properties));
            }
            else
            {
                StartCoroutine(__buy(_currentCardToBuy, o));
            }            
            
        }, delegate {     
            
            // On cancel, the pending offer is forgotten and input comes back; the buy button set
            // Enabled false before this question opened.
            _currentCardToBuy = null;
            Enabled = true;
            Destroy(_messageBox);
        });
    }
    
    #region From Base
    
    /// <summary>
    /// Customizes the list object.
    /// </summary>
    /// <param name="contentRoot">Content root.</param>
    /// <param name="itemId">Item identifier.</param>
    private void CustomizeListObject(Transform contentRoot, int itemId)
    {
        // Places a pooled row at itemId * itemStride on x. For example, item 3 with a stride of
        // 2.5 sits at 7.5, which matches a content length of Count * stride. Indices past the end
        // of _currentItems only move the row.
        contentRoot.localPosition = new Vector3(itemId * itemStride, 0, 0);
        
        if (itemId < _currentItems.Count)
        {
            // itemId is a position in the filtered list. _currentItems maps it to the index of the
            // item in _allItems.
            int index = _currentItems[itemId];
            
            // A new card object is instantiated for the item every time its row is filled.
            // UpdateListGraphics releases cards of items outside the visible range.
            _allItems[index].CreateCard(
                _deckManagement, false,
                _prefabBlackCard,
                _prefabAnimalCard,
                _prefabSpecialCard,
                _prefabBustineCard
            );            
            _allItems[index]._card.SetActive(true);
            _allItems[index]._card.GetComponent<ANIMAL_CardEntity>().RestoreAnimal();            
            // Scale 0.35 replaces the 0.48 set by CreateCard. The card is parented to the row's
            // parent rather than the row and placed at a fixed offset from the row.
            _allItems[index]._card.transform.localScale = 
                new Vector3(0.35f, 0.35f, 1f);
            
            _allItems[index]._card.transform.parent = contentRoot.parent;
            _allItems[index]._card.transform.position = contentRoot.position + new Vector3(1.26f, -1.38f, 0f);
            
            // Badge sprites exist only for 10 through 90 in steps of ten. Any other non-zero
            // discount activates the Discount object but keeps whatever sprite it already shows.
            if (_allItems[index]._bazarInfo._discount !=0)
            {
                contentRoot.FindChild("BazarInfo").FindChild("Discount").gameObject.SetActive(true);
                switch (_allItems[index]._bazarInfo._discount)
                {
                    case 10 : 
                    {
                        contentRoot.FindChild("BazarInfo").FindChild("Discount").GetComponent<tk2dSprite>().SetSprite("Ico_Discount10");
                        break;
                    }
                    case 20 : 
                    {
                        contentRoot.FindChild("BazarInfo").FindChild("Discount").GetComponent<tk2dSprite>().SetSprite("Ico_Discount20");
                        break;
                    }
                    case 30 : 
                    {
                        contentRoot.FindChild("BazarInfo").FindChild("Discount").GetComponent<tk2dSprite>().SetSprite("Ico_Discount30");
                        break;
                    }
                    case 40 : 
                    {
                        contentRoot.FindChild("BazarInfo").FindChild("Discount").GetComponent<tk2dSprite>().SetSprite("Ico_Discount40");
                        break;
                    }
                    case 50 : 
                    {
                        contentRoot.FindChild("BazarInfo").FindChild("Discount").GetComponent<tk2dSprite>().SetSprite("Ico_Discount50");
                        break;
                    }
                    case 60 : 
                    {
                        contentRoot.FindChild("BazarInfo").FindChild("Discount").GetComponent<tk2dSprite>().SetSprite("Ico_Discount60");
                        break;
                    }
                    case 70 : 
                    {
                        contentRoot.FindChild("BazarInfo").FindChild("Discount").GetComponent<tk2dSprite>().SetSprite("Ico_Discount70");
                        break;
                    }
                    case 80 : 
                    {
                        contentRoot.FindChild("BazarInfo").FindChild("Discount").GetComponent<tk2dSprite>().SetSprite("Ico_Discount80");
                        break;
                    }
                    case 90 : 
                    {
                        contentRoot.FindChild("BazarInfo").FindChild("Discount").GetComponent<tk2dSprite>().SetSprite("Ico_Discount90");
                        break;
                    }
                }
            }            
            
            if (_allItems[index]._bazarInfo._new)
            {
                contentRoot.FindChild("BazarInfo").FindChild("New").GetComponent<Renderer>().enabled = true;                
            }
            
            // Shows the price after the discount computed in ParseCard.
            contentRoot.FindChild("BazarInfo").FindChild("SkinPrice").FindChild("Text").GetComponent<tk2dTextMesh>().text = 
                _allItems[index]._bazarInfo._price.ToString();

            PriceOnScene st;
            st = new PriceOnScene();
            
            st._card = _allItems[index]._card;
            st._info = _allItems[index]._bazarInfo;
            // The same label is kept in the entry so Update can recolour it against the coin
            // balance every frame.
            st._text = contentRoot.FindChild("BazarInfo").FindChild("SkinPrice").FindChild("Text").GetComponent<tk2dTextMesh>();
            
            _prizeOnScene.Add(st);
            
            // _itemButtons is cleared at the start of each UpdateListGraphics and refilled by the
            // rows filled there. The Enabled property uses it to switch buy button colliders.
            _itemButtons.Add(contentRoot.FindChild("BazarInfo").FindChild("ButtonBuy").GetComponent<tk2dUIItem>());            
            // The click handlers read the item back from this component when clicked, so they act
            // on whatever item the row holds at that moment.
            contentRoot.GetComponent<ANIMAL_BazarDeckItemTemplate>()._properties = _allItems[index];                        
            
            // Info button. It is ignored while a message box exists; otherwise it disables input
            // and shows a centred description built from the item's properties.
            contentRoot.FindChild("BazarInfo").FindChild("ButtonInfo").GetComponent<tk2dUIItem>().OnClickUIItem += delegate(tk2dUIItem obj) {
                
                if (_messageBox)
                    return;
                
                ANIMAL_BazarDeckItemTemplate template = obj.GetComponentInParent<ANIMAL_BazarDeckItemTemplate>();
                ANIMAL_CardProperties properties = template._properties._properties;
                ANIMAL_CardProperties.AAcard_Grender gender = properties.Grender;
                switch (gender)
                {
                    case ANIMAL_CardProperties.AAcard_Grender.kBustine:
                    {                        
                        Enabled = false;
                        // For packs, _feeding_count_bread serves as the text id of the
                        // description.
                        string txt = (Util_Texts.getText(properties._feeding_count_bread));                        
                        ANIMAL_FormMessageBox f = ShowMessageBox(string.Empty, txt, 100);
                        f._text.formatting = false;
                        f._text.anchor = TextAnchor.MiddleCenter;                        
                        f._text.transform.localPosition = new Vector3(0, 0.64f, 0f);
                        f._text.Commit();
                        break;
                    }
                    
                    case ANIMAL_CardProperties.AAcard_Grender.kFemale :
                    case ANIMAL_CardProperties.AAcard_Grender.kMale:
                    {                        
                        string lifeTime = string.Empty;
                        // Picks the lifetime text id from the animal type. Any other type leaves
                        // the lifetime line empty.
                        switch (properties.Type)
                        {
                            case ANIMAL_CardProperties.AAcard_Type.kLand:
                            {                                
                                lifeTime = Util_Texts.getText(30203);                                
                                break;
                            }
                            case ANIMAL_CardProperties.AAcard_Type.kAmphibia:
                            {                                
                                lifeTime = Util_Texts.getText(30206);                                
                                break;
                            }
                            
                            case ANIMAL_CardProperties.AAcard_Type.kWater:
                            {                                
                                lifeTime = Util_Texts.getText(30205);                                
                                break;
                            }
                            
                            case ANIMAL_CardProperties.AAcard_Type.kFlying:
                            {                                
                                lifeTime = Util_Texts.getText(30204);                                
                                break;
                            }
                            
                            case ANIMAL_CardProperties.AAcard_Type.kInsects:
                            {                                
                                lifeTime = Util_Texts.getText(30208);                                
                                break;
                            }
                            
                            case ANIMAL_CardProperties.AAcard_Type.kPrehistoric:
                            {                                
                                lifeTime = Util_Texts.getText(30207);                                
                                break;
                            }                            
                        }
                        
                        Enabled = false;
                        
                        // _name holds a text id as a string, and int.Parse throws if it is not
                        // numeric.
                        string aname = Util_Texts.getText(int.Parse(properties._name));
                        string power = Util_Texts.getText(2203);
                        string defense = Util_Texts.getText(2204);
                        string attack = Util_Texts.getText(2202);
                        string defenseText = Util_Texts.getText(2201);
                        string attackText = Util_Texts.getText(2200);
                        // Scales a stat by the adult level cap divided by 99. With a cap of 50 and
                        // a max defence of 80, 50 / 99 * 80 = 40.4, truncated to 40.
                        int defenseLevel = (int)((float)ANIMAL_GameProperties.Instance._MAX_LEVEL_FOR_ADULT / 99f * (float)properties._maxDefence);
                        int attackLevel = (int)((float)ANIMAL_GameProperties.Instance._MAX_LEVEL_FOR_ADULT / 99f * (float)properties._maxAttack);
                        // The level is the truncated mean of the two scaled values: 40 and 25 give
                        // 32.
                        int level = (int)((defenseLevel + attackLevel) / 2f);

                        int defenseValue = (int)properties._maxDefence;
                        int attackValue = (int)properties._maxAttack;
                        // Integer mean of the raw values: 80 and 51 give 65.
                        int totalValue = (defenseValue + attackValue) / 2;
                        // {15} puts the lifetime text beside the name. The next two lines list the
                        // scaled levels and the raw values, each ending with the combined figure
                        // in red.
                        string text = string.Format("{0} (<i>{15}</i>)\n\n{1} <color=grey>{2}</color>: {3}, <color=grey>{4}</color>: {5}, <color=grey>{6}</color>: <color=red>{7}</color>\n{8} <color=grey>{9}</color>: {10}, <color=grey>{11}</color>: {12}, <color=grey>{13}</color>: <color=red>{14}</color>",
                            aname,
                            power, defenseText, defenseLevel, attackText, attackLevel, attack, level,
                            defense, defenseText, defenseValue, attackText, attackValue, attack, totalValue,
                            lifeTime);
                        ANIMAL_FormMessageBox f = ShowMessageBox(string.Empty, text, 100);
                        // Formatting is switched off and the text is centred and raised after
                        // creation; Commit applies these changes to the mesh.
                        f._text.formatting = false;
                        f._text.anchor = TextAnchor.MiddleCenter;                        
                        f._text.transform.localPosition = new Vector3(0, 0.64f, 0f);
                        f._text.Commit();
                        
                        break;
                    }
                }                
            };
            
            // Buy button. It is ignored while a message box exists. With enough coins the confirm
            // question opens. Otherwise the no-crystal box offers the purchase window on OK, or
            // just closes and restores input.
            contentRoot.FindChild("BazarInfo").FindChild("ButtonBuy").GetComponent<tk2dUIItem>().OnClickUIItem += delegate(tk2dUIItem obj) {
                
                if (_messageBox)
                    return;
                
                ANIMAL_BazarDeckItemTemplate template = obj.GetComponentInParent<ANIMAL_BazarDeckItemTemplate>();   
                BazarCard info = template._properties._bazarInfo;
                
                if (_userMoney.WeCanBuyIt(info._price))
                {
                    Enabled = false;
                    // Passes the button's parent object, whose position sets where the coin
                    // removal is shown.
                    BuyCard(obj.gameObject.transform.parent.gameObject, info);
                    Debug.Log (string.Format("Pressed {0}", obj));
                }
                else
                {
                    Enabled = false;
                    ShowMessageBoxNoCrystal(string.Empty, Util_Texts.getText(30323), 100, delegate {
                        
                        Destroy(_messageBox);
                        _messageBox = null;
                        // _messageBox is cleared before OpenIAP, which keeps input off until
                        // CloseIAP turns it back on.
                        OpenIAP();
                    }, delegate {
                        
                        Destroy(_messageBox);
                        _messageBox = null;
                        Enabled = true;
                    });
                }                        
            };
        }
        
        // Runs after each row fill and frees assets no longer referenced.
        Resources.UnloadUnusedAssets ();        
    }
    #endregion
    
    /// <summary>
    /// Updates the list graphics.
    /// </summary>
    private void UpdateListGraphics(bool refill = false)
    {
        // Shows only the rows that overlap the visible window, using a fixed pool. With refill,
        // the pool is destroyed and rebuilt and scrolling goes back to 0. Otherwise the scroll
        // position sets the item range from newIndex up to newLast. Rows outside that range go
        // back to the unused pool, and missing rows are filled through CustomizeListObject.
        _itemButtons.Clear();
        
        /// region Creation        
        /// Recreate the item
        if (refill)        
        {
            //Clear All previous items
            for (int index = _contents.transform.childCount - 1; index >= 0; index--)
            {
                // Walking backwards keeps the remaining child indices valid while deleting. Only
                // objects carrying the row template component are destroyed; other children stay.
                Transform child = _contents.transform.GetChild (index);
                if (child.GetComponent<ANIMAL_BazarDeckItemTemplate> () != null) 
                {
                    Destroy (child.gameObject);
                }   
            }
            
            // Both pool lists are emptied because their rows were just destroyed. Setting
            // firstCachedItem to -1 means nothing is cached, which forces a full fill further
            // down.
            unusedContentItems.Clear ();
            cachedContentItems.Clear ();
            firstCachedItem = -1;
            
            // One extra row covers partly visible items. A visible length of 10 with a stride of 3
            // gives ceil(3.33) + 1 = 5 rows.
            maxVisibleItems = Mathf.CeilToInt(_scrollableArea.VisibleAreaLength / itemStride) + 1;
            _scrollableArea.SetScrollPercentWithoutEvent(0);
            
            // NOTE - good for fixed size lists only, as contentLength is assumed to be constant here
            
            float contentPositionOffset = 0;
            
            for (int i = 0; i < maxVisibleItems; ++i)
            {
                tk2dUILayout itemClone = Instantiate(_prefabItem);
                itemClone.transform.parent = _scrollableArea.contentContainer.transform;
                itemClone.transform.localPosition = new Vector3(contentPositionOffset, 0, 0);
                
                DoSetActive(itemClone.transform, false);
                unusedContentItems.Add(itemClone.transform);
                
                contentPositionOffset += itemStride;
            }
        }
        ///endregion
        
        /// Calculate the range of items
        float newContentLength = _currentItems.Count * itemStride;
        // Turns the normalised scroll value into a distance. A value of 0.5 with content 30 and
        // view 10 gives an offset of 10, and with a stride of 3 the first index is floor(3.33) =
        // 3.
        float currentScrollOffset = _scrollableArea.Value * (_scrollableArea.ContentLength - _scrollableArea.VisibleAreaLength);
        int newIndex = Mathf.FloorToInt(currentScrollOffset / itemStride);
        
        // The content length is rewritten only when the item count changed, so scrolling alone
        // keeps the current length.
        if (Mathf.Approximately(newContentLength, _scrollableArea.ContentLength) == false)
        {
            // When every item fits in the view, all cached rows return to the pool and the list
            // starts again at item 0.
            if (newContentLength < _scrollableArea.VisibleAreaLength)
            {
                _scrollableArea.Value = 0;
                // deactivate everything	
                for (int i = 0; i < cachedContentItems.Count; ++i)
                {
                    DoSetActive(cachedContentItems[i], false);
                    unusedContentItems.Add(cachedContentItems[i]);
                }
                cachedContentItems.Clear();
                firstCachedItem = -1;
                newIndex = 0;
            }            
            
            _scrollableArea.ContentLength = newContentLength;
            // Recomputes the normalised value so the absolute offset is kept. An offset of 10 over
            // new content 40 and view 10 gives 10 / 30, about 0.33.
            if (_scrollableArea.ContentLength > 0.0f) // avoid divide by zero
            {
                // set our value so that scroll position is unmodified
                _scrollableArea.Value = currentScrollOffset / (_scrollableArea.ContentLength - _scrollableArea.VisibleAreaLength);
            }
        }
        
        // Exclusive end of the range, clamped to the item count. A newIndex of 3, 5 rows and 6
        // items gives 6.
        int newLast = Mathf.Min(newIndex + maxVisibleItems, _currentItems.Count);
        
        // Keep deactivating things at the front of the cached list
        while(firstCachedItem >= 0 && firstCachedItem < newIndex)
        {
            // Rows that have scrolled past the front go back to the pool one by one, and
            // firstCachedItem advances with each. If the cache empties, it resets to -1 so the
            // fill below starts fresh.
            firstCachedItem++;
            DoSetActive(cachedContentItems[0], false);
            unusedContentItems.Add(cachedContentItems[0]);
            cachedContentItems.RemoveAt(0);
            
            if (cachedContentItems.Count == 0)
            {
                firstCachedItem = -1;
            }
        }
        
        // And at the back of the list
        while(firstCachedItem >= 0 && firstCachedItem + cachedContentItems.Count > newLast)
        {
            // Rows beyond newLast are removed from the end of the cache in the same way.
            DoSetActive(cachedContentItems[cachedContentItems.Count - 1], false);
            unusedContentItems.Add(cachedContentItems[cachedContentItems.Count - 1]);
            cachedContentItems.RemoveAt(cachedContentItems.Count - 1);
            
            if (cachedContentItems.Count == 0)
            {
                firstCachedItem = -1;
            }
        }
        
        
        // Nothing is cached after a first fill, a refill, or a jump past every cached row. In that
        // case rows are filled from newIndex, never more than the pool holds, because the range
        // never exceeds maxVisibleItems.
        if (firstCachedItem < 0)
        {
            firstCachedItem = newIndex;
            for (int i = firstCachedItem, last = Mathf.Min(firstCachedItem + maxVisibleItems, _currentItems.Count); i < last; ++i)
            {
                Transform item = unusedContentItems[0];
                cachedContentItems.Add(item);
                unusedContentItems.RemoveAt(0);
                
                CustomizeListObject(item, i);
                DoSetActive(item, true);
            }
        }
        else
        {
            /// Destroy card not visible anymore on the scrollable area
            /// This cards will be negative
            for (int i = 0; i < firstCachedItem; ++i)
            {
                // Items before the cached range lose their card. It is cleared, detached and
                // released, so only visible items keep card objects. Cards marked _dontDestroyIt
                // survive and are just reactivated.
                if (_allItems[_currentItems[i]]._card != null)
                {
                    _allItems[_currentItems[i]]._card.GetComponent<ANIMAL_CardEntity>().SetAnimal(null, false);
                    _allItems[_currentItems[i]]._card.transform.parent = null;
                    _allItems[_currentItems[i]].ReleaseCard();
                }
            }
            
            /// Ones that are the right
            for (int i = newLast; i < _currentItems.Count; ++i)
            {
                // The same release applies to items from newLast to the end of the filtered list.
                if (_allItems[_currentItems[i]]._card != null)
                {
                    _allItems[_currentItems[i]]._card.GetComponent<ANIMAL_CardEntity>().SetAnimal(null, false);
                    _allItems[_currentItems[i]]._card.transform.parent = null;
                    _allItems[_currentItems[i]].ReleaseCard();
                }
            }
            
            // Scrolling towards the start prepends rows one at a time. Each new row takes the
            // index reached after the decrement.
            while (firstCachedItem > newIndex)
            {
                firstCachedItem--;
                Transform item = unusedContentItems[0];
                unusedContentItems.RemoveAt(0);
                cachedContentItems.Insert(0, item);
                
                CustomizeListObject(item, firstCachedItem);
                DoSetActive(item, true);
            }
            
            // Scrolling towards the end appends rows. The index is computed before the row joins
            // the cache, so it equals that row's position in the range.
            while(firstCachedItem + cachedContentItems.Count < newLast)
            {
                Transform item = unusedContentItems[0];                
                unusedContentItems.RemoveAt(0);
                CustomizeListObject(item, firstCachedItem + cachedContentItems.Count);
                cachedContentItems.Add(item);
                
                DoSetActive(item, true);
            }
        }
    }
    
    /// <summary>
    /// Reset this instance.
    /// </summary>
    void Reset()
    {
        // Moves every existing card out of view to (9999, 9999), hides it, clears its animal and
        // detaches it before a filter rebuilds the list; the filter loops release cards
        // afterwards. The scroll position is then reset without firing OnScroll.
        foreach (ItemDef Item in _allItems)
        {
            if (Item._card != null)
            {
                Item._card.transform.position = 
                    new Vector3(9999f, 9999f, Item._card.transform.position.z);
                Item._card.gameObject.SetActive(false);
                Item._card.GetComponent<ANIMAL_CardEntity>().SetAnimal(null, false);
                Item._card.transform.parent = null;
            }
        }
        
        /// Azzero il deck management
        _scrollableArea.SetScrollPercentWithoutEvent(0);
    }
    #region Filters
    /// <summary>
    /// Filters the by pi u forti.
    /// </summary>
    void FilterByPiuForti()
    {
        // Guard shared by the filter methods: nothing happens while a message box, the purchase
        // window or a tutorial is open.
        if (_messageBox != null)
            return;
        
        if (_IAP != null)
            return;

        if (_tutorial != null) 
            return;
            
        // Choosing the active filter again does nothing. The Force variants skip this check and
        // leave _filter unchanged, so they always rebuild the list.
        if (_filter != (int)Filter.kByForti)
            _filter = (int)Filter.kByForti;
        else
            return;
        
        DebugConsole.LogWarning("FilterByPiuForti pressed");
        Reset();
        
        _currentItems = new List<int> ();
        for (int i = 0; i < _allItems.Count; ++i)
        {        
            // Keeps only animal cards: special, black and pack (kBustine) cards are left out.
            if (_allItems[i]._properties == null) continue;
            
            if (_allItems[i]._properties.Grender == ANIMAL_CardProperties.AAcard_Grender.kSpecial)
                continue;
            
            if (_allItems[i]._properties.Grender == ANIMAL_CardProperties.AAcard_Grender.kBlack)
                continue;
            
            if (_allItems[i]._properties.Grender == ANIMAL_CardProperties.AAcard_Grender.kBustine)
                continue;           

            // Only the cards of listed items are released here. Excluded items keep their card
            // object, which Reset has already hidden.
            _currentItems.Add(i);
            if (_allItems[i]._card != null)
            {
                _allItems[i].ReleaseCard();
            }
        }
        
        // Sorts by Power, highest first, so powers 30, 50 and 40 become 50, 40, 30. The kBlack
        // test returns 0 for black items, which the loop above has already left out.
        _currentItems.Sort(delegate (int x, int y){
            if (_allItems[(int)x]._properties._grender == ANIMAL_CardProperties.AAcard_Grender.kBlack)
                return 0;
            
            if (_allItems[(int)x]._properties.Power == _allItems[(int)y]._properties.Power)
                return 0;
            if (_allItems[(int)x]._properties.Power < _allItems[(int)y]._properties.Power)
                return 1;
            
            return -1;
        });
        
        // Refill rebuilds the row pool and scrolls to the start for the new list.
        UpdateListGraphics(true);
    }

    /// <summary>
    /// Filters the by new.
    /// </summary>
    void FilterByNew()
    {
        // Lists every item whose offer is flagged new, of any card kind, in server order.
        if (_messageBox != null)
            return;
        
        if (_IAP != null)
            return;

        if (_tutorial != null) 
            return;
        
        if (_filter != (int)Filter.kByNew)
            _filter = (int)Filter.kByNew;
        else
            return;
        
        DebugConsole.LogWarning("FilterByNew pressed");
        Reset();
        _currentItems.Clear();
        
        _currentItems = new List<int> ();
        for (int i = 0; i < _allItems.Count; ++i)
        {           

            if (_allItems[i]._bazarInfo._new)
                _currentItems.Add(i);
        }
        
        // Cards of listed items are released so CustomizeListObject creates them fresh; unlisted
        // items are only hidden by Reset.
        foreach(int i in _currentItems)
            if (_allItems[i]._card != null)
                _allItems[i].ReleaseCard();
        
        UpdateListGraphics(true);
    }

    /// <summary>
    /// Filters the by legend.
    /// </summary>
    void FilterByLegend()
    {
        // Lists legendary offers of any card kind, in server order.
        if (_messageBox != null)
            return;
        
        if (_IAP != null)
            return;
        
        if (_tutorial != null) 
            return;
        
        if (_filter != (int)Filter.kByLegend)
            _filter = (int)Filter.kByLegend;
        else
            return;
        
        DebugConsole.LogWarning("FilterByLegend pressed");
        Reset();
        _currentItems.Clear();
        
        _currentItems = new List<int> ();
        for (int i = 0; i < _allItems.Count; ++i)
        {           
            
            if (_allItems[i]._bazarInfo._leggendario)
                _currentItems.Add(i);            
        }
        
        foreach(int i in _currentItems)
            if (_allItems[i]._card != null)
                _allItems[i].ReleaseCard();
        
        UpdateListGraphics(true);
    }

    /// <summary>
    /// Filters the by comuni.
    /// </summary>
    void FilterByComuni()
    {
        // Lists animal cards (not special, black or pack) that are not legendary, in server order.
        // It is the opening list when nothing is new.
        if (_messageBox != null)
            return;
        
        if (_IAP != null)
            return;
        
        if (_tutorial != null) 
            return;
        
        if (_filter != (int)Filter.kByComuni)
            _filter = (int)Filter.kByComuni;
        else
            return;
        
        DebugConsole.LogWarning("FilterByComuni pressed");
        Reset();
        
        _currentItems.Clear();
        
        _currentItems = new List<int> ();
        for (int i = 0; i < _allItems.Count; ++i)
        {        
            if (_allItems[i]._properties == null) continue;            
            
            if (_allItems[i]._properties.Grender == ANIMAL_CardProperties.AAcard_Grender.kSpecial)
                continue;
            
            if (_allItems[i]._properties.Grender == ANIMAL_CardProperties.AAcard_Grender.kBlack)
                continue;
            
            if (_allItems[i]._properties.Grender == ANIMAL_CardProperties.AAcard_Grender.kBustine)
                continue;
            
            // Only offers whose legend attribute parsed as false are added.
            if (!_allItems[i]._bazarInfo._leggendario)
                _currentItems.Add(i);            
        }
        
        foreach(int i in _currentItems)
        {
            if (_allItems[i]._card != null)
            {
                _allItems[i].ReleaseCard();
            }
        }
        
        UpdateListGraphics(true);
    }

    /// <summary>
    /// Filters the by all.
    /// </summary>
    void FilterByAll()
    {
        // Lists every item in server order.
        if (_messageBox != null)
            return;
        
        if (_IAP != null)
            return;

        if (_tutorial != null) 
            return;
        
        if (_filter != (int)Filter.kAll)
            _filter = (int)Filter.kAll;
        else
            return;
        
        DebugConsole.LogWarning("FilterByAll pressed");
        Reset();
        _currentItems.Clear();
        
        _currentItems = new List<int> ();
        for (int i = 0; i < _allItems.Count; ++i)
        {
            _currentItems.Add(i);
        }
        
        foreach(int i in _currentItems)
        {
            if (_allItems[i]._card != null)
            {
                _allItems[i].ReleaseCard();
            }
        }
        
        UpdateListGraphics(true);
    }
    
    /// <summary>
    /// Filters the by all force.
    /// </summary>
    void FilterByAllForce()
    {
        // Same list as FilterByAll, but it neither checks nor changes _filter, so the highlighted
        // label in Update stays as it was.
        if (_messageBox != null)
            return;
        
        if (_IAP != null)
            return;

        if (_tutorial != null) 
            return;
        
        DebugConsole.LogWarning("FilterByAll pressed");
        Reset();
        
        _currentItems = new List<int> ();
        for (int i = 0; i < _allItems.Count; ++i)
        {
            _currentItems.Add(i);
        }
        
        foreach(int i in _currentItems)
        {
            // ReleaseCard checks for a missing card itself, so no test is needed here.
            _allItems[i].ReleaseCard();
        }
        
        UpdateListGraphics(true);
    }

    /// <summary>
    /// Filters the by exp.
    /// </summary>
    void FilterByExp()
    {
        // Same selection and Power order as FilterByPiuForti, but it records kByExp so that label
        // is highlighted.
        if (_messageBox != null)
            return;
        
        if (_IAP != null)
            return;
        
        if (_tutorial != null) 
            return;
        
        if (_filter != (int)Filter.kByExp)
            _filter = (int)Filter.kByExp;
        else
            return;
        
        DebugConsole.LogWarning("FilterByAll pressed");
        Reset();
        
        _currentItems = new List<int> ();
        for (int i = 0; i < _allItems.Count; ++i)
        {
            if (_allItems[i]._properties == null) continue;
            
            if (_allItems[i]._properties.Grender == ANIMAL_CardProperties.AAcard_Grender.kSpecial)
                continue;
            
            if (_allItems[i]._properties.Grender == ANIMAL_CardProperties.AAcard_Grender.kBlack)
                continue;
            
            if (_allItems[i]._properties.Grender == ANIMAL_CardProperties.AAcard_Grender.kBustine)
                continue;
            
            _currentItems.Add(i);
            
            if (_allItems[i]._card != null)
            {
                _allItems[i].ReleaseCard();
            }
        }
        
        _currentItems.Sort(delegate (int x, int y){
            if (_allItems[(int)x]._properties._grender == ANIMAL_CardProperties.AAcard_Grender.kBlack)
                return 0;
            
            if (_allItems[(int)x]._properties.Power == _allItems[(int)y]._properties.Power)
                return 0;
            if (_allItems[(int)x]._properties.Power < _allItems[(int)y]._properties.Power)
                return 1;
            
            return -1;
        });
        
        UpdateListGraphics(true);
    }

    /// <summary>
    /// Filters the by exp force.
    /// </summary>
    void FilterByExpForce()
    {
        // Same Power order as FilterByExp, but it leaves _filter unchanged and keeps pack cards in
        // the list.
        if (_messageBox != null)
            return;
        
        if (_IAP != null)
            return;

        if (_tutorial != null) 
            return;
        
        DebugConsole.LogWarning("FilterByAll pressed");
        Reset();
        
        // Empties the existing list in place instead of replacing it with a new one.
        _currentItems.Clear();
        for (int i = 0; i < _allItems.Count; ++i)
        {
            if (_allItems[i]._properties == null) continue;
            
            if (_allItems[i]._properties.Grender == ANIMAL_CardProperties.AAcard_Grender.kSpecial)
                continue;
            
            if (_allItems[i]._properties.Grender == ANIMAL_CardProperties.AAcard_Grender.kBlack)
                continue;
            
            _currentItems.Add(i);
            
            if (_allItems[i]._card != null)
            {
                _allItems[i].ReleaseCard();
            }
        }
        
        _currentItems.Sort(delegate (int x, int y){
            if (_allItems[(int)x]._properties._grender == ANIMAL_CardProperties.AAcard_Grender.kBlack)
                return 0;
            
            if (_allItems[(int)x]._properties.Power == _allItems[(int)y]._properties.Power)
                return 0;
            if (_allItems[(int)x]._properties.Power < _allItems[(int)y]._properties.Power)
                return 1;
            
            return -1;
        });
        
        UpdateListGraphics(true);
    }

    /// <summary>
    /// Filters the by pet.
    /// </summary>
    void FilterByPet()
    {
        // Lists only items whose Evolution is kPet, leaving out special and black cards.
        if (_messageBox != null)
            return;
        
        if (_IAP != null)
            return;

        if (_tutorial != null) 
            return;
        
        if (_filter != (int)Filter.kByPet)
            _filter = (int)Filter.kByPet;
        else
            return;
        
        Reset();
        
        _currentItems.Clear();
        for (int i = 0; i < _allItems.Count; ++i)
        {
            if (_allItems[i]._properties.Grender == ANIMAL_CardProperties.AAcard_Grender.kSpecial)
                continue;
            
            if (_allItems[i]._properties.Grender == ANIMAL_CardProperties.AAcard_Grender.kBlack)
                continue;
            
            // The card of every item that passes the gender checks is released, whether or not it
            // is listed.
            if (_allItems[i]._card != null)
            {
                _allItems[i].ReleaseCard();
            }
            
            if (_allItems[i]._properties == null) continue;
            
            ANIMAL_CardProperties.AAcard_Evolution t = _allItems[i]._properties.Evolution;
            switch (t)
            {
                case ANIMAL_CardProperties.AAcard_Evolution.kPet:
                {
                    _currentItems.Add(i);
                    break;
                }
                    
                default: break;
            }
        }
        
        DebugConsole.LogWarning("FilterByPet pressed");
        
        UpdateListGraphics(true);
    }

    /// <summary>
    /// Filters the by pet force.
    /// </summary>
    void FilterByPetForce()
    {
        // Same as FilterByPet without the same-filter check and without changing _filter.
        if (_messageBox != null)
            return;
        
        if (_IAP != null)
            return;

        if (_tutorial != null) 
            return;
        
        Reset();
        
        _currentItems.Clear();
        for (int i = 0; i < _allItems.Count; ++i)
        {
            if (_allItems[i]._properties.Grender == ANIMAL_CardProperties.AAcard_Grender.kSpecial)
                continue;
            
            if (_allItems[i]._properties.Grender == ANIMAL_CardProperties.AAcard_Grender.kBlack)
                continue;
            
            if (_allItems[i]._card != null)
            {
                _allItems[i].ReleaseCard();
            }
            
            if (_allItems[i]._properties == null) continue;
            
            ANIMAL_CardProperties.AAcard_Evolution t = _allItems[i]._properties.Evolution;
            switch (t)
            {
                case ANIMAL_CardProperties.AAcard_Evolution.kPet:
                {
                    _currentItems.Add(i);
                    break;
                }
                    
                default: break;
            }
        }
        
        DebugConsole.LogWarning("FilterByPet pressed");
        
        UpdateListGraphics(true);
    }

    /// <summary>
    /// Filters the by adult.
    /// </summary>
    void FilterByAdult()
    {
        // Lists only items whose Evolution is kAdult, leaving out special and black cards.
        if (_messageBox != null)
            return;
        
        if (_IAP != null)
            return;

        if (_tutorial != null) 
            return;
        
        if (_filter != (int)Filter.kByAdult)
            _filter = (int)Filter.kByAdult;
        else
            return;
        
        Reset();
        
        _currentItems.Clear();
        for (int i = 0; i < _allItems.Count; ++i)
        {
            if (_allItems[i]._properties.Grender == ANIMAL_CardProperties.AAcard_Grender.kSpecial)
                continue;
            
            if (_allItems[i]._properties.Grender == ANIMAL_CardProperties.AAcard_Grender.kBlack)
                continue;
            
            if (_allItems[i]._card != null)
            {
                _allItems[i].ReleaseCard();
            }
            
            if (_allItems[i]._properties == null) continue;
            
            ANIMAL_CardProperties.AAcard_Evolution t = _allItems[i]._properties.Evolution;
            switch (t)
            {
                case ANIMAL_CardProperties.AAcard_Evolution.kAdult :
                {
                    _currentItems.Add(i);
                    break;
                }
                    
                default: break;
            }
        }
        
        DebugConsole.LogWarning("FilterByAdult pressed");
        
        UpdateListGraphics(true);
    }

    /// <summary>
    /// Filters the by adult force.
    /// </summary>
    void FilterByAdultForce()
    {
        // Same as FilterByAdult without the same-filter check and without changing _filter.
        if (_messageBox != null)
            return;
        
        if (_IAP != null)
            return;

        if (_tutorial != null) 
            return;
        
        Reset();
        
        _currentItems.Clear();
        for (int i = 0; i < _allItems.Count; ++i)
        {
            if (_allItems[i]._properties.Grender == ANIMAL_CardProperties.AAcard_Grender.kSpecial)
                continue;
            
            if (_allItems[i]._properties.Grender == ANIMAL_CardProperties.AAcard_Grender.kBlack)
                continue;
            
            if (_allItems[i]._card != null)
            {
                _allItems[i].ReleaseCard();
            }
            
            if (_allItems[i]._properties == null) continue;
            
            ANIMAL_CardProperties.AAcard_Evolution t = _allItems[i]._properties.Evolution;
            switch (t)
            {
                case ANIMAL_CardProperties.AAcard_Evolution.kAdult :
                {
                    _currentItems.Add(i);
                    break;
                }
                    
                default: break;
            }
        }
        
        DebugConsole.LogWarning("FilterByAdult pressed");
        
        UpdateListGraphics(true);
    }

    /// <summary>
    /// Filters the by evoluted.
    /// </summary>
    void FilterByEvoluted()
    {
        // Lists only items whose Evolution is kEvolved, leaving out special and black cards.
        if (_messageBox != null)
            return;
        
        if (_IAP != null)
            return;
        
        if (_tutorial != null) 
            return;
        
        if (_filter != (int)Filter.kByEvoluted)
            _filter = (int)Filter.kByEvoluted;
        else
            return;
        
        Reset();
        
        _currentItems.Clear();
        for (int i = 0; i < _allItems.Count; ++i)
        {
            if (_allItems[i]._properties.Grender == ANIMAL_CardProperties.AAcard_Grender.kSpecial)
                continue;
            
            if (_allItems[i]._properties.Grender == ANIMAL_CardProperties.AAcard_Grender.kBlack)
                continue;
            
            if (_allItems[i]._card != null)
            {
                _allItems[i].ReleaseCard();
            }
            
            if (_allItems[i]._properties == null) continue;
            
            ANIMAL_CardProperties.AAcard_Evolution t = _allItems[i]._properties.Evolution;
            switch (t)
            {
                case ANIMAL_CardProperties.AAcard_Evolution.kEvolved :
                {
                    _currentItems.Add(i);
                    break;
                }
                    
                default: break;
            }
        }
        
        DebugConsole.LogWarning("FilterByEvoluted pressed");
        
        UpdateListGraphics(true);
    }

    /// <summary>
    /// Filters the by evoluted force.
    /// </summary>
    void FilterByEvolutedForce()
    {
        // Same as FilterByEvoluted without the same-filter check and without changing _filter.
        if (_messageBox != null)
            return;
        
        if (_IAP != null)
            return;

        if (_tutorial != null) 
            return;
        
        Reset();
        
        _currentItems.Clear();
        for (int i = 0; i < _allItems.Count; ++i)
        {
            if (_allItems[i]._properties.Grender == ANIMAL_CardProperties.AAcard_Grender.kSpecial)
                continue;
            
            if (_allItems[i]._properties.Grender == ANIMAL_CardProperties.AAcard_Grender.kBlack)
                continue;
            
            if (_allItems[i]._card != null)
            {
                _allItems[i].ReleaseCard();
            }
            
            if (_allItems[i]._properties == null) continue;
            
            ANIMAL_CardProperties.AAcard_Evolution t = _allItems[i]._properties.Evolution;
            switch (t)
            {
                case ANIMAL_CardProperties.AAcard_Evolution.kEvolved :
                {
                    _currentItems.Add(i);
                    break;
                }
                    
                default: break;
            }
        }
        
        DebugConsole.LogWarning("FilterByEvoluted pressed");
        
        UpdateListGraphics(true);
    }

    /// <summary>
    /// Shows the black cards.
    /// </summary>
    void ShowBlackCards()
    {
        // Lists black cards, in server order.
        if (_messageBox != null)
            return;
        
        if (_IAP != null)
            return;

        if (_tutorial != null) 
            return;
        
        
        if (_filter != (int)Filter.kByBlacks)
            _filter = (int)Filter.kByBlacks;
        else
            return;
        
        Reset();
        
        _currentItems.Clear();
        for (int i = 0; i < _allItems.Count; ++i)
        {
            if (_allItems[i]._card != null)
            {
                _allItems[i].ReleaseCard();
            }
            if (_allItems[i]._properties == null) continue;
            
            ANIMAL_CardProperties.AAcard_Grender grender = _allItems[i]._properties.Grender;
            switch (grender)
            {
                case ANIMAL_CardProperties.AAcard_Grender.kBlack:
                {
                    // A black card is listed only when its _feeding_count_bread is positive.
                    if (_allItems[i]._properties._feeding_count_bread > 0)
                    {
                        _currentItems.Add(i);
                    }
                    break;
                }
                    
                default: break;
            }
        }
        
        DebugConsole.LogWarning("FilterBySpecials pressed");
        
        UpdateListGraphics(true);
    }

    /// <summary>
    /// Shows the black cards force.
    /// </summary>
    void ShowBlackCardsForce()
    {
        // Unlike ShowBlackCards, it lists every black card whatever its _feeding_count_bread, and
        // leaves _filter unchanged.
        if (_messageBox != null)
            return;
        
        if (_IAP != null)
            return;

        if (_tutorial != null) 
            return;
        
        Reset();
        
        _currentItems.Clear();
        for (int i = 0; i < _allItems.Count; ++i)
        {
            if (_allItems[i]._card != null)
            {
                _allItems[i].ReleaseCard();
            }
            if (_allItems[i]._properties == null) continue;
            
            ANIMAL_CardProperties.AAcard_Grender grender = _allItems[i]._properties.Grender;
            switch (grender)
            {
                case ANIMAL_CardProperties.AAcard_Grender.kBlack:
                {
                    _currentItems.Add(i);
                    break;
                }
                    
                default: break;
            }
        }
        
        DebugConsole.LogWarning("FilterBySpecials pressed");
        
        UpdateListGraphics(true);
    }

    /// <summary>
    /// Handles the tutorial_ on tutorial finished.
    /// </summary>
    private void HandleTutorial_OnTutorialBlackFinished ()
    {
        // Ends the black-cards tutorial started by FilterByBlacks or FilterByBlacksForce.
        // _tutorial must be cleared before ShowBlackCards, whose guard would otherwise return at
        // once.
        _tutorial.GetComponent<ANIMAL_Tutorial>().OnTutorialFinished -= 
            HandleTutorial_OnTutorialBlackFinished;

        Destroy(this._tutorial);
        this._tutorial = null;
        
        // Restores the filter buttons and scrolling that were switched off when the tutorial
        // opened.
        EnableFilterButtons ();
        
        _scrollableArea.enabled = true;
        ShowBlackCards();        
    }
    
    /// <summary>
    /// Shows the bustine cards.
    /// </summary>
    void ShowBustineCards()
    {
        // Lists pack (kBustine) cards, in server order.
        if (_messageBox != null)
            return;
        
        if (_IAP != null)
            return;
        
        if (_tutorial != null) 
            return;
        
        
        if (_filter != (int)Filter.kByBustine)
            _filter = (int)Filter.kByBustine;
        else
            return;
        
        Reset();
        
        _currentItems.Clear();
        for (int i = 0; i < _allItems.Count; ++i)
        {
            if (_allItems[i]._card != null)
            {
                _allItems[i].ReleaseCard();
            }
            if (_allItems[i]._properties == null) continue;
            
            ANIMAL_CardProperties.AAcard_Grender grender = _allItems[i]._properties.Grender;
            switch (grender)
            {
                case ANIMAL_CardProperties.AAcard_Grender.kBustine:
                {
                    _currentItems.Add(i);
                    break;
                }
                    
                default: break;
            }
        }
        
        DebugConsole.LogWarning("FilterBySpecials pressed");
        
        UpdateListGraphics(true);
    }

    /// <summary>
    /// Filters the by bustine.
    /// </summary>
    void FilterByBustine()
    {
        // Passes straight through to ShowBustineCards, including its guards and same-filter check.
        ShowBustineCards();      
    }

    /// <summary>
    /// Filters the by blacks.
    /// </summary>
    void FilterByBlacks()
    {
        // In deck management, the first use shows a one-time tutorial instead of filtering, and
        // the list changes only when it finishes. Otherwise, or once the flag is saved, it goes
        // straight to ShowBlackCards.
        if (_deckManagement)
        {
            int match1vs1 = PlayerPrefs.GetInt("__tutorialBlackCards", 0);
            if (match1vs1 == 0)
            {            
                PlayerPrefs.SetInt("__tutorialBlackCards", 1);
                PlayerPrefs.Save();
                
                // Filter buttons and scrolling stay off during the tutorial;
                // HandleTutorial_OnTutorialBlackFinished turns them back on.
                DisableFilterButtons();
                
                _scrollableArea.enabled = false;
                this._tutorial = (GameObject)(Instantiate(_prefabTutorial));
                this._tutorial.SetActive(true);
                this._tutorial.GetComponent<ANIMAL_Tutorial>().AddTexts(
                    new int[] {
                        3139,
                        3140,                    
                    }
                );
                this._tutorial.GetComponent<ANIMAL_Tutorial>().OnTutorialFinished += 
                    HandleTutorial_OnTutorialBlackFinished;
                
                return;
            }
        }
        
        ShowBlackCards();
    }
    
    /// <summary>
    /// Filters the by blacks force.
    /// </summary>
    void FilterByBlacksForce()
    {
        // Same one-time tutorial, but regardless of _deckManagement. Afterwards it lists through
        // ShowBlackCardsForce.
        int match1vs1 = PlayerPrefs.GetInt("__tutorialBlackCards", 0);
        if (match1vs1 == 0)
        {            
            PlayerPrefs.SetInt("__tutorialBlackCards", 1);
            PlayerPrefs.Save();
            
            DisableFilterButtons();
            
            _scrollableArea.enabled = false;
            this._tutorial = (GameObject)(Instantiate(_prefabTutorial));
            this._tutorial.SetActive(true);
            this._tutorial.GetComponent<ANIMAL_Tutorial>().AddTexts(
                new int[] {
                    3139,
                    3140,                    
                }
            );
            this._tutorial.GetComponent<ANIMAL_Tutorial>().OnTutorialFinished += 
                HandleTutorial_OnTutorialBlackFinished;
            
            return;
        }        
        
        ShowBlackCardsForce();
    }

    /// <summary>
    /// Filters the by specials.
    /// </summary>
    void FilterBySpecials()
    {
        // Lists special cards.
        if (_messageBox != null)
            return;
        
        if (_IAP != null)
            return;

        if (_tutorial != null) 
            return;
        
        if (_filter != (int)Filter.kBySpecials)
            _filter = (int)Filter.kBySpecials;
        else
            return;
        
        Reset();
        
        _currentItems.Clear();
        for (int i = 0; i < _allItems.Count; ++i)
        {
            if (_allItems[i]._card != null)
            {
                _allItems[i].ReleaseCard();
            }
            if (_allItems[i]._properties == null) continue;
            
            ANIMAL_CardProperties.AAcard_Grender grender = _allItems[i]._properties.Grender;
            switch (grender)
            {
                case ANIMAL_CardProperties.AAcard_Grender.kSpecial:
                {
                    _currentItems.Add(i);
                    break;
                }
                    
                default: break;
            }
        }
        
        // Sorted highest first by Power times the numeric Type value. (Power 2, Type 10) = 20
        // comes before (Power 3, Type 5) = 15.
        _currentItems.Sort(delegate (int x, int y){
            
            if ((int)(_allItems[(int)x]._properties).Power * (int)(_allItems[(int)x]._properties).Type
                == (int)(_allItems[(int)y]._properties).Power * (int)(_allItems[(int)y]._properties).Type)
                return 0;
            if ((int)(_allItems[(int)x]._properties).Power * (int)(_allItems[(int)x]._properties).Type
                < (int)(_allItems[(int)y]._properties).Power * (int)(_allItems[(int)y]._properties).Type)
                return 1;
            
            return -1;
        });
        
        DebugConsole.LogWarning("FilterBySpecials pressed");
        UpdateListGraphics(true);
    }
    
    /// <summary>
    /// Filters the by specials force.
    /// </summary>
    void FilterBySpecialsForce()
    {
        // Same as FilterBySpecials without the same-filter check and without changing _filter.
        if (_messageBox != null)
            return;
        
        if (_IAP != null)
            return;

        if (_tutorial != null) 
            return;
        
        Reset();
        
        _currentItems.Clear();
        for (int i = 0; i < _allItems.Count; ++i)
        {
            if (_allItems[i]._card != null)
            {
                _allItems[i].ReleaseCard();
            }
            if (_allItems[i]._properties == null) continue;
            
            ANIMAL_CardProperties.AAcard_Grender grender = _allItems[i]._properties.Grender;
            switch (grender)
            {
                case ANIMAL_CardProperties.AAcard_Grender.kSpecial:
                {
                    _currentItems.Add(i);
                    break;
                }
                    
                default: break;
            }
        }
        
        _currentItems.Sort(delegate (int x, int y){
            
            if ((int)(_allItems[(int)x]._properties).Power * (int)(_allItems[(int)x]._properties).Type
                == (int)(_allItems[(int)y]._properties).Power * (int)(_allItems[(int)y]._properties).Type)
                return 0;
            if ((int)(_allItems[(int)x]._properties).Power * (int)(_allItems[(int)x]._properties).Type
                < (int)(_allItems[(int)y]._properties).Power * (int)(_allItems[(int)y]._properties).Type)
                return 1;
            
            return -1;
        });
        
        DebugConsole.LogWarning("FilterBySpecials pressed");
        UpdateListGraphics(true);
    }

    /// <summary>
    /// Filters the by terrestri.
    /// </summary>
    void FilterByTerrestri()
    {
        // Lists items whose Type is kLand. The type filters do not exclude any card kind by
        // gender; only Type decides.
        if (_messageBox != null)
            return;
        
        if (_IAP != null)
            return;

        if (_tutorial != null) 
            return;
        
        if (_filter != (int)Filter.kByTerrestri)
            _filter = (int)Filter.kByTerrestri;
        else
            return;
        
        Reset();
        
        _currentItems.Clear();
        for (int i = 0; i < _allItems.Count; ++i)
        {
            if (_allItems[i]._card != null)
            {
                _allItems[i].ReleaseCard();
            }
            if (_allItems[i]._properties == null) continue;
            
            ANIMAL_CardProperties.AAcard_Type type = _allItems[i]._properties.Type;
            switch (type)
            {
                case ANIMAL_CardProperties.AAcard_Type.kLand:
                {
                    _currentItems.Add(i);
                    break;
                }
                    
                default: break;
            }
        }
        
        DebugConsole.LogWarning("FilterByTerrestri pressed");
        
        UpdateListGraphics(true);
    }

    /// <summary>
    /// Filters the by terrestri force.
    /// </summary>
    void FilterByTerrestriForce()
    {
        // Same as FilterByTerrestri without the same-filter check and without changing _filter.
        if (_messageBox != null)
            return;
        
        if (_IAP != null)
            return;

        if (_tutorial != null) 
            return;
        
        Reset();
        
        _currentItems.Clear();
        for (int i = 0; i < _allItems.Count; ++i)
        {
            if (_allItems[i]._card != null)
            {
                _allItems[i].ReleaseCard();
            }
            if (_allItems[i]._properties == null) continue;
            
            ANIMAL_CardProperties.AAcard_Type type = _allItems[i]._properties.Type;
            switch (type)
            {
                case ANIMAL_CardProperties.AAcard_Type.kLand:
                {
                    _currentItems.Add(i);
                    break;
                }
                    
                default: break;
            }
        }
        
        DebugConsole.LogWarning("FilterByTerrestri pressed");
        
        UpdateListGraphics(true);
    }

    /// <summary>
    /// Filters the by anfibii.
    /// </summary>
    void FilterByAnfibii()
    {
        // Lists items whose Type is kAmphibia.
        if (_messageBox != null)
            return;
        
        if (_IAP != null)
            return;

        if (_tutorial != null) 
            return;
        
        if (_filter != (int)Filter.kByAnfibi)
            _filter = (int)Filter.kByAnfibi;
        else
            return;
        
        Reset();
        
        _currentItems.Clear();
        for (int i = 0; i < _allItems.Count; ++i)
        {
            if (_allItems[i]._card != null)
            {
                _allItems[i].ReleaseCard();
            }
            if (_allItems[i]._properties == null) continue;
            
            ANIMAL_CardProperties.AAcard_Type type = _allItems[i]._properties.Type;
            switch (type)
            {
                case ANIMAL_CardProperties.AAcard_Type.kAmphibia:
                {
                    _currentItems.Add(i);                        
                    break;
                }
                    
                default: break;
            }
        }
        
        DebugConsole.LogWarning("FilterByAnfibii pressed");

        UpdateListGraphics(true);
    }
    
    /// <summary>
    /// Filters the by anfibii force.
    /// </summary>
    void FilterByAnfibiiForce()
    {
        // Same as FilterByAnfibii without the same-filter check and without changing _filter.
        if (_messageBox != null)
            return;
        
        if (_IAP != null)
            return;

        if (_tutorial != null) 
            return;
        
        Reset();
        
        _currentItems.Clear();
        for (int i = 0; i < _allItems.Count; ++i)
        {
            if (_allItems[i]._card != null)
            {
                _allItems[i].ReleaseCard();
            }
            if (_allItems[i]._properties == null) continue;
            
            ANIMAL_CardProperties.AAcard_Type type = _allItems[i]._properties.Type;
            switch (type)
            {
                case ANIMAL_CardProperties.AAcard_Type.kAmphibia:
                {
                    _currentItems.Add(i);                        
                    break;
                }
                    
                default: break;
            }
        }
        
        DebugConsole.LogWarning("FilterByAnfibii pressed");
        
        UpdateListGraphics(true);
    }

    /// <summary>
    /// Filters the by acqua.
    /// </summary>
    void FilterByAcqua()
    {
        // Lists items whose Type is kWater.
        if (_messageBox != null)
            return;
        
        if (_IAP != null)
            return;

        if (_tutorial != null) 
            return;
        
        if (_filter != (int)Filter.kByAcqua)
            _filter = (int)Filter.kByAcqua;
        else
            return;
        
        Reset();
        
        _currentItems.Clear();
        for (int i = 0; i < _allItems.Count; ++i)
        {
            if (_allItems[i]._card != null)
            {
                _allItems[i].ReleaseCard();
            }
            if (_allItems[i]._properties == null) continue;
            
            ANIMAL_CardProperties.AAcard_Type type = _allItems[i]._properties.Type;
            switch (type)
            {
                case ANIMAL_CardProperties.AAcard_Type.kWater:
                {
                    _currentItems.Add(i);
                    break;
                }
                    
                default: break;
            }
        }
        
        DebugConsole.LogWarning("FilterByAcqua pressed");
        
        UpdateListGraphics(true);
    }

    /// <summary>
    /// Filters the by acqua force.
    /// </summary>
    void FilterByAcquaForce()
    {
        // Same as FilterByAcqua without the same-filter check and without changing _filter. It has
        // no purchase window guard, so it can rebuild the list while that window is open.
        if (_messageBox != null)
            return;

        if (_tutorial != null) 
            return;
        
        Reset();
        
        _currentItems.Clear();
        for (int i = 0; i < _allItems.Count; ++i)
        {
            if (_allItems[i]._card != null)
            {
                _allItems[i].ReleaseCard();
            }
            if (_allItems[i]._properties == null) continue;
            
            ANIMAL_CardProperties.AAcard_Type type = _allItems[i]._properties.Type;
            switch (type)
            {
                case ANIMAL_CardProperties.AAcard_Type.kWater:
                {
                    _currentItems.Add(i);
                    break;
                }
                    
                default: break;
            }
        }
        
        DebugConsole.LogWarning("FilterByAcqua pressed");
        
        UpdateListGraphics(true);
    }

    /// <summary>
    /// Filters the by volatili.
    /// </summary>
    void FilterByVolatili()
    {
        // Lists items whose Type is kFlying. Like the remaining type filters, it has no purchase
        // window guard.
        if (_messageBox != null)
            return;

        if (_tutorial != null) 
            return;
        
        if (_filter != (int)Filter.kByVolatili)
            _filter = (int)Filter.kByVolatili;
        else
            return;
        
        Reset();
        
        _currentItems.Clear();
        for (int i = 0; i < _allItems.Count; ++i)
        {
            if (_allItems[i]._card != null)
            {
                _allItems[i].ReleaseCard();
            }
            if (_allItems[i]._properties == null) continue;
            
            ANIMAL_CardProperties.AAcard_Type type = _allItems[i]._properties.Type;
            switch (type)
            {
                case ANIMAL_CardProperties.AAcard_Type.kFlying:
                {
                    _currentItems.Add(i);                        
                    break;
                }
                    
                default: break;
            }
        }
        
        DebugConsole.LogWarning("FilterByVolatili pressed");
        
        UpdateListGraphics(true);
    }

    /// <summary>
    /// Filters the by volatili force.
    /// </summary>
    void FilterByVolatiliForce()
    {
        // Same as FilterByVolatili without the same-filter check and without changing _filter.
        if (_messageBox != null)
            return;

        if (_tutorial != null) 
            return;
        
        Reset();
        
        _currentItems.Clear();
        for (int i = 0; i < _allItems.Count; ++i)
        {
            if (_allItems[i]._card != null)
            {
                _allItems[i].ReleaseCard();
            }
            if (_allItems[i]._properties == null) continue;
            
            ANIMAL_CardProperties.AAcard_Type type = _allItems[i]._properties.Type;
            switch (type)
            {
                case ANIMAL_CardProperties.AAcard_Type.kFlying:
                {
                    _currentItems.Add(i);
                    break;
                }
                    
                default: break;
            }
        }
        
        DebugConsole.LogWarning("FilterByVolatili pressed");
        
        UpdateListGraphics(true);
    }

    /// <summary>
    /// Filters the by insetti.
    /// </summary>
    void FilterByInsetti()
    {
        // Lists items whose Type is kInsects.
        if (_messageBox != null)
            return;

        if (_tutorial != null) 
            return;
        
        if (_filter != (int)Filter.kByInsetti)
            _filter = (int)Filter.kByInsetti;
        else
            return;
        
        Reset();
        
        _currentItems.Clear();
        for (int i = 0; i < _allItems.Count; ++i)
        {
            if (_allItems[i]._card != null)
            {
                _allItems[i].ReleaseCard();
            }
            if (_allItems[i]._properties == null) continue;
            
            ANIMAL_CardProperties.AAcard_Type type = _allItems[i]._properties.Type;
            switch (type)
            {
                case ANIMAL_CardProperties.AAcard_Type.kInsects:
                {
                    _currentItems.Add(i);
                    break;
                }
                    
                default: break;
            }
        }
        
        DebugConsole.LogWarning("FilterByInsetti pressed");
        
        UpdateListGraphics(true);
    }
    
    /// <summary>
    /// Filters the by insetti force.
    /// </summary>
    void FilterByInsettiForce()
    {
        // Same as FilterByInsetti without the same-filter check and without changing _filter.
        if (_messageBox != null)
            return;

        if (_tutorial != null) 
            return;
        
        Reset();
        
        _currentItems.Clear();
        for (int i = 0; i < _allItems.Count; ++i)
        {
            if (_allItems[i]._card != null)
            {
                _allItems[i].ReleaseCard();
            }
            if (_allItems[i]._properties == null) continue;
            
            ANIMAL_CardProperties.AAcard_Type type = _allItems[i]._properties.Type;
            switch (type)
            {
                case ANIMAL_CardProperties.AAcard_Type.kInsects:
                {
                    _currentItems.Add(i);
                    break;
                }
                    
                default: break;
            }
        }
        
        DebugConsole.LogWarning("FilterByInsetti pressed");
        
        UpdateListGraphics(true);
    }

    /// <summary>
    /// Filters the by preistorici.
    /// </summary>
    void FilterByPreistorici()
    {
        // Lists items whose Type is kPrehistoric.
        if (_messageBox != null)
            return;

        if (_tutorial != null) 
            return;
        
        if (_filter != (int)Filter.kByPreistorici)
            _filter = (int)Filter.kByPreistorici;
        else
            return;
        
        Reset();
        
        _currentItems.Clear();
        for (int i = 0; i < _allItems.Count; ++i)
        {
            if (_allItems[i]._card != null)
            {
                _allItems[i].ReleaseCard();
            }
            if (_allItems[i]._properties == null) continue;
            
            ANIMAL_CardProperties.AAcard_Type type = _allItems[i]._properties.Type;
            switch (type)
            {
                case ANIMAL_CardProperties.AAcard_Type.kPrehistoric:
                {
                    _currentItems.Add(i);                        
                    break;
                }
                    
                default: break;
            }
        }
        
        DebugConsole.LogWarning("FilterByPreistorici pressed");
        
        UpdateListGraphics(true);
    }
    
    /// <summary>
    /// Filters the by preistorici force.
    /// </summary>
    void FilterByPreistoriciForce()
    {
        // Same as FilterByPreistorici without the same-filter check and without changing _filter.
        if (_messageBox != null)
            return;

        if (_tutorial != null) 
            return;
        
        Reset();
        
        _currentItems.Clear();
        for (int i = 0; i < _allItems.Count; ++i)
        {
            if (_allItems[i]._card != null)
            {
                _allItems[i].ReleaseCard();
            }
            if (_allItems[i]._properties == null) continue;
            
            ANIMAL_CardProperties.AAcard_Type type = _allItems[i]._properties.Type;
            switch (type)
            {
                case ANIMAL_CardProperties.AAcard_Type.kPrehistoric:
                {
                    _currentItems.Add(i);                        
                    break;
                }
                    
                default: break;
            }
        }
        
        DebugConsole.LogWarning("FilterByPreistorici pressed");
        
        UpdateListGraphics(true);
    }
    #endregion

    #region IAP

    /// <summary>
    /// Opens the IAP.
    /// </summary>
    public void OpenIAP()
    {
        // Input goes off before the purchase window appears. While _IAP refers to a live window,
        // BuyCard and the filters with an _IAP guard do nothing.
        Enabled = false;
        _IAP = (GameObject)(Instantiate(_prefabsIAP));
        _IAP.SetActive(true);
        // OnClose is static. CloseIAP removes this subscription, destroys the window and turns
        // input back on.
        ANIMAL_Purchaser.OnClose += CloseIAP;
    }
    
    /// <summary>
    /// Closes the IAP.
    /// </summary>
    public void CloseIAP()
    {        
        // The subscription is removed first, so the static event no longer calls back into this
        // controller.
        ANIMAL_Purchaser.OnClose -= CloseIAP;
        DestroyObject(_IAP);
        Enabled = true;
    }
    #endregion

    /// <summary>
    /// The _instance.
    /// </summary>
    private static ANIMAL_BazarController _instance = null;

    /// <summary>
    /// Gets the instance.
    /// </summary>
    /// <value>The instance.</value>
    public static ANIMAL_BazarController Instance
    {
        // Refers to the controller that ran Awake last; OnDestroy sets it back to null.
        get { return _instance; }
    }
    
    /// <summary>
    /// Awake this instance.
    /// </summary>
    void Awake() 
    {        
        _instance = this;
    }

    #region Messagebox
    /// <summary>
    /// Shows the message box.
    /// </summary>
    /// <param name="caption">Caption.</param>
    /// <param name="text">Text.</param>
    void ShowMessageQuestion(string caption, string text, int priority = 0, 
                             ANIMAL_FormDoubleMessageBox.DelegateButtonOK functionOK = null, 
                             ANIMAL_FormDoubleMessageBox.DelegateButtonNO functionNO = null)
    {
        // Replaces any open box with a two-button question. Unlike ShowMessageBox, it has no
        // default handler, so the caller's delegates must close the box and restore input.
        DestroyObject(_messageBox);
        
        _messageBox = (GameObject)(Instantiate(_prefabsDialogDoubleMessageBox));
        
        _messageBox.GetComponent<ANIMAL_FormDoubleMessageBox>().Priority(priority);
        _messageBox.GetComponent<ANIMAL_FormDoubleMessageBox>().setText(text);
        _messageBox.GetComponent<ANIMAL_FormDoubleMessageBox>().setCaption(caption);
        
        // Null delegates are allowed; combining an event with null leaves it unchanged.
        _messageBox.GetComponent<ANIMAL_FormDoubleMessageBox>().OnOK += functionOK;
        _messageBox.GetComponent<ANIMAL_FormDoubleMessageBox>().OnNO += functionNO;
        
        _messageBox.SetActive(true);
    }
    
    /// <summary>
    /// Shows the message box.
    /// </summary>
    /// <param name="id">Identifier.</param>
    void ShowMessageBox(int id, int priority = 0, 
                        ANIMAL_FormMessageBox.DelegateButtonOK functionOK = null)
    {
        // Text-id variant. It destroys any open box, shows the text, and turns off the scroll
        // collider and the colliders of active cards. It records which ones it turned off, so
        // HandleMessageBox_OnOK or Enable can turn exactly those back on.
        DestroyObject(_messageBox);
        _scrollableArea.gameObject.GetComponent<BoxCollider>().enabled = false;
        
        _enabledBeforeMessagBox.Clear();
        
        _contentEnabledBeforeMessageBox.Clear();
        
        ShowMessageBox(string.Empty, 
                       Util_Texts.getText(id), priority, functionOK);
        
        for(int c = 0; c < _currentItems.Count; c++)
        {
            int i = _currentItems[c];

            if (_allItems[i]._card != null && _allItems[i]._card.activeSelf)
            {
                // Records the position in _currentItems, not the _allItems index; restoring maps
                // it back through _currentItems.
                _enabledBeforeMessagBox.Add(c);
                _allItems[i]._card.transform.FindChild("skin").GetComponent<BoxCollider2D>().enabled = false;
            }
        }        
        
        // Walks the children of _contents and turns off each active row's card collider. The scan
        // stops at the first active child without a card child.
        for (int i = 0; i < _contents.transform.childCount; ++i)
        {
            GameObject obj = _contents.transform.GetChild(i).gameObject;
            
            if(obj.activeSelf)
            {
                Transform card = obj.transform.FindChild("card");
                if(card !=null)
                {
                    if(card.gameObject.GetComponent<BoxCollider2D>() != null)
                    {
                        card.gameObject.GetComponent<BoxCollider2D>().enabled = false;
                        _contentEnabledBeforeMessageBox.Add(card.gameObject);
                    }
                }
                else break;
            }
        }
    }    
    
    /// <summary>
    /// Shows the message box.
    /// </summary>
    /// <param name="caption">Caption.</param>
    /// <param name="text">Text.</param>
    private ANIMAL_FormMessageBox ShowMessageBox(string caption, string text, int priority = 0, 
                                                 ANIMAL_FormMessageBox.DelegateButtonOK functionOK = null)
    {
        // Unlike the text-id overload, it does not destroy an earlier box or touch any collider.
        // It returns the form so callers can change the text layout.
        _messageBox = (GameObject)(Instantiate(_prefabsDialogMessageBox));
        
        _messageBox.GetComponent<ANIMAL_FormMessageBox>().Priority(priority);
        _messageBox.GetComponent<ANIMAL_FormMessageBox>().setText(text);
        _messageBox.GetComponent<ANIMAL_FormMessageBox>().setCaption(caption);
        
        // Without a callback, OK goes to HandleMessageBox_OnOK, which restores the recorded
        // colliders and sets Enabled true.
        if (functionOK !=null)
            _messageBox.GetComponent<ANIMAL_FormMessageBox>().OnOK += functionOK;
        else
            _messageBox.GetComponent<ANIMAL_FormMessageBox>().OnOK += HandleMessageBox_OnOK;
        
        _messageBox.SetActive(true);
        return _messageBox.GetComponent<ANIMAL_FormMessageBox>();
    }
    
    /// <summary>
    /// Creates the message box OK, cancel, crystal.
    /// </summary>
    /// <returns>The message box no crystal.</returns>
    /// <param name="caption">Caption.</param>
    /// <param name="text">Text.</param>
    /// <param name="priority">Priority.</param>
    /// <param name="functionOK">Function ok.</param>
    /// <param name="functionCHIUDI">Function chiudi.</param>
    private ANIMAL_FormMessageBox ShowMessageBoxNoCrystal(string caption, string text, int priority = 0, 
                                                          ANIMAL_FormMessageBox.DelegateButtonOK functionOK = null,
                                                          ANIMAL_FormMessageBox.DelegateButtonCHIUDI functionCHIUDI = null)
    {
        // Same setup from a different prefab, with a second close callback. Both OK and close fall
        // back to HandleMessageBox_OnOK when not given.
        _messageBox = (GameObject)(Instantiate(_prefabsDialogMessageBoxNoCrystal));
        
        _messageBox.GetComponent<ANIMAL_FormMessageBox>().Priority(priority);
        _messageBox.GetComponent<ANIMAL_FormMessageBox>().setText(text);
        _messageBox.GetComponent<ANIMAL_FormMessageBox>().setCaption(caption);        

        if (functionOK !=null)
            _messageBox.GetComponent<ANIMAL_FormMessageBox>().OnOK += functionOK;
        else
            _messageBox.GetComponent<ANIMAL_FormMessageBox>().OnOK += HandleMessageBox_OnOK;

        if (functionCHIUDI !=null)
            _messageBox.GetComponent<ANIMAL_FormMessageBox>().OnCHIUDI += functionCHIUDI;
        else
            _messageBox.GetComponent<ANIMAL_FormMessageBox>().OnCHIUDI += HandleMessageBox_OnOK;

        
        _messageBox.SetActive(true);
        return _messageBox.GetComponent<ANIMAL_FormMessageBox>();
    }
    
    /// <summary>
    /// Enable this instance.
    /// </summary>
    private void Enable()
    {
        // Restores what the text-id ShowMessageBox turned off, like HandleMessageBox_OnOK, but
        // leaves the Enabled property alone.
        _scrollableArea.gameObject.GetComponent<BoxCollider>().enabled = true;
        
        if (_messageBox != null)
        {
            _messageBox.GetComponent<ANIMAL_FormMessageBox>().OnOK -= HandleMessageBox_OnOK;
            _messageBox = null;
        }
        
        for(int ci = 0; ci < _enabledBeforeMessagBox.Count; ci++)
        {
            var c = _enabledBeforeMessagBox[ci];
            int i = _currentItems[c];
            _allItems[i]._card.transform.FindChild("skin").GetComponent<BoxCollider2D>().enabled = true;
        }
        
        for(int i = 0; i < _contentEnabledBeforeMessageBox.Count; i++)
        {
            _contentEnabledBeforeMessageBox[i].GetComponent<BoxCollider2D>().enabled = true;
        }
        _enabledBeforeMessagBox.Clear();
    }
    
    /// <summary>
    /// Handles the message box_ on ok.
    /// </summary>
    private void HandleMessageBox_OnOK ()
    {        
        // Default OK handler. It drops the reference to the box and turns the recorded card and
        // row colliders back on. It then sets Enabled true, which re-enables every input collider
        // the shop owns.
        _scrollableArea.gameObject.GetComponent<BoxCollider>().enabled = true;
        
        if (_messageBox != null)
        {
            _messageBox.GetComponent<ANIMAL_FormMessageBox>().OnOK -= HandleMessageBox_OnOK;
            _messageBox = null;
        }        
        
        for(int ci = 0; ci < _enabledBeforeMessagBox.Count; ci++)
        {
            var c = _enabledBeforeMessagBox[ci];
            // Cards are found again through their recorded list position.
            int i = _currentItems[c];
            _allItems[i]._card.transform.FindChild("skin").GetComponent<BoxCollider2D>().enabled = true;
        }
        
        for(int i = 0; i < _contentEnabledBeforeMessageBox.Count; i++)
        {
            _contentEnabledBeforeMessageBox[i].GetComponent<BoxCollider2D>().enabled = true;
        }
        _enabledBeforeMessagBox.Clear();
        Enabled = true;        
    }
    #endregion
    
    /// <summary>
    /// Raises the enable event.
    /// </summary>
    void OnEnable()
    {
        // Hooks scrolling and the static info events of special and black cards. OnDisable removes
        // exactly these subscriptions, so the two lists must be kept in step.
        _scrollableArea.OnScroll += OnScroll;
        _scrollableArea.OnDisableScroll += HandleOnDisableScroll;
        ANIMAL_CardSpecialEntity.OnInfoSpecialCard += HandleSpecialCard_OnInfoSpecialCard;       
        ANIMAL_CardBlackEntity.OnInfoSpecialCard += HandleSpecialCard_OnInfoSpecialCard;        
    }

    /// <summary>
    /// Raises the disable event.
    /// </summary>
    void OnDisable()
    {
        // Stops the loading and purchase coroutines, so disabling the shop during a request
        // abandons it. Any open box is then unsubscribed and destroyed.
        StopAllCoroutines();

        /// Release scroll event
        _scrollableArea.OnScroll -= OnScroll;
        _scrollableArea.OnDisableScroll -= HandleOnDisableScroll;

        ANIMAL_CardSpecialEntity.OnInfoSpecialCard -= HandleSpecialCard_OnInfoSpecialCard;       
        ANIMAL_CardBlackEntity.OnInfoSpecialCard -= HandleSpecialCard_OnInfoSpecialCard;
        
        if (_messageBox != null)
        {
            if (_messageBox.GetComponent<ANIMAL_FormMessageBox>() != null)
            {
                _messageBox.GetComponent<ANIMAL_FormMessageBox>().OnOK -= HandleMessageBox_OnOK;
            }
            Destroy(_messageBox);
            _messageBox = null;
        }
    }

    #region Info Card Special Or Black
    /// <summary>
    /// Handles the special card_ on info special card.
    /// </summary>
    /// <param name="type">Type.</param>
    private void HandleSpecialCard_OnInfoSpecialCard(ANIMAL_CardProperties.AAcard_Type type)
    {
        // Maps a black or special card type to the text id of its description and shows it with
        // priority 5 through the text-id ShowMessageBox. Types not listed show nothing.
        DebugConsole.LogWarning("Info " + type.ToString());    
        switch(type)
        {
            case ANIMAL_CardProperties.AAcard_Type.kBlack_Caos : 
            {
                ShowMessageBox(2136, 5);
                break;
            }
                
            case ANIMAL_CardProperties.AAcard_Type.kBlack_Double:
            {
                ShowMessageBox(2137, 5);
                break;
            }
            case ANIMAL_CardProperties.AAcard_Type.kBlack_Duplice: 
            {
                ShowMessageBox(2138, 5);
                break;
            }
                
            case ANIMAL_CardProperties.AAcard_Type.kBlack_Forza: 
            {
                ShowMessageBox(2139, 5);
                break;
            }
                
            case ANIMAL_CardProperties.AAcard_Type.kBlack_Involuzione: 
            {
                ShowMessageBox(2140, 5);
                break;
            }
                
            case ANIMAL_CardProperties.AAcard_Type.kBlack_Veleno:
            {
                ShowMessageBox(2141, 5);
                break;
            }
                
            case ANIMAL_CardProperties.AAcard_Type.kBlack_Zombie:
            {
                ShowMessageBox(2135, 5);
                break;
            }
            case ANIMAL_CardProperties.AAcard_Type.kSpecial_Power_1_Land:
            {
                ShowMessageBox(2100, 5);
                break;
            }
            case ANIMAL_CardProperties.AAcard_Type.kSpecial_Power_2_Land:
            {
                ShowMessageBox(2101, 5);
                break;
            }
            case ANIMAL_CardProperties.AAcard_Type.kSpecial_Power_3_Land:
            {
                ShowMessageBox(2102, 5);
                break;
            }
            case ANIMAL_CardProperties.AAcard_Type.kSpecial_Power_1_Amphibia:
            {
                ShowMessageBox(2103, 5);
                break;
            }
            case ANIMAL_CardProperties.AAcard_Type.kSpecial_Power_2_Amphibia:
            {
                ShowMessageBox(2104, 5);
                break;
            }
            case ANIMAL_CardProperties.AAcard_Type.kSpecial_Power_3_Amphibia:
            {
                ShowMessageBox(2105, 5);
                break;
            }
            case ANIMAL_CardProperties.AAcard_Type.kSpecial_Power_1_Water:
            {
                ShowMessageBox(2106, 5);
                break;
            }
            case ANIMAL_CardProperties.AAcard_Type.kSpecial_Power_2_Water:
            {
                ShowMessageBox(2107, 5);
                break;
            }
            case ANIMAL_CardProperties.AAcard_Type.kSpecial_Power_3_Water:
            {
                ShowMessageBox(2108, 5);
                break;
            }
            case ANIMAL_CardProperties.AAcard_Type.kSpecial_Power_1_Flying:
            {
                ShowMessageBox(2109, 5);
                break;
            }
            case ANIMAL_CardProperties.AAcard_Type.kSpecial_Power_2_Flying:
            {
                ShowMessageBox(2110, 5);
                break;
            }
            case ANIMAL_CardProperties.AAcard_Type.kSpecial_Power_3_Flying:
            {
                ShowMessageBox(2111, 5);
                break;
            }
            case ANIMAL_CardProperties.AAcard_Type.kSpecial_Power_1_Insects:
            {
                ShowMessageBox(2112, 5);
                break;
            }
            case ANIMAL_CardProperties.AAcard_Type.kSpecial_Power_2_Insects:
            {
                ShowMessageBox(2113, 5);
                break;
            }
            case ANIMAL_CardProperties.AAcard_Type.kSpecial_Power_3_Insects:
            {
                ShowMessageBox(2114, 5);
                break;
            }
            case ANIMAL_CardProperties.AAcard_Type.kSpecial_Power_1_Prehistoric:
            {
                ShowMessageBox(2115, 5);
                break;
            }
            case ANIMAL_CardProperties.AAcard_Type.kSpecial_Power_2_Prehistoric:
            {
                ShowMessageBox(2116, 5);
                break;
            }
            case ANIMAL_CardProperties.AAcard_Type.kSpecial_Power_3_Prehistoric:
            {
                ShowMessageBox(2117, 5);
                break;
            }
            case ANIMAL_CardProperties.AAcard_Type.kSpecial_Power_1_All:
            {
                ShowMessageBox(2118, 5);
                break;
            }
            case ANIMAL_CardProperties.AAcard_Type.kSpecial_Power_3_All:
            {
                ShowMessageBox(2119, 5);
                break;
            }
            case ANIMAL_CardProperties.AAcard_Type.kSpecial_Power_2_All:
            {
                ShowMessageBox(2121, 5);
                break;
            }
            case ANIMAL_CardProperties.AAcard_Type.kSpecial_Power_5_All:
            {
                ShowMessageBox(2122, 5);
                break;
            }
            case ANIMAL_CardProperties.AAcard_Type.kSpecial_Power_4_Land:
            {
                ShowMessageBox(2129, 5);
                break;
            }
            case ANIMAL_CardProperties.AAcard_Type.kSpecial_Power_5_Land:
            {
                ShowMessageBox(2130, 5);
                break;
            }
            case ANIMAL_CardProperties.AAcard_Type.kSpecial_Power_4_Amphibia:
            {
                ShowMessageBox(2127, 5);
                break;
            }
            case ANIMAL_CardProperties.AAcard_Type.kSpecial_Power_5_Amphibia:
            {
                ShowMessageBox(2128, 5);
                break;
            }
            case ANIMAL_CardProperties.AAcard_Type.kSpecial_Power_4_Water:
            {
                ShowMessageBox(2131, 5);
                break;
            }
            case ANIMAL_CardProperties.AAcard_Type.kSpecial_Power_5_Water:
            {
                ShowMessageBox(2132, 5);
                break;
            }
            case ANIMAL_CardProperties.AAcard_Type.kSpecial_Power_4_Flying:
            {
                ShowMessageBox(2123, 5);
                break;
            }
            case ANIMAL_CardProperties.AAcard_Type.kSpecial_Power_5_Flying:
            {
                ShowMessageBox(2124, 5);
                break;
            }
            case ANIMAL_CardProperties.AAcard_Type.kSpecial_Power_4_Insects:
            {
                ShowMessageBox(2133, 5);
                break;
            }
            case ANIMAL_CardProperties.AAcard_Type.kSpecial_Power_5_Insects:
            {
                ShowMessageBox(2134, 5);
                break;
            }
            case ANIMAL_CardProperties.AAcard_Type.kSpecial_Power_4_Prehistoric:
            {
                ShowMessageBox(2125, 5);
                break;
            }
            case ANIMAL_CardProperties.AAcard_Type.kSpecial_Power_5_Prehistoric:
            {
                ShowMessageBox(2126, 5);
                break;
            }
        }
    }
    #endregion
    
    /// <summary>
    /// Raises the destroy event.
    /// </summary>
    void OnDestroy()
    {
        // Cards may have been detached from any parent by Reset, so each card is destroyed
        // explicitly.
        _instance = null;
        
        for (int i = 0; i < _allItems.Count; ++i)
        {
            Destroy(_allItems[i]._card);
        }
    }

    #region Mono Behaviours
    /// <summary>
    /// Start this instance.
    /// </summary>
    void Start() 
    {
        // Plays the cards music and clears the match card ids held in game data.
        ANIMAL_MusicManager.Cards();
        
        if (ANIMAL_GameData.Instance)
        {
            ANIMAL_GameData.Instance.MatchCardsId = string.Empty;
        }
      
        // The template is detached and hidden so it never shows in the list; it is used only as
        // the source for clones.
        _prefabItem.transform.parent = null;
        DoSetActive(_prefabItem.transform, false);
        
        // The stride is the template's layout width on x. Bounds from -1.25 to 1.25 give 2.5.
        itemStride = (_prefabItem.GetMaxBounds() - _prefabItem.GetMinBounds()).x;
        
        maxVisibleItems = Mathf.CeilToInt(_scrollableArea.VisibleAreaLength / itemStride) + 1;
        float contentPositionOffset = 0;
        // Clones start hidden in the unused pool at consecutive offsets. UpdateListGraphics later
        // moves them into place.
        for (int i = 0; i < maxVisibleItems; ++i)
        {
            tk2dUILayout itemClone = Instantiate (_prefabItem);
            itemClone.transform.parent = _scrollableArea.contentContainer.transform;
            itemClone.transform.localPosition = new Vector3 (contentPositionOffset, 0, 0);
            
            DoSetActive(itemClone.transform, false);
            unusedContentItems.Add (itemClone.transform);
            
            contentPositionOffset += itemStride;
        }
        
        // Loading starts only after the pool exists, because the first filter it calls needs
        // itemStride and the rows.
        StartCoroutine(__createFromDeck());
    }
    
    /// <summary>
    /// Destroies the current cards.
    /// </summary>
    /// <returns>The current cards.</returns>
    private IEnumerator __destroyCurrentCards()
    {
        // Waits to the end of the frame, then releases the card of every item.
        yield return new WaitForEndOfFrame();
        foreach (ItemDef Def in _allItems)
        {
            Def.ReleaseCard();
        }
    }
    
    /// <summary>
    /// Buttons the pressed.
    /// </summary>
    public void ButtonPressed()
    {
        // Logs the first buy button that reports being pressed.
        foreach (tk2dUIItem Button in _itemButtons)
        {
            if (Button.IsPressed)
            {
                Debug.Log (Button);
                break;
            }
        }        
    }
    
    /// <summary>
    /// Enables the filter buttons.
    /// </summary>
    private void EnableFilterButtons ()
    {
        // Switches the tk2dUIItem components themselves, unlike the Enabled property, which
        // switches their colliders.
        foreach (tk2dUIItem Button in _buttons)
        {
            Button.enabled = true;
        }
    }
    
    /// <summary>
    /// Disables the filter buttons.
    /// </summary>
    private void DisableFilterButtons ()
    {
        foreach (tk2dUIItem Button in _buttons)
        {
            Button.enabled = false;
        }
    }
    
    /// <summary>
    /// Update this instance.
    /// </summary>
    void Update()
    {
        // Skipped entirely while a box or tutorial is open, so labels and price colours stay as
        // they are until it closes.
        if (_messageBox != null)
            return;

        if (_tutorial != null) 
            return;
        
        // Every label is reset to white each frame, and the switch below paints the one matching
        // _filter yellow.
        if(kTextAll ) kTextAll.color = Color.white;
        if(kTextByAcqua ) kTextByAcqua.color = Color.white;
        if(kTextByAdult ) kTextByAdult.color = Color.white;
        if(kTextByAnfibi ) kTextByAnfibi.color = Color.white;
        if(kTextByBlacks ) kTextByBlacks.color = Color.white;
        if(kTextByEvoluted ) kTextByEvoluted.color = Color.white;
        if(kTextByExp ) kTextByExp.color = Color.white;
        if(kTextByInsetti ) kTextByInsetti.color = Color.white;
        if(kTextByPet ) kTextByPet.color = Color.white;
        if(kTextByPreistorici ) kTextByPreistorici.color = Color.white;
        if(kTextBySpecials ) kTextBySpecials.color = Color.white;
        if(kTextByTerrestri ) kTextByTerrestri.color = Color.white;
        if(kTextByVolatili ) kTextByVolatili.color = Color.white;

        if(kTextByBustine ) kTextByBustine.color = Color.white;
        if(kTextByComuni ) kTextByComuni.color = Color.white;
        if(kTextByLegend ) kTextByLegend.color = Color.white;
        if(kTextByPiuForti ) kTextByPiuForti.color = Color.white;
        if(kTextByNew ) kTextByNew.color = Color.white;
        if(kTextByLegend ) kTextByLegend.color = Color.white;
        if(kTextByNew ) kTextByNew.color = Color.white;


        // Walks backwards so RemoveAt does not shift entries not yet visited. Removing one
        // destroyed card ends the pass; other stale entries are dropped in later frames.
        for(int c =_prizeOnScene.Count-1; c >=0; c--)        
        {
            if (!_prizeOnScene[c]._card)
            {
                _prizeOnScene.RemoveAt(c);
                break;
            }
            
            // Turns a price red when the static coin balance is below it, and white again once it
            // is enough. Only labels that are currently white or red change.
            if (ANIMAL_BazarUserMonay._coins < _prizeOnScene[c]._info._price)
            {
                if(_prizeOnScene[c]._text.color == Color.white)
                {
                    _prizeOnScene[c]._text.color = Color.red;
                    Debug.Log("RED" + _prizeOnScene[c]._info._data);
                }
            }
            else if (ANIMAL_BazarUserMonay._coins >= _prizeOnScene[c]._info._price)
            {
                if(_prizeOnScene[c]._text.color == Color.red)
                {
                    Debug.Log("WHITE" + _prizeOnScene[c]._info._data);
                    _prizeOnScene[c]._text.color = Color.white;
                }
            }                        
        }
        
        // kNone, or any value outside the enum, falls to default and leaves every label white.
        switch ((Filter)_filter)
        {
            case Filter.kAll: 
            {
                if(kTextAll ) kTextAll.color = Color.yellow;
                break;
            }
            
            case Filter.kByAcqua:
            {
                if(kTextByAcqua ) kTextByAcqua.color = Color.yellow;
                break;   
            }
            
            case Filter.kByAdult:
            {
                if(kTextByAdult ) kTextByAdult.color = Color.yellow;
                break;
            }
            
            case Filter.kByAnfibi:
            {
                if(kTextByAnfibi ) kTextByAnfibi.color = Color.yellow;
                break;
            }
            
            case Filter.kByBlacks:
            {
                if(kTextByBlacks ) kTextByBlacks.color = Color.yellow;
                break;
            }
            case Filter.kByEvoluted:
            {
                if(kTextByEvoluted ) kTextByEvoluted.color = Color.yellow;
                break;
            }
            case Filter.kByExp:
            {
                if(kTextByExp ) kTextByExp.color = Color.yellow;
                break;
            }
            case Filter.kByInsetti:
            {
                if(kTextByInsetti ) kTextByInsetti.color = Color.yellow;
                break;
            }
            case Filter.kByPet:
            {
                if(kTextByPet ) kTextByPet.color = Color.yellow;
                break;
            }
            case Filter.kByPreistorici:
            {
                if(kTextByPreistorici ) kTextByPreistorici.color = Color.yellow;
                break;
            }
            case Filter.kBySpecials:
            {
                if(kTextBySpecials ) kTextBySpecials.color = Color.yellow;
                break;
            }
            case Filter.kByTerrestri:
            {
                if(kTextByTerrestri ) kTextByTerrestri.color = Color.yellow;
                break;
            }
            case Filter.kByVolatili:
            {
                if(kTextByVolatili ) kTextByVolatili.color = Color.yellow;
                break;
            }

            case Filter.kByBustine:
            {
                if(kTextByBustine ) kTextByBustine.color = Color.yellow;
                break;
            }
            case Filter.kByComuni:
            {
                if(kTextByComuni ) kTextByComuni.color = Color.yellow;
                break;
            }
            case Filter.kByLegend:
            {
                if(kTextByLegend ) kTextByLegend.color = Color.yellow;
                break;
            }
            case Filter.kByForti:
            {
                if(kTextByPiuForti ) kTextByPiuForti.color = Color.yellow;
                break;
            }
            case Filter.kByNew:
            {
                if(kTextByNew ) kTextByNew.color = Color.yellow;
                break;
            }
            default : 
            {
                if(kTextAll ) kTextAll.color = Color.white;
                if(kTextByAcqua ) kTextByAcqua.color = Color.white;
                if(kTextByAdult ) kTextByAdult.color = Color.white;
                if(kTextByAnfibi ) kTextByAnfibi.color = Color.white;
                if(kTextByBlacks ) kTextByBlacks.color = Color.white;
                if(kTextByEvoluted ) kTextByEvoluted.color = Color.white;
                if(kTextByExp ) kTextByExp.color = Color.white;
                if(kTextByInsetti ) kTextByInsetti.color = Color.white;
                if(kTextByPet ) kTextByPet.color = Color.white;
                if(kTextByPreistorici ) kTextByPreistorici.color = Color.white;
                if(kTextBySpecials ) kTextBySpecials.color = Color.white;
                if(kTextByTerrestri ) kTextByTerrestri.color = Color.white;
                if(kTextByVolatili ) kTextByVolatili.color = Color.white;
                if(kTextByBustine ) kTextByBustine.color = Color.white;
                if(kTextByComuni ) kTextByComuni.color = Color.white;
                if(kTextByLegend ) kTextByLegend.color = Color.white;
                if(kTextByPiuForti ) kTextByPiuForti.color = Color.white;
                if(kTextByNew ) kTextByNew.color = Color.white;
                if(kTextByLegend ) kTextByLegend.color = Color.white;
                if(kTextByNew ) kTextByNew.color = Color.white;
                break;
            }
        }
    }
    #endregion
    
    #region DATA
    
    /// <summary>
    /// Links a shop offer with its parsed properties and the card object shown for it. _card is
    /// null until CustomizeListObject creates one, and again after ReleaseCard unless
    /// _dontDestroyIt is set.
    /// </summary>
    [System.Serializable]
    public class ItemDef
    {
        /// <summary>
        /// The _used.
        /// </summary>
        public bool _used;
        
        /// <summary>
        /// The _properties.
        /// </summary>
        public ANIMAL_CardProperties _properties;
        
        /// <summary>
        /// The _name.
        /// </summary>
        public string _name;
        
        /// <summary>
        /// The _card.
        /// </summary>
        public GameObject _card;

        /// <summary>
        /// The _info bazar card.
        /// </summary>
        public BazarCard _bazarInfo;
        
        /// <summary>
        /// Index of the card in the master list.
        /// </summary>
        public int _index = -1;
        
        /// <summary>
        /// Releases the card.
        /// </summary>
        public void ReleaseCard()
        {
            // Destroy takes effect at the end of the frame, but _card is cleared at once. Cards
            // marked _dontDestroyIt are kept and reactivated instead.
            if (_card != null && !_dontDestroyIt)
            {
                DestroyObject(_card);
                _card = null;
            }
            else if (_card != null)
            {
               _card.SetActive(true);
            }
        }
        
        /// <summary>
        /// The _dont destroy it.
        /// </summary>
        public bool _dontDestroyIt;
        
        /// <summary>
        /// Create this instance.
        /// </summary>
        public void CreateCard(bool deckManagement, bool enableFeeding, 
                               GameObject prefabBlackCard,
                               GameObject prefabAnimalCard,
                               GameObject prefabSpecialCard,
                               GameObject prefabBustineCard)
        {
            // Instantiates the prefab that matches the card's gender, initialises it, shows its
            // info button where it has one, hides its destroy button and sets scale 0.48.
            switch (_properties.Grender)
            {
                case ANIMAL_CardProperties.AAcard_Grender.kBlack:
                {
                    _card = (GameObject)GameObject.Instantiate(prefabBlackCard);
                    _card.SetActive(true);
                    _card.GetComponent<ANIMAL_CardBlackEntity>().Create(_properties, true);
                    _card.GetComponent<ANIMAL_CardBlackEntity>().ShowInfoButton();
                    _card.transform.localScale = new Vector3(0.48f, 0.48f, 1f);
                    _card.GetComponent<ANIMAL_CardBlackEntity>().HideDestroyButton();
                    break;
                }
                
                case ANIMAL_CardProperties.AAcard_Grender.kBustine: 
                {
                    _card = (GameObject)GameObject.Instantiate(prefabBustineCard);
                    _card.SetActive(true);
                    _card.GetComponent<ANIMAL_CardBustinaEntity>().Create(_properties, true);
                    
                    _card.GetComponent<ANIMAL_CardBustinaEntity>().ShowInfoButton();
                    _card.transform.localScale = new Vector3(0.48f, 0.48f, 1f);
                    _card.GetComponent<ANIMAL_CardBustinaEntity>().HideDestroyButton();
                    break;
                }
                
                case ANIMAL_CardProperties.AAcard_Grender.kMale:
                case ANIMAL_CardProperties.AAcard_Grender.kFemale: 
                {
                    _card = (GameObject)GameObject.Instantiate(prefabAnimalCard);
                    
                    //Create and save the player
                    _card.SetActive(true);
                    _card.GetComponent<ANIMAL_CardEntity>().Create(_properties, true);
                    
                    _card.transform.localScale = new Vector3(0.48f, 0.48f, 1f);

                    {
                        // Net result for animal cards: feeding off, destroy button hidden,
                        // experience bar shown.
                        _card.GetComponent<ANIMAL_CardEntity>().EnableFeeding();
                        _card.GetComponent<ANIMAL_CardEntity>().HideDestroyButton();
                        _card.GetComponent<ANIMAL_CardEntity>().DisableFeeding();
                        _card.GetComponent<ANIMAL_CardEntity>().ExpShowProgressBar();
                    }                    
                    break;
                }
                
                case ANIMAL_CardProperties.AAcard_Grender.kSpecial: 
                {
                    _card = (GameObject)GameObject.Instantiate(prefabSpecialCard);
                    _card.SetActive(true);
                    _card.GetComponent<ANIMAL_CardSpecialEntity>().Create(_properties, true);
                    _card.GetComponent<ANIMAL_CardSpecialEntity>().ShowInfoButton();
                    _card.transform.localScale = new Vector3(0.48f, 0.48f, 1f);
                    _card.GetComponent<ANIMAL_CardSpecialEntity>().HideDestroyButton();
                    break;
                }
            }
            // Parks the new card far from view; CustomizeListObject then moves it onto its row.
            _card.transform.position = new Vector3(1000f, 1000f, 0f);
        }
    }    
    
    #endregion
}
