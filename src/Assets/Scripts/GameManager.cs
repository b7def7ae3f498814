/*
 * Boots the app and tracks a coarse startup state in a persistent singleton. Start spawns the
 * server-control prefab and sets kLoadMainMenu. Update then counts down four seconds, moves to
 * kGameStart and, if enabled, loads _nextLevel. Later transitions come from events subscribed in
 * OnEnable. When image downloads finish, the handler requests the deck load. A newly created deck
 * is saved to the server. A loaded or saved deck sets kGameCreatedDeck, which Update advances to
 * kGameMenu. A started arcade game sets kGame. OnEnable also keeps the screen from sleeping and
 * switches to full screen at the current resolution.
 */
using UnityEngine;
using System.Collections.Generic;

public class ANIMAL_GameManager : MonoBehaviour {
    enum State
    {
        kUnknow = 0,
        kLoadMainMenu,		
		kGameStart,
        kGameCheckPlayer,
        kGameLoginPlayer,
        kGameCreatedPlayer,
        kGameCheckDeck,
        kGameCreatedDeck,
        kGameSaveDeck,
        kGameMenu,
        kGame,
        kGameError
    }

    public static ANIMAL_GameManager _instance;

    public GameObject _serverControl;


    State _state;

    public bool _loadMainMenu = true;
    public string _nextLevel = "MainMenu";
    float _timeToMainMenu = 4.0f;

    void HandleServer_OnSavedDeck()
    {
        _state = State.kGameCreatedDeck;
        DebugConsole.Log("* Deck saved on server");
    }

    void HandleServer_OnLoadedDeck(string args0)
    {
        _state = State.kGameCreatedDeck;
        List<ANIMAL_CardProperties> cards = ANIMAL_GameData.Instance.Player.Deck.Cards();
        foreach (ANIMAL_CardProperties card in cards)
        {
            try
            {
                // Card names are parsed as numeric text ids; a non-numeric name is logged as a
                // warning instead of ending the loop, so the remaining cards are still logged.
                DebugConsole.Log("* created card " + Util_Texts.getText(int.Parse(card._name)));
            }
            catch (System.FormatException e)
            {
                Debug.LogWarning(string.Format("{0} => {1}", e.Message, card.ToString()));
            }
        }    
    }

    void HandleServer_OnCreatedNewDeck(string args0)
    {
        _state = State.kGameSaveDeck;

        // save deck frist time
        ANIMAL_ServerControl.Instance.Deck_Save(ANIMAL_GameData.Instance.Player.Deck.ToString());
    }

    void HandleArcade_OnStartedGame()
    {
        _state = State.kGame;
    }

    void HandleDownload_OnDownloadImagesDone(int count)
    {
        _state = State.kGameCheckDeck;

        ANIMAL_ServerControl.Instance.Deck_Load(ANIMAL_GameData.Instance.Player.GetID().ToString());
    }

    void HandleDownload_OnDownloadImagesError()
    {
    }

    void OnEnable()
    {
        ANIMAL_ServerCallback.OnCreatedNewDeck += HandleServer_OnCreatedNewDeck;    
        ANIMAL_ServerCallback.OnLoadedDeck += HandleServer_OnLoadedDeck;
        ANIMAL_ServerCallback.OnSavedDeck += HandleServer_OnSavedDeck;

        ANIMAL_ServerDownloadCards.OnImagesDownloaded += HandleDownload_OnDownloadImagesDone;
        ANIMAL_ServerDownloadCards.OnImagesError += HandleDownload_OnDownloadImagesError;

        ANIMAL_GameArcade.OnGameStarted += HandleArcade_OnStartedGame;

        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        Resolution resolution = Screen.currentResolution;
        Screen.SetResolution(resolution.width, resolution.height, true);
    }

    /// <summary>
    /// Unsubscribes each handler added in OnEnable; the events are static and would otherwise keep
    /// a reference to this instance after it is disabled or destroyed.
    /// </summary>
    void OnDisable()
    {
        ANIMAL_ServerCallback.OnCreatedNewDeck -= HandleServer_OnCreatedNewDeck;
        ANIMAL_ServerCallback.OnLoadedDeck -= HandleServer_OnLoadedDeck;
        ANIMAL_ServerCallback.OnSavedDeck -= HandleServer_OnSavedDeck;

        ANIMAL_ServerDownloadCards.OnImagesDownloaded -= HandleDownload_OnDownloadImagesDone;
        ANIMAL_ServerDownloadCards.OnImagesError -= HandleDownload_OnDownloadImagesError;

        ANIMAL_GameArcade.OnGameStarted -= HandleArcade_OnStartedGame;
    }


	/// <summary>
	/// Keeps the first instance across scene loads and destroys any later copy, such as one placed
	/// in a scene that is loaded again.
	/// </summary>
	void Awake()
	{
        if (_instance == null)
        {
            DontDestroyOnLoad(gameObject);
            _instance = this;
        }
        else if (_instance != this)
        {
            Destroy(gameObject);
        }
	}

    void Start()
    {
        _state = State.kLoadMainMenu;
       
        GameObject.Instantiate(_serverControl);
    }
	// Update is called once per frame
	void Update () {
        switch(_state)
        {
			case State.kLoadMainMenu:
				{
					// The countdown uses Time.deltaTime, so at 60 fps about 240 frames pass before
					// the level loads; kGameStart then idles until an event changes the state.
					_timeToMainMenu -= Time.deltaTime;
					if(_timeToMainMenu<=0)
					{
						_state = State.kGameStart;
						if(_loadMainMenu)
							Application.LoadLevel(_nextLevel);
					}
				}
				break;
            case State.kGameStart:
                {    
                    
                }
                break;
			case State.kGameCheckPlayer:
                // These steps wait on ANIMAL_GameData: the state stays put while the player is
                // missing, and the next step waits while the player's id is still 0.
                if (ANIMAL_GameData.Instance.Player == null)
                    break;

                _state = State.kGameLoginPlayer;
                break;

            case State.kGameLoginPlayer:
                {
                    int id = ANIMAL_GameData.Instance.Player.GetID();
                    if (id == 0)
                        break;

                    _state = State.kGameCreatedPlayer;
                }
                break;

            case State.kGameCreatedPlayer:
                {
                    _state = State.kGameCheckDeck;
                }
                break;

            case State.kGameCreatedDeck:
                _state = State.kGameMenu;
                break;

            case State.kGameMenu:
                {

                }
                break;
        }
	}
}
