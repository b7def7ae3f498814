/*
 * Controls the deck screen's exits and match start. Back and game start activate a loading object
 * chosen by mode, and the public OnTo* methods start coroutines that wait one second and load a
 * scene, some with an Italian variant. Starting a match needs at least five non-special cards in
 * MatchCardsId. It then calls Game_CreateMatch with a match id chosen by mode, sometimes after a
 * one-time tutorial. Server callbacks, subscribed in OnEnable and removed in OnDisable, then start
 * the game, show the invite message or show an error; Enable and Disable toggle input around each
 * popup.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;

public class ANIMAL_MainMenuDeck : MonoBehaviour
{
    #region INSPECTOR -----------
	private enum State : int
	{
		kIdle, 
		kWaitingAlimantation,
	}
	
    /// <summary>
    /// Activating one of these objects closes this screen toward its destination.
    /// </summary>
    [Header("Close and load Hall")]
    public GameObject _loadingClosing;
    [Header("Close and load Dungeon")]
    public GameObject _loadingClosingToDungeon;
    [Header("Close and load Dungeon Arena")]
    public GameObject _loadingClosingToDungeonArena;
    [Header("Close and load Dungeon Menu")]
    public GameObject _loadingClosingToDungeonMenu;
    [Header("Close and load Game"), Space(5)]
    public GameObject _loadingClosingToGame;
    [Header("Close and load Game Cerbero"), Space(5)]
    public GameObject _loadingClosingToGameCerbero;
	public GameObject _prefabsMessageBox;
	public GameObject _prefabsPartitaCreata;
	public GameObject _prefabsTutorialRight;
	public List<tk2dUIItem> _buttons;
	public ANIMAL_DeckController _controller;
	public ANIMAL_DeckController _deckController;
	/// <summary>
	/// When true, dismissing a generic error leaves for the hall; when false, the screen is
	/// re-enabled.
	/// </summary>
	public bool _errorJumpToMainMenu = true;
	private GameObject _messageBox;
	private GameObject _messagePartitaCreata;
	private GameObject _tutorial;
	/// <summary>
	/// Match id parsed from the server's start-game reply; -1 means creation failed.
	/// </summary>
	private int _matchIdCreated = -1;
	private bool _tutorialBlacksCardAndRenna = false;
	#endregion -----------
	
	#region METHODS -----------
	/// <summary>
	/// Deck-size errors use this box; its OK handler only re-enables the screen, unlike MessageBox,
	/// whose handler may leave the screen.
	/// </summary>
	void MessageBox5Cards(string error)
	{
		_messageBox = (GameObject)GameObject.Instantiate(_prefabsMessageBox);
		_messageBox.SetActive(true);
		_messageBox.GetComponent<ANIMAL_FormMessageBox>().OnOK += HandleMessageBox_OnOK_5Cards;
		_messageBox.GetComponent<ANIMAL_FormMessageBox>().setCaption("ANIMAL ACTION");
		_messageBox.GetComponent<ANIMAL_FormMessageBox>().setText(error);
		
		Disable();
		
	}
	void MessageBox(string error)
	{
		_messageBox = (GameObject)GameObject.Instantiate(_prefabsMessageBox);
		_messageBox.SetActive(true);
		_messageBox.GetComponent<ANIMAL_FormMessageBox>().OnOK += HandleMessageBox_OnOK;
		_messageBox.GetComponent<ANIMAL_FormMessageBox>().setCaption("ANIMAL ACTION");
		_messageBox.GetComponent<ANIMAL_FormMessageBox>().setText(error);
		
		Disable();
		
	}
	
    /// <summary>
    /// Sets FromMainMenuDeck so the main menu's OnStart can offer its deck tutorial, then loads the
    /// menu scene after one second.
    /// </summary>
    private IEnumerator __toMainMenu()
    {
		ANIMAL_GameData.Instance.FromMainMenuDeck = true;
		
		yield return new WaitForSeconds(1);
        if (ANIMAL_ITALIAN.IsItalian)
            SceneManager.LoadScene("FakeMainMenu.IT");
        else
		    SceneManager.LoadScene("FakeMainMenu");
    }
	
	private IEnumerator __toDungeon()
    {
        Disable();

        // Cleared so the main menu's next start does not treat this as a return from the deck
        // screen.
        ANIMAL_GameData.Instance.FromMainMenuDeck = false;
		
		yield return new WaitForSeconds(1);
        if (ANIMAL_ITALIAN.IsItalian)
            SceneManager.LoadScene("FakeDungeonGame.IT");
        else
		    SceneManager.LoadScene("FakeDungeonGame");
    }
	
	private IEnumerator __toDungeonMenu()
    {
        Disable();

        ANIMAL_GameData.Instance.FromMainMenuDeck = false;

		yield return new WaitForSeconds(1);
        if (ANIMAL_ITALIAN.IsItalian)
            SceneManager.LoadScene("FakeDungeonMenu.IT");
        else
		    SceneManager.LoadScene("FakeDungeonMenu");
    }
	
	/// <summary>
	/// Unlike the other dungeon transitions, this leaves FromMainMenuDeck as it is.
	/// </summary>
	private IEnumerator __toDungeonArena()
    {
        Disable();
        
        yield return new WaitForSeconds(1);
        if (ANIMAL_ITALIAN.IsItalian)
            SceneManager.LoadScene("FakeDungeonArena.IT");
        else
            SceneManager.LoadScene("FakeDungeonArena");
    }
	
	private IEnumerator __toGame()
    {
        // The return flag is set only for online play.
        if (!ANIMAL_GameData.OFFLINE)
            ANIMAL_GameData.Instance.FromMainMenuDeck = true;

        yield return new WaitForSeconds(1);

        SceneManager.LoadScene("FakeGame");        
    }
	
	private IEnumerator __toGameCerbero()
    {
		yield return new WaitForSeconds(1);

		SceneManager.LoadScene("FakeGameCerbero");        
    }

	#endregion -----------
    
    public void OnToMainMenu()
    {
        StartCoroutine(__toMainMenu());
    }

    public void OnToDungeon()
    {
        StartCoroutine(__toDungeon());
    }

    public void OnToDungeonMenu()
    {
        StartCoroutine(__toDungeonMenu());
    }

    public void OnToDungeonArena()
    {
        StartCoroutine(__toDungeonArena());
    }

    public void OnToGame()
    {
	    // Counts battles started; a missing key reads as 0, so the first call stores 1.
	    int missionAvailableCountBattle = PlayerPrefs.GetInt("__tutorialDungeonMissionAvailableCountBattle");
	    missionAvailableCountBattle++;
        PlayerPrefs.SetInt("__tutorialDungeonMissionAvailableCountBattle", missionAvailableCountBattle);
	    PlayerPrefs.Save();

        StartCoroutine(__toGame());
    }

    public void OnToGameCerbero()
    {
	    int missionAvailableCountBattle = PlayerPrefs.GetInt("__tutorialDungeonMissionAvailableCountBattle");
	    missionAvailableCountBattle++;
	    PlayerPrefs.SetInt("__tutorialDungeonMissionAvailableCountBattle", missionAvailableCountBattle);
	    PlayerPrefs.Save();
	    
        StartCoroutine(__toGameCerbero());
    }

    void OnPressBackButton()
    {
		// Back is ignored while a tutorial-tagged object or a message box is open.
		if (GameObject.FindWithTag("Tutorial") != null)
			return;
		
        if (_messageBox != null)
            return;
        
        if (ANIMAL_GameData.DUNGEONMODE)
        {
            // Cerbero and master missions always return to the dungeon menu. Other missions go
            // there only in deck-management mode; otherwise they go to the dungeon.
            if (ANIMAL_DungeonMenu.CurrentMission != null && (ANIMAL_DungeonMenu.CurrentMission._type == DungeonMissionType.kCerbero ||
                                                              ANIMAL_DungeonMenu.CurrentMission._type == DungeonMissionType.kMaster))
            {
                _loadingClosingToDungeonMenu.SetActive(true);
            }
            else
            {
                if (_controller._deckManagement)
                    _loadingClosingToDungeonMenu.SetActive(true);
                else
                    _loadingClosingToDungeon.SetActive(true);
            }
        }
		else if (ANIMAL_GameData.ARENAMODE)
        {
            _loadingClosingToDungeonArena.SetActive(true);
        }
		else
        {
		    _loadingClosing.SetActive (true);
        }

        Disable();
	}
	
    void OnPressToGameButton()
    {
        if(GameObject.FindWithTag("Tutorial") != null)
        	return;
        
        if(_messageBox != null)
        	return;
        
     	// Card IDs are separated by '@'.
     	if(string.IsNullOrEmpty(ANIMAL_GameData.Instance.MatchCardsId))
        {
            MessageBox5Cards("Disponi almeno 5 carte animali per giocare!");
            return;
        }

        char[] charSeparators = new char[] {'@'};
        // Empty entries are dropped: "12@7@@30" gives three IDs.
        string[] cardsId = ANIMAL_GameData.Instance.MatchCardsId.Split(charSeparators, System.StringSplitOptions.RemoveEmptyEntries);
        int cardsInBattle = 0;
        
		int tot = cardsId.Length;

		if(tot <= 0)
        {
            MessageBox5Cards("Disponi almeno 5 carte animali per giocare!");
			return;
        }

	    // Special cards do not count: six IDs with two special cards give 4, which is rejected
	    // below.
	    foreach (string t in cardsId)
	    {
	        int id = int.Parse(t);

	        if (!ANIMAL_GameData.Instance.Player.Deck.IsSpecial(id))
	            cardsInBattle++;
	    }

	    if (cardsInBattle < 5)
        {       
            MessageBox5Cards("Disponi almeno 5 carte animali per giocare!");
			return;
        }
		
        Disable();
        
        // Dungeon and arena modes send match id "-2" and count challenged opponents. Offline sends
        // "-1", and online sends the stored MatchId.
        if (ANIMAL_GameData.DUNGEONMODE || ANIMAL_GameData.ARENAMODE)
        {
            ANIMAL_ServerControl.Instance.Game_CreateMatch("-2", ANIMAL_GameData.Instance.IdPlayerLocal.ToString(), ANIMAL_GameData.Instance.IdPlayerRemote.ToString(), ANIMAL_GameData.Instance.MatchCardsId);
		    int avversariSfidati = PlayerPrefs.GetInt("dungeonAvversariSfidati");
		    avversariSfidati++;
		    PlayerPrefs.SetInt("dungeonAvversariSfidati", avversariSfidati);
		    PlayerPrefs.Save();
        }
		else
        {
            if (ANIMAL_GameData.OFFLINE)
            {
                ANIMAL_ServerControl.Instance.Game_CreateMatch("-1", ANIMAL_GameData.Instance.IdPlayerLocal.ToString(), ANIMAL_GameData.Instance.IdPlayerRemote.ToString(), ANIMAL_GameData.Instance.MatchCardsId);
            }
            else
            {
                //testing blacks card in deck
                char[] charSeparators2 = new char[] {'@'};
                // Parses the IDs again and looks for any card whose type is above 41 and for the
                // card named "1045".
                string[] cardsId2 = ANIMAL_GameData.Instance.MatchCardsId.Split(charSeparators2, System.StringSplitOptions.RemoveEmptyEntries);
                bool blacksCard = false;
                bool rennaCard = false;
            
                int tot2 = cardsId2.Length;
                if(tot2 > 0)
                {
                    for (int i = 0; i < cardsId2.Length; i++)
                    {
                        int idcard = int.Parse(cardsId2[i]);
                        ANIMAL_CardProperties card = ANIMAL_GameData.Instance.Player.Deck.GetCardByID(idcard);
                        
                        if ((int)card._type > 41)
                            blacksCard = true;
                        
                        if (card._name == "1045")
                            rennaCard = true;
                   }
                }
		
                //check if I need to show the tutorial testing blacks card in deck
                int firstBlackCardsAndRenna = PlayerPrefs.GetInt("__tutorialTestRennaAndBlacksCard", 0);
            
                // The tutorial shows once, and only when both kinds of card are in the deck. Match
                // creation then waits for its finished handler.
                if (firstBlackCardsAndRenna == 0 && rennaCard && blacksCard)
                {
                    PlayerPrefs.SetInt("__tutorialTestRennaAndBlacksCard", 1);
                    PlayerPrefs.Save();

                    Disable();
				
                    _tutorial = (GameObject)GameObject.Instantiate(_prefabsTutorialRight);
                    _tutorial.SetActive(true);
                    _tutorial.GetComponent<ANIMAL_Tutorial>().AddTexts(new int[] {3143});
                    _tutorial.GetComponent<ANIMAL_Tutorial>().OnTutorialFinished += HandleTutorial_OnTutorialFinished_TutorialRennaAndBlackCards;
                }
                else
                {
                    ANIMAL_ServerControl.Instance.Game_CreateMatch(ANIMAL_GameData.Instance.MatchId.ToString(), ANIMAL_GameData.Instance.IdPlayerLocal.ToString(), ANIMAL_GameData.Instance.IdPlayerRemote.ToString(), ANIMAL_GameData.Instance.MatchCardsId);
                }
            }
        }
    }
    
    // EVENTS
    
	private void HandleTutorial_OnTutorialFinished_TutorialRennaAndBlackCards()
	{
		// Unsubscribes before destroying the tutorial, then creates the deferred online match with
		// the same arguments as the direct path.
		_tutorial.GetComponent<ANIMAL_Tutorial>().OnTutorialFinished -= HandleTutorial_OnTutorialFinished_TutorialRennaAndBlackCards;

		DestroyObject(_tutorial);
		_tutorial = null;
		
		ANIMAL_ServerControl.Instance.Game_CreateMatch(ANIMAL_GameData.Instance.MatchId.ToString(), ANIMAL_GameData.Instance.IdPlayerLocal.ToString(), ANIMAL_GameData.Instance.IdPlayerRemote.ToString(), ANIMAL_GameData.Instance.MatchCardsId);
	}
	
	/// <summary>
	/// After an invite is sent, shows the created-match message and locks deck scrolling and the
	/// buttons until it is dismissed.
	/// </summary>
	private void HandleServer_OnCreateMatchInviteSent(string matchID)
    {   
		_messagePartitaCreata = (GameObject)GameObject.Instantiate(_prefabsPartitaCreata);
		_messagePartitaCreata.SetActive(true);
		_messagePartitaCreata.GetComponent<ANIMAL_MessagePartitaCreata>().OnOK += HandleMessagePartitaCreata_OnOK;
		
        _deckController._scrollableArea.enabled = false;
		
        Disable();
	}
    
	private void HandleServer_OnCreateMatchError(string error)
    {
        MessageBox(error);
	}
    
    /// <summary>
    /// Offline and dungeon/arena modes ignore matchID and store the fixed ids -1 and -2. Online
    /// play parses matchID, where -1 means the server could not create the match.
    /// </summary>
    private void HandleServer_OnCreateMatchStartGame(string matchID)
    {
        if (ANIMAL_GameData.OFFLINE)
        {
            ANIMAL_GameData.Instance.MatchId = -1;
            
            _loadingClosingToGame.SetActive(true);
            
            Disable();
        }
        else if (ANIMAL_GameData.DUNGEONMODE || ANIMAL_GameData.ARENAMODE)
        {
            ANIMAL_GameData.Instance.MatchId = -2;

            // Cerbero missions use their own loading object.
            if (ANIMAL_DungeonMenu.CurrentMission._type == DungeonMissionType.kCerbero)
            {
                _loadingClosingToGameCerbero.SetActive(true);
            }
            else
                _loadingClosingToGame.SetActive(true);

            Disable();

            // Runs after the transition starts, so the special cards just used are taken from the
            // deck.
            _deckController.RemoveSpecialCardsUsed();
        }
        else
        {
            _matchIdCreated = int.Parse(matchID);
            
            if (_matchIdCreated != -1)
            {
                ANIMAL_GameData.Instance.MatchId = _matchIdCreated;
                
                _loadingClosingToGame.SetActive(true);
            }
            else
            {
                MessageBox("Errore creazione partita, tornare al menu o riprovare!");
            }
            
            // Disabled on both paths; on failure, the message box handler then leaves or
            // re-enables.
            Disable();
        }
    }

    private void HandleServer_OnSavedDeckError(string error)
    {
        DebugConsole.LogError(error);
    }
	
	private void HandleServer_OnPingDone()
    {
        ANIMAL_SafeSaveCards.Restore();
    }
	
	private void HandleServer_OnPingError()
	{
	}
    
	void HandleMessagePartitaCreata_OnOK ()
	{
		Destroy(_messagePartitaCreata);
		
		// Counts created-match confirmations. The tutorial shows on the first two; from the third
		// on, the screen exits after one second. Example: a stored 2 becomes 3, which exits
		// without saving, so the stored value stays 2.
		int showTutorial = PlayerPrefs.GetInt("_creapartita", 0);
		showTutorial++;
		
		if (showTutorial > 2)
		{
			StartCoroutine(__waitToExit());
			return;
		}
		
		PlayerPrefs.SetInt("_creapartita", showTutorial);
		PlayerPrefs.Save();		
		
		_tutorial = (GameObject)GameObject.Instantiate(_prefabsTutorialRight);
		_tutorial.SetActive(true);
		_tutorial.GetComponent<ANIMAL_Tutorial>().AddTexts(new int[] {3200, 3201});
		_tutorial.GetComponent<ANIMAL_Tutorial>().OnTutorialFinished += HandleTutorial_OnTutorialFinished_Tutorial;
	}
	
	/// <summary>
	/// Waits one second, then runs the back-button logic to leave the screen.
	/// </summary>
	private IEnumerator __waitToExit()
    {
        yield return new WaitForSeconds(1);
        OnPressBackButton();
    }
	
	/// <summary>
	/// Once the tutorial ends, the screen leaves the same way as when the tutorial is skipped.
	/// </summary>
	private void HandleTutorial_OnTutorialFinished_Tutorial()
    {
		Destroy(_tutorial);
		
		StartCoroutine(__waitToExit());
	}
	
	void HandleMessageBox_OnOK_5Cards ()
	{
        // Unsubscribe before destroying; clearing _messageBox reopens the back and start buttons,
        // which check it.
        _messageBox.GetComponent<ANIMAL_FormMessageBox>().OnOK -= HandleMessageBox_OnOK_5Cards;
		Destroy(_messageBox);
		
		_messageBox = null;

		Enable();
	}
    
	void HandleMessageBox_OnOK ()
	{
        _messageBox.GetComponent<ANIMAL_FormMessageBox>().OnOK -= HandleMessageBox_OnOK;
		Destroy(_messageBox);
		
		_messageBox = null;

		// Generic errors leave for the hall by default, since the deck state may no longer match
		// the server.
		if(_errorJumpToMainMenu)
			_loadingClosing.SetActive(true);
		else
			Enable();
	}
    
    public void Enable()
    {
        foreach (tk2dUIItem b in _buttons)
        {
			b.enabled = true;
		}
        
		// Unity's bool conversion skips a missing or destroyed controller.
		if (_controller)
			_controller.Enabled = true;
        
	}
    
	public void Disable()
    {
        foreach (tk2dUIItem b in _buttons)
        {
			b.enabled = false;
		}
        
		if (_controller)
			_controller.Enabled = false;
	}
    
    void OnEnable()
    {
        // Handlers are attached only while the component is enabled, and OnDisable removes the
        // same set, so server replies never reach a disabled or destroyed screen.
        ANIMAL_ServerCallback.OnCreateMatchInviteSent   += HandleServer_OnCreateMatchInviteSent;
		ANIMAL_ServerCallback.OnCreateMatchError        += HandleServer_OnCreateMatchError;
		ANIMAL_ServerCallback.OnCreateMatchStartGame    += HandleServer_OnCreateMatchStartGame;
        ANIMAL_ServerCallback.OnSavedDeckError          += HandleServer_OnSavedDeckError;
		
        ANIMAL_ServerPingWWW.OnPingError += HandleServer_OnPingError;
        ANIMAL_ServerPingWWW.OnPingDone += HandleServer_OnPingDone;
	}
    
    void OnDisable()
    {
        ANIMAL_ServerCallback.OnCreateMatchInviteSent   -= HandleServer_OnCreateMatchInviteSent;
		ANIMAL_ServerCallback.OnCreateMatchError        -= HandleServer_OnCreateMatchError;
		ANIMAL_ServerCallback.OnCreateMatchStartGame    -= HandleServer_OnCreateMatchStartGame;
        ANIMAL_ServerCallback.OnSavedDeckError          -= HandleServer_OnSavedDeckError;
        
		ANIMAL_ServerPingWWW.OnPingError -= HandleServer_OnPingError;
        ANIMAL_ServerPingWWW.OnPingDone -= HandleServer_OnPingDone;
	}
}
