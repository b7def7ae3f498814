/*
 * Runs a horizontally scrolling card-collection screen. A loading coroutine turns the player's
 * deck into ItemDef entries in _allItems and flags the cards the server reports as new. Each
 * filter then sorts _allItems in place and rebuilds _currentItems, a list of indices into it, and
 * UpdateListGraphics maps that list onto a pool of recycled layout slots, creating card objects
 * only for entries in view. Update runs a drag state machine: a touch picks a card, the scroll
 * area's disable-scroll event moves it to kMoveCard, a clone is dragged, and on release the clone
 * snaps to the nearest free locator and the chosen IDs go to MatchCardsId. Selling runs
 * DestroyCard, then a price request, a confirmation box, coins, a server destroy request and a
 * rerun of the current filter through its Force variant. Any open message box or tutorial blocks
 * the filters and Update, and the colliders switched off for a box are recorded so they can be
 * switched back on.
 */
using System;
using System.IO;
using System.Xml.XPath;
using System.Collections.Generic;
using System.Collections;
using System.Xml.Linq;
using UnityEngine;
using UnityEngine.UI;
using ArabicSupport;


/// <summary>
/// A Unity component; Awake stores the instance in the static Instance property and OnDestroy
/// clears it, so Instance refers to whichever controller ran Awake last.
/// </summary>
public class ANIMAL_DeckController : tk2dUIBaseDemoController
{
	/// <summary>
	/// Passed to ItemDef.CreateCard each time a card is built; when false, animal cards get feeding
	/// disabled and the destroy button hidden even in deck-management mode, because that check runs
	/// after the mode branch.
	/// </summary>
	public bool _enableFeeding = true;

	/// <summary>
	/// When true, Handle_LoadingOpened ignores the saved tutorial flags, so the deck or match
	/// tutorial is shown on every opening instead of once.
	/// </summary>
	public bool _checkTutorial;
	/// <summary>
	/// Selects between the deck-management screen (cards scaled to 0.48 with info and destroy
	/// buttons, FilterByAll at start, larger placement offset) and the match screen (FilterByExp at
	/// start, offline card list, in-game tutorials).
	/// </summary>
	public bool _deckManagement;
	/// <summary>
	/// When set, __createFromDeck rebuilds the player's deck from _debugTestCards before the list
	/// is built.
	/// </summary>
	public bool _test;

	public tk2dUIScrollableArea _scrollableArea; // Handles input for our scrollable list
	public tk2dUILayout _prefabItem; // We clone this to display item graphics

	public GameObject _prefabBlackCard;
	public GameObject _prefabAnimalCard;
	public GameObject _prefabSpecialCard;
	public GameObject _prefabTutorial;

	/// <summary>
	/// Plain-text card lists read one row per card; rows that begin with '#' are skipped and the
	/// rest are rejoined with "\n" and handed to Deck.CreateDeck.
	/// </summary>
	public TextAsset _debugTestCards;
	public TextAsset _offlineCards;


	
	/// <summary>
	/// Converts touch positions to world space, both for the pick raycast in Update and for moving
	/// the dragged clone under the finger.
	/// </summary>
	public Camera _camera;

	/// <summary>
	/// Drop slots for animal cards; FindNearLocator only considers slots whose _card is null, and
	/// RemoveCardAnimalByIndex empties them by index.
	/// </summary>
	public List<ItemForGame> _locatorAnimals;
	/// <summary>
	/// Drop slots shared by special and black cards; the slot's _tag decides the draw priority a
	/// placed card gets.
	/// </summary>
	public List<ItemForGame> _locatorSpecials;

	private float itemStride; // The width or height of each item graphic in world units, used to calculate layout
	/// <summary>
	/// Worked example: a visible length of 10 and a stride of 3 give CeilToInt(3.33) + 1 = 5 slots,
	/// one spare so a partly scrolled item at each edge can still be drawn.
	/// </summary>
	private int maxVisibleItems; // The maximum number of item graphics required
	
	/// <summary>
	/// Stored as an int in _filter; Update uses it to highlight the matching label, and
	/// __destroyCard uses it to rerun the same filter through its Force variant.
	/// </summary>
	public enum Filter
	{
		/// <summary>
		/// Initial value of _filter, so the first call to any toggling filter never hits its
		/// "already selected" early return.
		/// </summary>
		kNone = -1,
		kAll = 0,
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
		kByVolatili
	}

	[Serializable]
	public class ItemForGame
	{
		public ANIMAL_CardProperties _properties;
		public string				_tag;
		public int					_indexItem;
		public GameObject			_sourcecard;
		public GameObject			_card;
		public GameObject			_locator;
		public GameObject			_button;
	}

	[Serializable]
	public class ItemDef
	{
		public int					_index = -1;
		/// <summary>
		/// ReleaseCard reactivates the card instead of destroying it while this is set; the drag
		/// and remove code only ever sets it back to false.
		/// </summary>
		public bool					_dontDestroyIt;
		public bool					_used;
		/// <summary>
		/// Set in __createFromDeck when the card's ID is in _newcards; every sort that runs while
		/// _newcards is non-empty places these entries ahead of the rest.
		/// </summary>
		public bool					_new;			// se true non la distruggi!!! rimanente di quando creavi e distruggevi in continuazione. e' una patch, attento
		public ANIMAL_CardProperties _properties;
		public string				_name;
		public GameObject			_card;

		
		/// <summary>
		/// Destroys the card object and clears the reference unless _dontDestroyIt is set, in which
		/// case the object is reactivated and kept; with no card object this does nothing, so
		/// filters can call it on every entry.
		/// </summary>
		public void ReleaseCard()
		{
			if (_card != null && !_dontDestroyIt)
			{
				GameObject.DestroyObject(_card);
				_card = null;
			}
			else if (_card != null)
			{
				_card.SetActive( true );
			}
		}
		
		/// <summary>
		/// Instantiates the prefab that matches Grender, initialises it from _properties and sets
		/// its buttons for the current mode. An unknown Grender only logs a warning and returns
		/// before the final positioning, leaving _card as it was.
		/// </summary>
		public void CreateCard(bool deckManagement, bool enableFeeding, GameObject prefabBlackCard, GameObject prefabAnimalCard, GameObject prefabSpecialCard)
		{
			switch (_properties.Grender) 
			{
			case ANIMAL_CardProperties.AAcard_Grender.kBlack:
				_card = Instantiate( prefabBlackCard ) as GameObject;
				_card.SetActive( true );
				_card.GetComponent<ANIMAL_CardBlackEntity>().Create(_properties, true);
				if(deckManagement)
				{
					_card.GetComponent<ANIMAL_CardBlackEntity>().ShowInfoButton();
					// The 0.48 scale is applied only in deck management; on the match screen cards
					// keep the prefab's own scale.
					_card.transform.localScale = new Vector3( 0.48f, 0.48f, 1f );
					_card.GetComponent<ANIMAL_CardBlackEntity>().ShowDestroyButton();
				}
				else
				{
					_card.GetComponent<ANIMAL_CardBlackEntity>().HideInfoButton();
					_card.GetComponent<ANIMAL_CardBlackEntity>().HideDestroyButton();
				}
				break;
				
			case ANIMAL_CardProperties.AAcard_Grender.kMale:
			case ANIMAL_CardProperties.AAcard_Grender.kFemale:
				_card = Instantiate( prefabAnimalCard ) as GameObject;
				_card.SetActive( true );
				_card.GetComponent<ANIMAL_CardEntity>().Create(_properties, true);
				if(deckManagement)
				{
					_card.transform.localScale = new Vector3( 0.48f, 0.48f, 1f );
					_card.GetComponent<ANIMAL_CardEntity>().EnableFeeding();
					_card.GetComponent<ANIMAL_CardEntity>().ShowDestroyButton();
				}
				else
				{
					_card.GetComponent<ANIMAL_CardEntity>().DisableFeeding();
					_card.GetComponent<ANIMAL_CardEntity>().HideDestroyButton();
				}

                // The progress bar is shown for animal cards in both modes, after the
                // mode-specific setup.
                _card.GetComponent<ANIMAL_CardEntity>().ExpShowProgressBar();

                // Runs after the mode branch so that a false _enableFeeding wins over deck
                // management: feeding goes off and the destroy button is hidden even where the
                // branch above had enabled them.
                if (!enableFeeding)
				{
					_card.GetComponent<ANIMAL_CardEntity>().DisableFeeding();
					_card.GetComponent<ANIMAL_CardEntity>().HideDestroyButton();
				}

				break;
				
			case ANIMAL_CardProperties.AAcard_Grender.kSpecial:
				_card = Instantiate( prefabSpecialCard ) as GameObject;
				
				_card.SetActive( true );
				_card.GetComponent<ANIMAL_CardSpecialEntity>().Create(_properties, true);
				
				if(deckManagement)
				{
					_card.GetComponent<ANIMAL_CardSpecialEntity>().ShowInfoButton();
					_card.transform.localScale = new Vector3( 0.48f, 0.48f, 1f );
					_card.GetComponent<ANIMAL_CardSpecialEntity>().ShowDestroyButton();
				}
				else
				{
					_card.GetComponent<ANIMAL_CardSpecialEntity>().HideInfoButton();
					_card.GetComponent<ANIMAL_CardSpecialEntity>().HideDestroyButton();
				}
				break;
				
			default:
				Debug.LogWarning( "Errore carta non creata!" );
				return;
			}
			// Every created card starts far to the side at (1000, 1000); CustomizeListObject moves
			// it onto its slot right after creation.
			_card.transform.position = new Vector3( 1000, 1000, 0f );
		}
	}
	
	/// <summary>
	/// Master list of deck entries. Every filter sorts it in place, so indices kept in
	/// _currentItems, _enabledBeforeMessagBox or ItemForGame._indexItem hold only until the next
	/// sort.
	/// </summary>
	public List< ItemDef >	_allItems = new List< ItemDef >();

	// The lists' sorts put black cards first: -1 or 1 when only one of the two is black, else 0 (the sort's other rules decide).
	static int BlacksFirst(ItemDef x, ItemDef y)
	{
		bool xBlack = x._properties._grender == ANIMAL_CardProperties.AAcard_Grender.kBlack;
		bool yBlack = y._properties._grender == ANIMAL_CardProperties.AAcard_Grender.kBlack;
		return xBlack == yBlack ? 0 : (xBlack ? -1 : 1);
	}

	/// <summary>
	/// Indices into _allItems for the active filter, in display order; position i in this list is
	/// drawn at x = i * itemStride inside the scroll content.
	/// </summary>
	public List< int >		_currentItems = new List< int >();
	
	private List< GameObject > _cardUsed = new List< GameObject >();

	/// <summary>
	/// Subscribed to the scroll area's OnDisableScroll in OnEnable. If a card is currently picked,
	/// its properties are marked selected and an idle state moves to kMoveCard, so the next Update
	/// clones the card for dragging; with nothing picked it does nothing.
	/// </summary>
	private void HandleOnDisableScroll( Vector3 pt )
	{
		if(_currentCardSelected == null) return;
		
		ANIMAL_CardEntity card = _currentCardSelected.GetComponent<ANIMAL_CardEntity>();
		card.Properties._selected = true;
		
		if(_state == State.kIdle)
			_state = State.kMoveCard;
	}

	// per il tutorial
	public void Handle_LoadingOpened()
	{
		_scrollableArea.enabled = false;

		if(_deckManagement)
		{
			bool show = PlayerPrefs.GetInt( "_tutorial3" ) > 0;
            if(_checkTutorial)
                show = false;
            if (!show)
			{
				// The flag is saved before the tutorial is created, so the tutorial counts as seen
				// even if it is never finished.
				PlayerPrefs.SetInt( "_tutorial3", 1 );
				PlayerPrefs.Save();
				_tutorial = Instantiate( _prefabTutorial ) as GameObject;
				_tutorial.SetActive( true );
				_tutorial.GetComponent<ANIMAL_Tutorial>().AddTexts( 
					new int[2]{3020,			//Ricordati come funziona il tuo deck!
						       3021 }				//Ghiaccio e Pane riempiono uno spazio Animale e un Cartello Speciale;
				);
				// The finish handler clears _tutorial and re-enables scrolling; until then
				// filters, Update and DestroyCard all return early.
				_tutorial.GetComponent<ANIMAL_Tutorial>().OnTutorialFinished+= HandleTutorial_OnTutorialFinished;
			}
			else _scrollableArea.enabled = true;
		}
		else
		{
			bool show = PlayerPrefs.GetInt( "_tutorial4" ) > 0;
            if (_checkTutorial)
                show = false;
			// Offline play forces the in-game tutorial branch below, which then shows on every
			// offline opening because show never becomes true.
			if (ANIMAL_GameData.OFFLINE)
			{
				show = false;
			}
			if(show)
            {
				_scrollableArea.enabled = true;
				// show messageBox

				int deckmessage = PlayerPrefs.GetInt( "_deckmessage" );
				// On a returning match visit the prompts come one per opening: first the message
				// box with text 100, then on a later opening the slot tutorial, then nothing.
				if(deckmessage == 0) 
				{
					PlayerPrefs.SetInt("_deckmessage", 1);
					PlayerPrefs.Save();
					ShowMessageBox(100, 5, string.Empty);
				}
				else
				{
					int tutorial4slots = PlayerPrefs.GetInt( "_tutorial4slots" );
					if(tutorial4slots == 0) 
					{
						PlayerPrefs.SetInt( "_tutorial4slots", 1 );
						PlayerPrefs.Save();
						_tutorial = Instantiate( _prefabTutorial ) as GameObject;
						_tutorial.SetActive( true );
						_tutorial.GetComponent<ANIMAL_Tutorial>().AddTexts( 
							new int[1]{3113 }				//Ora puoi ospitare nel Deck un massimo di una Carta Special, un Cartello Black e quattro Carte Animali
						);
						_tutorial.GetComponent<ANIMAL_Tutorial>().OnTutorialFinished+= HandleTutorial_OnTutorialFinished;
					}
				}

            }
			else //tutorialInGame
			{
				PlayerPrefs.SetInt( "_tutorial4", 1 );
				PlayerPrefs.Save();
				_tutorial = Instantiate( _prefabTutorial ) as GameObject;
				_tutorial.SetActive( true );
				_tutorial.GetComponent<ANIMAL_Tutorial>().AddTexts( new int[2]{3030,3031} );
				_tutorial.GetComponent<ANIMAL_Tutorial>().OnTutorialFinished+= HandleTutorial_OnTutorialFinished;
			}
		}
	}
	
	/// <summary>
	/// Unsubscribes and drops the tutorial reference without destroying the object, which releases
	/// the blocks on filters and Update. Scrolling stays off while an object tagged
	/// "MessageBoxPartitaCreata" exists.
	/// </summary>
	private void HandleTutorial_OnTutorialFinished()
	{
		_tutorial.GetComponent<ANIMAL_Tutorial>().OnTutorialFinished-= HandleTutorial_OnTutorialFinished;
		_tutorial = null;
		if (GameObject.FindWithTag("MessageBoxPartitaCreata") != null) return;
		_scrollableArea.enabled = true;
	}

	[Space(10)]
	private int[] _newcards = new int[0];

	/// <summary>
	/// Posts the player's id to the reset endpoint; OnDisable starts it. Failures are only logged
	/// and the reply is only printed.
	/// </summary>
	private IEnumerator __resetNewCards()
	{
		WWWForm form = new WWWForm();
		if (ANIMAL_GameData.Instance != null && ANIMAL_GameData.Instance.Player.GetID() >= 0)
		{
			form.AddField("user_id", ANIMAL_GameData.Instance.Player.GetID().ToString());
		}
		else
		{
			// With no game data or a negative player id, a fixed user id is posted instead.
			form.AddField("user_id", "77940");
		}

		WWW www = new WWW(ANIMAL_Urls.kResetNewCards, form);
		yield return www;
		
		if (!string.IsNullOrEmpty(www.error))
		{
			DebugConsole.LogError(www.error);
			yield break;
		}
	
		Debug.Log("__resetNewCards:");
		Debug.Log(www.text);
	}

	/// <summary>
	/// Posts the user id, waits for the reply and parses XML of the form &lt;result&gt;&lt;card_id
	/// value="..."/&gt;...&lt;/result&gt;. The callback runs only when a result element exists; on
	/// a network error or a missing result it never runs, so _newcards stays empty.
	/// </summary>
	private IEnumerator __getNewCards(Action<int[]> ids)
	{
		int[] ret = new int[0];

		WWWForm form = new WWWForm();
		if (ANIMAL_GameData.Instance != null && ANIMAL_GameData.Instance.Player.GetID() >= 0)
		{
			form.AddField("user_id", ANIMAL_GameData.Instance.Player.GetID().ToString());
		}
		else
		{
			form.AddField("user_id", "77940");
		}
	
		WWW www = new WWW(ANIMAL_Urls.kGetNewCards, form);
		yield return www;
		
		if (!string.IsNullOrEmpty(www.error))
		{
			DebugConsole.LogError(www.error);
			yield break;
		}
		
		Debug.Log("__getNewCards:");
		Debug.Log(www.text);
		
		XDocument doc = XDocument.Parse(www.text);

		XElement nodesResult =((XContainer)doc).Element("result");
		if (nodesResult != null)
		{
			XElement nodeResult = nodesResult;
			if (nodeResult != null)
			{
				XElement messageNode = nodeResult.Element("message");
				if (messageNode != null)
				{
					Debug.Log(nodeResult.Value);
				}
				XElement errorNode = nodeResult.Element("error");
				if (errorNode != null)
				{
					// A negative error id is logged through ReturnStringError; parsing still goes
					// on and any card_id elements are read.
					int error = int.Parse(errorNode.Attribute("id").Value);
					if (error < 0)
					{
						Debug.LogError(ANIMAL_ServerProtocol.ReturnStringError(error));
					}
				}
				// Two passes over the same elements: the first counts them to size the array, the
				// second fills it. A card_id with no value attribute leaves its slot unfilled, so
				// three nodes with the middle one missing give [first, third, 0].
				IEnumerable<XElement> cardNodes = nodeResult.Elements("card_id");
				int index = 0;
				int count = 0;
				foreach (XElement card in cardNodes)
				{
					count++;
				}
				ret = new int[count];
				
				foreach (XElement card in cardNodes)
				{
					XAttribute att = card.Attribute("value");
					if (att != null)
					{
						ret[index++] = int.Parse(att.Value);
					}
				}
				ids(ret);
			}
		}
	}

	/// <summary>
	/// Builds _allItems from the player's deck. It waits one frame, then waits for the new-card
	/// list (yielding an IEnumerator runs it as a nested coroutine), optionally replaces the deck
	/// from a text asset, adds one entry per kept card per frame while advancing the loading bar,
	/// and finally applies the starting filter.
	/// </summary>
	IEnumerator __createFromDeck()
	{
		yield return new WaitForEndOfFrame();

        // The lambda stores the server's IDs so that the _new flags set in the loop below can see
        // them; if the callback never runs, no card is flagged new.
        yield return __getNewCards(new Action<int[]>(ids =>
            {
                _newcards = ids;
            }));


	    if (_test)
	    {
	        List<string> cards = new List<string>();
	        char[] splitters = new char[] { '\n' };
	        string[] row = _debugTestCards.text.Split(splitters,
	            System.StringSplitOptions.RemoveEmptyEntries);
	        foreach (string s in row)
	        {
	            // Rows starting with '#' are skipped; RemoveEmptyEntries has already dropped blank
	            // rows produced by consecutive newlines.
	            if (s[0] == '#') continue;
	            if (s.Length == 0) continue;
	            cards.Add(s);
	        }
	        // The kept rows are rejoined with a trailing "\n" each: "#x\nA\nB" becomes "A\nB\n".
	        string sDebug = string.Empty;
	        for (int i = 0; i < cards.Count; i++)
	        {
	            sDebug = sDebug + cards[i] + "\n";
	        }
	        if (ANIMAL_GameData.Instance)
	        {
	            ANIMAL_GameData.Instance.Player.Deck.CreateDeck(sDebug);
	        }
	    }

	    // Runs after the test block, so when both apply CreateDeck is called twice, with the test
	    // text first and the offline text second.
	    if (ANIMAL_GameData.OFFLINE && !_deckManagement)
        {
            List<string> cards = new List<string>();
            char[] splitters = new char[] { '\n' };
            string[] row = _offlineCards.text.Split(splitters,
                System.StringSplitOptions.RemoveEmptyEntries);
            foreach (string s in row)
            {
                if (s[0] == '#') continue;
                if (s.Length == 0) continue;
                cards.Add(s);
            }
            string sDebug = string.Empty;
            for (int i = 0; i < cards.Count; i++)
            {
                sDebug = sDebug + cards[i] + "\n";
            }
            if (ANIMAL_GameData.Instance)
            {
                ANIMAL_GameData.Instance.Player.Deck.CreateDeck(sDebug);
            }
        }
      
        // Stays 0 when there is no game data, which also keeps the loop below from touching
        // ANIMAL_GameData.Instance.
        int count = 0;
		if (ANIMAL_GameData.Instance != null)
        {
            count = ANIMAL_GameData.Instance.Player.Deck.Count;
        }
		
		// Every deck card advances the bar by one step, whether it is kept or skipped, so the bar
		// reaches SetMaxSteps(count) exactly.
		if(_loadingClosed)
			_loadingClosed.GetComponent<ANIMAL_GameLoading>().SetMaxSteps(count);

	    for (int i = 0; i < count; i++)
	    {
	        ANIMAL_Deck deck = ANIMAL_GameData.Instance.Player.Deck;
	        ANIMAL_CardProperties properties = deck.Get(i);

	        ANIMAL_CardProperties.AAcard_Grender grender = properties.Grender;
	        // The dungeon filter applies only to animal cards; special and black cards are always
	        // kept. In a filter-card mission an animal whose Type equals neither _filterCardType1
	        // nor _filterCardType2 is dropped: with filters 2 and 5, a card of type 3 is skipped.
	        if (grender != ANIMAL_CardProperties.AAcard_Grender.kSpecial &&
	            grender != ANIMAL_CardProperties.AAcard_Grender.kBlack)
	        {
	            if (ANIMAL_DungeonMenu.CurrentMission != null)
	            {
	                if (ANIMAL_DungeonMenu.CurrentMission._type == DungeonMissionType.kEasyFilterCard ||
	                    ANIMAL_DungeonMenu.CurrentMission._type == DungeonMissionType.kNormalFilterCard ||
	                    ANIMAL_DungeonMenu.CurrentMission._type == DungeonMissionType.kHardFilterCard)
	                {
	                    if (ANIMAL_DungeonMenu.CurrentMission._filterCardType1 != (int) properties.Type &&
	                        ANIMAL_DungeonMenu.CurrentMission._filterCardType2 != (int) properties.Type)
	                    {
                            if (_loadingClosed)
                                _loadingClosed.GetComponent<ANIMAL_GameLoading>().NextSteps();
	                        continue;
	                    }
	                }
	            }
	        }
	        ItemDef item = new ItemDef();
	        // Keeps the card's position in the player's deck; after the first sort this no longer
	        // matches the entry's place in _allItems.
	        item._index = i;
	        item._properties = properties;
	        item._name = properties._name;
	        // Linear scan of the server IDs; a match marks the entry new, which the sorts and
	        // ApplyNewIcon read later.
	        foreach (int id in _newcards)
	        {
	            if (id == properties.ID)
	            {
	                item._new = true;
	                break;
	            }
	        }
	        _allItems.Add(item);

            if (_loadingClosed)
                _loadingClosed.GetComponent<ANIMAL_GameLoading>().NextSteps();

	        // Yields once per card so the loading screen can update between entries.
	        yield return new WaitForEndOfFrame();
	    }

		// Management starts on the full list and the match screen on animals only. _filter is
		// still kNone here, so neither toggle guard returns early, but both return without
		// building the list if a message box or tutorial is already open.
		if(_deckManagement)
			FilterByAll();
		else FilterByExp();
		_loadingClosed.GetComponent<ANIMAL_GameLoading>().Hide();

		// Frees assets left unreferenced by the build and the first card instantiations.
		Resources.UnloadUnusedAssets();
	}

	/// <summary>
	/// Subscribed to the scroll area's OnScroll in OnEnable; every scroll step recomputes which
	/// slots and cards are in view.
	/// </summary>
	void OnScroll( tk2dUIScrollableArea scrollableArea )
	{
		UpdateListGraphics();
	}

	/// <summary>
	/// Places layout slot itemId at itemId * itemStride (item 3 with a stride of 2.5 sits at x =
	/// 7.5) and, when the index is inside the filtered list, creates that entry's card, covers it
	/// if a locator already holds the same card, and places it over the slot. An itemId past the
	/// end of the list only moves the slot.
	/// </summary>
	void CustomizeListObject( Transform contentRoot, int itemId )
	{
		contentRoot.localPosition = new Vector3( itemId * itemStride, 0, 0 );
		if ( itemId < _currentItems.Count )
		{
			int index = _currentItems[itemId];
			_allItems[index].CreateCard(_deckManagement, _enableFeeding, _prefabBlackCard, _prefabAnimalCard, _prefabSpecialCard);
			// Locators are matched by reference to the same properties object, not by card ID, so
			// a card already on the board shows its cover and has its skin collider off and cannot
			// be dragged again.
			foreach (ItemForGame locatorAnimal in _locatorAnimals)
			{
				if (locatorAnimal._properties == _allItems[_currentItems[itemId]]._properties)
				{
					_allItems[index]._card.GetComponent<ANIMAL_CardEntity>().ShowCover();
					_allItems[index]._card.GetComponent<ANIMAL_CardEntity>().ObjectSkin.GetComponent<BoxCollider2D>().enabled = false;
				}
			}
			// Special and black cards are read through ANIMAL_CardEntity here as well, the same
			// way Update reads every picked card.
			foreach (ItemForGame locatorSpecial in _locatorSpecials)
			{
				if (locatorSpecial._properties == _allItems[index]._properties)
				{
					_allItems[index]._card.GetComponent<ANIMAL_CardEntity>().ShowCover();
					_allItems[index]._card.GetComponent<ANIMAL_CardEntity>().ObjectSkin.GetComponent<BoxCollider2D>().enabled = false;
				}
			}
			_allItems[index]._card.SetActive(true);
			_allItems[index]._card.GetComponent<ANIMAL_CardEntity>().RestoreAnimal();
            // Cards are parented to the slot's parent rather than to the slot, so DoSetActive on a
            // slot never hides a card; cards leave view only through ReleaseCard or Reset.
            _allItems[index]._card.transform.parent = contentRoot.parent;
            if (_deckManagement)
            {
                // The offset aligns the card with its slot; deck management uses the larger offset
                // to go with its 0.48-scale cards, the match screen the smaller one.
                _allItems[index]._card.transform.position = contentRoot.position + new Vector3(1.26f, -1.89f, 0);
            }
            else
            {
                _allItems[index]._card.transform.position = contentRoot.position + new Vector3(0.76f, -1.12f, 0);
            }
		}
	}

	// Variables maintained to optimize item view generation

	private List<Transform> cachedContentItems = new List<Transform>(); // Stores the active instace of content items from the left
																		// to the right of the visible area.
																		// They occupy the same positions in _scrollableArea.contentContainer
																		// as they do in the visible area.
	private List<Transform> unusedContentItems = new List<Transform>(); // Stores unused views for re-use
	private int firstCachedItem = -1; // Used to track the item index of the first cached content item.
	
	/// <summary>
	/// Keeps a window of slots over the visible part of the list. With refill, the cached slots are
	/// hidden, the cache is cleared, maxVisibleItems is recomputed, the scroll goes back to 0 and a
	/// fresh batch of slots is instantiated into the unused pool. Then the first visible index is
	/// computed, the content length is updated, slots that left view are recycled and slots that
	/// came into view are filled.
	/// </summary>
	void UpdateListGraphics(bool refill = false)
	{
		if ( refill )
		{
			firstCachedItem = -1;
			foreach (Transform cached in cachedContentItems) DoSetActive( cached, false );
			cachedContentItems.Clear();
			maxVisibleItems = Mathf.CeilToInt( _scrollableArea.VisibleAreaLength / itemStride ) + 1;

			_scrollableArea.SetScrollPercentWithoutEvent( 0 );

			float itemPosition = 0;
			for ( int i = 0; i < maxVisibleItems; ++i )
			{
				tk2dUILayout item = Instantiate( _prefabItem ) as tk2dUILayout;
				item.transform.parent = _scrollableArea.contentContainer.transform;
				item.transform.localPosition = new Vector3( itemPosition, 0, 0 );
				DoSetActive( item.transform, false );
				unusedContentItems.Add( item.transform );
				itemPosition += itemStride;
			}
		}
		
		// Number of the item in the normalized content that is farthest to the upper left corner of the visible area
		float percentOffset = _scrollableArea.Value * ( _scrollableArea.ContentLength - _scrollableArea.VisibleAreaLength );
		int firstVisibleItem = Mathf.FloorToInt( percentOffset / itemStride );
		
		// We always have to check content length in case it changes.
		
		// Set the scrollable area content length to the number of list items times the width of each piece of graphic
		float contentLength = _currentItems.Count * itemStride;
		if ( !Mathf.Approximately( contentLength, _scrollableArea.ContentLength ) )
		{
			// If our content length has changed, we need to update the scroll bar to match
			// This keeps the scroll bar's position and size updated correctly
			
			if ( contentLength < _scrollableArea.VisibleAreaLength )
			{
				// If our content will fit inside the maximum extents of the scrollable area
				// we need to move all items to the start of the area, reposition the scroll bar's
				// handle, and clear the cached content array
				
				// Move the scrollable area back to the starting position
				_scrollableArea.Value = 0;
				
				// Remove all cached items
				for ( int i = 0; i < cachedContentItems.Count; ++i )
				{
					DoSetActive( cachedContentItems[i], false );
					unusedContentItems.Add( cachedContentItems[i] );
				}
				cachedContentItems.Clear();
				firstCachedItem = -1;
				
				firstVisibleItem = 0;
			}
			
			// Set the content length on the scrollable area
			// This bases the scroll limit on this length and repositions the scroll handle
			_scrollableArea.ContentLength = contentLength;

			if (_scrollableArea.ContentLength > 0)
			{
				// Set the scroll position to represent where we were before
				// Because we might decrease the content length, it's possible that
				// the content is mis-aligned with the new maximum scroll limits.
				// The prior values we calculated thus no longer apply.
				// This reacquires the values based on the new scroll limit.
				_scrollableArea.Value = percentOffset / (_scrollableArea.ContentLength - _scrollableArea.VisibleAreaLength);
			}
		}
		
		// Update list item graphics
		// This is optimized to keep the prior item graphic data so we don't have to re-clone items when
		// the list is scrolling.
		
		// The index of the item that lies beyond the last visible piece of content.
		// This can imagined like a clipping plane delimiting the last piece of content to display.
		int boundaryItem = Mathf.Min( firstVisibleItem + maxVisibleItems, _currentItems.Count );
		
		// Check if the cached range has passed out of the visible area on the left
		while ( firstCachedItem >= 0 && firstCachedItem < firstVisibleItem )
		{
			++firstCachedItem;
			DoSetActive( cachedContentItems[0], false );
			unusedContentItems.Add( cachedContentItems[0] );
			cachedContentItems.RemoveAt( 0 );
			
			if ( cachedContentItems.Count == 0 )
				firstCachedItem = -1;
		}
		
		// Check if the cached range extends past the right boundary
		while ( firstCachedItem >= 0 && firstCachedItem + cachedContentItems.Count > boundaryItem )
		{
			DoSetActive( cachedContentItems[cachedContentItems.Count - 1], false );
			unusedContentItems.Add( cachedContentItems[cachedContentItems.Count - 1] );
			cachedContentItems.RemoveAt( cachedContentItems.Count - 1 );
			
			if ( cachedContentItems.Count == 0 )
				firstCachedItem = -1;
		}
		
		// With no cache, slots are taken from the front of the unused pool for items
		// firstVisibleItem up to the boundary; the pool holds maxVisibleItems slots, which is
		// enough for that range.
		if (firstCachedItem < 0)
		{
			// If we don't have any cached items, create one from the visible item and fill it in
			firstCachedItem = firstVisibleItem;
			for ( int contentItem = Mathf.Min( firstCachedItem + maxVisibleItems, _currentItems.Count ), i = firstCachedItem; i < contentItem; ++i )
			{
				Transform content = unusedContentItems[0];
				cachedContentItems.Add( content );
				unusedContentItems.RemoveAt( 0 );
				CustomizeListObject( content, i );
				DoSetActive( content, true );
			}
		}
		else
		{
			// Remove any items that we cached from the left that we no longer see
			for (int i = 0; i < firstCachedItem; i++)
			{
				if (_allItems[_currentItems[i]]._card != null)
				{
					_allItems[_currentItems[i]]._card.GetComponent<ANIMAL_CardEntity>().SetAnimal(null, false);
					_allItems[_currentItems[i]]._card.transform.parent = null;
					_allItems[_currentItems[i]].ReleaseCard();
				}
			}
			// Remove any items that we cached from the right that we no longer see
            for (int i = boundaryItem; i < _currentItems.Count; i++)
			{
				if (_allItems[_currentItems[i]]._card != null)
				{
					_allItems[_currentItems[i]]._card.GetComponent<ANIMAL_CardEntity>().SetAnimal(null, false);
					_allItems[_currentItems[i]]._card.transform.parent = null;
					_allItems[_currentItems[i]].ReleaseCard();
				}
			}

			// Add items to the left that have come into view
			while ( firstCachedItem > firstVisibleItem )
			{
				--firstCachedItem;
				Transform content = unusedContentItems[0];
				unusedContentItems.RemoveAt(0);
				cachedContentItems.Insert(0, content);
				CustomizeListObject( content, firstCachedItem );
				DoSetActive( content, true );
			}
			
			// Add items to the right that have come into view
			while ( firstCachedItem + cachedContentItems.Count < boundaryItem )
			{
				Transform content = unusedContentItems[0];
				unusedContentItems.RemoveAt( 0 );
				CustomizeListObject( content, firstCachedItem + cachedContentItems.Count );
				cachedContentItems.Add( content );
				DoSetActive( content, true );
			}
		}

        // Nuove funzionalita'
		ApplyNewIcon();
		Resources.UnloadUnusedAssets();
	}
	
	/// <summary>
	/// Hides, detaches and parks every existing card at (9999, 9999) and scrolls back to the start
	/// without raising OnScroll. Nothing is destroyed here; each filter calls ReleaseCard
	/// afterwards.
	/// </summary>
	void Reset()
	{
		_touch = false;
		foreach (ItemDef item in _allItems)
		{
			if (item._card != null)
			{
				item._card.transform.position = new Vector3(9999, 9999, item._card.transform.position.z);
				item._card.gameObject.SetActive(false);
				item._card.GetComponent<ANIMAL_CardEntity>().SetAnimal(null, false);
				item._card.transform.parent = null;
			}
		}
		_scrollableArea.SetScrollPercentWithoutEvent( 0 );
	}

	/// <summary>
	/// Shows every card. If the same filter is already active it returns without change; otherwise
	/// the entries are sorted by Power, highest first (new cards first while _newcards is
	/// non-empty), then grouped as animals, then black cards, then specials. Example: a special at
	/// 3, a black at 5 and animals at 7 and 4 display as 7, 4, 5, 3.
	/// </summary>
	private void FilterByAll()
	{
		// Clears any touch in progress so a drag started before the filter change does not carry
		// over to the new list.
		_touch = false;
		if (_messageBox != null) return;
		if (_tutorial != null) return;

		if (_filter != (int)Filter.kAll)
			_filter = (int)Filter.kAll;
		else
			return;

		DebugConsole.LogWarning("FilterByAll pressed");
		Reset();

		if (_newcards.Length > 0)
        {
            // List.Sort is not stable, so entries with equal Power can swap places between calls.
            _allItems.Sort((x, y) =>
            {
                if (x._new && !y._new)
                {
                    return -1;
                }
                else if (!x._new && y._new)
                {
                    return 1;
                }
                else if (x._properties.Power == y._properties.Power)
                {
                    return 0;
                }
                else if (x._properties.Power < y._properties.Power)
                {
                    return 1;
                }
                return -1;
            });
        }
	    else
        {
            _allItems.Sort((x, y) =>
            {
                if (x._properties.Power == y._properties.Power)
                {
                    return 0;
                }
                else if (x._properties.Power < y._properties.Power)
                {
                    return 1;
                }
                return -1;
            });
        }

	    _currentItems.Clear();
		_currentItems = new List<int>();
		List<int> islands = new List<int>();
		List<int> specials = new List<int>();
		for (int i = 0; i < _allItems.Count; i++)
		{
			if (_allItems[i]._properties._grender == ANIMAL_CardProperties.AAcard_Grender.kBlack)
			{
				islands.Add(i);
			}
			else if (_allItems[i]._properties._grender == ANIMAL_CardProperties.AAcard_Grender.kSpecial)
			{
				specials.Add(i);
			}
			else _currentItems.Add(i);
		}

		// Inserting at Count is an append; black cards follow all animals, and specials follow the
		// black cards.
		_currentItems.InsertRange(_currentItems.Count, islands);
		_currentItems.InsertRange(_currentItems.Count, specials);

		// Every entry lands in one of the three groups, so this releases every card before the
		// slots are rebuilt.
		foreach (int cardIndex in _currentItems)
		{
			if (_allItems[cardIndex]._card != null)
			{
				_allItems[cardIndex].ReleaseCard();
			}	
		}

		UpdateListGraphics(true);
	}

	/// <summary>
	/// Same as FilterByAll without the "already selected" check; __destroyCard calls it to rebuild
	/// the list after an entry is removed, while _filter is already kAll.
	/// </summary>
	private void FilterByAllForce()
	{
				_touch = false;
				if (_messageBox != null) return;
				if (_tutorial != null) return;

				DebugConsole.LogWarning("FilterByAll pressed");
				Reset();

				_currentItems = new List<int>();
				if (_newcards.Length > 0)
				{
					_allItems.Sort((x, y) =>
					               {
						if (x._new && !y._new)
						{
							return -1;
						}
						else if (!x._new && y._new)
						{
							return 1;
						}
						else if (x._properties.Power == y._properties.Power)
						{
							return 0;
						}
						else if (x._properties.Power < y._properties.Power)
						{
							return 1;
						}
						return -1;
					});
				}
				else
				{
					_allItems.Sort((x, y) =>
					               {
						if (x._properties.Power == y._properties.Power)
						{
							return 0;
						}
						else if (x._properties.Power < y._properties.Power)
						{
							return 1;
						}
						return -1;
					});
				}
				
				List<int> islands = new List<int>();
				List<int> specials = new List<int>();
				for (int i = 0; i < _allItems.Count; i++)
				{
					if (_allItems[i]._properties._grender == ANIMAL_CardProperties.AAcard_Grender.kBlack)
					{
						islands.Add(i);
					}
					else if (_allItems[i]._properties._grender == ANIMAL_CardProperties.AAcard_Grender.kSpecial)
					{
						specials.Add(i);
					}
					else _currentItems.Add(i);
				}
				
				_currentItems.InsertRange(_currentItems.Count, islands);
				_currentItems.InsertRange(_currentItems.Count, specials);
				
				// ReleaseCard handles a missing card object itself, so no null check is needed
				// before it.
				foreach (int cardIndex in _currentItems)
				{
					_allItems[cardIndex].ReleaseCard();
				}
				
				UpdateListGraphics(true);
			}

	/// <summary>
	/// Linear membership test of the card's ID in the server's new-card list.
	/// </summary>
	private bool __IsNew(ANIMAL_CardProperties properties)
	{
	    int id = properties.ID;
        foreach (int cid in _newcards)
        {
            if (id == cid) return true;
        }
        return false;
	}

	/// <summary>
	/// Turns the "new" badge on for each visible card whose ID is in _newcards. It never turns a
	/// badge off, and it checks all three entity types because a card object may carry any of them.
	/// </summary>
	private void ApplyNewIcon()
	{
		foreach(var item in _currentItems)
	    {
	        ItemDef idef = _allItems[item];
	        if (idef._card == null) continue;
            ANIMAL_CardEntity card = idef._card.GetComponent<ANIMAL_CardEntity>();
	        if (card != null)
	        {
	            if (__IsNew(card.Properties))
	            {
                    card.ObjectNew.SetActive(true);
	            }
	        }
            ANIMAL_CardSpecialEntity special = idef._card.GetComponent<ANIMAL_CardSpecialEntity>();
            if (special != null)
            {
                if (__IsNew(special.Properties))
                {
                    special.ObjectNew.SetActive(true);
                }
            }
            ANIMAL_CardBlackEntity black = idef._card.GetComponent<ANIMAL_CardBlackEntity>();
            if (black != null)
            {
                if (__IsNew(black.Properties))
                {
                    black.ObjectNew.SetActive(true);
                }
            }
        }
	}

    /// <summary>
    /// Shows animal cards only: special and black entries and entries without properties are
    /// skipped. The sort is Power, highest first, with new cards first while _newcards is
    /// non-empty. Unlike FilterByAll it leaves _touch unchanged.
    /// </summary>
    private void FilterByExp()
    {
        if (_messageBox != null) return;
        if (_tutorial != null) return;

        if (_filter != (int)Filter.kByExp)
            _filter = (int)Filter.kByExp;
        else
            return;

        DebugConsole.LogWarning("FilterByAll pressed");
        Reset();

        _currentItems = new List<int>();
        
        if (_newcards.Length > 0)
        {
            _allItems.Sort((x, y) =>
            {
                if (x._new && !y._new)
                {
                    return -1;
                }
                else if (!x._new && y._new)
                {
                    return 1;
                }
                else if (x._properties.Power == y._properties.Power)
                {
                    return 0;
                }
                else if (x._properties.Power < y._properties.Power)
                {
                    return 1;
                }
                return -1;
            });
        }
        else
        {
            _allItems.Sort((x, y) =>
            {
                if (x._properties.Power == y._properties.Power)
                {
                    return 0;
                }
                else if (x._properties.Power < y._properties.Power)
                {
                    return 1;
                }
                return -1;
            });
        }
        for (int i = 0; i < _allItems.Count; i++)
        {
            // The null check runs before Grender is read, so an entry without properties is
            // skipped safely.
            if (_allItems[i]._properties == null) continue;
            if (_allItems[i]._properties.Grender == ANIMAL_CardProperties.AAcard_Grender.kSpecial) continue;
            if (_allItems[i]._properties.Grender == ANIMAL_CardProperties.AAcard_Grender.kBlack) continue;
            _currentItems.Add(i);
            // Only kept entries are released here; the cards of skipped special and black entries
            // were already hidden and detached by Reset.
            if (_allItems[i]._card != null)
            {
                _allItems[i].ReleaseCard();
            }
        }
        UpdateListGraphics(true);
    }

    /// <summary>
    /// Force variant used by __destroyCard while _filter is already kByExp. Its sort also puts
    /// black cards first, but the loop below leaves them out, so the result matches FilterByExp.
    /// </summary>
    private void FilterByExpForce()
    {
        if (_messageBox != null) return;
        if (_tutorial != null) return;

        DebugConsole.LogWarning("FilterByAll pressed");
        Reset();

        _currentItems.Clear();

        if (_newcards.Length > 0)
        {
            _allItems.Sort((x, y) =>
            {
                int blacks = BlacksFirst(x, y);
                if (blacks != 0)
                {
                    return blacks;
                }
                else if (x._new && !y._new)
                {
                    return -1;
                }
                else if (!x._new && y._new)
                {
                    return 1;
                }
                else if (x._properties.Power == y._properties.Power)
                {
                    return 0;
                }
                else if (x._properties.Power < y._properties.Power)
                {
                    return 1;
                }
                return -1;
            });
        }
        else
        {
            _allItems.Sort((x, y) =>
            {
                int blacks = BlacksFirst(x, y);
                if (blacks != 0)
                {
                    return blacks;
                }
                else if (x._properties.Power == y._properties.Power)
                {
                    return 0;
                }
                else if (x._properties.Power < y._properties.Power)
                {
                    return 1;
                }
                return -1;
            });
        }
        for (int i = 0; i < _allItems.Count; i++)
        {
            if (_allItems[i]._properties == null) continue;
            if (_allItems[i]._properties.Grender == ANIMAL_CardProperties.AAcard_Grender.kSpecial) continue;
            if (_allItems[i]._properties.Grender == ANIMAL_CardProperties.AAcard_Grender.kBlack) continue;
            _currentItems.Add(i);
            if (_allItems[i]._card != null)
            {
                _allItems[i].ReleaseCard();
            }
        }
        UpdateListGraphics(true);
    }

	/// <summary>
	/// Shows animals whose Evolution is kPet. While _newcards is non-empty the sort orders only by
	/// the _new flag, with no Power order; otherwise black cards come first, then Power from
	/// highest.
	/// </summary>
	void 	FilterByPet()
	{
		if (_messageBox != null) return;
		if (_tutorial != null) return;

		if (_filter != (int)Filter.kByPet)
			_filter = (int)Filter.kByPet;
		else
			return;

		Reset();
		_currentItems.Clear();
		
		if (_newcards.Length > 0)
        {
            _allItems.Sort((x, y) =>
            {
                if (x._new && !y._new)
                {
                    return -1;
                }
                else if (!x._new && y._new)
                {
                    return 1;
                }
                return 0;
            });
        }
	    else
        {
            _allItems.Sort((x, y) =>
            {
                int blacks = BlacksFirst(x, y);
                if (blacks != 0)
                {
                    return blacks;
                }
                else if (x._properties.Power == y._properties.Power)
                {
                    return 0;
                }
                else if (x._properties.Power < y._properties.Power)
                {
                    return 1;
                }
                return -1;
            });
        }

		for (int i = 0; i < _allItems.Count; i++)
		{

			if (_allItems[i]._properties.Grender == ANIMAL_CardProperties.AAcard_Grender.kSpecial) continue;
			if (_allItems[i]._properties.Grender == ANIMAL_CardProperties.AAcard_Grender.kBlack) continue;
			
			// Animal cards are released before the evolution test, so cards of non-pet animals are
			// destroyed too, not just hidden.
			if (_allItems[i]._card != null)
			{
				_allItems[i].ReleaseCard();
			}

            if (_allItems[i]._properties == null) continue;

			ANIMAL_CardProperties.AAcard_Evolution evolution = _allItems[i]._properties.Evolution;
			if (evolution != ANIMAL_CardProperties.AAcard_Evolution.kPet) continue;
            _currentItems.Add(i);
        }

		DebugConsole.LogWarning("FilterByPet pressed");
		
		UpdateListGraphics(true);
	}

	/// <summary>
	/// Force variant of FilterByPet for __destroyCard; identical apart from the missing toggle
	/// check.
	/// </summary>
	private void    FilterByPetForce()
	{
		if (_messageBox != null) return;
		if (_tutorial != null) return;

		Reset();
        _currentItems.Clear();

        if (_newcards.Length > 0)
        {
            _allItems.Sort((x, y) =>
            {
                if (x._new && !y._new)
                {
                    return -1;
                }
                else if (!x._new && y._new)
                {
                    return 1;
                }
                return 0;
            });
        }
	    else
        {
            _allItems.Sort((x, y) =>
            {
                int blacks = BlacksFirst(x, y);
                if (blacks != 0)
                {
                    return blacks;
                }
                else if (x._properties.Power == y._properties.Power)
                {
                    return 0;
                }
                else if (x._properties.Power < y._properties.Power)
                {
                    return 1;
                }
                return -1;
            });
        }
		for (int i = 0; i < _allItems.Count; i++)
		{
			
			if (_allItems[i]._properties.Grender == ANIMAL_CardProperties.AAcard_Grender.kSpecial) continue;
			if (_allItems[i]._properties.Grender == ANIMAL_CardProperties.AAcard_Grender.kBlack) continue;
			
			if (_allItems[i]._card != null)
			{
				_allItems[i].ReleaseCard();
			}
			
			if (_allItems[i]._properties == null) continue;
			
			ANIMAL_CardProperties.AAcard_Evolution evolution = _allItems[i]._properties.Evolution;
			if (evolution != ANIMAL_CardProperties.AAcard_Evolution.kPet) continue;
			_currentItems.Add(i);
		}
		
		DebugConsole.LogWarning("FilterByPet pressed");
		
		UpdateListGraphics(true);
	}

	/// <summary>
	/// Shows animals whose Evolution is kAdult, with the same two sort rules as FilterByPet.
	/// </summary>
	void 	FilterByAdult()
	{
		if (_messageBox != null) return;
		if (_tutorial != null) return;

		if (_filter != (int)Filter.kByAdult)
			_filter = (int)Filter.kByAdult;
		else
			return;

		Reset();
		_currentItems.Clear();

		if (_newcards.Length > 0)
        {
            _allItems.Sort((x, y) =>
            {
                if (x._new && !y._new)
                {
                    return -1;
                }
                else if (!x._new && y._new)
                {
                    return 1;
                }
                return 0;
            });
        }
	    else
        {
            _allItems.Sort((x, y) =>
            {
                int blacks = BlacksFirst(x, y);
                if (blacks != 0)
                {
                    return blacks;
                }
                else if (x._properties.Power == y._properties.Power)
                {
                    return 0;
                }
                else if (x._properties.Power < y._properties.Power)
                {
                    return 1;
                }
                return -1;
            });
        }

		for (int i = 0; i < _allItems.Count; i++)
		{
			
			if (_allItems[i]._properties.Grender == ANIMAL_CardProperties.AAcard_Grender.kSpecial) continue;
			if (_allItems[i]._properties.Grender == ANIMAL_CardProperties.AAcard_Grender.kBlack) continue;
			
			if (_allItems[i]._card != null)
			{
				_allItems[i].ReleaseCard();
			}
            if (_allItems[i]._properties == null) continue;

			ANIMAL_CardProperties.AAcard_Evolution evolution = _allItems[i]._properties.Evolution;
			if (evolution != ANIMAL_CardProperties.AAcard_Evolution.kAdult) continue;
            _currentItems.Add(i);
        }
		
		DebugConsole.LogWarning("FilterByAdult pressed");
		UpdateListGraphics(true);
	}

	/// <summary>
	/// Force variant of FilterByAdult for __destroyCard; identical apart from the missing toggle
	/// check.
	/// </summary>
	private void FilterByAdultForce()
	{
		if (_messageBox != null) return;
		if (_tutorial != null) return;
		
		Reset();
        _currentItems.Clear();

        if (_newcards.Length > 0)
        {
            _allItems.Sort((x, y) =>
            {
                if (x._new && !y._new)
                {
                    return -1;
                }
                else if (!x._new && y._new)
                {
                    return 1;
                }
                return 0;
            });
        }
	    else
        {
            _allItems.Sort((x, y) =>
            {
                int blacks = BlacksFirst(x, y);
                if (blacks != 0)
                {
                    return blacks;
                }
                else if (x._properties.Power == y._properties.Power)
                {
                    return 0;
                }
                else if (x._properties.Power < y._properties.Power)
                {
                    return 1;
                }
                return -1;
            });
        }
		for (int i = 0; i < _allItems.Count; i++)
		{
			
			if (_allItems[i]._properties.Grender == ANIMAL_CardProperties.AAcard_Grender.kSpecial) continue;
			if (_allItems[i]._properties.Grender == ANIMAL_CardProperties.AAcard_Grender.kBlack) continue;
			
			if (_allItems[i]._card != null)
			{
				_allItems[i].ReleaseCard();
			}
			if (_allItems[i]._properties == null) continue;
			
			ANIMAL_CardProperties.AAcard_Evolution evolution = _allItems[i]._properties.Evolution;
			if (evolution != ANIMAL_CardProperties.AAcard_Evolution.kAdult) continue;
			_currentItems.Add(i);
		}
		
		DebugConsole.LogWarning("FilterByAdult pressed");
		UpdateListGraphics(true);
	}

	/// <summary>
	/// Shows animals whose Evolution is kEvolved, with the same two sort rules as FilterByPet.
	/// </summary>
	private void FilterByEvoluted()
	{
		if (_messageBox != null) return;
		if (_tutorial != null) return;

		if (_filter != (int)Filter.kByEvoluted)
			_filter = (int)Filter.kByEvoluted;
		else
			return;

		Reset();
		_currentItems.Clear();
		
		if (_newcards.Length > 0)
        {
            _allItems.Sort((x, y) =>
            {
                if (x._new && !y._new)
                {
                    return -1;
                }
                else if (!x._new && y._new)
                {
                    return 1;
                }
                return 0;
            });
        }
	    else
        {
            _allItems.Sort((x, y) =>
            {
                int blacks = BlacksFirst(x, y);
                if (blacks != 0)
                {
                    return blacks;
                }
                else if (x._properties.Power == y._properties.Power)
                {
                    return 0;
                }
                else if (x._properties.Power < y._properties.Power)
                {
                    return 1;
                }
                return -1;
            });
        }

		for (int i = 0; i < _allItems.Count; i++)
		{
			
			if (_allItems[i]._properties.Grender == ANIMAL_CardProperties.AAcard_Grender.kSpecial) continue;
			if (_allItems[i]._properties.Grender == ANIMAL_CardProperties.AAcard_Grender.kBlack) continue;
			
			if (_allItems[i]._card != null)
			{
				_allItems[i].ReleaseCard();
			}
            if (_allItems[i]._properties == null) continue;

			ANIMAL_CardProperties.AAcard_Evolution evolution = _allItems[i]._properties.Evolution;
			if (evolution != ANIMAL_CardProperties.AAcard_Evolution.kEvolved) continue;
            _currentItems.Add(i);
        }
		
		DebugConsole.LogWarning("FilterByEvoluted pressed");
		UpdateListGraphics(true);
	}

	
	/// <summary>
	/// Force variant of FilterByEvoluted for __destroyCard; identical apart from the missing toggle
	/// check.
	/// </summary>
	private void FilterByEvolutedForce()
	{
		if (_messageBox != null) return;
		if (_tutorial != null) return;
		
		Reset();
        _currentItems.Clear();

        if (_newcards.Length > 0)
        {
            _allItems.Sort((x, y) =>
            {
                if (x._new && !y._new)
                {
                    return -1;
                }
                else if (!x._new && y._new)
                {
                    return 1;
                }
                return 0;
            });
        }
	    else
        {
            _allItems.Sort((x, y) =>
            {
                int blacks = BlacksFirst(x, y);
                if (blacks != 0)
                {
                    return blacks;
                }
                else if (x._properties.Power == y._properties.Power)
                {
                    return 0;
                }
                else if (x._properties.Power < y._properties.Power)
                {
                    return 1;
                }
                return -1;
            });
        }
		for (int i = 0; i < _allItems.Count; i++)
		{
			
			if (_allItems[i]._properties.Grender == ANIMAL_CardProperties.AAcard_Grender.kSpecial) continue;
			if (_allItems[i]._properties.Grender == ANIMAL_CardProperties.AAcard_Grender.kBlack) continue;
			
			if (_allItems[i]._card != null)
			{
				_allItems[i].ReleaseCard();
			}
			if (_allItems[i]._properties == null) continue;
			
			ANIMAL_CardProperties.AAcard_Evolution evolution = _allItems[i]._properties.Evolution;
			if (evolution != ANIMAL_CardProperties.AAcard_Evolution.kEvolved) continue;
			_currentItems.Add(i);
		}
		
		DebugConsole.LogWarning("FilterByEvoluted pressed");
		UpdateListGraphics(true);
	}

	/// <summary>
	/// Shows black cards whose _feeding_count_bread is above 0. Every entry's card is released
	/// first, animals and specials included.
	/// </summary>
	private void ShowBlackCards()
	{
		if (_messageBox != null) return;
		if (_tutorial != null) return;

		if (_filter != (int)Filter.kByBlacks)
			_filter = (int)Filter.kByBlacks;
		else
			return;

		Reset();
		_currentItems.Clear();

		if (_newcards.Length > 0)
        {
            _allItems.Sort((x, y) =>
            {
                if (x._new && !y._new)
                {
                    return -1;
                }
                else if (!x._new && y._new)
                {
                    return 1;
                }
                return 0;
            });
        }
	    else
        {
            _allItems.Sort((x, y) =>
            {
                int blacks = BlacksFirst(x, y);
                if (blacks != 0)
                {
                    return blacks;
                }
                else if (x._properties.Power == y._properties.Power)
                {
                    return 0;
                }
                else if (x._properties.Power < y._properties.Power)
                {
                    return 1;
                }
                return -1;
            });
        }

		for (int i = 0; i < _allItems.Count; i++)
		{

			if (_allItems[i]._card != null)
			{
				_allItems[i].ReleaseCard();
			}

            if (_allItems[i]._properties == null) continue;

			ANIMAL_CardProperties.AAcard_Grender grender = _allItems[i]._properties.Grender;
			if (grender != ANIMAL_CardProperties.AAcard_Grender.kBlack) continue;
			// A black card with a bread count of 0 is left out here, while ShowBlackCardsForce
			// lists every black card.
			if (_allItems[i]._properties._feeding_count_bread > 0)
			{
				_currentItems.Add(i);
			}
		}

		DebugConsole.LogWarning("FilterBySpecials pressed");

		UpdateListGraphics(true);
	}

    /// <summary>
    /// Rebuild used by __destroyCard under kByBlacks: like ShowBlackCards without the toggle check
    /// and without the bread-count condition.
    /// </summary>
    private void ShowBlackCardsForce()
    {
        if (_messageBox != null) return;
        if (_tutorial != null) return;
        
        Reset();
        _currentItems.Clear();
        if (_newcards.Length > 0)
        {
            _allItems.Sort((x, y) =>
            {
                if (x._new && !y._new)
                {
                    return -1;
                }
                else if (!x._new && y._new)
                {
                    return 1;
                }
                return 0;
            });
        }
	    else
        {
            _allItems.Sort((x, y) =>
            {
                int blacks = BlacksFirst(x, y);
                if (blacks != 0)
                {
                    return blacks;
                }
                else if (x._properties.Power == y._properties.Power)
                {
                    return 0;
                }
                else if (x._properties.Power < y._properties.Power)
                {
                    return 1;
                }
                return -1;
            });
        }
        
        for (int i = 0; i < _allItems.Count; i++)
        {
            
            if (_allItems[i]._card != null)
            {
                _allItems[i].ReleaseCard();
            }
            
            if (_allItems[i]._properties == null) continue;
            
            ANIMAL_CardProperties.AAcard_Grender grender = _allItems[i]._properties.Grender;
            if (grender != ANIMAL_CardProperties.AAcard_Grender.kBlack) continue;
            _currentItems.Add(i);
        }
        
        DebugConsole.LogWarning("FilterBySpecials pressed");
        
        UpdateListGraphics(true);
    }

    /// <summary>
    /// Unsubscribes and destroys the black-card tutorial, turns the filter buttons and scrolling
    /// back on, then runs ShowBlackCards, which passes its tutorial guard only because _tutorial
    /// was cleared just before.
    /// </summary>
    private void HandleTutorial_OnTutorialBlackFinished()
    {
		_tutorial.GetComponent<ANIMAL_Tutorial>().OnTutorialFinished-= HandleTutorial_OnTutorialBlackFinished;
		Destroy(_tutorial);
		_tutorial = null;

		EnableFilterButtons();
		_scrollableArea.enabled = true;
		// Eseguo la procedura vera di filterByBlack
		ShowBlackCards();
    }

	/// <summary>
	/// In deck management the first use (tracked by "__tutorialBlackCards") shows a two-page
	/// tutorial with filter buttons and scrolling off, and the list is built only when the tutorial
	/// finishes. Otherwise it goes straight to ShowBlackCards.
	/// </summary>
	private void FilterByBlacks()
	{
		if (_messageBox != null) return;

		if (_tutorial != null) return;
		
		if(_deckManagement)
		{
			int show = PlayerPrefs.GetInt("__tutorialBlackCards",0);
			if(show == 0)
			{
				PlayerPrefs.SetInt("__tutorialBlackCards",1);
				PlayerPrefs.Save();

				DisableFilterButtons();
				_scrollableArea.enabled = false;

				_tutorial = Instantiate( _prefabTutorial ) as GameObject;
				_tutorial.SetActive( true );
				_tutorial.GetComponent<ANIMAL_Tutorial>().AddTexts( 
					new int[2]{ 
						3139,		// Ricordati che le Carte Cartello vanno piazzate a terra nell'apposito spazio all'interno del Deck.
						3140	// Dovrai PIAZZARLE nelle prime 3 caselle, in alto a sinistra. (in basso a sx per Android)
				});
				_tutorial.GetComponent<ANIMAL_Tutorial>().OnTutorialFinished+= HandleTutorial_OnTutorialBlackFinished;
				
				return;
			}
		}

		ShowBlackCards();
	}

	/// <summary>
	/// Same tutorial gate as FilterByBlacks but without the message-box, tutorial and mode checks;
	/// after the first use it goes to ShowBlackCardsForce.
	/// </summary>
	private void FilterByBlacksForce()
	{
		
		int show = PlayerPrefs.GetInt("__tutorialBlackCards",0);
		if(show == 0)
		{
			PlayerPrefs.SetInt("__tutorialBlackCards",1);
			PlayerPrefs.Save();
			
			DisableFilterButtons();
			_scrollableArea.enabled = false;
			
			_tutorial = Instantiate( _prefabTutorial ) as GameObject;
			_tutorial.SetActive( true );
			_tutorial.GetComponent<ANIMAL_Tutorial>().AddTexts( 
				new int[2]{ 
					3139,		// Ricordati che le Carte Cartello vanno piazzate a terra nell'apposito spazio all'interno del Deck.
					3140	// Dovrai PIAZZARLE nelle prime 3 caselle, in alto a sinistra. (in basso a sx per Android)
			});
			_tutorial.GetComponent<ANIMAL_Tutorial>().OnTutorialFinished+= HandleTutorial_OnTutorialBlackFinished;
			
			return;
		}
		
		ShowBlackCardsForce();
	}

	/// <summary>
	/// Shows special cards only, then reorders _currentItems by Power * (int)Type, highest first,
	/// replacing the order from the _allItems sort. Example: Power 2 with type 10 gives 20 and goes
	/// before Power 3 with type 5, which gives 15.
	/// </summary>
	private void FilterBySpecials()
	{

		if (_messageBox != null) return;
		if (_tutorial != null) return;

		if (_filter != (int)Filter.kBySpecials)
			_filter = (int)Filter.kBySpecials;
		else
			return;

		Reset();

		_currentItems.Clear();

		if (_newcards.Length > 0)
        {
            _allItems.Sort((x, y) =>
            {
                if (x._new && !y._new)
                {
                    return -1;
                }
                else if (!x._new && y._new)
                {
                    return 1;
                }
                return 0;
            });
        }
	    else
        {
            _allItems.Sort((x, y) =>
            {
                int blacks = BlacksFirst(x, y);
                if (blacks != 0)
                {
                    return blacks;
                }
                else if (x._properties.Power == y._properties.Power)
                {
                    return 0;
                }
                else if (x._properties.Power < y._properties.Power)
                {
                    return 1;
                }
                return -1;
            });
        }

		for (int i = 0; i < _allItems.Count; i++)
		{

			if (_allItems[i]._card != null)
			{
				_allItems[i].ReleaseCard();
			}

			if (_allItems[i]._properties == null)
				continue;

			ANIMAL_CardProperties.AAcard_Grender grender = _allItems[i]._properties.Grender;
			if (grender != ANIMAL_CardProperties.AAcard_Grender.kSpecial) continue;
            _currentItems.Add(i);
		}

		// riordina
		 _currentItems.Sort((x, y) =>
		                    {
			if (_allItems[x]._properties.Power * (int)_allItems[x]._properties.Type == _allItems[y]._properties.Power * (int)_allItems[y]._properties.Type)
			{
				return 0;
			}
			else if (_allItems[x]._properties.Power * (int)_allItems[x]._properties.Type < _allItems[y]._properties.Power * (int)_allItems[y]._properties.Type)
			{
				return 1;
			}
			return -1;
		});

		DebugConsole.LogWarning("FilterBySpecials pressed");

		UpdateListGraphics(true);
	}

	/// <summary>
	/// Force variant of FilterBySpecials for __destroyCard, with the same selection and the same
	/// Power * Type reorder.
	/// </summary>
	private void FilterBySpecialsForce()
	{
		if (_messageBox != null) return;
		if (_tutorial != null) return;
		
		Reset();
		
		_currentItems.Clear();
		
		if (_newcards.Length > 0)
        {
            _allItems.Sort((x, y) =>
            {
                if (x._new && !y._new)
                {
                    return -1;
                }
                else if (!x._new && y._new)
                {
                    return 1;
                }
                return 0;
            });
        }
	    else
        {
            _allItems.Sort((x, y) =>
            {
                int blacks = BlacksFirst(x, y);
                if (blacks != 0)
                {
                    return blacks;
                }
                else if (x._properties.Power == y._properties.Power)
                {
                    return 0;
                }
                else if (x._properties.Power < y._properties.Power)
                {
                    return 1;
                }
                return -1;
            });
        }
		
		for (int i = 0; i < _allItems.Count; i++)
		{
			
			if (_allItems[i]._card != null)
			{
				_allItems[i].ReleaseCard();
			}
			
			if (_allItems[i]._properties == null)
				continue;
			
			ANIMAL_CardProperties.AAcard_Grender grender = _allItems[i]._properties.Grender;
			if (grender != ANIMAL_CardProperties.AAcard_Grender.kSpecial) continue;
			_currentItems.Add(i);
		}
		
		// riordina
		_currentItems.Sort((x, y) =>
		                   {
			if (_allItems[x]._properties.Power * (int)_allItems[x]._properties.Type == _allItems[y]._properties.Power * (int)_allItems[y]._properties.Type)
			{
				return 0;
			}
			else if (_allItems[x]._properties.Power * (int)_allItems[x]._properties.Type < _allItems[y]._properties.Power * (int)_allItems[y]._properties.Type)
			{
				return 1;
			}
			return -1;
		});
		
		DebugConsole.LogWarning("FilterBySpecials pressed");
		
		UpdateListGraphics(true);
	}

	/// <summary>
	/// Shows entries whose Type is kLand; selection is by Type alone and Grender is not checked.
	/// </summary>
	private void FilterByTerrestri()
	{
		if (_messageBox != null) return;
		if (_tutorial != null) return;

		if (_filter != (int)Filter.kByTerrestri)
			_filter = (int)Filter.kByTerrestri;
		else
			return;

		Reset();
		_currentItems.Clear();
		
		if (_newcards.Length > 0)
        {
            _allItems.Sort((x, y) =>
            {
                if (x._new && !y._new)
                {
                    return -1;
                }
                else if (!x._new && y._new)
                {
                    return 1;
                }
                return 0;
            });
        }
	    else
        {
            _allItems.Sort((x, y) =>
            {
                int blacks = BlacksFirst(x, y);
                if (blacks != 0)
                {
                    return blacks;
                }
                else if (x._properties.Power == y._properties.Power)
                {
                    return 0;
                }
                else if (x._properties.Power < y._properties.Power)
                {
                    return 1;
                }
                return -1;
            });
        }

		for (int i = 0; i < _allItems.Count; i++)
		{
			
			if (_allItems[i]._card != null)
			{
				_allItems[i].ReleaseCard();
			}
			
			if (_allItems[i]._properties == null) continue;
			
			ANIMAL_CardProperties.AAcard_Type type = _allItems[i]._properties.Type;
			if (type != ANIMAL_CardProperties.AAcard_Type.kLand) continue;
			_currentItems.Add(i);
		}
		
		DebugConsole.LogWarning("FilterByTerrestri pressed");
		
		UpdateListGraphics(true);
	}

	/// <summary>
	/// Force variant of FilterByTerrestri for __destroyCard; identical apart from the missing
	/// toggle check.
	/// </summary>
	private void FilterByTerrestriForce()
	{
		if (_messageBox != null) return;
		if (_tutorial != null) return;
		
		Reset();
		_currentItems.Clear();
		
		if (_newcards.Length > 0)
		{
			_allItems.Sort((x, y) =>
			               {
				if (x._new && !y._new)
				{
					return -1;
				}
				else if (!x._new && y._new)
				{
					return 1;
				}
				return 0;
			});
		}
		else
		{
			_allItems.Sort((x, y) =>
			               {
				int blacks = BlacksFirst(x, y);
				if (blacks != 0)
				{
					return blacks;
				}
				else if (x._properties.Power == y._properties.Power)
				{
					return 0;
				}
				else if (x._properties.Power < y._properties.Power)
				{
					return 1;
				}
				return -1;
			});
		}
		
		for (int i = 0; i < _allItems.Count; i++)
		{
			
			if (_allItems[i]._card != null)
			{
				_allItems[i].ReleaseCard();
			}
			
			if (_allItems[i]._properties == null) continue;
			
			ANIMAL_CardProperties.AAcard_Type type = _allItems[i]._properties.Type;
			if (type != ANIMAL_CardProperties.AAcard_Type.kLand) continue;
			_currentItems.Add(i);
		}
		
		DebugConsole.LogWarning("FilterByTerrestri pressed");
		
		UpdateListGraphics(true);
	}

	/// <summary>
	/// Shows entries whose Type is kAmphibia, selected by Type alone.
	/// </summary>
	private void FilterByAnfibii()
	{
		if (_messageBox != null) return;
		if (_tutorial != null) return;

		if (_filter != (int)Filter.kByAnfibi)
			_filter = (int)Filter.kByAnfibi;
		else
			return;

		Reset();
		_currentItems.Clear();
		
		if (_newcards.Length > 0)
        {
            _allItems.Sort((x, y) =>
            {
                if (x._new && !y._new)
                {
                    return -1;
                }
                else if (!x._new && y._new)
                {
                    return 1;
                }
                return 0;
            });
        }
	    else
        {
            _allItems.Sort((x, y) =>
            {
                int blacks = BlacksFirst(x, y);
                if (blacks != 0)
                {
                    return blacks;
                }
                else if (x._properties.Power == y._properties.Power)
                {
                    return 0;
                }
                else if (x._properties.Power < y._properties.Power)
                {
                    return 1;
                }
                return -1;
            });
        }
		
		for (int i = 0; i < _allItems.Count; i++)
		{
			
			if (_allItems[i]._card != null)
			{
				_allItems[i].ReleaseCard();
			}
            if (_allItems[i]._properties == null) continue;
            ANIMAL_CardProperties.AAcard_Type type = _allItems[i]._properties.Type;
            if (type != ANIMAL_CardProperties.AAcard_Type.kAmphibia) continue;
            _currentItems.Add(i);

        }

		DebugConsole.LogWarning("FilterByAnfibii pressed");

		UpdateListGraphics(true);
	}

	/// <summary>
	/// Force variant of FilterByAnfibii for __destroyCard; identical apart from the missing toggle
	/// check.
	/// </summary>
	private void FilterByAnfibiiForce()
	{
		if (_messageBox != null) return;
		if (_tutorial != null) return;
		
		Reset();
		_currentItems.Clear();
		
		if (_newcards.Length > 0)
		{
			_allItems.Sort((x, y) =>
			               {
				if (x._new && !y._new)
				{
					return -1;
				}
				else if (!x._new && y._new)
				{
					return 1;
				}
				return 0;
			});
		}
		else
		{
			_allItems.Sort((x, y) =>
			               {
				int blacks = BlacksFirst(x, y);
				if (blacks != 0)
				{
					return blacks;
				}
				else if (x._properties.Power == y._properties.Power)
				{
					return 0;
				}
				else if (x._properties.Power < y._properties.Power)
				{
					return 1;
				}
				return -1;
			});
		}
		
		for (int i = 0; i < _allItems.Count; i++)
		{
			
			if (_allItems[i]._card != null)
			{
				_allItems[i].ReleaseCard();
			}
			if (_allItems[i]._properties == null) continue;
			ANIMAL_CardProperties.AAcard_Type type = _allItems[i]._properties.Type;
			if (type != ANIMAL_CardProperties.AAcard_Type.kAmphibia) continue;
			_currentItems.Add(i);
			
		}
		
		DebugConsole.LogWarning("FilterByAnfibii pressed");
		
		UpdateListGraphics(true);
	}

	/// <summary>
	/// Shows entries whose Type is kWater; unlike the other type filters it also clears _touch
	/// first.
	/// </summary>
	private void FilterByAcqua()
	{
		_touch = false;
		if (_messageBox != null) return;
		if (_tutorial != null) return;

		if (_filter != (int)Filter.kByAcqua)
			_filter = (int)Filter.kByAcqua;
		else
			return;

		Reset();
		_currentItems.Clear();
		
		if (_newcards.Length > 0)
        {
            _allItems.Sort((x, y) =>
            {
                if (x._new && !y._new)
                {
                    return -1;
                }
                else if (!x._new && y._new)
                {
                    return 1;
                }
                return 0;
            });
        }
	    else
        {
            _allItems.Sort((x, y) =>
            {
                int blacks = BlacksFirst(x, y);
                if (blacks != 0)
                {
                    return blacks;
                }
                else if (x._properties.Power == y._properties.Power)
                {
                    return 0;
                }
                else if (x._properties.Power < y._properties.Power)
                {
                    return 1;
                }
                return -1;
            });
        }

		for (int i = 0; i < _allItems.Count; i++)
		{
			
			if (_allItems[i]._card != null)
			{
				_allItems[i].ReleaseCard();
			}
            if (_allItems[i]._properties == null) continue;
            ANIMAL_CardProperties.AAcard_Type type = _allItems[i]._properties.Type;
            if (type != ANIMAL_CardProperties.AAcard_Type.kWater) continue;
            _currentItems.Add(i);
        }
		
		DebugConsole.LogWarning("FilterByAcqua pressed");
		
		UpdateListGraphics(true);
	}

	/// <summary>
	/// Force variant of FilterByAcqua for __destroyCard; it does not clear _touch.
	/// </summary>
	private void FilterByAcquaForce()
	{
		if (_messageBox != null) return;
		if (_tutorial != null) return;
		
		Reset();
		_currentItems.Clear();
		
		if (_newcards.Length > 0)
		{
			_allItems.Sort((x, y) =>
			               {
				if (x._new && !y._new)
				{
					return -1;
				}
				else if (!x._new && y._new)
				{
					return 1;
				}
				return 0;
			});
		}
		else
		{
			_allItems.Sort((x, y) =>
			               {
				int blacks = BlacksFirst(x, y);
				if (blacks != 0)
				{
					return blacks;
				}
				else if (x._properties.Power == y._properties.Power)
				{
					return 0;
				}
				else if (x._properties.Power < y._properties.Power)
				{
					return 1;
				}
				return -1;
			});
		}
		
		for (int i = 0; i < _allItems.Count; i++)
		{
			
			if (_allItems[i]._card != null)
			{
				_allItems[i].ReleaseCard();
			}
			if (_allItems[i]._properties == null) continue;
			ANIMAL_CardProperties.AAcard_Type type = _allItems[i]._properties.Type;
			if (type != ANIMAL_CardProperties.AAcard_Type.kWater) continue;
			_currentItems.Add(i);
		}
		
		DebugConsole.LogWarning("FilterByAcqua pressed");
		
		UpdateListGraphics(true);
	}

	/// <summary>
	/// Shows entries whose Type is kFlying, selected by Type alone.
	/// </summary>
	private void FilterByVolatili()
	{
		if (_messageBox != null) return;
		if (_tutorial != null) return;

		if (_filter != (int)Filter.kByVolatili)
			_filter = (int)Filter.kByVolatili;
		else
			return;

		Reset();
		_currentItems.Clear();
		
		if (_newcards.Length > 0)
        {
            _allItems.Sort((x, y) =>
            {
                if (x._new && !y._new)
                {
                    return -1;
                }
                else if (!x._new && y._new)
                {
                    return 1;
                }
                return 0;
            });
        }
	    else
        {
            _allItems.Sort((x, y) =>
            {
                int blacks = BlacksFirst(x, y);
                if (blacks != 0)
                {
                    return blacks;
                }
                else if (x._properties.Power == y._properties.Power)
                {
                    return 0;
                }
                else if (x._properties.Power < y._properties.Power)
                {
                    return 1;
                }
                return -1;
            });
        }
		
		for (int i = 0; i < _allItems.Count; i++)
		{
			
			if (_allItems[i]._card != null)
			{
				_allItems[i].ReleaseCard();
			}
            if (_allItems[i]._properties == null) continue;
            ANIMAL_CardProperties.AAcard_Type type = _allItems[i]._properties.Type;
            if (type != ANIMAL_CardProperties.AAcard_Type.kFlying) continue;
            _currentItems.Add(i);
        }
		
		DebugConsole.LogWarning("FilterByVolatili pressed");
		
		UpdateListGraphics(true);
	}

	/// <summary>
	/// Force variant of FilterByVolatili for __destroyCard; identical apart from the missing toggle
	/// check.
	/// </summary>
	private void FilterByVolatiliForce()
	{
		if (_messageBox != null) return;
		if (_tutorial != null) return;
		
		Reset();
		_currentItems.Clear();
		
		if (_newcards.Length > 0)
		{
			_allItems.Sort((x, y) =>
			               {
				if (x._new && !y._new)
				{
					return -1;
				}
				else if (!x._new && y._new)
				{
					return 1;
				}
				return 0;
			});
		}
		else
		{
			_allItems.Sort((x, y) =>
			               {
				int blacks = BlacksFirst(x, y);
				if (blacks != 0)
				{
					return blacks;
				}
				else if (x._properties.Power == y._properties.Power)
				{
					return 0;
				}
				else if (x._properties.Power < y._properties.Power)
				{
					return 1;
				}
				return -1;
			});
		}
		
		for (int i = 0; i < _allItems.Count; i++)
		{
			
			if (_allItems[i]._card != null)
			{
				_allItems[i].ReleaseCard();
			}
			if (_allItems[i]._properties == null) continue;
			ANIMAL_CardProperties.AAcard_Type type = _allItems[i]._properties.Type;
			if (type != ANIMAL_CardProperties.AAcard_Type.kFlying) continue;
			_currentItems.Add(i);
		}
		
		DebugConsole.LogWarning("FilterByVolatili pressed");
		
		UpdateListGraphics(true);
	}

	/// <summary>
	/// Shows entries whose Type is kInsects, selected by Type alone.
	/// </summary>
	private void FilterByInsetti()
	{
		if (_messageBox != null) return;
		if (_tutorial != null) return;

		if (_filter != (int)Filter.kByInsetti)
			_filter = (int)Filter.kByInsetti;
		else
			return;

		Reset();
		_currentItems.Clear();
		
		if (_newcards.Length > 0)
        {
            _allItems.Sort((x, y) =>
            {
                if (x._new && !y._new)
                {
                    return -1;
                }
                else if (!x._new && y._new)
                {
                    return 1;
                }
                return 0;
            });
        }
	    else
        {
            _allItems.Sort((x, y) =>
            {
                int blacks = BlacksFirst(x, y);
                if (blacks != 0)
                {
                    return blacks;
                }
                else if (x._properties.Power == y._properties.Power)
                {
                    return 0;
                }
                else if (x._properties.Power < y._properties.Power)
                {
                    return 1;
                }
                return -1;
            });
        }
		
		for (int i = 0; i < _allItems.Count; i++)
		{
			
			if (_allItems[i]._card != null)
			{
				_allItems[i].ReleaseCard();
			}
            if (_allItems[i]._properties == null) continue;
            ANIMAL_CardProperties.AAcard_Type type = _allItems[i]._properties.Type;
            if (type != ANIMAL_CardProperties.AAcard_Type.kInsects) continue;
            _currentItems.Add(i);
        }
		
		DebugConsole.LogWarning("FilterByInsetti pressed");
		
		UpdateListGraphics(true);
	}

	/// <summary>
	/// Force variant of FilterByInsetti for __destroyCard; identical apart from the missing toggle
	/// check.
	/// </summary>
	private void FilterByInsettiForce()
	{
		if (_messageBox != null) return;
		if (_tutorial != null) return;
		
		Reset();
		_currentItems.Clear();
		
		if (_newcards.Length > 0)
		{
			_allItems.Sort((x, y) =>
			               {
				if (x._new && !y._new)
				{
					return -1;
				}
				else if (!x._new && y._new)
				{
					return 1;
				}
				return 0;
			});
		}
		else
		{
			_allItems.Sort((x, y) =>
			               {
				int blacks = BlacksFirst(x, y);
				if (blacks != 0)
				{
					return blacks;
				}
				else if (x._properties.Power == y._properties.Power)
				{
					return 0;
				}
				else if (x._properties.Power < y._properties.Power)
				{
					return 1;
				}
				return -1;
			});
		}
		
		for (int i = 0; i < _allItems.Count; i++)
		{
			
			if (_allItems[i]._card != null)
			{
				_allItems[i].ReleaseCard();
			}
			if (_allItems[i]._properties == null) continue;
			ANIMAL_CardProperties.AAcard_Type type = _allItems[i]._properties.Type;
			if (type != ANIMAL_CardProperties.AAcard_Type.kInsects) continue;
			_currentItems.Add(i);
		}
		
		DebugConsole.LogWarning("FilterByInsetti pressed");
		
		UpdateListGraphics(true);
	}

	/// <summary>
	/// Shows entries whose Type is kPrehistoric, selected by Type alone.
	/// </summary>
	private void FilterByPreistorici()
	{
		if (_messageBox != null) return;
		if (_tutorial != null) return;

		if (_filter != (int)Filter.kByPreistorici)
			_filter = (int)Filter.kByPreistorici;
		else
			return;

		Reset();
		_currentItems.Clear();
		
		if (_newcards.Length > 0)
        {
            _allItems.Sort((x, y) =>
            {
                if (x._new && !y._new)
                {
                    return -1;
                }
                else if (!x._new && y._new)
                {
                    return 1;
                }
                return 0;
            });
        }
	    else
        {
            _allItems.Sort((x, y) =>
            {
                int blacks = BlacksFirst(x, y);
                if (blacks != 0)
                {
                    return blacks;
                }
                else if (x._properties.Power == y._properties.Power)
                {
                    return 0;
                }
                else if (x._properties.Power < y._properties.Power)
                {
                    return 1;
                }
                return -1;
            });
        }
		
		for (int i = 0; i < _allItems.Count; i++)
		{
			
			if (_allItems[i]._card != null)
			{
				_allItems[i].ReleaseCard();
			}
            if (_allItems[i]._properties == null) continue;
            ANIMAL_CardProperties.AAcard_Type type = _allItems[i]._properties.Type;
            if (type != ANIMAL_CardProperties.AAcard_Type.kPrehistoric) continue;
            _currentItems.Add(i);
        }
		
		DebugConsole.LogWarning("FilterByPreistorici pressed");
		
		UpdateListGraphics(true);
	}

	/// <summary>
	/// Force variant of FilterByPreistorici for __destroyCard; identical apart from the missing
	/// toggle check.
	/// </summary>
	private void FilterByPreistoriciForce()
	{
		if (_messageBox != null) return;
		if (_tutorial != null) return;
		
		Reset();
		_currentItems.Clear();
		
		if (_newcards.Length > 0)
		{
			_allItems.Sort((x, y) =>
			               {
				if (x._new && !y._new)
				{
					return -1;
				}
				else if (!x._new && y._new)
				{
					return 1;
				}
				return 0;
			});
		}
		else
		{
			_allItems.Sort((x, y) =>
			               {
				int blacks = BlacksFirst(x, y);
				if (blacks != 0)
				{
					return blacks;
				}
				else if (x._properties.Power == y._properties.Power)
				{
					return 0;
				}
				else if (x._properties.Power < y._properties.Power)
				{
					return 1;
				}
				return -1;
			});
		}
		
		for (int i = 0; i < _allItems.Count; i++)
		{
			
			if (_allItems[i]._card != null)
			{
				_allItems[i].ReleaseCard();
			}
			if (_allItems[i]._properties == null) continue;
			ANIMAL_CardProperties.AAcard_Type type = _allItems[i]._properties.Type;
			if (type != ANIMAL_CardProperties.AAcard_Type.kPrehistoric) continue;
			_currentItems.Add(i);
		}
		
		DebugConsole.LogWarning("FilterByPreistorici pressed");
		
		UpdateListGraphics(true);
	}

	/// <summary>
	/// Empties an animal slot. If the slot still holds a clone, the matching _allItems entry (found
	/// by properties reference) gets its flags cleared, its cover removed and its delegate added
	/// back; the list card's skin collider is turned back on; and the clone is destroyed. The
	/// selection log and MatchCardsId are then rebuilt. On an empty slot only _touch is reset.
	/// </summary>
	private void RemoveCardAnimalByIndex(int index)
	{
		ItemForGame card = _locatorAnimals[index];

		// The source card may have been released and recreated by scrolling, so a missing
		// reference is looked up again in the current list by properties reference; if that entry
		// is not in the current filter it stays null.
		if(card._sourcecard == null)
		{
			foreach (int itemCard in _currentItems)
			{
				ItemDef ca = _allItems[itemCard];
				if(ca._properties == card._properties)
				{
					card._sourcecard = ca._card;
					break;
				}
			}
		}

		_touch = false;
		if (card._card)
		{
			// Matches by properties reference rather than by the slot's _indexItem, which a later
			// sort can make stale.
			int itemIndex = _allItems.FindIndex(item => item._properties == card._properties);
			if (itemIndex >= 0)
			{
				_allItems[itemIndex]._dontDestroyIt = false;
				_allItems[itemIndex]._used = false;
				if (_allItems[itemIndex]._card != null)
				{
					_allItems[itemIndex]._card.GetComponent<ANIMAL_CardEntity>().HideCover();
					_allItems[itemIndex]._card.GetComponent<ANIMAL_CardEntity>().AddDelegateFromProperties();
				}
			}

			if(card._sourcecard)
				card._sourcecard.transform.Find("skin").GetComponent<BoxCollider2D>().enabled = true;

			card._button.SetActive(false);
			GameObject.Destroy(_locatorAnimals[index]._card);
			card._card = null;
			card._properties = null;
			card._indexItem = 0;
			DumpCardsSelected();
			SaveCardsIdSelected();
		}
	}

	/// <summary>
	/// Empties a special or black slot. It acts only when the slot holds a clone and _cardsToDelete
	/// has entries; MoveCardToLocator adds a card's properties there when its drop animation ends.
	/// Unlike the animal version, it does not touch the ItemDef flags.
	/// </summary>
	private void RemoveCardSpecialByIndex(int index)
	{
		_touch = false;
		ItemForGame card = _locatorSpecials[index];
		
		if(card._sourcecard == null)
		{
			foreach (int itemCard in _currentItems)
			{
				ItemDef ca = _allItems[itemCard];
				if(ca._properties == card._properties)
				{
					card._sourcecard = ca._card;
					break;
				}
			}
		}
		
		if (card._card && _cardsToDelete.Count > 0)
		{
			if (card._sourcecard && card._sourcecard.GetComponent<ANIMAL_CardSpecialEntity>())
			{
				card._sourcecard.GetComponent<ANIMAL_CardSpecialEntity>().HideCover();
			}
			if (card._sourcecard && card._sourcecard.GetComponent<ANIMAL_CardBlackEntity>())
			{
				card._sourcecard.GetComponent<ANIMAL_CardBlackEntity>().HideCover();
			}

			if(card._sourcecard != null)
				card._sourcecard.transform.Find("skin").GetComponent<BoxCollider2D>().enabled = true;

			card._sourcecard = null;
			card._properties = null;
			card._button.SetActive(false);
			GameObject.Destroy(card._card);
			// The clone is still readable here because Unity's Destroy takes effect at the end of
			// the frame, so its properties can still be removed from _cardsToDelete.
			_cardsToDelete.Remove(card._card.GetComponent<ANIMAL_CardEntity>().Properties);
			card._card = null;
			DumpCardsSelected();
			SaveCardsIdSelected();
		}
		
	}
	
	/// <summary>
	/// Fixed-index wrappers, one per board slot: animal slots 0 to 4 and special slots 0 to 3.
	/// </summary>
	private void RemoveCardAnimal1()
	{
		RemoveCardAnimalByIndex(0);
	}

	private void RemoveCardAnimal2()
	{
		RemoveCardAnimalByIndex(1);
	}

	private void RemoveCardAnimal3()
	{
		RemoveCardAnimalByIndex(2);
	}

	private void RemoveCardAnimal4()
	{
		RemoveCardAnimalByIndex(3);
	}

	private void RemoveCardAnimal5()
	{
		RemoveCardAnimalByIndex(4);
	}

	private void RemoveCardSpecial1()
	{
		RemoveCardSpecialByIndex(0);
	}

	private void RemoveCardSpecial2()
	{
		RemoveCardSpecialByIndex(1);
	}

	private void RemoveCardSpecial3()
	{
		RemoveCardSpecialByIndex(2);
	}

	private void RemoveCardSpecial4()
	{
		RemoveCardSpecialByIndex(3);
	}

	/// <summary>
	/// Drag states: kIdle waits for a touch, HandleOnDisableScroll moves to kMoveCard, Update
	/// clones the card and moves to kMovingCard, and releasing the touch returns to kIdle.
	/// </summary>
	private enum State
	{
		kIdle,
		kMoveCard,
		kMovingCard
	}
	
	public GameObject _prefabsDialogMessageBox;
	public GameObject _prefabsDialogDoubleMessageBox;
	
	public GameObject _contents;
	
	/// <summary>
	/// Loading screen driven by __createFromDeck through SetMaxSteps, NextSteps and finally Hide.
	/// </summary>
	public GameObject _loadingClosed;

	/// <summary>
	/// Filter buttons switched together by EnableFilterButtons and DisableFilterButtons while
	/// overlays are open.
	/// </summary>
	public List<tk2dUIItem> _buttons;

	/// <summary>
	/// Setting it turns this component on or off, which also stops Update, and sets the skin
	/// collider of every existing card to match; entries without a card object are skipped.
	/// </summary>
	public bool Enabled
	{
		get { return enabled; } 
		set
		{
			enabled = value;
			foreach (var item in _allItems)
			{
				if (item._card != null)
					item._card.transform.FindChild("skin").GetComponent<BoxCollider2D>().enabled = value;
			}
		}
	}

	[Space(10)]
	[Header("IAP prefabs per il caricamento dell'IAP")]
	public GameObject _prefabsIAP;
	private static ANIMAL_DeckController _instance = null;
	
	/// <summary>
	/// Opens at most one purchase screen at a time, found by its "IAP" tag, and keeps the filter
	/// buttons off until ANIMAL_Purchaser.OnClose fires.
	/// </summary>
	public void OpenIAP()
	{
		GameObject prefabIAP = GameObject.FindWithTag("IAP");
		if (prefabIAP != null) return;

		prefabIAP = (GameObject)Instantiate(_prefabsIAP);
		prefabIAP.SetActive(true);

		DisableFilterButtons();
		ANIMAL_Purchaser.OnClose += ANIMAL_Purchaser_OnClose;
	}

	private void ANIMAL_Purchaser_OnClose()
	{
		EnableFilterButtons();
	}

	void EnableFilterButtons()
	{
		foreach (var item in _buttons)
		{
			item.enabled = true;
		}
	}

	void DisableFilterButtons()
	{
		foreach (var item in _buttons)
		{
			item.enabled = false;
		}
	}

	/// <summary>
	/// Shows the error in a plain box with the filter buttons off; HandleMessageBox_OnOK turns them
	/// back on.
	/// </summary>
	public void IAP_ErrorPurchase(string message)
	{
		DisableFilterButtons();
		ShowMessageBox("Error", message, 0);
	}
	
	public static ANIMAL_DeckController Instance
	{
		get { return _instance; }
	}

	public bool IsMessagebox
	{
		get
		{
			return _messageBox != null;
		}
	}

	void Awake()
	{
		_instance = this;
	}

	/// <summary>
	/// Starts the sell question and blocks input under it: the scroll collider, the skin collider
	/// of each visible list card and the "card" colliders under _contents. What was turned off is
	/// recorded for Enable. _enabledBeforeMessagBox stores positions in _currentItems, so the list
	/// must not be refiltered before they are restored.
	/// </summary>
	void ShowMessageQuestion(int id, int priority = 0)
	{
		_scrollableArea.gameObject.GetComponent<BoxCollider>().enabled = false;
		_enabledBeforeMessagBox.Clear();
		_contentEnabledBeforeMessageBox.Clear();
		ShowMessageQuestion(string.Empty, Util_Texts.getText(id), priority);
		// The question coroutine sets _messageBox only after the price reply, so until then the
		// filters are not blocked by it.
		for (int i = 0; i < _currentItems.Count; i++)
		{
			int index = _currentItems[i];
			if (_allItems[index]._card != null && _allItems[index]._card.activeSelf)
			{
				_enabledBeforeMessagBox.Add(i);
				_allItems[index]._card.transform.FindChild("skin").GetComponent<BoxCollider2D>().enabled = false;
			}
		}

		// Scans the children of _contents in order and stops at the first active child that has no
		// "card" child; inactive children are passed over.
		for (int i = 0; i < _contents.transform.childCount; i++)
		{
			GameObject o = _contents.transform.GetChild(i).gameObject;
			if (o.activeSelf)
			{
				Transform card = o.transform.FindChild("card");
				if (card)
				{
					if (card.gameObject.GetComponent<BoxCollider2D>())
					{
						card.gameObject.GetComponent<BoxCollider2D>().enabled = false;
						_contentEnabledBeforeMessageBox.Add(card.gameObject);
					}
				}
				else
				{
					// non ci sono altri 
					break;
				}
			}
		}
	}
	
	/// <summary>
	/// Same input blocking as ShowMessageQuestion, but it shows a plain box at once, so _messageBox
	/// is set before this returns.
	/// </summary>
	void ShowMessageBox(int id, int priority = 0, string caption = "")
	{
		_scrollableArea.gameObject.GetComponent<BoxCollider>().enabled = false;
		_enabledBeforeMessagBox.Clear();
		_contentEnabledBeforeMessageBox.Clear();
		ShowMessageBox(caption, Util_Texts.getText(id), priority);
		for (int i = 0; i < _currentItems.Count; i++)
		{
			int index = _currentItems[i];
			if (_allItems[index]._card != null && _allItems[index]._card.activeSelf)
			{
				_enabledBeforeMessagBox.Add(i);
				_allItems[index]._card.transform.FindChild("skin").GetComponent<BoxCollider2D>().enabled = false;
			}
		}
		
		for (int i = 0; i < _contents.transform.childCount; i++)
		{
			GameObject o = _contents.transform.GetChild(i).gameObject;
			if (o.activeSelf)
			{
				Transform card = o.transform.FindChild("card");
				if (card)
				{
					if (card.gameObject.GetComponent<BoxCollider2D>())
					{
						card.gameObject.GetComponent<BoxCollider2D>().enabled = false;
						_contentEnabledBeforeMessageBox.Add(card.gameObject);
					}
				}
				else
				{
					// non ci sono altri 
					break;
				}
			}
		}
	}
	
	/// <summary>
	/// OK on the sell box. Only a positive price sells: coins are added, the card leaves the local
	/// deck and the server destroy request starts. Setting Enabled turns every card's skin collider
	/// back on, and Enable then restores the other recorded colliders.
	/// </summary>
	private void HandleSellMessageBox_OnOK()
	{
		GameObject.DestroyObject(_messageBox);
		_messageBox = null;
		
		Enabled = true;
		if (_monayToAdd > 0)
		{
			ANIMAL_Gui.Instance.AddCoins(_monayToAdd
			                             );
			ANIMAL_GameData.Instance.Player.Deck.RemoveCardFromDeck(_cardToDestroy.ID);
			var card = _cardToDestroy;
			StartCoroutine(__destroyCard(card));
		}
		Enable();
	}
	
	private void HandleSellMessageBox_OnNO()
	{
		GameObject.DestroyObject(_messageBox);
		_messageBox = null;
		Enable();
	}
	
	/// <summary>
	/// Asks the server for the card's price by name, then derives the amount shown. A negative
	/// price becomes 1. Black and special cards replace it with a configured flat value (Italian or
	/// international). Animal prices are multiplied by the factor for their Evolution and
	/// truncated: 100 with a factor of 0.3 gives 30. A reply that fails to parse shows message
	/// 30326 and stops.
	/// </summary>
	private IEnumerator __sellCard(string caption, string text, int priority)
	{
		yield return new WaitForEndOfFrame();
		
		_monayToAdd = 0;
		
		WWWForm form = new WWWForm();

		form.AddField( "id_text", _cardToDestroy._name);
		
		WWW www = new WWW(ANIMAL_Urls.kBazarPriceCard, form);
		yield return www;
		
		if (!string.IsNullOrEmpty(www.error))
		{
			DebugConsole.LogError(www.error);
			// On a network error the shared error callback is told, input is restored and no box
			// is shown.
			ANIMAL_ServerCallback.CallCreateMatchError(www.error);
			Enable();
			yield break;
		}
		else
		{
			Debug.Log(www.text);
			
			try 
			{
				_monayToAdd = int.Parse(www.text);
				// A price of 0 passes through unchanged; the sell box's OK then skips the sale,
				// while the Italian double box's OK still runs it.
				if (_monayToAdd < 0) _monayToAdd = 1;
				// Metto uno sconto altrimenti su 3 anni posso rivendere al bazar 
				if (_cardToDestroy.Grender == ANIMAL_CardProperties.AAcard_Grender.kBlack)
				{
					if (ANIMAL_ITALIAN.IsItalian)
					{
						_monayToAdd = (int)ANIMAL_GameProperties.Instance._BAZAR_SELL_BLACK_ITA;
					}
					else
					{
						_monayToAdd = (int)ANIMAL_GameProperties.Instance._BAZAR_SELL_BLACK;
					}
				}
				else if (_cardToDestroy.Grender == ANIMAL_CardProperties.AAcard_Grender.kSpecial)
				{
					if (ANIMAL_ITALIAN.IsItalian)
					{
						_monayToAdd = (int)ANIMAL_GameProperties.Instance._BAZAR_SELL_SPECIAL_ITA;
					}
					else
					{
						_monayToAdd = (int)ANIMAL_GameProperties.Instance._BAZAR_SELL_SPECIAL;
					}
				}
				else
				{
					if (ANIMAL_ITALIAN.IsItalian)
					{
	                    float divPet = ANIMAL_GameProperties.Instance._BAZAR_SELL_PET_ITA;
	                    float divAdult = ANIMAL_GameProperties.Instance._BAZAR_SELL_ADULT_ITA;
	                    float divEvo = ANIMAL_GameProperties.Instance._BAZAR_SELL_EVO_ITA;

	                    if (_cardToDestroy.Evolution == ANIMAL_CardProperties.AAcard_Evolution.kPet)
	                    {
	                        _monayToAdd = (int)(_monayToAdd * divPet);
	                    }
	                    else if (_cardToDestroy.Evolution == ANIMAL_CardProperties.AAcard_Evolution.kAdult)
	                    {
	                        _monayToAdd = (int)(_monayToAdd * divAdult);
	                    }
	                    else if (_cardToDestroy.Evolution == ANIMAL_CardProperties.AAcard_Evolution.kEvolved)
	                    {
	                        _monayToAdd = (int)(_monayToAdd * divEvo);
	                    }
					}
					else
					{
	                    float divPet = ANIMAL_GameProperties.Instance._BAZAR_SELL_PET;
	                    float divAdult = ANIMAL_GameProperties.Instance._BAZAR_SELL_ADULT;
	                    float divEvo = ANIMAL_GameProperties.Instance._BAZAR_SELL_EVO;
	                    if (_cardToDestroy.Evolution == ANIMAL_CardProperties.AAcard_Evolution.kPet)
	                    {
	                        _monayToAdd = (int)(_monayToAdd * divPet);
	                    }
	                    else if (_cardToDestroy.Evolution == ANIMAL_CardProperties.AAcard_Evolution.kAdult)
	                    {
	                        _monayToAdd = (int)(_monayToAdd * divAdult);
	                    }
	                    else if (_cardToDestroy.Evolution == ANIMAL_CardProperties.AAcard_Evolution.kEvolved)
	                    {
	                        _monayToAdd = (int)(_monayToAdd * divEvo);
	                    }
					}
				}
			} 
			catch (Exception e)
			{
				Debug.LogWarning(e.Message);
				ShowMessageBox(30326, 100);
				yield break;
			}
		}
		
		// The Italian build uses the two-button box with the caption and text passed in and the
		// double-box handlers; the other build uses the sell box, which shows only the computed
		// amount at priority 100.
		_messageBox = GameObject.Instantiate(_prefabsDialogDoubleMessageBox) as GameObject;
		if (ANIMAL_ITALIAN.IsItalian)
		{
			_messageBox.GetComponent<ANIMAL_FormDoubleMessageBox>().Priority(priority);
			_messageBox.GetComponent<ANIMAL_FormDoubleMessageBox>().setText(text);
			_messageBox.GetComponent<ANIMAL_FormDoubleMessageBox>().setCaption(caption);
			_messageBox.GetComponent<ANIMAL_FormDoubleMessageBox>().OnOK += HandleDoubleMessageBox_OnOK;
			_messageBox.GetComponent<ANIMAL_FormDoubleMessageBox>().OnNO += HandleDoubleMessageBox_OnNO;
		}
		else
		{
			_messageBox.GetComponent<ANIMAL_FormSellMessageBox>().Priority(100);
			_messageBox.GetComponent<ANIMAL_FormSellMessageBox>().setValue(_monayToAdd.ToString());
			_messageBox.GetComponent<ANIMAL_FormSellMessageBox>().OnOK += HandleSellMessageBox_OnOK;
			_messageBox.GetComponent<ANIMAL_FormSellMessageBox>().OnNO += HandleSellMessageBox_OnNO;
		}
		_messageBox.SetActive(true);
	}

	/// <summary>
	/// Amount worked out by __sellCard and credited by whichever OK handler confirms the sale.
	/// </summary>
	private int _monayToAdd;
	/// <summary>
	/// True from the frame a loaded card is touched until release; the pick sound plays only on the
	/// frame it turns true, and filters and removals clear it.
	/// </summary>
	private bool _touch;


	
	/// <summary>
	/// Selling is allowed only while the deck holds more than 5 animal cards: with 5 the refusal
	/// box (text 26, caption text 9) appears with the filter buttons off, with 6 the price request
	/// starts.
	/// </summary>
	private IEnumerator __showMessageQuestion(string caption, string text, int priority)
	{
		if (ANIMAL_GameData.Instance.Player.Deck.CardsAnimals().Count > 5)
		{
			StartCoroutine(__sellCard(caption, text, priority));
		}
		else
		{
			DisableFilterButtons();
			ShowMessageBox(26, 100, Util_Texts.getText(9));
		}

		yield return new WaitForEndOfFrame();
	}


	
	/// <summary>
	/// Starts the coroutine instead of building a box, so callers return before any box exists.
	/// </summary>
	private void ShowMessageQuestion(string caption, string text, int priority = 0)
	{
		StartCoroutine(__showMessageQuestion(caption, text, priority));
	}
	
	/// <summary>
	/// Builds a plain one-button box and stores it in _messageBox, replacing any reference held
	/// there; its OK goes to HandleMessageBox_OnOK.
	/// </summary>
	private void ShowMessageBox(string caption, string text, int priority = 0)
	{
		_messageBox = GameObject.Instantiate(_prefabsDialogMessageBox) as GameObject;
		_messageBox.GetComponent<ANIMAL_FormMessageBox>().Priority(priority);
		_messageBox.GetComponent<ANIMAL_FormMessageBox>().setText(text);
		_messageBox.GetComponent<ANIMAL_FormMessageBox>().setCaption(caption);
		_messageBox.GetComponent<ANIMAL_FormMessageBox>().OnOK += HandleMessageBox_OnOK;
		_messageBox.SetActive(true);
	}

	/// <summary>
	/// Asks the server to destroy the card, then removes its entry locally and rebuilds the current
	/// view. Only an entry with a live card object whose ID matches is removed; a server error id
	/// below 0 is shown in a box, but the local removal still runs.
	/// </summary>
	private IEnumerator __destroyCard(ANIMAL_CardProperties card, bool refilter = true)
	{
		yield return new WaitForEndOfFrame();
		Debug.Log("*** Destroy card " + card._name);
		
		WWWForm form = new WWWForm();
		form.AddField("card_id", card.ID);
		
		WWW www = new WWW( ANIMAL_Urls.kDestroyCard, form );
		
		float tt = Time.time;
		yield return www;
		
		if (!string.IsNullOrEmpty(www.error))
		{
			DebugConsole.LogError (www.error);
			ANIMAL_ServerCallback.CallCreateMatchError(www.error);
			yield break;
		}
		
		Debug.Log(www.text);
		var xml = XDocument.Parse(www.text);
		if (xml != null)
		{	
			XElement nodeResult = xml.Element("result");
			if (nodeResult != null)
			{	
				XElement errorNode = nodeResult.Element("error");
				if (errorNode != null)
				{                
					int error = int.Parse(errorNode.Attribute("id").Value);
					if (error < 0)
					{
						ShowMessageBox(string.Empty, ANIMAL_ServerProtocol.ReturnStringError(error));
					}
				}
				
				// The loop breaks right after Remove, which is what keeps the foreach from failing
				// on a list changed during enumeration.
				foreach (ItemDef itemdef in _allItems)
				{
					if (itemdef._card != null && itemdef._card.GetComponent<ANIMAL_CardEntity>().Properties.ID == card.ID)
					{
						GameObject.Destroy(itemdef._card);
						_allItems.Remove(itemdef);
						break;
					}
				}
				
				// The Force variants skip the "same filter" guard, which would otherwise stop the
				// list from being rebuilt under the unchanged _filter; kNone and unknown values
				// fall back to the full list.
				if (refilter)
				{
					switch ((Filter)_filter)
					{
					case Filter.kAll: FilterByAllForce(); 		break;
					case Filter.kByAcqua: FilterByAcquaForce(); 		break;		
					case Filter.kByAdult: FilterByAdultForce(); 		break;		
					case Filter.kByAnfibi: FilterByAnfibiiForce(); 	break;		
					case Filter.kByBlacks: ShowBlackCardsForce(); 		break;		
					case Filter.kByEvoluted: FilterByEvolutedForce(); 	break;	
                    case Filter.kByExp: FilterByExpForce(); break;	
					case Filter.kByInsetti: FilterByInsettiForce(); 	break;		
					case Filter.kByPet: FilterByPetForce()									; break;		
					case Filter.kByPreistorici: FilterByPreistoriciForce(); 	break;		
					case Filter.kBySpecials: FilterBySpecialsForce(); 	break;		
					case Filter.kByTerrestri: FilterByTerrestriForce(); break;		
					case Filter.kByVolatili: FilterByVolatiliForce(); break;		
					default: FilterByAllForce(); 		break;
					} 
					Resources.UnloadUnusedAssets();
				}
			}
			else
			{
				ShowMessageBox(string.Empty, "Error __destroyCard");
			}
		}
		else	
		{
			ShowMessageBox(string.Empty, "Error __destroyCard");
		}
	}
	
	/// <summary>
	/// Restores input after a sell or refusal box: the scroll collider, each recorded list card's
	/// skin collider and the recorded content colliders. The positions in _enabledBeforeMessagBox
	/// must still match the current list. Unlike HandleMessageBox_OnOK it leaves the filter buttons
	/// as they are.
	/// </summary>
	private void Enable()
	{
		_scrollableArea.gameObject.GetComponent<BoxCollider>().enabled = true;
		if (_messageBox != null)
		{
			_messageBox.GetComponent<ANIMAL_FormMessageBox>().OnOK-= HandleMessageBox_OnOK;
			_messageBox = null;
		}
		
		for (int i = 0; i < _enabledBeforeMessagBox.Count; i++)
		{
			int currentIndex = _enabledBeforeMessagBox[i];
			int itemIndex = _currentItems[currentIndex];
			_allItems[itemIndex]._card.transform.FindChild("skin").GetComponent<BoxCollider2D>().enabled = true;
		}
		
		for (int k = 0; k < _contentEnabledBeforeMessageBox.Count; k++)
		{
			_contentEnabledBeforeMessageBox[k].GetComponent<BoxCollider2D>().enabled = true;
		}
		
		_enabledBeforeMessagBox.Clear();
	}
	
	/// <summary>
	/// OK on the Italian double box: unsubscribes both handlers, destroys the box, credits
	/// _monayToAdd (even 0), removes the card from the local deck, starts the server destroy
	/// request and restores input.
	/// </summary>
	private void HandleDoubleMessageBox_OnOK()
	{
		_messageBox.GetComponent<ANIMAL_FormDoubleMessageBox>().OnOK-= HandleDoubleMessageBox_OnOK;
		_messageBox.GetComponent<ANIMAL_FormDoubleMessageBox>().OnNO-= HandleDoubleMessageBox_OnNO;
		GameObject.Destroy(_messageBox);
		_messageBox = null;

		ANIMAL_Gui.Instance.AddCoins(_monayToAdd);
		ANIMAL_GameData.Instance.Player.Deck.RemoveCardFromDeck(_cardToDestroy.ID);
		var card = _cardToDestroy;
		StartCoroutine(__destroyCard(card));
		
		Enable();
	}
	
	/// <summary>
	/// NO on the Italian double box: unsubscribes, destroys the box and restores input without
	/// selling.
	/// </summary>
	private void HandleDoubleMessageBox_OnNO()
	{
		_messageBox.GetComponent<ANIMAL_FormDoubleMessageBox>().OnOK-= HandleDoubleMessageBox_OnOK;
		_messageBox.GetComponent<ANIMAL_FormDoubleMessageBox>().OnNO-= HandleDoubleMessageBox_OnNO;
		GameObject.Destroy(_messageBox);
		_messageBox = null;
		Enable();
	}

	// per definire il valore massimo da sventolare in pda sotto il deck
	public int _maxItemForDeck = 4;	// da definire da lato server

	/// <summary>
	/// OK on a plain box: drops the box reference, restores the recorded colliders and turns the
	/// filter buttons back on, which also ends the lock set by the sell refusal and by
	/// IAP_ErrorPurchase.
	/// </summary>
	private void HandleMessageBox_OnOK()
	{
		_scrollableArea.gameObject.GetComponent<BoxCollider>().enabled = true;
		if (_messageBox != null)
		{
			_messageBox.GetComponent<ANIMAL_FormMessageBox>().OnOK-= HandleMessageBox_OnOK;
			_messageBox = null;
		}
		
		for (int i = 0; i < _enabledBeforeMessagBox.Count; i++)
		{
			int currentIndex = _enabledBeforeMessagBox[i];
			int itemIndex = _currentItems[currentIndex];
			_allItems[itemIndex]._card.transform.FindChild("skin").GetComponent<BoxCollider2D>().enabled = true;
		}

		for (int k = 0; k < _contentEnabledBeforeMessageBox.Count; k++)
		{
			_contentEnabledBeforeMessageBox[k].GetComponent<BoxCollider2D>().enabled = true;
		}

		_enabledBeforeMessagBox.Clear();
		EnableFilterButtons();
	}
	
	/// <summary>
	/// Pairs with OnDisable: scroll and card events are only handled while this component is
	/// enabled.
	/// </summary>
	private void OnEnable()
	{
		_scrollableArea.OnScroll += OnScroll;
		_scrollableArea.OnDisableScroll += HandleOnDisableScroll;

		ANIMAL_CardSpecialEntity.OnInfoSpecialCard += HandleSpecialCard_OnInfoSpecialCard;
		ANIMAL_CardSpecialEntity.OnDestroySpecialCard += HandleSpecialCard_OnDestroySpecialCard;
		
		// Cards
		ANIMAL_CardBlackEntity.OnInfoSpecialCard += HandleSpecialCard_OnInfoSpecialCard;
		ANIMAL_CardBlackEntity.OnDestroySpecialCard += HandleSpecialCard_OnDestroySpecialCard;
		ANIMAL_CardEntity.OnDestroyCard += HandleCard_OnDestroyCard;

		ANIMAL_CardEntity.OnFeedinInAction += ANIMAL_CardEntity_OnFeedinInAction;
	}

	

	/// <summary>
	/// Removes every subscription made in OnEnable, unhooks and destroys any open box according to
	/// its form type, then resets the new-card list on the server.
	/// </summary>
	private void OnDisable()
	{
		_scrollableArea.OnScroll -= OnScroll;
		_scrollableArea.OnDisableScroll -= HandleOnDisableScroll;
		
		ANIMAL_CardSpecialEntity.OnInfoSpecialCard -= HandleSpecialCard_OnInfoSpecialCard;
		ANIMAL_CardSpecialEntity.OnDestroySpecialCard -= HandleSpecialCard_OnDestroySpecialCard;
		
		// Cards
		ANIMAL_CardBlackEntity.OnInfoSpecialCard -= HandleSpecialCard_OnInfoSpecialCard;
		ANIMAL_CardBlackEntity.OnDestroySpecialCard -= HandleSpecialCard_OnDestroySpecialCard;
		ANIMAL_CardEntity.OnDestroyCard -= HandleCard_OnDestroyCard;

		ANIMAL_CardEntity.OnFeedinInAction -= ANIMAL_CardEntity_OnFeedinInAction;

		if (_messageBox != null) {
            if(_messageBox.GetComponent<ANIMAL_FormMessageBox>() !=null)
			    _messageBox.GetComponent<ANIMAL_FormMessageBox>().OnOK -= HandleMessageBox_OnOK;
            else
            if (_messageBox.GetComponent<ANIMAL_FormDoubleMessageBox>() != null)
            {
                _messageBox.GetComponent<ANIMAL_FormDoubleMessageBox>().OnOK -= HandleDoubleMessageBox_OnOK;
                _messageBox.GetComponent<ANIMAL_FormDoubleMessageBox>().OnNO -= HandleDoubleMessageBox_OnNO;
            }
			GameObject.Destroy (_messageBox);
			_messageBox = null;
		}

		// A coroutine cannot start on an inactive object, so in that case the enumerator is
		// stepped once by hand; that runs it up to the request's first yield, which sends the form
		// but never reads the reply.
		if (gameObject.activeInHierarchy)
			StartCoroutine(__resetNewCards());
		else
			__resetNewCards().MoveNext();
	}

	/// <summary>
	/// Card chosen for sale by DestroyCard; the price request and both OK handlers read it.
	/// </summary>
	private ANIMAL_CardProperties _cardToDestroy;

	/// <summary>
	/// Entry point of the sell flow from any card's destroy button; ignored while a box or tutorial
	/// is open.
	/// </summary>
	private void DestroyCard(ANIMAL_CardProperties data)
	{
		if (_messageBox != null) return;

		if (_tutorial != null) return;

		_cardToDestroy = data;
		Util_AudioManager.Play("X", 0f);
		ShowMessageQuestion(18, 100);
	}

	/// <summary>
	/// Shows message 3144 the first time feeding starts, tracked by "__tutorialFeeding".
	/// </summary>
	private void ANIMAL_CardEntity_OnFeedinInAction()
	{
		// mostro il tutorial del feeding
		int id = PlayerPrefs.GetInt("__tutorialFeeding", 0);
		if(id == 0)
		{
			PlayerPrefs.SetInt("__tutorialFeeding",1);
			ShowMessageBox(3144, 100);
		}
	}

	private void HandleCard_OnDestroyCard(ANIMAL_CardProperties data)
	{
		DestroyCard(data);
	}

	private void HandleSpecialCard_OnDestroySpecialCard(ANIMAL_CardProperties data)
	{
		DestroyCard(data);
	}
	
	/// <summary>
	/// Maps each black or special card type to its help text, shown at priority 5; types without a
	/// case show nothing.
	/// </summary>
	private void HandleSpecialCard_OnInfoSpecialCard(ANIMAL_CardProperties.AAcard_Type type)
	{
		DebugConsole.LogWarning("Info " + type.ToString());
		switch (type)
		{
		case ANIMAL_CardProperties.AAcard_Type.kBlack_Caos: 		ShowMessageBox(2136, 5); break;
		case ANIMAL_CardProperties.AAcard_Type.kBlack_Double: 		ShowMessageBox(2137, 5); break;
		case ANIMAL_CardProperties.AAcard_Type.kBlack_Duplice: 		ShowMessageBox(2138, 5); break;
		case ANIMAL_CardProperties.AAcard_Type.kBlack_Forza: 		ShowMessageBox(2139, 5); break;
		case ANIMAL_CardProperties.AAcard_Type.kBlack_Involuzione:	ShowMessageBox(2140, 5); break;
		case ANIMAL_CardProperties.AAcard_Type.kBlack_Veleno:		ShowMessageBox(2141, 5); break;            
		case ANIMAL_CardProperties.AAcard_Type.kBlack_Zombie:		ShowMessageBox(2135, 5); break;
		case ANIMAL_CardProperties.AAcard_Type.kSpecial_Power_1_Land: ShowMessageBox(2100, 5); break;
		case ANIMAL_CardProperties.AAcard_Type.kSpecial_Power_2_Land: ShowMessageBox(2101, 5); break;
		case ANIMAL_CardProperties.AAcard_Type.kSpecial_Power_3_Land: ShowMessageBox(2102, 5); break;
		case ANIMAL_CardProperties.AAcard_Type.kSpecial_Power_1_Amphibia: ShowMessageBox(2103, 5); break;
		case ANIMAL_CardProperties.AAcard_Type.kSpecial_Power_2_Amphibia: ShowMessageBox(2104, 5); break;
		case ANIMAL_CardProperties.AAcard_Type.kSpecial_Power_3_Amphibia: ShowMessageBox(2105, 5); break;
		case ANIMAL_CardProperties.AAcard_Type.kSpecial_Power_1_Water: ShowMessageBox(2106, 5); break;
		case ANIMAL_CardProperties.AAcard_Type.kSpecial_Power_2_Water: ShowMessageBox(2107, 5); break;
		case ANIMAL_CardProperties.AAcard_Type.kSpecial_Power_3_Water: ShowMessageBox(2108, 5); break;
		case ANIMAL_CardProperties.AAcard_Type.kSpecial_Power_1_Flying: ShowMessageBox(2109, 5); break;
		case ANIMAL_CardProperties.AAcard_Type.kSpecial_Power_2_Flying: ShowMessageBox(2110, 5); break;
		case ANIMAL_CardProperties.AAcard_Type.kSpecial_Power_3_Flying: ShowMessageBox(2111, 5); break;
		case ANIMAL_CardProperties.AAcard_Type.kSpecial_Power_1_Insects: ShowMessageBox(2112, 5); break;
		case ANIMAL_CardProperties.AAcard_Type.kSpecial_Power_2_Insects: ShowMessageBox(2113, 5); break;
		case ANIMAL_CardProperties.AAcard_Type.kSpecial_Power_3_Insects: ShowMessageBox(2114, 5); break;
		case ANIMAL_CardProperties.AAcard_Type.kSpecial_Power_1_Prehistoric: ShowMessageBox(2115, 5); break;
		case ANIMAL_CardProperties.AAcard_Type.kSpecial_Power_2_Prehistoric: ShowMessageBox(2116, 5); break;
		case ANIMAL_CardProperties.AAcard_Type.kSpecial_Power_3_Prehistoric: ShowMessageBox(2117, 5); break;
		case ANIMAL_CardProperties.AAcard_Type.kSpecial_Power_1_All: ShowMessageBox(2118, 5); break;
		case ANIMAL_CardProperties.AAcard_Type.kSpecial_Power_3_All: ShowMessageBox(2119, 5); break;
		case ANIMAL_CardProperties.AAcard_Type.kSpecial_Power_2_All: ShowMessageBox(2121, 5); break;
		case ANIMAL_CardProperties.AAcard_Type.kSpecial_Power_5_All: ShowMessageBox(2122, 5); break;
		case ANIMAL_CardProperties.AAcard_Type.kSpecial_Power_4_Land: ShowMessageBox(2129, 5); break;
		case ANIMAL_CardProperties.AAcard_Type.kSpecial_Power_5_Land: ShowMessageBox(2130, 5); break;
		case ANIMAL_CardProperties.AAcard_Type.kSpecial_Power_4_Amphibia: ShowMessageBox(2127, 5); break;
		case ANIMAL_CardProperties.AAcard_Type.kSpecial_Power_5_Amphibia: ShowMessageBox(2128, 5); break;
		case ANIMAL_CardProperties.AAcard_Type.kSpecial_Power_4_Water: ShowMessageBox(2131, 5); break;
		case ANIMAL_CardProperties.AAcard_Type.kSpecial_Power_5_Water: ShowMessageBox(2132, 5); break;
		case ANIMAL_CardProperties.AAcard_Type.kSpecial_Power_4_Flying: ShowMessageBox(2123, 5); break;
		case ANIMAL_CardProperties.AAcard_Type.kSpecial_Power_5_Flying: ShowMessageBox(2124, 5); break;
		case ANIMAL_CardProperties.AAcard_Type.kSpecial_Power_4_Insects: ShowMessageBox(2133, 5); break;
		case ANIMAL_CardProperties.AAcard_Type.kSpecial_Power_5_Insects: ShowMessageBox(2134, 5); break;
		case ANIMAL_CardProperties.AAcard_Type.kSpecial_Power_4_Prehistoric: ShowMessageBox(2125, 5); break;
		case ANIMAL_CardProperties.AAcard_Type.kSpecial_Power_5_Prehistoric: ShowMessageBox(2126, 5); break;
		}
	}


	
	/// <summary>
	/// Clears the singleton and destroys every card object still owned by the list.
	/// </summary>
	private void OnDestroy()
	{
		_instance = null;
		for (int i = 0; i < _allItems.Count; ++i)
			UnityEngine.GameObject.Destroy( _allItems[i]._card );
	}

	/// <summary>
	/// List card under the finger, set by the pick raycast and cleared on drop, on cancel or when
	/// the touch ends without a drag.
	/// </summary>
	private GameObject _currentCardSelected;
	/// <summary>
	/// Copy being dragged; it becomes the slot's _card on a successful drop and is destroyed
	/// otherwise.
	/// </summary>
	private GameObject _currentCardCloned;
	/// <summary>
	/// While set, the filters, Update and DestroyCard all return early.
	/// </summary>
	private GameObject _tutorial;
	/// <summary>
	/// Open dialog; while set, the filters, Update and DestroyCard return early, and OnDisable
	/// destroys it.
	/// </summary>
	private GameObject _messageBox;
	private State _state;

	public tk2dTextMesh kTextAll;
	public tk2dTextMesh kTextByAcqua;
	public tk2dTextMesh kTextByAdult;
	public tk2dTextMesh kTextByAnfibi;
	public tk2dTextMesh kTextByBlacks;
	public tk2dTextMesh kTextByEvoluted;
	public tk2dTextMesh kTextByExp;
	public tk2dTextMesh kTextByInsetti;
	public tk2dTextMesh kTextByPet;
	public tk2dTextMesh kTextByPreistorici;
	public tk2dTextMesh kTextBySpecials;
	public tk2dTextMesh kTextByTerrestri;
	public tk2dTextMesh kTextByVolatili;

	/// <summary>
	/// Positions in _currentItems, not _allItems indices, of cards whose colliders a box turned
	/// off.
	/// </summary>
	private List<int> _enabledBeforeMessagBox = new List<int>();
	/// <summary>
	/// Content colliders under _contents turned off for a box and turned back on by Enable or
	/// HandleMessageBox_OnOK.
	/// </summary>
	private List<UnityEngine.GameObject> _contentEnabledBeforeMessageBox = new List<GameObject>();
	/// <summary>
	/// Properties of special and black cards dropped on the board; RemoveCardSpecialByIndex takes
	/// entries out and RemoveSpecialCardsUsed sends the rest to the server.
	/// </summary>
	private List<ANIMAL_CardProperties> _cardsToDelete = new List<ANIMAL_CardProperties>();
	
	/// <summary>
	/// Active filter as an int; toggling filters compare against it to ignore a repeat press, and
	/// Update highlights its label.
	/// </summary>
	public int _filter = (int)Filter.kNone;
	public int _currentIndexScrollCards;

	private bool _busy;
	
	/// <summary>
	/// Returns the nearest empty slot within 1 world unit of the card, or null. Slots at 0.4 and
	/// 0.7 give the 0.4 one; a single slot at 1.2 gives null.
	/// </summary>
	private ItemForGame FindNearLocator(GameObject card, List<ItemForGame> list)
	{
		ItemForGame ret = null;
		float distRet = 9999999;
		foreach (ItemForGame itemForGame in list)
		{
			if (itemForGame._card != null)
				continue;
			float dist = Vector3.Distance(card.transform.position, itemForGame._locator.transform.position);
			
			if (dist < distRet && dist < 1.0f)
			{
				distRet = dist;
				ret = itemForGame;
			}
		}
		if (ret != null)
		{
			DebugConsole.LogWarning("Distance from " + ret._locator.name + ": " + distRet);
		}
		return ret;
	}

	/// <summary>
	/// Slides the card to the locator. Because MoveTowards is given t as a distance and the drop
	/// range is under 1, the card reaches the target before t does: with a distance of 0.6, t = 0.3
	/// moves it halfway and t ≥ 0.6 puts it on the target. At 5 units per second t passes 1 after
	/// about 0.2 s, when the card is snapped exactly and given its priority.
	/// </summary>
	private IEnumerator MoveCardToLocator(GameObject card, GameObject locator, string tag)
	{
		Vector3 pt1 = card.transform.position;
		Vector3 pt2 = locator.transform.position;
		
		float t = 0.0f;
		while (true)
		{
			t += 5f * Time.deltaTime;
			if (t > 1)
			{
				t = 1;
				card.transform.position = pt2;

				ANIMAL_CardSpecialEntity cardEntitySpecial = card.GetComponent<ANIMAL_CardSpecialEntity>();
				ANIMAL_CardBlackEntity cardEntityBlack = card.GetComponent<ANIMAL_CardBlackEntity>();
				if (cardEntitySpecial != null || cardEntityBlack != null)
				{
					// Special and black cards on slots tagged "0" or "1" draw at 50, on other
					// slots at 0, and are queued in _cardsToDelete; animals draw at 100.
					if (tag == "0" || tag == "1")
					{
						card.GetComponent<ANIMAL_CardEntity>().SetPriority(50);
					}
					else
					{
						card.GetComponent<ANIMAL_CardEntity>().SetPriority(0);
					}
					_cardsToDelete.Add(card.GetComponent<ANIMAL_CardEntity>().Properties);
				}
				else
				{
					card.GetComponent<ANIMAL_CardEntity>().SetPriority(100);
				}
				break;
			}
			
			card.transform.position = Vector3.MoveTowards(pt1, pt2, t);
			yield return new WaitForEndOfFrame();
		}
	}

	/// <summary>
	/// Logs the names of the cards on the board, animal slots first and then special slots,
	/// numbered from 1.
	/// </summary>
	private void DumpCardsSelected()
	{
		DebugConsole.LogWarning("Card selected: ");
		int count = 0;
		foreach (ItemForGame itemForGame in _locatorAnimals)
		{
			if (itemForGame._card == null)
				continue;
			string name = itemForGame._card.GetComponent<ANIMAL_CardEntity>().name;
			count++;
			DebugConsole.LogWarning(count + ": " + name);
		}
		foreach (ItemForGame itemForGame in _locatorSpecials)
		{
			if (itemForGame._card == null)
				continue;
			string name = itemForGame._card.GetComponent<ANIMAL_CardEntity>().name;
			count++;
			DebugConsole.LogWarning(count + ": " + name);
		}
	}

	/// <summary>
	/// Sends a server destroy request for each queued special or black card whose numeric _type is
	/// at most 41; each request reruns the current filter when it completes.
	/// </summary>
	public void RemoveSpecialCardsUsed()
	{
		foreach (ANIMAL_CardProperties card in _cardsToDelete)
		{
			if ((int)card._type <= 41)
			{
				StartCoroutine(__destroyCard(card));
			}
		}
	}

	private void SaveCardsIdSelected()
	{
		string dataMatchCards = string.Empty;
		for (int i = 0; i < _locatorAnimals.Count; i++)
		{
			ItemForGame itemForGame = _locatorAnimals[i];
			if (itemForGame._card == null) continue;
			string id = itemForGame._card.GetComponent<ANIMAL_CardEntity>().Properties.ID.ToString();
			dataMatchCards = dataMatchCards + "@" + id;
			
		}
		for (int i = 0; i < _locatorSpecials.Count; i++)
		{
			ItemForGame itemForGame = _locatorSpecials[i];
			if (itemForGame._card == null) continue;
			string id = itemForGame._card.GetComponent<ANIMAL_CardEntity>().Properties.ID.ToString();
			dataMatchCards = dataMatchCards + "@" + id;
		}
		ANIMAL_GameData.Instance.MatchCardsId = dataMatchCards;
	}

	/// <summary>
	/// Clears the saved match selection, takes the prefab slot out of the hierarchy to measure the
	/// stride, fills the slot pool, then starts the deck build.
	/// </summary>
	void Start()
	{
		ANIMAL_MusicManager.Cards();
		
		if (ANIMAL_GameData.Instance)
			ANIMAL_GameData.Instance.MatchCardsId = string.Empty;
		
		// Move the prefab item out of view and disable
		_prefabItem.transform.parent = null;
		DoSetActive( _prefabItem.transform, false );
		
		// Calculate the stride of each item
		itemStride = ( _prefabItem.GetMaxBounds() - _prefabItem.GetMinBounds() ).x;
		
		// Calculate the maximum visible number of items plus some padding,
		// allocate that amount and position in the normalized list
		maxVisibleItems = Mathf.CeilToInt( _scrollableArea.VisibleAreaLength / itemStride ) + 1;
		float itemPosition = 0;
		for ( int i = 0; i < maxVisibleItems; ++i )
		{
			tk2dUILayout item = Instantiate( _prefabItem ) as tk2dUILayout;
			item.transform.parent = _scrollableArea.contentContainer.transform;
			item.transform.localPosition = new Vector3( itemPosition, 0, 0 );
			
			// Disable these until we have set up the content length on the scroll bar
			DoSetActive( item.transform, false );
			unusedContentItems.Add( item.transform );

			itemPosition += itemStride;
		}
		StartCoroutine(__createFromDeck());
	}
	
	void ScrollRight()
	{
	}
	
	void ScrollLeft()
	{
	}

	/// <summary>
	/// Waits until the end of the frame, then releases the card of every entry.
	/// </summary>
	IEnumerator __destroyCurrentCards()
	{
		yield return new WaitForEndOfFrame();
		foreach (ItemDef def in _allItems)
		{
			def.ReleaseCard();
		}
	}

	private void UpdateDeckCards()
	{
	}

	/// <summary>
	/// Blocked while a box or tutorial is open. Each frame every filter label is reset to white and
	/// the active one turned yellow, then the drag state machine advances.
	/// </summary>
	void Update()
	{
		if (_messageBox != null) return;
		if (_tutorial != null) return;

		if (kTextAll)
			kTextAll.color = Color.white;
		if (kTextByAcqua)
			kTextByAcqua.color = Color.white;
		if (kTextByAdult)
			kTextByAdult.color = Color.white;
		if (kTextByAnfibi)
			kTextByAnfibi.color = Color.white;
		if (kTextByBlacks)
			kTextByBlacks.color = Color.white;
		if (kTextByEvoluted)
			kTextByEvoluted.color = Color.white;
		if (kTextByExp)
			kTextByExp.color = Color.white;
		if (kTextByInsetti)
			kTextByInsetti.color = Color.white;
		if (kTextByPet)
			kTextByPet.color = Color.white;
		if (kTextByPreistorici)
			kTextByPreistorici.color = Color.white;
		if (kTextBySpecials)
			kTextBySpecials.color = Color.white;
		if (kTextByTerrestri)
			kTextByTerrestri.color = Color.white;
		if (kTextByVolatili)
			kTextByVolatili.color = Color.white;

		switch ((Filter)_filter) 
		{
		case Filter.kAll: 			
			if (kTextAll)
				kTextAll.color = Color.yellow;
			break;
		case Filter.kByAcqua: 		
			if (kTextByAcqua)	
				kTextByAcqua.color = Color.yellow;
			break;		
		case Filter.kByAdult: 		
			if (kTextByAdult)	
				kTextByAdult.color = Color.yellow;
			break;		
		case Filter.kByAnfibi: 		
			if (kTextByAnfibi)	
				kTextByAnfibi.color = Color.yellow;
			break;
		case Filter.kByBlacks: 		
			if (kTextByBlacks)	
				kTextByBlacks.color = Color.yellow;
			break;
		case Filter.kByEvoluted: 
			if (kTextByEvoluted)
				kTextByEvoluted.color = Color.yellow;
			break;
        case Filter.kByExp:
            if (kTextByExp)
                kTextByExp.color = Color.yellow;
            break;
		case Filter.kByInsetti: 		
			if (kTextByInsetti)	
				kTextByInsetti.color = Color.yellow;
			break;
		case Filter.kByPet: 		
			if (kTextByPet)	
				kTextByPet.color = Color.yellow;
			break;
		case Filter.kByPreistorici: 	
			if (kTextByPreistorici)	
				kTextByPreistorici.color = Color.yellow;
			break;		
		case Filter.kBySpecials: 	
			if (kTextBySpecials)	
				kTextBySpecials.color = Color.yellow;
			break;
		case Filter.kByTerrestri: 
			if (kTextByTerrestri)
				kTextByTerrestri.color = Color.yellow;
			break;		
		case Filter.kByVolatili: 
			if (kTextByVolatili)	
				kTextByVolatili.color = Color.yellow;
			break;
		default:	
			if (kTextAll)
				kTextAll.color = Color.white;
			if (kTextByAcqua)
				kTextByAcqua.color = Color.white;
			if (kTextByAdult)
				kTextByAdult.color = Color.white;
			if (kTextByAnfibi)
				kTextByAnfibi.color = Color.white;
			if (kTextByBlacks)
				kTextByBlacks.color = Color.white;
			if (kTextByEvoluted)
				kTextByEvoluted.color = Color.white;
			if (kTextByExp)
				kTextByExp.color = Color.white;
			if (kTextByInsetti)
				kTextByInsetti.color = Color.white;
			if (kTextByPet)
				kTextByPet.color = Color.white;
			if (kTextByPreistorici)
				kTextByPreistorici.color = Color.white;
			if (kTextBySpecials)
				kTextBySpecials.color = Color.white;
			if (kTextByTerrestri)
				kTextByTerrestri.color = Color.white;
			if (kTextByVolatili)
				kTextByVolatili.color = Color.white;
			break;
		}

		switch(_state)
		{
		case State.kIdle:
			if (Util_Controller.Instance == null)
				return;
			if (Util_Controller.Instance.TouchOn())
			{
				Vector2 pt = Util_Controller.Instance.TouchPosition();
				// A zero-length raycast is a point test at the touch position; the collider hit
				// sits on a card's skin child, so its parent is taken as the card.
				RaycastHit2D hit = Physics2D.Raycast( _camera.ScreenToWorldPoint( pt ), Vector2.zero );

				if (hit)
				{
					DebugConsole.LogWarning(hit.transform.parent.gameObject.name);
					_currentCardSelected = hit.transform.parent.gameObject;
					ANIMAL_CardEntity card = _currentCardSelected.GetComponent<ANIMAL_CardEntity>();

					if (card)
					{
						// A card whose async skin has not finished loading cannot be picked; the
						// pick is cancelled for this frame.
						if (card.ObjectSkin.GetComponent<ANIMAL_CardLoadAsync>() && !card.ObjectSkin.GetComponent<ANIMAL_CardLoadAsync>().IsLoaded)
						{
							_currentCardSelected = null;
							_touch = false;
							return;
						}
						if (card.ObjectSkin.GetComponent<ANIMAL_CardSpecialLoadAsync>() && !card.ObjectSkin.GetComponent<ANIMAL_CardSpecialLoadAsync>().IsLoaded)
						{
							_currentCardSelected = null;
							_touch = false;
							return;
						}
						if (card.ObjectSkin.GetComponent<ANIMAL_CardBlackLoadAsync>() && !card.ObjectSkin.GetComponent<ANIMAL_CardBlackLoadAsync>().IsLoaded)
						{
							_currentCardSelected = null;
							_touch = false;
							return;
						}
						if (!_touch)
						{
							Util_AudioManager.Play("Carta", 0f);
						}
						_touch = true;
					}
					
					// Marks the touched entry as in use; it is cleared again on release or on a
					// failed drop.
					for (int k = 0; k < _allItems.Count; k++)
					{
						if (_allItems[k]._card == _currentCardSelected)
						{
							_allItems[k]._used = true;
							break;
						}
					}
				}
			}
			else if (Util_Controller.Instance.TouchOff())
			{
				if (_touch && _currentCardSelected != null)
				{
					_touch = false;
					// ok viene messo
					for (int k = 0; k < _allItems.Count; k++)
					{
						if (_allItems[k]._card == _currentCardSelected)
						{
							_allItems[k]._dontDestroyIt = false;
							_allItems[k]._used = false;
							break;
						}
					}
					_currentCardSelected = null;
				}
			}
			break;
			
		// First frame of a drag: the clone copies the picked card, draws at priority 200 above the
		// others and hides its buttons, while the original is covered and loses its properties
		// delegate. If the selection has gone while a clone exists, the clone is destroyed and the
		// state returns to idle.
		case State.kMoveCard:
			if (_currentCardSelected && _currentCardCloned == null)
			{
				GameObject clone = (GameObject) Instantiate(_currentCardSelected);
				_state = State.kMovingCard;
				
				_currentCardSelected.GetComponent<ANIMAL_CardEntity>().RemoveDelegateFromProperties();
				
				clone.transform.position = _currentCardSelected.transform.position;
				_currentCardCloned = clone;
				
				ANIMAL_CardEntity cardEntity = _currentCardCloned.GetComponent<ANIMAL_CardEntity>();
				ANIMAL_CardSpecialEntity specialCardEntity = _currentCardCloned.GetComponent<ANIMAL_CardSpecialEntity>();
				ANIMAL_CardBlackEntity blackCardEntity = _currentCardCloned.GetComponent<ANIMAL_CardBlackEntity>();
				switch (_currentCardSelected.GetComponent<ANIMAL_CardEntity>().Properties.Grender)
				{
				case ANIMAL_CardProperties.AAcard_Grender.kMale:
				case ANIMAL_CardProperties.AAcard_Grender.kFemale:
					
					_currentCardSelected.GetComponent<ANIMAL_CardEntity>().ShowCover();
					cardEntity.SetProperties(_currentCardSelected.GetComponent<ANIMAL_CardEntity>().Properties);
					cardEntity.SetPriority(200);
					cardEntity.GetComponent<ANIMAL_CardEntity>().HideDestroyButton();
					cardEntity.GetComponent<ANIMAL_CardEntity>().DisableFeeding();
					break;
					
				case ANIMAL_CardProperties.AAcard_Grender.kSpecial:
					_currentCardSelected.GetComponent<ANIMAL_CardSpecialEntity>().ShowCover();
					specialCardEntity.SetProperties(_currentCardSelected.GetComponent<ANIMAL_CardSpecialEntity>().Properties);
					specialCardEntity.SetPriority(200);
					specialCardEntity.GetComponent<ANIMAL_CardSpecialEntity>().HideDestroyButton();
					specialCardEntity.GetComponent<ANIMAL_CardSpecialEntity>().HideInfoButton();
					break;

				case ANIMAL_CardProperties.AAcard_Grender.kBlack:
					_currentCardSelected.GetComponent<ANIMAL_CardBlackEntity>().ShowCover();
					blackCardEntity.SetProperties(_currentCardSelected.GetComponent<ANIMAL_CardBlackEntity>().Properties);
					blackCardEntity.SetPriority(200);
					blackCardEntity.GetComponent<ANIMAL_CardBlackEntity>().HideDestroyButton();
					blackCardEntity.GetComponent<ANIMAL_CardBlackEntity>().HideInfoButton();
					break;

				}
				
				DebugConsole.LogWarning("Cloning " + _currentCardSelected.name);
			}
			else if (_currentCardSelected == null && _currentCardCloned != null)
			{
				Destroy (_currentCardCloned);
				_currentCardCloned = null;
				_state = State.kIdle;
			}
			break;
			
		case State.kMovingCard:
			if (_currentCardSelected)
			{
				if (Util_Controller.Instance.TouchOff() && _touch)
				{
					_touch = false;

					Util_AudioManager.Play("Carta", 0f);
					ItemForGame locator = null;
					// Animals look only at animal slots; special and black cards share the special
					// slots.
					ANIMAL_CardProperties.AAcard_Grender grender = _currentCardSelected.GetComponent<ANIMAL_CardEntity>().Properties.Grender;
					switch (grender)
					{
					case ANIMAL_CardProperties.AAcard_Grender.kMale:
					case ANIMAL_CardProperties.AAcard_Grender.kFemale:
						locator = FindNearLocator(_currentCardCloned, _locatorAnimals);
						break;
					case ANIMAL_CardProperties.AAcard_Grender.kSpecial:
					case ANIMAL_CardProperties.AAcard_Grender.kBlack:
						locator = FindNearLocator(_currentCardCloned, _locatorSpecials);
						break;
					}
					
					if (locator != null)
					{
						// A successful drop turns off the source card's skin collider so it cannot
						// be dragged again, animates the clone onto the slot and records the card
						// in the slot.
						_currentCardSelected.transform.Find("skin").GetComponent<BoxCollider2D>().enabled = false;
						StartCoroutine(MoveCardToLocator(_currentCardCloned, locator._locator, locator._tag));
						locator._sourcecard = _currentCardSelected;
						locator._properties = _currentCardSelected.GetComponent<ANIMAL_CardEntity>().Properties;
						locator._card = _currentCardCloned;
						locator._card.transform.localRotation = locator._locator.transform.localRotation;
						locator._button.SetActive(true);
						// _indexItem is an _allItems index that stays valid only until the next
						// sort.
						foreach (int itemCurrent in _currentItems)
						{
							if (_allItems[itemCurrent]._card == _currentCardSelected)
							{
								locator._indexItem = itemCurrent;
								break;
							}
						}
						
						_currentCardCloned = null;
						_currentCardSelected = null;
						_cardUsed.Add (_currentCardSelected);
						
						switch (grender)
						{
						case ANIMAL_CardProperties.AAcard_Grender.kMale:
						case ANIMAL_CardProperties.AAcard_Grender.kFemale:
							locator._card.GetComponent<ANIMAL_CardEntity>().SetPriority(100);
							break;
						case ANIMAL_CardProperties.AAcard_Grender.kSpecial:
							if (locator._tag == "0" || locator._tag == "1")
							{
								locator._card.GetComponent<ANIMAL_CardSpecialEntity>().SetPriority(50);
							}
							else
							{
								locator._card.GetComponent<ANIMAL_CardSpecialEntity>().SetPriority(0);
							}
							break;
						case ANIMAL_CardProperties.AAcard_Grender.kBlack:
							if (locator._tag == "0" || locator._tag == "1")
							{
								locator._card.GetComponent<ANIMAL_CardBlackEntity>().SetPriority(50);
							}
							else
							{
								locator._card.GetComponent<ANIMAL_CardBlackEntity>().SetPriority(0);
							}
							break;
						}
					}
					else
					{
						// A drop outside every slot puts the source card back in play: its flags,
						// cover and selected mark are cleared and the clone is destroyed.
						for (int k = 0; k < _allItems.Count; ++k)
						{
							if (_allItems[k]._card == _currentCardSelected)
							{
								_allItems[k]._dontDestroyIt = false;
								_allItems[k]._used = false;
								break;
							}
						}
						_currentCardSelected.GetComponent<ANIMAL_CardEntity>().HideCover();
						_currentCardSelected.GetComponent<ANIMAL_CardEntity>().Properties._selected = false;
						DebugConsole.LogWarning("Deselected " + _currentCardSelected.GetComponent<ANIMAL_CardEntity>().name);
						_currentCardSelected = null;
						
						Destroy (_currentCardCloned);
						_currentCardCloned = null;
					}
					// Both outcomes return to idle, let the list scroll again and rewrite
					// MatchCardsId from the current slots.
					_state = State.kIdle;
					_scrollableArea.scrollDisabled = false;
					DumpCardsSelected();
					SaveCardsIdSelected();
				}
				else
				{
					// While the finger is held, the clone follows it in x and y and keeps its own
					// z.
					Vector3 mousepos = new Vector3();
					mousepos = Util_Controller.Instance.TouchPosition();
					Vector3 pt = _camera.ScreenToWorldPoint(mousepos);
					_currentCardCloned.transform.position = new Vector3(pt.x, pt.y, _currentCardCloned.transform.position.z);
				}
			}
			else
			{
				// If the selection was lost mid-drag, the touch is cleared and the machine goes
				// back to idle.
				_touch = false;
				_state = State.kIdle;
			}
			break;
		}
	}
}
