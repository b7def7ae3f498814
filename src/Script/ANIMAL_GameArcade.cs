/*
 * Runs one arcade card match as a per-frame state machine in Update. It waits for the game
 * properties, asks the server for battle info, downloads both decks, builds the card objects for
 * each side in coroutines, then plays five rounds. In each round black cards, special cards and
 * same-type neighbours modify the current pair before the two cards are compared by Power. After
 * the fifth round it shows the result, saves or records it, adds experience card by card, may
 * award a special card, can query whether the opponent was a bot, grants coins and leaves through
 * an ad coroutine that loads a menu scene. Server replies arrive as static events subscribed in
 * OnEnable, and coroutines and handlers write _state as well as Update, so _state is the shared
 * hand-off point between all of them. A live tutorial, message box or loading overlay pauses the
 * whole machine.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Linq;
using System.Linq;
using UnityEngine.SceneManagement;

/// <summary>
/// Both decks are held as parallel lists: _playerPropertiesCards with _playerCards, and
/// _opponentPropertiesCards with _opponentCards, index for index. Any reordering must touch both
/// lists together, as the Caos coroutines do. Indices 0 to 4 are the fighting cards, one per round.
/// Indices 5 to 8 hold the special or black cards laid out on extra locators.
/// </summary>
public class ANIMAL_GameArcade : MonoBehaviour {

    public delegate void DelegateGameError();
    public delegate void DelegateGameStarted();

    /// <summary>
    /// Raised when the machine enters kGame, either from kWaitingLoading or from the
    /// Renna-and-black-cards tutorial handler; it is checked for null before each call.
    /// </summary>
    public static DelegateGameStarted OnGameStarted;
	public static DelegateGameError OnGameError;

    /// <summary>
    /// Prefab cloned for the first five slots of the player's deck, and for the opponent's deck
    /// except in Cerbero missions.
    /// </summary>
    public GameObject _defaultGameCard;
    /// <summary>
    /// In Cerbero missions each of the opponent's cards is cloned from one entry of this list,
    /// picked at random per card.
    /// </summary>
    public List<GameObject> _defaultGameCardCerbero;
    /// <summary>
    /// Used from the sixth slot on when the card's _type is at or below kLast; cards above kLast
    /// get _defaultGameBlackCard and are also recorded as black cards.
    /// </summary>
    public GameObject _defaultGameSpecialCard;
    public GameObject _defaultGameBlackCard;

    /// <summary>
    /// Must have children named "Loc1", "Loc2" and so on, one per deck slot; a missing child puts
    /// the creation coroutine into the error state.
    /// </summary>
    public GameObject _playerLocators;
    public GameObject _opponentLocators;
    /// <summary>
    /// Must contain "LocBeginActionPlayer" and "LocBeginActionOpponent"; only their y coordinates
    /// are used, as the height each current card rises to.
    /// </summary>
    public GameObject _actionsLocators;
    /// <summary>
    /// Cloned at the end of the match; its ANIMAL_GameResult.IsDone gates the step from kWaitResult
    /// onward.
    /// </summary>
    public GameObject _prefabsResult;
    /// <summary>
    /// Every instance is stored in _messageBox, and Update does nothing while that reference is
    /// non-null.
    /// </summary>
    public GameObject _prefabsMessageBox;    
    /// <summary>
    /// Update returns at once while this object is active, so activating it freezes the match for
    /// good.
    /// </summary>
    public GameObject _loadingToMainMenu;
	public GameObject _prefabTutorial;
	public GameObject _prefabsWinSpecialCard;
	public GameObject _prefabsWinSpecialCardCerbero;
    /// <summary>
    /// Its first child carries the ANIMAL_GameShareAndContinue component that CallShare,
    /// CallContinue and the feed handlers talk to.
    /// </summary>
    public GameObject _prefabsButtonsShareAndContinue;
    /// <summary>
    /// Cloned for the Caos and Poison effects and sorted one step below the acting black card's
    /// skin.
    /// </summary>
    public GameObject _prefabsBlackCardSpot;
    public GameObject _prefabsBlackCardSpotInvolved;
    public GameObject _prefabsBlackCardInstantSpot;

    /// <summary>
    /// When true, the special-card reward is given after every online match, because the reward
    /// test ORs this flag with the score and counter checks.
    /// </summary>
    public bool _testWinSpecialCard = true;
    /// <summary>
    /// Forces every tutorial to show even when its PlayerPrefs flag says it was seen, and makes the
    /// exit step treat "_symerex" as zero.
    /// </summary>
    public bool _checkTutorial = false;
    /// <summary>
    /// Only when true does kActionCheckBot ask the server whether the opponent was a bot; otherwise
    /// the match goes straight to kActionEndMatchExit.
    /// </summary>
    public bool _checkBot = false;
    
    /// <summary>
    /// Activated by Pronti at the start of play.
    /// </summary>
    public GameObject _prontMessage;
    /// <summary>
    /// One entry per line; CallShare drops the first character of a random line and appends ".png"
    /// to build the shared image path.
    /// </summary>
    public TextAsset _cardsName;

    /// <summary>
    /// Its ANIMAL_BeatManager is shown with both animals during kActionAttack and hidden once both
    /// cards finish their actions.
    /// </summary>
    public GameObject _animalsBeat;
    /// <summary>
    /// The skip buttons only set flags in dungeon and arena modes; both buttons are hidden
    /// whichever one is pressed.
    /// </summary>
    public GameObject _skipAndWin;
    public GameObject _skipAndLose;

    //Se true significa che l'utente ha giocato contro un bot
    bool _userIsAbot = false;

    /// <summary>
    /// Spawned at a card's position when a black card's effect does not apply to it, namely Cerbero
    /// cards and cards whose _fileAnimal is "renna".
    /// </summary>
    public GameObject _particleBlackCardNotEffect;

    public GameObject _prefabsGuiCoins;
    /// <summary>
    /// Cloned in kActionCheckCoins when the player scored at least one point; its
    /// ANIMAL_AddCoinsPopup plays the amount when it is positive.
    /// </summary>
    public GameObject _prefabsAddCoinsPopup;

    /// <summary>
    /// Root created in Start; _cardsPlayer and _cardsOpponent hang under it, and they must exist
    /// before the creation coroutines parent cards to them.
    /// </summary>
    private GameObject _cards;
    private GameObject _cardsPlayer;
    private GameObject _cardsOpponent;
    private GameObject _currentSpecialCardsInUse;
    private GameObject _gameResult;
    private GameObject _currentHelperCard;

    /// <summary>
    /// The current round's pair: the card objects come from _playerCards and _opponentCards at
    /// _currentCardIndex, and the property fields from the matching properties lists.
    /// </summary>
    private GameObject _currentCardLocal;
    private ANIMAL_CardProperties _currentCardPlayerProperties;
    
    private GameObject _currentCardRemote;
    private ANIMAL_CardProperties _currentCardOpponentProperties;

    /// <summary>
    /// Round number from 0 to 4; it rises in kActionCartWaitingReturnToPack and the match ends when
    /// it reaches 5. The neighbour check and the Duplice (round 2) and Zombie (round 4) black cards
    /// read it too.
    /// </summary>
    private int _currentCardIndex = 0;

    /// <summary>
    /// Shared countdown in seconds, reused by the opening delay, Pronti, the neighbour-attack
    /// pacing, the pause before cards return and the pause after experience.
    /// </summary>
    private float _waiting = 0f;
    private GameObject _currentCardToAddExp;
    /// <summary>
    /// The "PopupEsperienza" child shown while experience is added at the end of the match.
    /// </summary>
    private GameObject _gameobjectResultTextExperience;
	private GameObject _gameobjectSpecialCard;
    /// <summary>
    /// Update stops as long as this is non-null; Unity's null check also treats a destroyed object
    /// as null. MessageBox overwrites it, so only the latest box is tracked.
    /// </summary>
    private GameObject _messageBox;

    private List<ANIMAL_CardProperties> _playerPropertiesCards = new List<ANIMAL_CardProperties>();
    private List<ANIMAL_CardProperties> _opponentPropertiesCards = new List<ANIMAL_CardProperties>();

    /// <summary>
    /// Card objects in deck order, matching _playerPropertiesCards by index; only the Caos
    /// coroutines reorder them.
    /// </summary>
    private List<GameObject> _playerCards = new List<GameObject>();
    private List<GameObject> _opponentCards = new List<GameObject>();

    /// <summary>
    /// Queue of special-card objects that apply to the current card; consumed from the front, one
    /// card per pass through the choose-special state.
    /// </summary>
    private List<GameObject> _specialsToUse = new List<GameObject>();
    /// <summary>
    /// Same-type neighbours of the current card that still count as winners or have not fought yet;
    /// each attacks once, in list order.
    /// </summary>
    private List<GameObject> _helperCardsToUse = new List<GameObject>();
    /// <summary>
    /// The five fighting player cards waiting for experience at the end of the match, processed
    /// front first.
    /// </summary>
    private List<GameObject> _cardsToAddExp = new List<GameObject>();

    /// <summary>
    /// Second countdown, used for the black-card pacing and Involuzione waits. It counts up in
    /// kActionEndMatch and kActionExit.
    /// </summary>
    private float _timer;
    /// <summary>
    /// Set in kActionAttack: exactly one true marks that side as the loser, and both true mark a
    /// draw.
    /// </summary>
    private bool _loserLocal = false;
    private bool _loserRemote = false;
    
	/// <summary>
	/// While non-null, Update returns at once; each tutorial-finished handler sets it back to null
	/// to resume the machine.
	/// </summary>
	private GameObject _tutorial;
    
	/// <summary>
	/// The weakest and strongest fighting cards of each side, fixed during card creation. Black
	/// cards compare the current card against these by reference to decide whether they trigger.
	/// </summary>
	private GameObject _localCardWeaker;
	private GameObject _localCardStrong;
	private GameObject _remoteCardWeaker;
    private GameObject _remoteCardStrong;

    /// <summary>
    /// The black card being resolved; the Caos, Poison, Zombie and Duplice steps read it across
    /// several frames.
    /// </summary>
    private GameObject _currentBlackCard;
    /// <summary>
    /// Black cards still in hand for each side; a card leaves its list only when it actually
    /// triggers.
    /// </summary>
    private List<GameObject> _blackCardsLocal = new List<GameObject>();
    private List<GameObject> _blackCardsRemote = new List<GameObject>();

    private int _oldPriorityCardOpponent;
    /// <summary>
    /// Priority of the special or black card before it was raised for its action; the special-card
    /// return step puts it back.
    /// </summary>
    private int _oldPriorityCardSpecial;
    private int _oldPriorityCardPlayer;

    /// <summary>
    /// Read at the next kActionChooseCards, which then ends the match at once with a forced 5 to 0
    /// or 0 to 5 score.
    /// </summary>
    private bool _skipGameAndWin = false;
    private bool _skipGameAndLose = false;
    /// <summary>
    /// Spot effect shown behind a black card during Caos and Poison; it is destroyed when the
    /// effect finishes.
    /// </summary>
    private GameObject _blackCardsSpot = null;

    /// <summary>
    /// Entities of the cards attacking for Zombie (_firstCard) and Duplice (_secondCard on slot 0,
    /// _forthCard on slot 4), polled until their attacks end.
    /// </summary>
    private ANIMAL_CardEntity _firstCard;
    private ANIMAL_CardEntity _secondCard;
    private ANIMAL_CardEntity _forthCard;

    /// <summary>
    /// Clones of the current cards' properties taken before Douple swaps in the strongest card's
    /// data; kActionWaitingAttack restores them and sets them back to null, so null means there is
    /// nothing to restore.
    /// </summary>
    private ANIMAL_CardProperties _originalCardPropertiesLocal;
    private ANIMAL_CardProperties _originalCardPropertiesRemote;

    /// <summary>
    /// True while __switchCards animates; the Caos coroutines poll it so the two swaps run one
    /// after the other.
    /// </summary>
    private bool _wait = false;

    /// <summary>
    /// One entry per finished round: false only when the local card lost, true on a win or a draw.
    /// __checkBot uses it to choose the experience for the bot's cards.
    /// </summary>
    private List<bool> _victoriesCard = new List<bool>();

    /// <summary>
    /// Copy of one side's black-card list taken at the start of that side's black-card phase. It is
    /// consumed from the front, so cards can be removed from the live list without disturbing the
    /// pass.
    /// </summary>
    private List<GameObject> _blackCardsInUse = new List<GameObject>();
    /// <summary>
    /// IDs of the player's black cards that triggered; in dungeon and arena modes each one is
    /// decremented locally and on the server when the match exits. The opponent's black cards are
    /// never added.
    /// </summary>
    private List<int> _blackCardUsed = new List<int>();

    /// <summary>
    /// Setup runs from kWait to kWaitingLoading, each round from kActionChooseCards to
    /// kActionCartWaitingReturnToPack, then the end-of-match steps, then the error states. Several
    /// Wait and Done members only hold the machine still while a coroutine or an outside handler
    /// sets the next state.
    /// </summary>
    enum State {
        kIdle,
        
        kWait,
        kGetIdOpponent,

        kDownloadCardPlayer,
        kDownloadCardOpponent,
        kPrepareBattleGround,
        kCreatePlayerCards,

        kWaitingPlayerCards,
        kErrorPlayerCards,
        kCreatedPlayerCards,
        
        kCreateOpponentCards,
        kErrorOpponentCards,
        kCreatedOpponentCards,

        kTutorialRennaAndBlacksCards,
        kWaitingLoading,
        
        kGame,
        kActionChooseCards,

        kActionWaitingCards,   

        kActionCheckBlackCardCaosLocal,

        kActionCheckBlackCardCaosRemote, 
        
        kActionCheckBlacksCardPlayer,

        kActionWaitingBlacksCardPlayer_Caos,
        kActionWaitingBlacksCardPlayer_CaosWait,
        kActionWaitingBlacksCardPlayer_CaosDone,

        kActionWaitingBlacksCardPlayer_Force,

        kActionWaitingBlacksCardPlayer_Poison,
        kActionWaitingBlacksCardPlayer_PoisonWait,
        kActionWaitingBlacksCardPlayer_PoisonDone,

        kActionWaitingBlacksCardPlayer_Zombie,
        kActionWaitingBlacksCardPlayer_ZombieWait,
        kActionWaitingBlacksCardPlayer_ZombieDone,

        kActionWaitingBlacksCardPlayer_Douple,
        kActionWaitingBlacksCardPlayer_DoupleWait,
        kActionWaitingBlacksCardPlayer_DoupleDone,

        kActionWaitingBlacksCardPlayer_Duplice,
        kActionWaitingBlacksCardPlayer_DupliceWait,
        kActionWaitingBlacksCardPlayer_DupliceDone,

        kActionWaitingBlacksCardPlayer_Involuzione,
        kActionWaitingBlacksCardPlayer_InvoluzioneWait,

        kActionWaitingBlackCardPlayer_Destroy,

        //Special
        kActionCheckSpecialPlayer,
        kActionChooseSpecialPlayer,
        kActionMoveSpecialPlayer,
        kActionWaitingSpecialPlayer,
        kActionWaitingReturnSpecialCardPlayer,

        kActionCheckNearSameCardsPlayer,
        kActionUseNearSameCardsPlayer,
        kActionWaitingNearCardsAttacksPlayer,

        kActionCheckBlacksCardOpponent,

        kActionWaitingBlacksCardOpponent_Caos,
        kActionWaitingBlacksCardOpponent_CaosWait,
        kActionWaitingBlacksCardOpponent_CaosDone,

        kActionWaitingBlacksCardOpponent_Force,

        kActionWaitingBlacksCardOpponent_Poison,
        kActionWaitingBlacksCardOpponent_PoisonWait,
        kActionWaitingBlacksCardOpponent_PoisonDone,

        kActionWaitingBlacksCardOpponent_Zombie,
        kActionWaitingBlacksCardOpponent_ZombieWait,
        kActionWaitingBlacksCardOpponent_ZombieDone,
        
        kActionWaitingBlacksCardOpponent_Douple,
        kActionWaitingBlacksCardOpponent_DoupleWait,
        kActionWaitingBlacksCardOpponent_DoupleDone,

        kActionWaitingBlacksCardOpponent_Duplice,
        kActionWaitingBlacksCardOpponent_DupliceWait,
        kActionWaitingBlacksCardOpponent_DupliceDone,
        
        kActionWaitingBlacksCardOpponent_Involuzione,
        kActionWaitingBlacksCardOpponent_InvoluzioneWait,

        kActionWaitingBlackCardOpponent_Destroy,

        kActionCheckSpecialOpponent,
        kActionChooseSpecialOpponent,
        kActionMoveSpecialOpponent,
        kActionWaitingSpecialOpponent,
        kActionWaitingReturnSpecialCardOpponent,

        kActionCheckNearSameCardsOpponent,
        kActionUseNearSameCardsOpponent,
        kActionWaitingNearCardsAttacksOpponent,

        kActionAttack,
        kActionWaitingAttack,

        kActionResult,
        kActionCardReturnToPack,
        kActionCartWaitingReturnToPack,        
                
        kShowResult,kWaitResult,

        kActionEndMatch,
        kActionEndMatchChooseCard,
        kActionEndMatchMovedToCenter,
        kActionEndMatchAddExp,
        kActionEndMatchMoveToOriginal,
		kActionSpecialCard,
		kActionSpecialCardCerbero,
        
        kActionWaitSpecialCard,
		kActionWaitSpecialCardCerbero,

        kActionEndMatchExit,
        kActionCheckCoins,
        kActionGetCoins,

        kActionExit,
        kActionShare,

        kActionCheckBot, //controlla se è bot
        kActionCheckBotWait, //controlla se ha finito di scaricare

        kGameNetworkError,
        kGameError,
        kWaitingActionAfterError,
        kExit
    };

    /// <summary>
    /// Start also sets kWait, so the opening delay and property-loaded checks always run first.
    /// </summary>
    State _state = State.kWait;

    /// <summary>
    /// ANIMAL_Deck parses the server's deck string; its cards are copied into a new list that
    /// replaces any earlier player deck.
    /// </summary>
    public void GameDeck_AddLocalCards(string args)
    {
        ANIMAL_Deck deckLocal = new ANIMAL_Deck();
        deckLocal.CreateDeck(args);

        _playerPropertiesCards = new List<ANIMAL_CardProperties>(deckLocal.Cards());
    }
    
    /// <summary>
    /// Builds the opponent deck from the server string, then reshapes it by mode. In arena mode and
    /// dungeon Master missions it may append random special and black cards. Cerbero missions get
    /// randomised attack, defence and experience. Hard missions always get a random number of extra
    /// special cards.
    /// </summary>
    public void GameDeck_AddRemoteCards(string args)
    {        

        Debug.Log("*** create remote cards: " + args);

        ANIMAL_Deck deckRemote = new ANIMAL_Deck();
        deckRemote.CreateDeck(args);

        _opponentPropertiesCards = new List<ANIMAL_CardProperties>(deckRemote.Cards());

        // RandomChoiceFollowingDistribution picks an index weighted by these values, so index 0,
        // which adds extra cards, comes up about 40 times in 100.
        if (ANIMAL_GameData.ARENAMODE)
        {
            List<float> list = new List<float>();

            list.Add(40f);
            list.Add(60f);
            int i = RandomFromDistribution.RandomChoiceFollowingDistribution(list);
            if (i == 0)
            {
                // The normal draw over 0 to 4999 divided by 1000 gives 0 to 4 extra special cards;
                // a draw of 3721 gives 3.
                int count = (RandomFromDistribution.RandomRangeNormalDistribution(0, 5 * 1000 - 1, RandomFromDistribution.ConfidenceLevel_e._60)) / 1000;
                for (int ii = 0; ii < count; ii++)
                {
                    // Picks the deck card whose category decides which special is added. The range
                    // follows Count, so specials added earlier can be picked too; with 5 cards, 0
                    // to 4999 maps to indices 0 to 4.
                    int index = (RandomFromDistribution.RandomRangeNormalDistribution(0, _opponentPropertiesCards.Count * 1000 - 1, RandomFromDistribution.ConfidenceLevel_e._60)) / 1000;
                    ANIMAL_CardProperties pNormalTemp = _opponentPropertiesCards[index];
                    // The server deck lists the special types that fit that card's type; one is
                    // drawn the same scaled way, and only the first card of that type is appended.
                    List<ANIMAL_CardProperties.AAcard_Type> cardSpeciali = ANIMAL_ServerControl.Instance._deckServer.CardsSpecials(pNormalTemp.Type);
                    index = (RandomFromDistribution.RandomRangeNormalDistribution(0, cardSpeciali.Count * 1000 - 1, RandomFromDistribution.ConfidenceLevel_e._60)) / 1000;
                    List<ANIMAL_CardProperties> speciali = ANIMAL_ServerControl.Instance._deckServer.GetCardsByType(cardSpeciali[index]);
                    if (speciali.Count > 0)
                        _opponentPropertiesCards.Add(speciali[0]);
                }

                // The fewer specials were added, the more black cards may follow. Random.Range
                // with integers excludes the maximum, so with count 1 it yields 0, 1 or 2 black
                // cards. Picks are uniform and may repeat.
                if (count < 4)
                {
                    List<ANIMAL_CardProperties> cartaNere = ANIMAL_ServerControl.Instance._deckServer.CardsBlack();
                    if (cartaNere.Count > 0)
                    {
                        count = UnityEngine.Random.Range(0, 4 - count);
                        for (int ii = 0; ii < count; ii++)
                        {
                            int r = UnityEngine.Random.Range(0, cartaNere.Count);
                            _opponentPropertiesCards.Add(cartaNere[r]);
                        }
                    }
                }
            }
        }
        else
        if (ANIMAL_GameData.DUNGEONMODE)
        {
            // Every Cerbero card gets attack and defence drawn between minCerberoPower and
            // maxCerberoPower, fixed maximum values, and experience drawn around cerberoExp
            // shifted by the min and max offsets. All values come from the dungeon parameter table
            // by key.
            if (ANIMAL_DungeonMenu.CurrentMission != null && ANIMAL_DungeonMenu.CurrentMission._type == DungeonMissionType.kCerbero)
            {
                int exp = ANIMAL_DungeonGameData.GetInstance().GetParameters().Values["cerberoExp"]._int;
                int minCerberoPower = ANIMAL_DungeonGameData.GetInstance().GetParameters().Values["minCerberoPower"]._int;
                int maxCerberoPower = ANIMAL_DungeonGameData.GetInstance().GetParameters().Values["maxCerberoPower"]._int;
                int minCerberoMaxAttackToAdd = ANIMAL_DungeonGameData.GetInstance().GetParameters().Values["minCerberoMaxAttackToAdd"]._int;
                int maxCerberoMaxDefenceToAdd = ANIMAL_DungeonGameData.GetInstance().GetParameters().Values["maxCerberoMaxDefenceToAdd"]._int;
                
                for (int i = 0; i < _opponentPropertiesCards.Count; i++)
                {
                    _opponentPropertiesCards[i]._attack = RandomFromDistribution.RandomRangeNormalDistribution(minCerberoPower, maxCerberoPower, RandomFromDistribution.ConfidenceLevel_e._60);
                    _opponentPropertiesCards[i]._maxAttack = minCerberoMaxAttackToAdd;

                    _opponentPropertiesCards[i]._defence = RandomFromDistribution.RandomRangeNormalDistribution(minCerberoPower, maxCerberoPower, RandomFromDistribution.ConfidenceLevel_e._60);
                    _opponentPropertiesCards[i]._maxDefence = maxCerberoMaxDefenceToAdd;

                    _opponentPropertiesCards[i].Experience = RandomFromDistribution.RandomRangeNormalDistribution(exp + ANIMAL_DungeonGameData.GetInstance().GetParameters().Values["minRandomCerberoCardFromExpPlayer"]._int, exp + ANIMAL_DungeonGameData.GetInstance().GetParameters().Values["maxRandomCerberoCardFromExpPlayer"]._int, RandomFromDistribution.ConfidenceLevel_e._60);
                }

                //ordinamento per tipi
                deckRemote.SortByType();
            }
            else
            if (ANIMAL_DungeonMenu.CurrentMission != null && ANIMAL_DungeonMenu.CurrentMission._type == DungeonMissionType.kMaster)
            {
                // Master cards keep their stats but get experience drawn around the mission's
                // _masterExp; after that the same 40/60 draw as in arena mode may add specials and
                // black cards.
                int exp = ANIMAL_DungeonMenu.CurrentMission._masterExp;
                
                for (int i = 0; i < _opponentPropertiesCards.Count; i++)
                {                    
                    _opponentPropertiesCards[i].Experience = RandomFromDistribution.RandomRangeNormalDistribution(exp + ANIMAL_DungeonGameData.GetInstance().GetParameters().Values["minRandomMasterCardFromExpPlayer"]._int, exp + ANIMAL_DungeonGameData.GetInstance().GetParameters().Values["maxRandomMasterCardFromExpPlayer"]._int, RandomFromDistribution.ConfidenceLevel_e._60);
                }

                List<float> list = new List<float>();
                
                list.Add(40f);
                list.Add(60f);
                int choice = RandomFromDistribution.RandomChoiceFollowingDistribution(list);
                if (choice == 0)
                {
                    int count = (RandomFromDistribution.RandomRangeNormalDistribution(0, 5*1000-1, RandomFromDistribution.ConfidenceLevel_e._60))/1000;
                    for (int ii = 0; ii < count; ii++)
                    {
                        int index = (RandomFromDistribution.RandomRangeNormalDistribution(0, _opponentPropertiesCards.Count * 1000 - 1, RandomFromDistribution.ConfidenceLevel_e._60))/1000;
                        ANIMAL_CardProperties pNormalTemp = _opponentPropertiesCards[index];
                        List<ANIMAL_CardProperties.AAcard_Type> cardSpeciali = ANIMAL_ServerControl.Instance._deckServer.CardsSpecials(pNormalTemp.Type);
                        index = (RandomFromDistribution.RandomRangeNormalDistribution(0, cardSpeciali.Count * 1000 - 1, RandomFromDistribution.ConfidenceLevel_e._60))/1000;
                        List<ANIMAL_CardProperties> speciali = ANIMAL_ServerControl.Instance._deckServer.GetCardsByType(cardSpeciali[index]);
                        if (speciali.Count>0)
                            _opponentPropertiesCards.Add(speciali[0]);
                    }

                    if (count < 4)
                    {
                        List<ANIMAL_CardProperties> cartaNere = ANIMAL_ServerControl.Instance._deckServer.CardsBlack();
                        if (cartaNere.Count > 0)
                        {
                            count = UnityEngine.Random.Range(0, 4 - count);
                            for (int ii = 0; ii < count; ii++)
                            {
                                int r = UnityEngine.Random.Range(0, cartaNere.Count);
                                _opponentPropertiesCards.Add(cartaNere[r]);
                            }
                        }
                    }
                }
            }
            else
            if (ANIMAL_DungeonMenu.CurrentMission != null)
            {
                // Hard and HardFilterCard missions always run the special-card step, without the
                // black-card top-up.
                if (ANIMAL_DungeonMenu.CurrentMission._type == DungeonMissionType.kHard || ANIMAL_DungeonMenu.CurrentMission._type == DungeonMissionType.kHardFilterCard)
                {
                    {
                        int count = (RandomFromDistribution.RandomRangeNormalDistribution(0, 5 * 1000 - 1, RandomFromDistribution.ConfidenceLevel_e._60)) / 1000;
                        for (int ii = 0; ii < count; ii++)
                        {
                            int index = (RandomFromDistribution.RandomRangeNormalDistribution(0, _opponentPropertiesCards.Count * 1000 - 1, RandomFromDistribution.ConfidenceLevel_e._60)) / 1000;
                            ANIMAL_CardProperties pNormalTemp = _opponentPropertiesCards[index];
                            List<ANIMAL_CardProperties.AAcard_Type> cardSpeciali = ANIMAL_ServerControl.Instance._deckServer.CardsSpecials(pNormalTemp.Type);
                            index = (RandomFromDistribution.RandomRangeNormalDistribution(0, cardSpeciali.Count * 1000 - 1, RandomFromDistribution.ConfidenceLevel_e._60)) / 1000;
                            List<ANIMAL_CardProperties> speciali = ANIMAL_ServerControl.Instance._deckServer.GetCardsByType(cardSpeciali[index]);
                            if (speciali.Count > 0)
                                _opponentPropertiesCards.Add(speciali[0]);
                        }
                    }
                }
            }

            // A draw above 50 on 0 to 100 sorts the remote deck by type, about half the time; this
            // runs for every dungeon mission, including Cerbero missions that were already sorted
            // above.
            if (RandomFromDistribution.RandomRangeNormalDistribution(0, 100, RandomFromDistribution.ConfidenceLevel_e._60) > 50)
            {
                //ordinamento per tipi
                deckRemote.SortByType();
            }
        }
    }

    /// <summary>
    /// Creates the player's card objects one per frame in deck order with a 1-based slot index. It
    /// instantiates the prefab for the slot, tracks the weakest and strongest fighting cards, waits
    /// for the skin to finish loading, then sets priority and locator pose. It ends by setting
    /// kCreatedPlayerCards, or kErrorPlayerCards if a locator was missing.
    /// </summary>
    IEnumerator __createPlayerCards()
    {        
        int index = 1;

        ANIMAL_CardProperties _weak = null;
        ANIMAL_CardProperties _strong = null;

        foreach (ANIMAL_CardProperties p in _playerPropertiesCards)
        {            
            GameObject g = null;

            // Slots 1 to 5 always use the normal card prefab, whatever the card's type.
            if (index < 6)
                g = (GameObject)Instantiate(_defaultGameCard);
            else
            {
                if (p._type <= ANIMAL_CardProperties.AAcard_Type.kLast)
                {
                    g = (GameObject)Instantiate(_defaultGameSpecialCard);
                }
                else
                {
                    g = (GameObject)Instantiate(_defaultGameBlackCard);
                    _blackCardsLocal.Add(g);
                }
            }

            // The first card not named "1045" seeds both the weakest and the strongest choice, so
            // they start as the same card.
            if (_weak == null && p._name != "1045")
            {
                _weak = p;
                _localCardWeaker = g;
            }

            if (_strong == null && p._name != "1045")
            {
                _strong = p;
                _localCardStrong = g;
            }

            // A later card replaces the current choice only with a strictly lower (or higher)
            // Power and a _type from 1 to 6. Example: powers 10, 7 and 12 of such types give weak
            // = the 7 card and strong = the 12 card; on ties the earlier card stays.
            if (_weak != null && _weak.Power > p.Power && (int)p._type < 7 && (int)p._type != (int)0 && p._name != "1045")
            {
                _weak = p;
                _localCardWeaker = g;
            }

            if (_strong != null && _strong.Power < p.Power && (int)p._type < 7 && (int)p._type != (int)0 && p._name != "1045")
            {
                _strong = p;
                _localCardStrong = g;
            }
            
            // Parenting under PLAYER keeps all player cards in one subtree of the CARDS root.
            g.transform.parent = _cardsPlayer.transform;

            ANIMAL_CardWrapperEntity cardEntity = g.GetComponent<ANIMAL_CardWrapperEntity>();
            g.SetActive(true);

            cardEntity.Create(p);

            ANIMAL_CardEntity cardAnimal = g.GetComponent<ANIMAL_CardEntity>();

            //wait creation for loading card finished
            while (true)
            {
                yield return new WaitForEndOfFrame();
                if (cardAnimal)
                {
                    if (cardAnimal.ObjectSkin.GetComponent<ANIMAL_CardLoadAsync>())
                    {
                        if (!cardAnimal.ObjectSkin.GetComponent<ANIMAL_CardLoadAsync>().IsLoaded)
                        {
                            continue;
                        }
                    }

                    if (cardAnimal.ObjectSkin.GetComponent<ANIMAL_CardSpecialLoadAsync>())
                    {
                        if (!cardAnimal.ObjectSkin.GetComponent<ANIMAL_CardSpecialLoadAsync>().IsLoaded)
                        {
                            continue;
                        }
                    }

                    if (cardAnimal.ObjectSkin.GetComponent<ANIMAL_CardBlackLoadAsync>())
                    {
                        if (!cardAnimal.ObjectSkin.GetComponent<ANIMAL_CardBlackLoadAsync>().IsLoaded)
                        {
                            continue;
                        }
                    }
                }
                break;
            }

            // Black cards start with their counter hidden.
            if (g.GetComponent<ANIMAL_CardEntity>()._isBlack)
            {
                g.GetComponent<ANIMAL_CardBlackEntity>().HideCounter();
            }

            
            // Slots 6 to 9 get fixed negative priorities (6 is -20, 7 is -30, 8 and 9 are -50),
            // below the fighting cards. Slots 1 to 5 get (Count - slot) * 10: with 9 cards, slot 1
            // gets 80 and slot 5 gets 40. Only those five record OriginalPriority and
            // OriginalScale, which __switchCards reads later.
            if (index == 6 || index == 9)
            {
                if (index == 6)
                    cardEntity.SetPriority(-20);
                else
                    cardEntity.SetPriority(-50);
            }
            else
            if (index == 7 || index == 8)
            {
                if (index == 8)
                    cardEntity.SetPriority(-50);
                else
                    cardEntity.SetPriority(-30);
            }
            else
            {
                cardEntity.SetPriority((_playerPropertiesCards.Count - index) * 10);
                cardEntity.OriginalPriority = (_playerPropertiesCards.Count - index) * 10;
                cardEntity.OriginalScale = cardEntity.transform.localScale;
            }

            cardEntity.DisableFeeding();

            if (_playerLocators != null)
            {
                // The locator name is built from the slot, so slot 3 reads "Loc3". A missing child
                // only sets the error state, and the loop carries on creating the remaining cards.
                Transform loc = _playerLocators.transform.Find("Loc" + index.ToString());
                if (loc != null)
                {
                    cardEntity.SetPosition(loc.position);
                    cardEntity.SetRotation(loc.localRotation);
                }
                else
                {
                    // Update sees this state on its next frame and shows the card-creation error
                    // box, while this coroutine keeps running.
                    _state = State.kErrorPlayerCards;   
                }
            }
            else
            {
                _state = State.kErrorPlayerCards;
            }

            index++;

            // Marks ownership, then stores the object in the same order as the properties list so
            // the indices stay paired.
            g.GetComponent<ANIMAL_CardEntity>()._owner = ANIMAL_CardEntity.CardOwner.kPlayer;
            _playerCards.Add(g);

            // One loading step per card; Start set the loading bar to ten steps.
            if (ANIMAL_GameLoading.Instance != null)
                ANIMAL_GameLoading.Instance.NextSteps();

            yield return new WaitForEndOfFrame();
        }

        // The final state depends on what _state holds when the loop ends.
        if (_state != State.kErrorPlayerCards)
        {
            _state = State.kCreatedPlayerCards;
        }
        else
        {
            DebugConsole.LogError("+ Error create player cards!");
            _state = State.kErrorPlayerCards;
        }
    }

    /// <summary>
    /// Mirrors the player-card coroutine for the opponent. The differences: Cerbero missions pick a
    /// random prefab and may mirror the animal, any card with _type below 7 can seed the weakest
    /// and strongest choice, the progress bar is hidden, cards are laid face down with TurnToCover,
    /// and there is a one-second pause before the final state.
    /// </summary>
    IEnumerator __createOpponentCards()
    {
        int index = 1;

        ANIMAL_CardProperties _weak = null;
        ANIMAL_CardProperties _strong = null;

        foreach (ANIMAL_CardProperties p in _opponentPropertiesCards)
        {
            GameObject srcCard = _defaultGameCard;

            if (ANIMAL_DungeonMenu.CurrentMission != null && ANIMAL_DungeonMenu.CurrentMission._type == DungeonMissionType.kCerbero)
            {
                // Random.Range with integers excludes the maximum, so with 3 prefabs the draw is 0
                // to 2998 and dividing by 1000 gives 0, 1 or 2.
                srcCard = _defaultGameCardCerbero[(UnityEngine.Random.Range(0, _defaultGameCardCerbero.Count * 1000 - 1) / 1000)];
            }

            GameObject g = null;
            if (index < 6)
                g = (GameObject)Instantiate(srcCard);
            else
            {
                if (p._type <= ANIMAL_CardProperties.AAcard_Type.kLast)
                {
                    g = (GameObject)Instantiate(_defaultGameSpecialCard);
                }
                else
                {
                    g = (GameObject)Instantiate(_defaultGameBlackCard);
                    _blackCardsRemote.Add(g);
                }
                
            }

            // Unlike the player side there is no "1045" exclusion, and a card of _type 0 may seed
            // both choices but never replace them.
            if (_weak == null && (int)p._type < 7)
            {
                _weak = p;
                _remoteCardWeaker = g;
            }

            if (_strong == null && (int)p._type < 7)
            {
                _strong = p;
                _remoteCardStrong = g;
            }

            if (_weak != null && _weak.Power > p.Power && (int)p._type < 7 && (int)p._type != (int)0)
            {
                _weak = p;
                _remoteCardWeaker = g;
            }

            if (_strong != null && _strong.Power < p.Power && (int)p._type < 7 && (int)p._type != (int)0)
            {
                _strong = p;
                _remoteCardStrong = g;
            }
            
            // Parenting under OPPONENT keeps the opponent's cards in their own subtree.
            g.transform.parent = _cardsOpponent.transform;

            ANIMAL_CardWrapperEntity cardEntity = g.GetComponent<ANIMAL_CardWrapperEntity>();
            g.SetActive(true);

            cardEntity.Create(p);

            ANIMAL_CardEntity cardAnimal = g.GetComponent<ANIMAL_CardEntity>();

            //wait creation for loading card finished
            while (true)
            {
                yield return new WaitForEndOfFrame();
                if (cardAnimal)
                {
                    if (cardAnimal.ObjectSkin.GetComponent<ANIMAL_CardLoadAsync>())
                    {
                        if (!cardAnimal.ObjectSkin.GetComponent<ANIMAL_CardLoadAsync>().IsLoaded)
                        {
                            continue;
                        }
                    }

                    if (cardAnimal.ObjectSkin.GetComponent<ANIMAL_CardSpecialLoadAsync>())
                    {
                        if (!cardAnimal.ObjectSkin.GetComponent<ANIMAL_CardSpecialLoadAsync>().IsLoaded)
                        {
                            continue;
                        }
                    }

                    if (cardAnimal.ObjectSkin.GetComponent<ANIMAL_CardBlackLoadAsync>())
                    {
                        if (!cardAnimal.ObjectSkin.GetComponent<ANIMAL_CardBlackLoadAsync>().IsLoaded)
                        {
                            continue;
                        }
                    }
                }
                break;
            }
            
            if (g.GetComponent<ANIMAL_CardEntity>()._isBlack)
            {
                g.GetComponent<ANIMAL_CardBlackEntity>().HideCounter();
            }

            if (ANIMAL_DungeonMenu.CurrentMission != null && ANIMAL_DungeonMenu.CurrentMission._type == DungeonMissionType.kCerbero)
            {
                ANIMAL_CardEntity e = g.GetComponent<ANIMAL_CardEntity>();
                Vector3 scale = e.Animal.transform.localScale;
                // Random.Range(0, 100) yields 0 to 99, so 49 of the 100 values flip the animal's x
                // scale and mirror it.
                if (UnityEngine.Random.Range(0, 100)>50)
                {
                    scale.x = -scale.x;
                    e.Animal.transform.localScale = scale;
                }
            }

            // Same slot scheme as the player side, except slot 6 gets -30 here instead of -20.
            if (index == 6 || index == 9)
            {
                if (index == 6)
                    cardEntity.SetPriority(-30);
                else
                    cardEntity.SetPriority(-50);
            }
            else
            if (index == 7 || index == 8)
            {
                if (index == 8)
                    cardEntity.SetPriority(-50);
                else
                    cardEntity.SetPriority(-30);
            }
            else
            {
                cardEntity.SetPriority((_opponentPropertiesCards.Count - index) * 10);
                cardEntity.OriginalPriority = (_opponentPropertiesCards.Count - index) * 10;
                cardEntity.OriginalScale = cardEntity.transform.localScale;
            }

            g.GetComponent<ANIMAL_CardEntity>().ShowProgressBar(false);

            if (_opponentLocators != null)
            {
                Transform loc = _opponentLocators.transform.Find("Loc" + index.ToString());
                if (loc != null)
                {
                    cardEntity.SetPosition(loc.position);
                    // The locator rotation is applied through TurnToCover, so the opponent's cards
                    // start face down and kActionChooseCards turns the current one up.
                    g.GetComponent<ANIMAL_CardWrapperEntity>().TurnToCover(loc.localRotation);
                }
                else
                {
                    _state = State.kErrorOpponentCards;
                }
            }
            else
            {
                _state = State.kErrorOpponentCards;
            }

            index++;

            if (ANIMAL_GameLoading.Instance != null) 
                ANIMAL_GameLoading.Instance.NextSteps();

            g.GetComponent<ANIMAL_CardEntity>()._owner = ANIMAL_CardEntity.CardOwner.kCPU;
            _opponentCards.Add(g);

            yield return new WaitForEndOfFrame();
        }

        // A one-second pause after the last card before reporting that creation is done.
        yield return new WaitForSeconds(1f);

        if (_state != State.kErrorOpponentCards)
        {
            _state = State.kCreatedOpponentCards;
        }
        else
        {
            DebugConsole.LogError("+ Error create opponent cards!");
            _state = State.kErrorOpponentCards;
        }
    }

    /// <summary>
    /// Posts the local player's ID to the black-card counter URL once per finished online match.
    /// The reply is only logged and does not change _state.
    /// </summary>
    IEnumerator __blackCardCounterAdd()
    {                
        string url = ANIMAL_Urls.kBlackCardCounterAdd;

        yield return new WaitForEndOfFrame();

        WWWForm form = new WWWForm();
        form.AddField("user_id", ANIMAL_GameData.Instance.Player.GetID().ToString());

        Debug.Log("*** " + "WWW:__blackCardCounterAdd");

        WWW www = new WWW(url, form);

        float t = Time.time;
        yield return www;

        

        if (www.error != string.Empty && www.error != null)
        {
			DebugConsole.LogError(www.error);
        }
        else
        {
            Debug.Log(www.text);
        }
    }

    /// <summary>
    /// Asks the server whether the remote player of this match is a bot and reports the answer
    /// through result. It calls result(true) only for a &lt;result&gt; with a &lt;bot
    /// value="true"&gt; child, compared case-insensitively. Network errors and every other reply
    /// end with result(false); an exception from XDocument.Parse or int.Parse ends the coroutine
    /// without calling result.
    /// </summary>
    IEnumerator __checkBot(System.Action<bool> result)
    {
        int mathID = ANIMAL_GameData.Instance.MatchId;
        int remoteID = ANIMAL_GameData.Instance.IdPlayerRemote;
        string url = ANIMAL_Urls.kCheckBot;

        yield return new WaitForEndOfFrame();

        WWWForm form = new WWWForm();
        form.AddField("user_id", remoteID.ToString());
        form.AddField("match_id", mathID.ToString());

        Debug.Log("*** " + "WWW:__checkBot");

        WWW www = new WWW(url, form);

        float t = Time.time;
        yield return www;

        Debug.LogWarning("*** " + "query time: " + (Time.time - t).ToString() + "sec");

        if (www.error != string.Empty && www.error != null)
        {
			DebugConsole.LogError(www.error);
        }
        else
        {
            Debug.Log(www.text);

            XDocument xml = XDocument.Parse(www.text);

            if (xml != null)
            {
                XElement xResult = xml.Element("result");

                if (xResult != null)
                {
                    XElement element = xResult;
                    if (element != null)
                    {
                        XElement e = element.Element("message");

                        if (e != null)
                        {
                            DebugConsole.Log(element.Value);
                        }

                        e = element.Element("error");

                        if (e != null)
                        {
                            int id = int.Parse(e.Attribute("id").Value);

                            if (id < 0)
                            {
                                DebugConsole.LogError(ANIMAL_ServerProtocol.ReturnStringError(id));
                            }
                        }

                        e = element.Element("bot");

                        if (e != null)
                        {
                            string res = e.Attribute("value").Value;

                            if (res.ToLower() == "true")
                            {
                                result(true);
                                yield break;
                            }
                        }
                    }
                }
            }
        }

        result(false);
    }

    /// <summary>
    /// The variant that kActionCheckBot starts. When the server says the opponent is a bot, it sets
    /// _userIsAbot, which later changes the coin reward. Outside dungeon and arena modes it also
    /// replays match experience onto up to five of the bot's cards and saves them. Every completed
    /// path sets kActionEndMatchExit, which releases kActionCheckBotWait. An exception while
    /// parsing stops the coroutine before any state is set.
    /// </summary>
    IEnumerator __checkBot()
    {
        int mathID = ANIMAL_GameData.Instance.MatchId;
        int remoteID = ANIMAL_GameData.Instance.IdPlayerRemote;
        string url = ANIMAL_Urls.kCheckBot;

        yield return new WaitForEndOfFrame();

        WWWForm form = new WWWForm();
        form.AddField("user_id", remoteID.ToString());
        form.AddField("match_id", mathID.ToString());

        Debug.Log("*** " + "WWW:__checkBot");

        WWW www = new WWW(url, form);

        float t = Time.time;
        yield return www;

        Debug.LogWarning("*** " + "query time: " + (Time.time - t).ToString() + "sec");

        if (www.error != string.Empty && www.error != null)
        {
			DebugConsole.LogError(www.error);
        }
        else
        {
            Debug.Log(www.text);

            XDocument xml = XDocument.Parse(www.text);

            if (xml != null)
            {
                XElement xResult = xml.Element("result");

                if (xResult != null)
                {
                    XElement element = xResult;
                    if (element != null)
                    {
                        XElement e = element.Element("message");

                        if (e != null)
                        {
                            DebugConsole.Log(element.Value);
                        }

                        e = element.Element("error");

                        if (e != null)
                        {
                            int id = int.Parse(e.Attribute("id").Value);

                            if (id < 0)
                            {
                                DebugConsole.LogError(ANIMAL_ServerProtocol.ReturnStringError(id));
                            }
                        }

                        e = element.Element("bot");

                        if (e != null)
                        {
                            string res = e.Attribute("value").Value;

                            if (res.ToLower() == "true")
                            {
                                // _userIsAbot selects the vs-AI coin amounts in kActionCheckCoins.
                                _userIsAbot = true;

                                _state = State.kActionEndMatchExit;

                                //save cards bot
                                XElement e1 = element.Element("cards");
                                
                                if (e1 != null && !ANIMAL_GameData.DUNGEONMODE && !ANIMAL_GameData.ARENAMODE)                                
                                {
                                    string cards = e1.Attribute("value").Value;

                                    // The bot's cards arrive as one ';'-separated string with
                                    // empty entries dropped; each entry becomes an
                                    // ANIMAL_CardProperties through InitFromString.
                                    char[] splitters = { ';' };
                                    string[] args = cards.Split(splitters, System.StringSplitOptions.RemoveEmptyEntries);

                                    int index = 0;
                                    foreach (string card in args)
                                    {
                                        // Stops after five cards or when there are no more round
                                        // results, so a match cut short by a skip saves no bot
                                        // cards.
                                        if (index >= 5 || index >= _victoriesCard.Count)
                                            break;

                                        ANIMAL_CardProperties p = new ANIMAL_CardProperties();
                                        p.InitFromString(card);
                                        // The bot's card at position i takes the winner share when
                                        // the local player lost round i, and the loser share
                                        // otherwise. If _PERC_EXP_TO_WINNER were 50 and
                                        // _POINTS_TO_WINNER 20, the winner share would be 10.
                                        if (!_victoriesCard[index])
                                        {
                                            p.AddExperience(((ANIMAL_GameProperties.Instance._PERC_EXP_TO_WINNER / 100f) * ANIMAL_GameProperties.Instance._POINTS_TO_WINNER), true, true, false);
                                        }
                                        else
                                        {
                                            p.AddExperience(((ANIMAL_GameProperties.Instance._PERC_EXP_TO_LOSER / 100f) * ANIMAL_GameProperties.Instance._POINTS_TO_WINNER), true, true, false);
                                        }

                                        ANIMAL_ServerControl.Instance.Deck_SaveCard(ANIMAL_GameData.Instance.IdPlayerRemote, p.ToString());

                                        index++;
                                    }
                                }

                                yield break;
                            }
                            else
                            {
                                _state = State.kActionEndMatchExit;

                                yield break;
                            }
                        }
                    }
                }
                // Reached when the reply has no <result> or no <bot> element; the match still
                // moves on to the exit steps.
                _state = State.kActionEndMatchExit;
            }
            else
            {
                DebugConsole.LogError("Error in xml:" + www.text);
                _state = State.kActionEndMatchExit;
            }
        }

        _state = State.kActionEndMatchExit;
    }

    /// <summary>
    /// Subscribed only when online; the box has priority 10, and its OK leads to the
    /// loading-to-menu overlay.
    /// </summary>
    void HandleServer_OnPingError()
    {
        ANIMAL_FormMessageBox fmb = MessageBox("Connessione assente!", 10);
        fmb.OnOK += new ANIMAL_FormMessageBox.DelegateButtonOK(HandleMessage_GameErrorOnOK);
    }

    /// <summary>
    /// First link in the setup chain: battle info, then local cards, then opponent cards, then
    /// kPrepareBattleGround. The remote name is whichever user ID is not the local player's; arena
    /// mode replaces it with the current arena enemy's name.
    /// </summary>
    void HandleServer_OnGameGetInfoBattle(int user_id1, string user_name1, int user_id2, string user_name2)
    {
        if (ANIMAL_GameData.Instance.Player.GetID() == user_id1)
        {
            ANIMAL_GameData.Instance.PlayerRemoteName = user_name2;
        }
        else
        {
            ANIMAL_GameData.Instance.PlayerRemoteName = user_name1;
        }

        if (ANIMAL_GameData.ARENAMODE)
        {
            ANIMAL_GameData.Instance.PlayerRemoteName = ANIMAL_GameData.DungeonArenaCurrentEnemy._data._name;
        }

        _state = State.kDownloadCardPlayer;
        ANIMAL_ServerControl.Instance.Game_GetCardsForBattlePlayer(ANIMAL_GameData.Instance.MatchId.ToString(), ANIMAL_GameData.Instance.IdPlayerLocal.ToString());
    }

    /// <summary>
    /// Each server error handler shows the server's text, and OK routes to
    /// HandleMessage_GameErrorOnOK, which ends the match through the loading overlay.
    /// </summary>
    void HandleServer_OnGameGetInfoBattleError(string error)
    {
        ANIMAL_FormMessageBox fmb = MessageBox(error);
        fmb.OnOK += new ANIMAL_FormMessageBox.DelegateButtonOK(HandleMessage_GameErrorOnOK);
    }

    /// <summary>
    /// Last link of the download chain: the opponent deck is built and reshaped before card objects
    /// are created in kPrepareBattleGround.
    /// </summary>
    void HandleServer_OnGameBattleDownloadedRemoteCards(string args)
    {
        GameDeck_AddRemoteCards(args);        
        _state = State.kPrepareBattleGround;
    }

    /// <summary>
    /// The local deck is stored before the opponent's deck is requested, so both lists are filled
    /// by the time kPrepareBattleGround runs.
    /// </summary>
    void HandleServer_OnGameBattleDownloadedLocalCards(string args)
    {
        GameDeck_AddLocalCards(args);        
        _state = State.kDownloadCardOpponent;
        ANIMAL_ServerControl.Instance.Game_GetCardsForBattleOpponent(ANIMAL_GameData.Instance.MatchId.ToString(), ANIMAL_GameData.Instance.IdPlayerRemote.ToString());        
    }

    void HandleServer_OnGameBattleSaveResultMatch()
    {
    }

    void HandleServer_OnGameBattleDownloadedPlayerCardsError(string error)
    {
        ANIMAL_FormMessageBox fmb = MessageBox(error);
        fmb.OnOK += new ANIMAL_FormMessageBox.DelegateButtonOK(HandleMessage_GameErrorOnOK);
    }

    void HandleServer_OnGameBattleDownloadedOpponentCardsError(string error)
    {
        ANIMAL_FormMessageBox fmb = MessageBox(error);
        fmb.OnOK += new ANIMAL_FormMessageBox.DelegateButtonOK(HandleMessage_GameErrorOnOK);
    }

    void HandleServer_OnGameBattleSaveResultMatchError(string error)
    {
        ANIMAL_FormMessageBox fmb = MessageBox(error);
        fmb.OnOK += new ANIMAL_FormMessageBox.DelegateButtonOK(HandleMessage_GameErrorOnOK);
    }

    void HandleServer_OnGameGetSpecialCard(string args)
    {

    }

    void HandleServer_OnGameGetSpecialCardError(string error)
    {
        ANIMAL_FormMessageBox fmb = MessageBox(error);
        fmb.OnOK += new ANIMAL_FormMessageBox.DelegateButtonOK(HandleMessage_GameErrorOnOK);
    }

    void HandleServer_OnGameCloseMatchError(string error)
    {
        ANIMAL_FormMessageBox fmb = MessageBox(error);
        fmb.OnOK += new ANIMAL_FormMessageBox.DelegateButtonOK(HandleMessage_GameErrorOnOK);
    }

    void HandleServer_OnGameCloseMatch()
    {
    }

    /// <summary>
    /// Clones the message-box prefab with the fixed caption and the given text and priority. It is
    /// stored in _messageBox, so Update pauses from the next frame until that box is gone.
    /// </summary>
    ANIMAL_FormMessageBox MessageBox(string message, int priority = 1)
    {
        _messageBox = (GameObject)Instantiate(_prefabsMessageBox);
        _messageBox.SetActive(true);
        _messageBox.GetComponent<ANIMAL_FormMessageBox>().setCaption("ANIMAL ACTION");
        _messageBox.GetComponent<ANIMAL_FormMessageBox>().setText(message);
        _messageBox.GetComponent<ANIMAL_FormMessageBox>().Priority(priority);
        return _messageBox.GetComponent<ANIMAL_FormMessageBox>();
    }

    /// <summary>
    /// Public entry that decides how play starts. Without the "_tutorial5" flag (or when
    /// _checkTutorial or OFFLINE forces it) it sets the flag first, so the intro shows only once,
    /// then shows texts 3040 and 3041 and calls Pronti when the intro finishes. Otherwise it calls
    /// Pronti at once.
    /// </summary>
    public void EndLoading()
    {
        if (ANIMAL_ITALIAN.IsItalian)
        {
            Util_AudioManager.VolumeMusic(ANIMAL_MusicManager.kVolumeBattle);
        }

        bool tutorialDone = PlayerPrefs.GetInt("_tutorial5") > 0;
        if (_checkTutorial)
        {
            tutorialDone = false;
        }

        if (ANIMAL_GameData.OFFLINE)
        {
            tutorialDone = false;
        }

        if (tutorialDone)
        {
            Pronti();
        }
        else
        {
            PlayerPrefs.SetInt("_tutorial5", 1);
            PlayerPrefs.Save();
            _tutorial = (GameObject)Instantiate(_prefabTutorial);
            _tutorial.SetActive(true);
            _tutorial.GetComponent<ANIMAL_Tutorial>().AddTexts(new int[] { 3040, 3041 });
            _tutorial.GetComponent<ANIMAL_Tutorial>().OnTutorialFinished += new ANIMAL_Tutorial.DelegateTutorialFinished(HandleTutorial_OnTutorialFinished_TutorialIntro);
        }
    }

    /// <summary>
    /// Shows text 3070 once, guarded by the "_tutorial7" flag; _checkTutorial forces it. Its finish
    /// handler only clears _tutorial, so it pauses the machine without changing the state.
    /// </summary>
    void TutorialSpecial()
    {
        bool tutorialDone = PlayerPrefs.GetInt("_tutorial7") > 0;
        if (_checkTutorial)
        {
            tutorialDone = false;
        }

        if (!tutorialDone)
        {
            PlayerPrefs.SetInt("_tutorial7", 1);
            PlayerPrefs.Save();
            _tutorial = (GameObject)Instantiate(_prefabTutorial);
            _tutorial.SetActive(true);
            _tutorial.GetComponent<ANIMAL_Tutorial>().AddTexts(new int[] { 3070 });
            _tutorial.GetComponent<ANIMAL_Tutorial>().OnTutorialFinished += new ANIMAL_Tutorial.DelegateTutorialFinished(HandleTutorial_OnTutorialFinished_Tutorial1);
        }
    }

    /// <summary>
    /// Offline matches skip the tutorial and jump to kActionEndMatchExit after setting a 2-second
    /// _waiting. Online it shows texts 3050 and 3051 once, guarded by "_tutorial6", and leaves
    /// _state unchanged.
    /// </summary>
    void TutorialEndMatch()
    {
        if (ANIMAL_GameData.OFFLINE)
        {
            _waiting = 2f;
            _state = State.kActionEndMatchExit;
            return;
        }

        bool tutorialDone = PlayerPrefs.GetInt("_tutorial6") > 0;
        if (_checkTutorial)
        {
            tutorialDone = false;
        }

        if (!tutorialDone)
        {
            PlayerPrefs.SetInt("_tutorial6", 1);
            PlayerPrefs.Save();
            _tutorial = (GameObject)Instantiate(_prefabTutorial);
            _tutorial.SetActive(true);
            _tutorial.GetComponent<ANIMAL_Tutorial>().AddTexts(new int[] { 3050, 3051 });
            _tutorial.GetComponent<ANIMAL_Tutorial>().OnTutorialFinished += new ANIMAL_Tutorial.DelegateTutorialFinished(HandleTutorial_OnTutorialFinished_Tutorial1);
        }
    }

    /// <summary>
    /// Clears _tutorial so Update can run again, then shows the ready message.
    /// </summary>
    void HandleTutorial_OnTutorialFinished_TutorialIntro()
    {
        _tutorial.GetComponent<ANIMAL_Tutorial>().OnTutorialFinished -= HandleTutorial_OnTutorialFinished_Tutorial1;
        _tutorial = null;

        Pronti();
    }

    /// <summary>
    /// Once the coins tutorial closes, the match goes on to kActionExit.
    /// </summary>
    void HandleTutorial_OnTutorialFinished_TutorialCoins()
    {
        _tutorial.GetComponent<ANIMAL_Tutorial>().OnTutorialFinished -= HandleTutorial_OnTutorialFinished_TutorialCoins;
        _tutorial = null;

        _state = State.kActionExit;
    }

    /// <summary>
    /// Starts play from this tutorial: the ready message, the kGame state and the OnGameStarted
    /// event, just as kWaitingLoading does.
    /// </summary>
    void HandleTutorial_OnTutorialFinished_TutorialRennaAndBlackCards()
    {
        Pronti();

        _tutorial.GetComponent<ANIMAL_Tutorial>().OnTutorialFinished -= HandleTutorial_OnTutorialFinished_TutorialRennaAndBlackCards;
        _tutorial = null;

        _state = State.kGame;

        if (OnGameStarted != null)
            OnGameStarted();
    }

    /// <summary>
    /// Only clears _tutorial, letting Update resume in whatever state it was paused.
    /// </summary>
    void HandleTutorial_OnTutorialFinished_Tutorial1()
    {
        _tutorial.GetComponent<ANIMAL_Tutorial>().OnTutorialFinished -= HandleTutorial_OnTutorialFinished_Tutorial1;
        _tutorial = null;
    }

    /// <summary>
    /// Keeps a local win count in "_wins", incremented and saved even when no GameCenter instance
    /// exists; the new total is then reported as a score when one does.
    /// </summary>
    void AddMatchWinnerOnLeaderboard()
    {
        int wins = PlayerPrefs.GetInt("_wins");
        wins++;
        PlayerPrefs.SetInt("_wins", wins);
        PlayerPrefs.Save();

        if (GameCenter.Instance == null)
            return;

        GameCenter.Instance.ReportScore("LEADERBOARD_ID_PLACEHOLDER", wins);
    }

    /// <summary>
    /// Unity calls OnEnable before Start, so the server events are hooked before Update can request
    /// anything. OnDisable removes the same handlers, and the ping handler is added only when
    /// online.
    /// </summary>
    void OnEnable()
    {
        if (!ANIMAL_GameData.OFFLINE)
        {
            ANIMAL_ServerPingWWW.OnPingError += new ANIMAL_ServerPingWWW.PingError(HandleServer_OnPingError);
        }

        ANIMAL_ServerCallback.OnGameGetInfoBattle += new ANIMAL_ServerCallback.DelegateGameGetInfoBattle(HandleServer_OnGameGetInfoBattle);
        ANIMAL_ServerCallback.OnGameGetInfoBattleError += new ANIMAL_ServerCallback.DelegateGameGetInfoBattleError(HandleServer_OnGameGetInfoBattleError);

        ANIMAL_ServerCallback.OnGameBattleDownloadedPlayerCards += new ANIMAL_ServerCallback.DelegateGameBattleDownloadedPlayerCards(HandleServer_OnGameBattleDownloadedLocalCards);
        ANIMAL_ServerCallback.OnGameBattleDownloadedPlayerCardsError += new ANIMAL_ServerCallback.DelegateGameBattleDownloadedPlayerCardsError(HandleServer_OnGameBattleDownloadedPlayerCardsError);

        ANIMAL_ServerCallback.OnGameBattleDownloadedOpponentCards += new ANIMAL_ServerCallback.DelegateGameBattleDownloadedOpponentCards(HandleServer_OnGameBattleDownloadedRemoteCards);
        ANIMAL_ServerCallback.OnGameBattleDownloadedOpponentCardsError += new ANIMAL_ServerCallback.DelegateGameBattleDownloadedOpponentCardsError(HandleServer_OnGameBattleDownloadedOpponentCardsError);

        ANIMAL_ServerCallback.OnGameBattleSaveResultMatch += new ANIMAL_ServerCallback.DelegateSaveResultMatch(HandleServer_OnGameBattleSaveResultMatch);
        ANIMAL_ServerCallback.OnGameBattleSaveResultMatchError += new ANIMAL_ServerCallback.DelegateSaveResultMatchError(HandleServer_OnGameBattleSaveResultMatchError);

        ANIMAL_ServerCallback.OnGameGetSpecialCard += new ANIMAL_ServerCallback.DelegateGameGetSpecialCard(HandleServer_OnGameGetSpecialCard);
        ANIMAL_ServerCallback.OnGameGetSpecialCardError += new ANIMAL_ServerCallback.DelegateGameGetSpecialCardError(HandleServer_OnGameGetSpecialCardError);
        ANIMAL_ServerCallback.OnGameCloseMatch += new ANIMAL_ServerCallback.DelegateCloseMatch(HandleServer_OnGameCloseMatch);
        ANIMAL_ServerCallback.OnGameCloseMatchError += new ANIMAL_ServerCallback.DelegateCloseMatchError(HandleServer_OnGameCloseMatchError);

        ANIMAL_Facebook.OnFeedError += new ANIMAL_Facebook.DelegateFacebookFeedError(HandleFacebook_OnFeedError);
        ANIMAL_Facebook.OnFeedOK += new ANIMAL_Facebook.DelegateFacebookFeedOK(HandleFaceookOnFeedOK);
        ANIMAL_Facebook.OnFeedCancel += new ANIMAL_Facebook.DelegateFacebookFeedCancel(HandleFaceookOnFeedCancel);
    }

    /// <summary>
    /// Mirrors OnEnable, so a disabled or destroyed arcade no longer receives static server or feed
    /// events.
    /// </summary>
    void OnDisable()
    {
		if (_tutorial != null)
		{
			_tutorial.GetComponent<ANIMAL_Tutorial>().OnTutorialFinished -= HandleTutorial_OnTutorialFinished_Tutorial1;
		}

        if (!ANIMAL_GameData.OFFLINE)
        {
            ANIMAL_ServerPingWWW.OnPingError -= HandleServer_OnPingError;
        }

        ANIMAL_ServerCallback.OnGameGetInfoBattle -= HandleServer_OnGameGetInfoBattle;
        ANIMAL_ServerCallback.OnGameGetInfoBattleError -= HandleServer_OnGameGetInfoBattleError;

        ANIMAL_ServerCallback.OnGameBattleDownloadedPlayerCards -= HandleServer_OnGameBattleDownloadedLocalCards;
        ANIMAL_ServerCallback.OnGameBattleDownloadedOpponentCards -= HandleServer_OnGameBattleDownloadedRemoteCards;

        ANIMAL_ServerCallback.OnGameBattleDownloadedPlayerCardsError -= HandleServer_OnGameBattleDownloadedPlayerCardsError;
        ANIMAL_ServerCallback.OnGameBattleDownloadedOpponentCardsError -= HandleServer_OnGameBattleDownloadedOpponentCardsError;

        ANIMAL_ServerCallback.OnGameBattleSaveResultMatch -= HandleServer_OnGameBattleSaveResultMatch;
        ANIMAL_ServerCallback.OnGameBattleSaveResultMatchError -= HandleServer_OnGameBattleSaveResultMatchError;

        ANIMAL_ServerCallback.OnGameGetSpecialCardError -= HandleServer_OnGameGetSpecialCardError;        
        ANIMAL_ServerCallback.OnGameGetSpecialCard -= HandleServer_OnGameGetSpecialCard;

		ANIMAL_ServerCallback.OnGameCloseMatch -= HandleServer_OnGameCloseMatch;
		ANIMAL_ServerCallback.OnGameCloseMatchError -= HandleServer_OnGameCloseMatchError;

        ANIMAL_Facebook.OnFeedError -= HandleFacebook_OnFeedError;
        ANIMAL_Facebook.OnFeedOK -= HandleFaceookOnFeedOK;
        ANIMAL_Facebook.OnFeedCancel -= HandleFaceookOnFeedCancel;
    }

    /// <summary>
    /// Builds the CARDS, PLAYER and OPPONENT hierarchy that the creation coroutines parent cards
    /// to, sets ten loading steps and zeroes both scores before the match starts.
    /// </summary>
    void Start()
    {
        _state = State.kWait;
		
		_cards = new GameObject("CARDS");
		_cards.transform.parent = transform;

		_cardsPlayer = new GameObject("PLAYER");
		_cardsPlayer.transform.parent = _cards.transform;

		_cardsOpponent = new GameObject("OPPONENT");
		_cardsOpponent.transform.parent = _cards.transform;

        if (ANIMAL_GameLoading.Instance != null)
            ANIMAL_GameLoading.Instance.SetMaxSteps(10);

        if (ANIMAL_GameData.Instance != null)
        {
            ANIMAL_GameData.Instance.PointsRemote = 0;
            ANIMAL_GameData.Instance.PointsLocal = 0;
        }

        // Frees assets no longer referenced, before the decks are loaded.
        Resources.UnloadUnusedAssets();
    }

    /// <summary>
    /// Removes itself from the box, then activates the loading overlay; from then on Update returns
    /// at once, so the match does not continue after an error.
    /// </summary>
    void HandleMessage_GameErrorOnOK()
    {
        _messageBox.GetComponent<ANIMAL_FormMessageBox>().OnOK -= HandleMessage_GameErrorOnOK;
        _loadingToMainMenu.SetActive(true);
    }

    /// <summary>
    /// Shows a video ad on the eleventh call and every eleventh after it, otherwise loads the
    /// alternate scene. Example: the counter goes 0 to 10 over ten calls; on the next call 10 &gt;
    /// 9 resets it to 0 and a video plays. If the ad is not ready within 5 seconds of frame time,
    /// the menu scene loads without it.
    /// </summary>
    IEnumerator __loadADS_FakeMainMenu()
    {
        float timer = 0f;

        yield return new WaitForEndOfFrame();
        int _countToVideo = PlayerPrefs.GetInt("_advertisements_count_to_video");
        if (_countToVideo > 9)
        {
            _countToVideo = 0;
            while (!UnityEngine.Advertisements.Advertisement.IsReady())
            {
                timer += Time.deltaTime;
                if (timer > 5f)
                {                    
                    // LoadScene takes effect at the end of the frame, so the counter is still
                    // saved before the coroutine stops.
                    SceneManager.LoadScene("FakeMainMenu");

                    PlayerPrefs.SetInt("_advertisements_count_to_video", _countToVideo);
                    PlayerPrefs.Save();

                    yield break;
                }
                yield return null;
            }

            UnityEngine.Advertisements.Advertisement.Show();

            while (UnityEngine.Advertisements.Advertisement.isShowing)
            {
                yield return new WaitForEndOfFrame();
            }
            SceneManager.LoadScene("FakeMainMenu");
        }
        else
        {
            _countToVideo++;
            SceneManager.LoadScene("FakeMainMenuChartboost");
        }

        PlayerPrefs.SetInt("_advertisements_count_to_video", _countToVideo);
        PlayerPrefs.Save();
    }
    
    /// <summary>
    /// Same every-eleventh-call video cadence as __loadADS_FakeMainMenu, sharing its PlayerPrefs
    /// counter across all modes. The destination depends on the mode: arena goes to
    /// "FakeDungeonArena", non-dungeon play to "FakeMainMenu", dungeon Master and Cerbero missions
    /// to "FakeDungeonMenu", and other dungeon missions to "FakeDungeonGame". Each has a
    /// "Chartboost" variant on non-video calls.
    /// </summary>
    IEnumerator __loadADS_Chartboost()
    {
		float timer = 0f;

        if (ANIMAL_GameData.ARENAMODE)
        {
            int _countToVideo = PlayerPrefs.GetInt("_advertisements_count_to_video");
            if (_countToVideo > 9)
            {
                _countToVideo = 0;
                // Waits up to 5 seconds of frame time for an ad; after that the scene loads
                // without one and the reset counter is saved.
                while (!UnityEngine.Advertisements.Advertisement.IsReady())
                {
                    timer += Time.deltaTime;
					if (timer > 5f)
					{                        
                        SceneManager.LoadScene("FakeDungeonArena");

                        PlayerPrefs.SetInt("_advertisements_count_to_video", _countToVideo);
                        PlayerPrefs.Save();

						yield break;
					}
                    yield return null;
                }

                UnityEngine.Advertisements.Advertisement.Show();

                // Waits for the ad to finish before loading the next scene.
                while (UnityEngine.Advertisements.Advertisement.isShowing)
                {
                    yield return new WaitForEndOfFrame();
                }

                SceneManager.LoadScene("FakeDungeonArena");
            }
            else
            {
                _countToVideo++;

                SceneManager.LoadScene("FakeDungeonArenaChartboost");
            }

            PlayerPrefs.SetInt("_advertisements_count_to_video", _countToVideo);
			PlayerPrefs.Save();
        }
        else
        if (!ANIMAL_GameData.DUNGEONMODE)
        {
            int _countToVideo = PlayerPrefs.GetInt("_advertisements_count_to_video");
            if (_countToVideo > 9)
            {
                _countToVideo = 0;
                while (!UnityEngine.Advertisements.Advertisement.IsReady())
                {
                    timer += Time.deltaTime;
                    if (timer > 5f)
                    {                        
                        SceneManager.LoadScene("FakeMainMenu");

                        PlayerPrefs.SetInt("_advertisements_count_to_video", _countToVideo);
                        PlayerPrefs.Save();

                        yield break;
                    }
                    yield return null;
                }

                UnityEngine.Advertisements.Advertisement.Show();

                while (UnityEngine.Advertisements.Advertisement.isShowing)
                {
                    yield return new WaitForEndOfFrame();
                }
                PlayerPrefs.SetInt("_advertisements_count_to_video", _countToVideo);
                PlayerPrefs.Save();
                SceneManager.LoadScene("FakeMainMenu");
            }
            else
            {
                _countToVideo++;                
                SceneManager.LoadScene("FakeMainMenuChartboost");
            }

            PlayerPrefs.SetInt("_advertisements_count_to_video", _countToVideo);
            PlayerPrefs.Save();
        }
        else
        {            
			if (ANIMAL_DungeonMenu.CurrentMission._type == DungeonMissionType.kMaster || ANIMAL_DungeonMenu.CurrentMission._type == DungeonMissionType.kCerbero)
			{
				int _countToVideo = PlayerPrefs.GetInt("_advertisements_count_to_video");
				if (_countToVideo > 9)
				{
					_countToVideo = 0;
					while (!UnityEngine.Advertisements.Advertisement.IsReady())
					{
						timer += Time.deltaTime;
						if (timer > 5f)
						{							
                            SceneManager.LoadScene("FakeDungeonMenu");

							PlayerPrefs.SetInt("_advertisements_count_to_video", _countToVideo);
							PlayerPrefs.Save();

							yield break;
						}
						yield return null;
					}

					UnityEngine.Advertisements.Advertisement.Show();

					while (UnityEngine.Advertisements.Advertisement.isShowing)
					{
						yield return new WaitForEndOfFrame();
					}
					PlayerPrefs.SetInt("_advertisements_count_to_video", _countToVideo);
                    PlayerPrefs.Save();
                    SceneManager.LoadScene("FakeDungeonMenu");
				}
				else
				{
					_countToVideo++;
					SceneManager.LoadScene("FakeDungeonMenuChartboost");
				}

				PlayerPrefs.SetInt("_advertisements_count_to_video", _countToVideo);
				PlayerPrefs.Save();
			}
			else
			{
                int _countToVideo = PlayerPrefs.GetInt("_advertisements_count_to_video");
				if (_countToVideo > 9)
				{
					_countToVideo = 0;					
					while (!UnityEngine.Advertisements.Advertisement.IsReady())
					{
						timer += Time.deltaTime;
						if (timer > 5f)
						{
							
                            SceneManager.LoadScene("FakeDungeonGame");

							PlayerPrefs.SetInt("_advertisements_count_to_video", _countToVideo);
							PlayerPrefs.Save();

							yield break;
						}
						yield return null;
					}

					UnityEngine.Advertisements.Advertisement.Show();

					while (UnityEngine.Advertisements.Advertisement.isShowing)
					{
						yield return new WaitForEndOfFrame();
					}
					PlayerPrefs.SetInt("_advertisements_count_to_video", _countToVideo);
					PlayerPrefs.Save();
					SceneManager.LoadScene("FakeDungeonGame");
				}
				else
				{
					_countToVideo++;
					PlayerPrefs.SetInt("_advertisements_count_to_video", _countToVideo);
					PlayerPrefs.Save();
					SceneManager.LoadScene("FakeDungeonGameChartboost");
				}
			}
        }
    }

    /// <summary>
    /// Public entry that starts the exit coroutine choosing the ad and the next scene.
    /// </summary>
    public void HandleLoadingToMainMenu_Finished()
    {
        StartCoroutine(__loadADS_Chartboost());
    }

    /// <summary>
    /// Public entry that moves the match from kActionWaitSpecialCardCerbero to the bot check, after
    /// the one-time special-card tutorial.
    /// </summary>
    public void Handle_SpecialCardCerberoDone()
    {
        TutorialSpecial();

        _state = State.kActionCheckBot;
    }
    
    /// <summary>
    /// Maps the round index to a locator number: rounds 0 and 2 give 2, round 1 gives 1, round 3
    /// gives 3, index 5 gives 3, and round 4 falls through to 0.
    /// </summary>
    int GetLocatorSpecial()
    {
        int index = _currentCardIndex;

        int loc = 0;
        switch (index)
        {
            case 0:
                loc = 2;
                break;

            case 1:
                loc = 1;
                break;

            case 2:
                loc = 2;
                break;

            case 3:
                loc = 3;
                break;

            case 5:
                loc = 3;
                break;
        }

        return loc;
    }
    
    /// <summary>
    /// Appends cards[index] to ret when the special at properties[index] applies to a card of the
    /// current card's category. A special applies when it is one of the _All power cards,
    /// kSpecial_Handicap_1_Opponent, or a power card of that same category. Example: a kWater card
    /// takes kSpecial_Power_2_Water but not kSpecial_Power_2_Land. Current cards of any other type
    /// match nothing.
    /// </summary>
    void IsUseAndSaveSpecialCard(ref List<ANIMAL_CardProperties> properties,ref List<GameObject> cards, ANIMAL_CardProperties propertiesCurrentCard,int checkcount, int index, ref List<GameObject> ret)
    {        
        // Callers always pass checkcount as index + 1, so this only checks that the slot exists in
        // a deck shorter than nine cards.
        if (properties.Count >= checkcount)
        {
            ANIMAL_CardProperties specialCardInUse = properties[index];
            switch (propertiesCurrentCard._type)
            {
                case ANIMAL_CardProperties.AAcard_Type.kLand:
                    switch (specialCardInUse._type)
                    {
                        case ANIMAL_CardProperties.AAcard_Type.kSpecial_Power_1_All:
                        case ANIMAL_CardProperties.AAcard_Type.kSpecial_Power_3_All:
                        case ANIMAL_CardProperties.AAcard_Type.kSpecial_Handicap_1_Opponent:
                        case ANIMAL_CardProperties.AAcard_Type.kSpecial_Power_2_All:
                        case ANIMAL_CardProperties.AAcard_Type.kSpecial_Power_5_All:
                        case ANIMAL_CardProperties.AAcard_Type.kSpecial_Power_4_Land:
                        case ANIMAL_CardProperties.AAcard_Type.kSpecial_Power_5_Land:
                        case ANIMAL_CardProperties.AAcard_Type.kSpecial_Power_1_Land:
                        case ANIMAL_CardProperties.AAcard_Type.kSpecial_Power_2_Land:
                        case ANIMAL_CardProperties.AAcard_Type.kSpecial_Power_3_Land:
                            ret.Add(cards[index]);
                            break;
                    }
                    break;

                case ANIMAL_CardProperties.AAcard_Type.kAmphibia:
                    switch (specialCardInUse._type)
                    {
                        case ANIMAL_CardProperties.AAcard_Type.kSpecial_Power_1_All:
                        case ANIMAL_CardProperties.AAcard_Type.kSpecial_Power_3_All:
                        case ANIMAL_CardProperties.AAcard_Type.kSpecial_Handicap_1_Opponent:
                        case ANIMAL_CardProperties.AAcard_Type.kSpecial_Power_2_All:
                        case ANIMAL_CardProperties.AAcard_Type.kSpecial_Power_5_All:
                        case ANIMAL_CardProperties.AAcard_Type.kSpecial_Power_4_Amphibia:
                        case ANIMAL_CardProperties.AAcard_Type.kSpecial_Power_5_Amphibia:
                        case ANIMAL_CardProperties.AAcard_Type.kSpecial_Power_1_Amphibia:
                        case ANIMAL_CardProperties.AAcard_Type.kSpecial_Power_2_Amphibia:
                        case ANIMAL_CardProperties.AAcard_Type.kSpecial_Power_3_Amphibia:
                            ret.Add(cards[index]);
                            break;
                    }
                    break;

                case ANIMAL_CardProperties.AAcard_Type.kWater:
                    switch (specialCardInUse._type)
                    {
                        case ANIMAL_CardProperties.AAcard_Type.kSpecial_Power_1_All:
                        case ANIMAL_CardProperties.AAcard_Type.kSpecial_Power_3_All:
                        case ANIMAL_CardProperties.AAcard_Type.kSpecial_Handicap_1_Opponent:
                        case ANIMAL_CardProperties.AAcard_Type.kSpecial_Power_2_All:
                        case ANIMAL_CardProperties.AAcard_Type.kSpecial_Power_5_All:                        
                        case ANIMAL_CardProperties.AAcard_Type.kSpecial_Power_4_Water:
                        case ANIMAL_CardProperties.AAcard_Type.kSpecial_Power_5_Water:
                        case ANIMAL_CardProperties.AAcard_Type.kSpecial_Power_1_Water:
                        case ANIMAL_CardProperties.AAcard_Type.kSpecial_Power_2_Water:
                        case ANIMAL_CardProperties.AAcard_Type.kSpecial_Power_3_Water:
                            ret.Add(cards[index]);
                            break;
                    }
                    break;

                case ANIMAL_CardProperties.AAcard_Type.kFlying:
                    switch (specialCardInUse._type)
                    {
                        case ANIMAL_CardProperties.AAcard_Type.kSpecial_Power_3_Flying:
                        case ANIMAL_CardProperties.AAcard_Type.kSpecial_Power_1_All:
                        case ANIMAL_CardProperties.AAcard_Type.kSpecial_Power_3_All:
                        case ANIMAL_CardProperties.AAcard_Type.kSpecial_Handicap_1_Opponent:
                        case ANIMAL_CardProperties.AAcard_Type.kSpecial_Power_2_All:
                        case ANIMAL_CardProperties.AAcard_Type.kSpecial_Power_5_All:
                        case ANIMAL_CardProperties.AAcard_Type.kSpecial_Power_4_Flying:
                        case ANIMAL_CardProperties.AAcard_Type.kSpecial_Power_1_Flying:
                        case ANIMAL_CardProperties.AAcard_Type.kSpecial_Power_2_Flying:
                        case ANIMAL_CardProperties.AAcard_Type.kSpecial_Power_5_Flying:
                            ret.Add(cards[index]);
                            break;
                    }
                    break;

                case ANIMAL_CardProperties.AAcard_Type.kInsects:
                    switch (specialCardInUse._type)
                    {
                        case ANIMAL_CardProperties.AAcard_Type.kSpecial_Power_3_Insects:
                        case ANIMAL_CardProperties.AAcard_Type.kSpecial_Power_1_All:
                        case ANIMAL_CardProperties.AAcard_Type.kSpecial_Power_3_All:
                        case ANIMAL_CardProperties.AAcard_Type.kSpecial_Handicap_1_Opponent:
                        case ANIMAL_CardProperties.AAcard_Type.kSpecial_Power_2_All:
                        case ANIMAL_CardProperties.AAcard_Type.kSpecial_Power_5_All:
                        case ANIMAL_CardProperties.AAcard_Type.kSpecial_Power_4_Insects:
                        case ANIMAL_CardProperties.AAcard_Type.kSpecial_Power_1_Insects:
                        case ANIMAL_CardProperties.AAcard_Type.kSpecial_Power_2_Insects:
                        case ANIMAL_CardProperties.AAcard_Type.kSpecial_Power_5_Insects:
                            ret.Add(cards[index]);
                            break;
                    }
                    break;

                case ANIMAL_CardProperties.AAcard_Type.kPrehistoric:
                    switch (specialCardInUse._type)
                    {
                        case ANIMAL_CardProperties.AAcard_Type.kSpecial_Power_3_Prehistoric:
                        case ANIMAL_CardProperties.AAcard_Type.kSpecial_Power_1_All:
                        case ANIMAL_CardProperties.AAcard_Type.kSpecial_Power_3_All:
                        case ANIMAL_CardProperties.AAcard_Type.kSpecial_Handicap_1_Opponent:
                        case ANIMAL_CardProperties.AAcard_Type.kSpecial_Power_2_All:
                        case ANIMAL_CardProperties.AAcard_Type.kSpecial_Power_5_All:
                        case ANIMAL_CardProperties.AAcard_Type.kSpecial_Power_4_Prehistoric:
                        case ANIMAL_CardProperties.AAcard_Type.kSpecial_Power_1_Prehistoric:
                        case ANIMAL_CardProperties.AAcard_Type.kSpecial_Power_2_Prehistoric:
                        case ANIMAL_CardProperties.AAcard_Type.kSpecial_Power_5_Prehistoric:
                            ret.Add(cards[index]);
                            break;
                    }
                    break;
            }            
        }        
    }

    /// <summary>
    /// Collects the specials for the current card by checking slots 5 to 8 in order; that order is
    /// the order they are played. Decks of five or fewer cards have no special slots and return an
    /// empty list.
    /// </summary>
    List<GameObject> GetSpecialsByCard(ANIMAL_CardProperties propertiesCurrentCard, List<GameObject> cards, List<ANIMAL_CardProperties> properties)
    {
        List<GameObject> ret = new List<GameObject>();

        if (cards.Count <= 5)
            return ret;
        
        IsUseAndSaveSpecialCard(ref properties, ref cards, propertiesCurrentCard, 6,5, ref ret);
        IsUseAndSaveSpecialCard(ref properties, ref cards, propertiesCurrentCard, 7,6, ref ret);
        IsUseAndSaveSpecialCard(ref properties, ref cards, propertiesCurrentCard, 8,7, ref ret);
        IsUseAndSaveSpecialCard(ref properties, ref cards, propertiesCurrentCard, 9,8, ref ret);        

        return ret;
    }

    /// <summary>
    /// Handler for both special and black card effects. It assigns rather than adds, so a second
    /// effect on the same card replaces the earlier bonus.
    /// </summary>
    void HandleOnEffectDone(GameObject card, int power)
    {
        card.GetComponent<ANIMAL_CardEntity>().AdditionalAttack = power;
        card.GetComponent<ANIMAL_CardEntity>().AdditionalDefence = power;
    }

    /// <summary>
    /// Returns the same-type neighbours (index -1 and +1, limited to the fighting slots 0 to 4) of
    /// the current card whose result is kSuccessed or kNone and that are not special cards.
    /// Example: in round 2 a same-type card at slot 1 that won or drew helps, and one at slot 3
    /// helps because it has not fought yet; a card that lost does not.
    /// </summary>
    List<GameObject> ListHelpersCard(List<GameObject> card)
    {
        List<GameObject> ret = new List<GameObject>();

        int left = _currentCardIndex - 1;
        int right = _currentCardIndex + 1;

        if (left >= 0)
        {
            if ((int)card[left].GetComponent<ANIMAL_CardEntity>().result == (int)ANIMAL_CardEntity.Result.kSuccessed || (int)card[left].GetComponent<ANIMAL_CardEntity>().result == (int)ANIMAL_CardEntity.Result.kNone)
            {
                if (card[left].GetComponent<ANIMAL_CardEntity>().Type == card[_currentCardIndex].GetComponent<ANIMAL_CardEntity>().Type && card[left].GetComponent<ANIMAL_CardSpecialEntity>() == null)
                {
                    ret.Add(card[left]);
                }
            }
        }

        if (right <= 4)
        {
            if ((int)card[right].GetComponent<ANIMAL_CardEntity>().result == (int)ANIMAL_CardEntity.Result.kSuccessed || (int)card[right].GetComponent<ANIMAL_CardEntity>().result == (int)ANIMAL_CardEntity.Result.kNone)
            {
                if (card[right].GetComponent<ANIMAL_CardEntity>().Type == card[_currentCardIndex].GetComponent<ANIMAL_CardEntity>().Type && card[right].GetComponent<ANIMAL_CardSpecialEntity>() == null)
                {
                    ret.Add(card[right]);
                }
            }
        }

        return ret;
    }

    /// <summary>
    /// Finishes the match before the scene change. In dungeon and arena modes it decrements each
    /// used black card locally, starts a server decrement per ID, and reloads the deck. It then
    /// waits up to 5 seconds for the deck to load, pauses one second and raises the loading
    /// overlay. It also sets "_symerex" to 1 when it is not positive and counts the match in
    /// "_matches".
    /// </summary>
    IEnumerator __exitToMainMenu()
    {
        if (ANIMAL_GameData.DUNGEONMODE || ANIMAL_GameData.ARENAMODE)
        {
            if (_blackCardUsed.Count > 0)
            {
                foreach (int id in _blackCardUsed)
                {
                    ANIMAL_GameData.Instance.Player.Deck.DecrementBlackCardByID(id);
                    // Each decrement runs as its own coroutine and is not awaited before the exit
                    // continues.
                    StartCoroutine(__decrementBlackCard(id));
                }
            }

            ANIMAL_ServerControl.Instance.Deck_Load(ANIMAL_GameData.Instance.Player.GetID().ToString());
        }

        float _timerSafeGame = 0f;
        // The exit goes ahead after 5 seconds even if the deck has not loaded, logging a warning.
        while (!ANIMAL_ServerControl.Instance.IsDeckLoaded)
        {
            _timerSafeGame += Time.deltaTime;
            if (_timerSafeGame > 5f)
            {
                Debug.LogWarning("*** Errore caricamento DECK");
                break;
            }

            yield return null;
        }

        yield return new WaitForSeconds(1f);

        // Activating the overlay freezes Update, so the kExit set next is the final state.
        _loadingToMainMenu.SetActive(true);
        _state = State.kExit;

        int symerex = PlayerPrefs.GetInt("_symerex");
        if (_checkTutorial)
        {
            symerex = 0;
        }

        if (symerex <= 0)
        {
            PlayerPrefs.SetInt("_symerex", 1);
        }

		int countGames = PlayerPrefs.GetInt("_matches");
		countGames++;

		PlayerPrefs.SetInt("_matches", countGames);

        PlayerPrefs.Save();
    }

    void ExitToMainMenu()
    {
        StartCoroutine(__exitToMainMenu());
    }

    /// <summary>
    /// Posts a feed entry built from text 30001, the score as "local - remote" and text 30002, with
    /// the image of a random card name from _cardsName. The first character of the chosen line is
    /// dropped before ".png" is added. It then tells the share button component that the share was
    /// sent.
    /// </summary>
    void CallShare()
    {
        string[] array = _cardsName.text.Split(new char[] { '\n' }, System.StringSplitOptions.RemoveEmptyEntries);
        int index = UnityEngine.Random.Range(0, array.Length);

        string file = array[index];
        file = file.Substring(1);

        string path = (ANIMAL_Urls.kCardsPath);

		string src = path + file + ".png";

        ANIMAL_Facebook.getInstance().Feed(
        Util_Texts.getText(30001) + ANIMAL_GameData.Instance.PointsLocal.ToString()
        + " - "
        + ANIMAL_GameData.Instance.PointsRemote.ToString()
        + Util_Texts.getText(30002),
        src
        );

        _prefabsButtonsShareAndContinue.transform.GetChild(0).GetComponent<ANIMAL_GameShareAndContinue>().CallShare();
    }

    /// <summary>
    /// Lets the button component react, then leaves the match.
    /// </summary>
    void CallContinue()
    {
        _prefabsButtonsShareAndContinue.transform.GetChild(0).GetComponent<ANIMAL_GameShareAndContinue>().CallContinue();
        ExitToMainMenu();
    }

    void HandleFaceookOnFeedOK()
    {
        ExitToMainMenu();
    }

    /// <summary>
    /// A cancelled or failed feed re-enables the share buttons so the player can try again or
    /// continue.
    /// </summary>
    void HandleFaceookOnFeedCancel()
    {
        _prefabsButtonsShareAndContinue.transform.GetChild(0).GetComponent<ANIMAL_GameShareAndContinue>().Enable();
    }

    void HandleFacebook_OnFeedError()
    {
        _prefabsButtonsShareAndContinue.transform.GetChild(0).GetComponent<ANIMAL_GameShareAndContinue>().Enable();
    }

    /// <summary>
    /// The flag is set only in dungeon and arena modes, but both skip buttons are hidden in every
    /// mode.
    /// </summary>
    void HandleGame_SkipAndWin( )
    {
        if (ANIMAL_GameData.DUNGEONMODE || ANIMAL_GameData.ARENAMODE)
        {
            _skipGameAndWin = true;
        }

        _skipAndWin.SetActive(false);
        _skipAndLose.SetActive(false);
    }

    void HandleGame_SkipAndLose()
    {
        if (ANIMAL_GameData.DUNGEONMODE || ANIMAL_GameData.ARENAMODE)
        {
            _skipGameAndLose = true;
        }

        _skipAndWin.SetActive(false);
        _skipAndLose.SetActive(false);
    }

    /// <summary>
    /// Animates two cards swapping places. Both move for 1 second while each scales up to 1.5 times
    /// and back over two 1-second nodes. They are raised to priorities 100 and 200 during the swap.
    /// The exact swapped world positions are then set, the tween components removed and each card's
    /// OriginalPriority restored. _wait stays true until all four tweens report done.
    /// </summary>
    IEnumerator __switchCards(GameObject c1, GameObject c2)
    {
        _wait = true;

        Util_iTweenMove tween1 = c1.AddComponent<Util_iTweenMove>();
        Util_iTweenMove tween2 = c2.AddComponent<Util_iTweenMove>();
        Util_iTweenScale tweenScale1 = c1.AddComponent<Util_iTweenScale>();
        Util_iTweenScale tweenScale2 = c2.AddComponent<Util_iTweenScale>();

        int p1 = c1.GetComponent<ANIMAL_CardEntity>().OriginalPriority;
        c1.GetComponent<ANIMAL_CardEntity>().SetPriority(100);

        int p2 = c2.GetComponent<ANIMAL_CardEntity>().OriginalPriority;
        c2.GetComponent<ANIMAL_CardEntity>().SetPriority(200);

        List<Util_iTweenMove.Node> nodes = new List<Util_iTweenMove.Node>();
        List<Util_iTweenScale.Node> nodesScale = new List<Util_iTweenScale.Node>();

        Vector3 pos1 = c1.transform.position;
        Vector3 pos2 = c2.transform.position;

        Util_iTweenMove.Node node = new Util_iTweenMove.Node();
        node._start = c1.transform.localPosition;
        node._end = c2.transform.localPosition;
        node._timeTo = 1f;
        nodes.Add(node);

        tween1.Play(nodes);

        nodes.Clear();

        node._start = c2.transform.localPosition;
        node._end = c1.transform.localPosition;
        node._timeTo = 1f;
        nodes.Add(node);

        tween2.Play(nodes);

        Util_iTweenScale.Node nodeScale1 = new Util_iTweenScale.Node();
        Util_iTweenScale.Node nodeScale2 = new Util_iTweenScale.Node();

        nodeScale1._start = c1.transform.localScale;
        nodeScale1._end = c1.transform.localScale*1.5f;
        nodeScale1._timeTo = 1f;

        nodeScale2._start = c1.transform.localScale * 1.5f;
        nodeScale2._end = c1.transform.localScale;
        nodeScale2._timeTo = 1f;

        nodesScale.Add(nodeScale1);
        nodesScale.Add(nodeScale2);

        tweenScale1.Play(nodesScale);

        nodesScale.Clear();

        nodeScale1._start = c2.transform.localScale;
        nodeScale1._end = c2.transform.localScale * 1.5f;
        nodeScale1._timeTo = 1f;

        nodeScale2._start = c2.transform.localScale * 1.5f;
        nodeScale2._end = c2.transform.localScale;
        nodeScale2._timeTo = 1f; 

        nodesScale.Add(nodeScale1);
        nodesScale.Add(nodeScale2);

        tweenScale2.Play(nodesScale);

        while (!tween1.IsDone || !tween2.IsDone || !tweenScale1.IsDone || !tweenScale2.IsDone)
        {
            yield return new WaitForEndOfFrame();
        }

        // Setting the swapped positions directly makes the end position exact, whatever the tweens
        // stopped at.
        c1.transform.position = pos2;
        c2.transform.position = pos1;

        Destroy(tween1);
        Destroy(tween2);
        Destroy(tweenScale1);
        Destroy(tweenScale2);

        // Restores OriginalPriority, which the creation coroutines record only for the five
        // fighting slots, the only slots the Caos swaps touch.
        c1.GetComponent<ANIMAL_CardEntity>().SetPriority(p1);
        c2.GetComponent<ANIMAL_CardEntity>().SetPriority(p2);

        _wait = false;
    }

    /// <summary>
    /// Plays the player's Caos card on the opponent. After one second it swaps opponent slots 0 and
    /// 2, then 1 and 4, in both parallel lists, waiting for each animation; an order A B C D E
    /// becomes C E A D B. It then hides the black card, removes the spot and hands over to the
    /// opponent's Caos check.
    /// </summary>
    IEnumerator __actionBlackCardCaosLocal()
    {
        yield return new WaitForSeconds(1f);
        
        GameObject g = null;
        GameObject g1 = null;

        g = _opponentCards[0];
        g1 = _opponentCards[2];

        _opponentCards[0] = g1;
        _opponentCards[2] = g;
        // The properties list is swapped in step with the object list so the same index still
        // pairs a card with its properties.
        ANIMAL_CardProperties p0 = _opponentPropertiesCards[0];
        _opponentPropertiesCards[0] = _opponentPropertiesCards[2];
        _opponentPropertiesCards[2] = p0;

        StartCoroutine(__switchCards(g, g1));

        while (_wait)
            yield return new WaitForEndOfFrame();


        g = _opponentCards[1];
        g1 = _opponentCards[4];

        _opponentCards[1] = g1;
        _opponentCards[4] = g;
        ANIMAL_CardProperties p1 = _opponentPropertiesCards[1];
        _opponentPropertiesCards[1] = _opponentPropertiesCards[4];
        _opponentPropertiesCards[4] = p1;

        StartCoroutine(__switchCards(g, g1));

        while (_wait)
            yield return new WaitForEndOfFrame();
        
        // Waits for the black card's hide animation before clearing it, so the next state does not
        // start while it is still moving.
        _currentBlackCard.GetComponent<ANIMAL_CardBlackEntity>().Hide();
        Destroy(_blackCardsSpot);

        while (_currentBlackCard.GetComponent<ANIMAL_CardBlackEntity>().IsAction)
        {
            yield return new WaitForEndOfFrame();
        }

        _currentBlackCard = null;

        _state = State.kActionCheckBlackCardCaosRemote;

        yield return new WaitForEndOfFrame();
    }

    /// <summary>
    /// The opponent's Caos on the player's cards, with the same two swaps (0 with 2, then 1 with
    /// 4). It ends in kActionChooseCards, which picks the current pair again at the same round
    /// index from the new order.
    /// </summary>
    IEnumerator __actionBlackCardCaosRemote()
    {
        yield return new WaitForSeconds(1f);

        GameObject g = null;
        GameObject g1 = null;

        g = _playerCards[0];
        g1 = _playerCards[2];

        _playerCards[0] = g1;
        _playerCards[2] = g;
        ANIMAL_CardProperties p0 = _playerPropertiesCards[0];
        _playerPropertiesCards[0] = _playerPropertiesCards[2];
        _playerPropertiesCards[2] = p0;

        StartCoroutine(__switchCards(g, g1));

        while (_wait)
            yield return new WaitForEndOfFrame();


        g = _playerCards[1];
        g1 = _playerCards[4];

        _playerCards[1] = g1;
        _playerCards[4] = g;
        ANIMAL_CardProperties p1 = _playerPropertiesCards[1];
        _playerPropertiesCards[1] = _playerPropertiesCards[4];
        _playerPropertiesCards[4] = p1;

        StartCoroutine(__switchCards(g, g1));

        while (_wait)
            yield return new WaitForEndOfFrame();
        
        _currentBlackCard.GetComponent<ANIMAL_CardBlackEntity>().Hide();
        Destroy(_blackCardsSpot);

        while (_currentBlackCard.GetComponent<ANIMAL_CardBlackEntity>().IsAction)
        {
            yield return new WaitForEndOfFrame();
        }

        _currentBlackCard = null;

        _state = State.kActionChooseCards;

        yield return new WaitForEndOfFrame();
    }

    /// <summary>
    /// Poison from the player's side. It visits every opponent card except special and black ones
    /// (types at or above kSpecial_Power_1_All). Each one is shaken and shown the effect, then
    /// given the black card's Power as additional attack and defence, unless it is a Cerbero or
    /// "renna" card, which gets the no-effect particle and sound. There are 0.5 seconds between
    /// cards. It then hides the black card and moves to kActionWaitingBlacksCardPlayer_PoisonDone.
    /// </summary>
    IEnumerator __actionBlackCardPoisonLocal()
    {        
        yield return new WaitForEndOfFrame();

        foreach (GameObject g in _opponentCards)
        {
            if (g.GetComponent<ANIMAL_CardEntity>().Properties._type >= ANIMAL_CardProperties.AAcard_Type.kSpecial_Power_1_All)
            {
                continue;
            }
            
            ANIMAL_CardVibration v = g.GetComponent<ANIMAL_CardVibration>();
            if (v != null)
            {
                v.enabled = true;
            }

            _currentBlackCard.GetComponent<ANIMAL_CardBlackEntity>().StartCardEffectToGameCard(g, g.GetComponent<ANIMAL_CardEntity>().GetPositionPower());

            // Waits for each effect to finish before the bonus is applied, so cards are hit one at
            // a time.
            while (_currentBlackCard.GetComponent<ANIMAL_CardBlackEntity>().IsAction)
            {
                yield return new WaitForEndOfFrame();
            }


            string file = g.GetComponent<ANIMAL_CardEntity>().Properties._fileAnimal;
            if (g.GetComponent<ANIMAL_CardEntity>()._isCerbero || file == "renna")
            {
                GameObject p = Instantiate(_particleBlackCardNotEffect);
                p.transform.position = g.transform.position;

                Util_AudioManager.Play("ErrorBlackCard");
            }
            else
            {
                // Assigned, not added, so Poison replaces any bonus the card already had.
                g.GetComponent<ANIMAL_CardEntity>().AdditionalAttack = _currentBlackCard.GetComponent<ANIMAL_CardBlackEntity>().Power;
                g.GetComponent<ANIMAL_CardEntity>().AdditionalDefence = _currentBlackCard.GetComponent<ANIMAL_CardBlackEntity>().Power;
            }

            yield return new WaitForSeconds(0.5f);
        }

        _currentBlackCard.GetComponent<ANIMAL_CardBlackEntity>().Hide();
        Destroy(_blackCardsSpot);

        _state = State.kActionWaitingBlacksCardPlayer_PoisonDone;
    }

    /// <summary>
    /// The opponent's Poison on the player's fighting cards, with the same immunity rule. It waits
    /// for any earlier effect before starting each new one and finishes in
    /// kActionWaitingBlacksCardOpponent_PoisonDone.
    /// </summary>
    IEnumerator __actionBlackCardPoisonRemote()
    {
        _state = State.kActionWaitingBlacksCardOpponent_PoisonWait;

        yield return new WaitForEndOfFrame();

        foreach (GameObject g in _playerCards)
        {
            if (g.GetComponent<ANIMAL_CardEntity>().Properties._type >= ANIMAL_CardProperties.AAcard_Type.kSpecial_Power_1_All)
            {
                continue;
            }

            ANIMAL_CardVibration v = g.GetComponent<ANIMAL_CardVibration>();
            if (v != null)
            {
                v.enabled = true;
            }

            while (_currentBlackCard.GetComponent<ANIMAL_CardBlackEntity>().IsAction)
            {
                yield return new WaitForEndOfFrame();
            }

            _currentBlackCard.GetComponent<ANIMAL_CardBlackEntity>().StartCardEffectToGameCard(g, g.GetComponent<ANIMAL_CardEntity>().GetPositionPower());

            string file = g.GetComponent<ANIMAL_CardEntity>().Properties._fileAnimal;
            if (g.GetComponent<ANIMAL_CardEntity>()._isCerbero || file == "renna")
            {
                GameObject p = Instantiate(_particleBlackCardNotEffect);
                p.transform.position = g.transform.position;

                Util_AudioManager.Play("ErrorBlackCard");
            }
            else
            {
                g.GetComponent<ANIMAL_CardEntity>().AdditionalAttack = _currentBlackCard.GetComponent<ANIMAL_CardBlackEntity>().Power;
                g.GetComponent<ANIMAL_CardEntity>().AdditionalDefence = _currentBlackCard.GetComponent<ANIMAL_CardBlackEntity>().Power;
            }

            yield return new WaitForSeconds(0.5f);
        }


        Destroy(_blackCardsSpot);
        _currentBlackCard.GetComponent<ANIMAL_CardBlackEntity>().Hide();
        _state = State.kActionWaitingBlacksCardOpponent_PoisonDone;
    }

    /// <summary>
    /// Posts a black card ID to the decrement URL and logs the response text, which the log labels
    /// as the remaining count.
    /// </summary>
    IEnumerator __decrementBlackCard(int id)
    {
        yield return new WaitForEndOfFrame();

        WWWForm form = new WWWForm();
        form.AddField("ID", (int)id);

        Debug.Log("*** " + "WWW:__decrementBlackCard");

        WWW www = new WWW(ANIMAL_Urls.kBlackCardDecrement, form);

        float t = Time.time;
        yield return www;

        if (www.error != string.Empty && www.error != null)
        {
			DebugConsole.LogError(www.error);
        }
        else
        {
            Debug.Log("*** " + "WWW:__decrementBlackCard DONE per " + id.ToString() + " RIMASTE " + www.text);
        }
    }


    /// <summary>
    /// Plays the voice line for the Italian build, shows the ready message and sets a 2-second
    /// _waiting. kActionChooseCards holds the first round while that same clip is playing.
    /// </summary>
    void Pronti()
    {
		if (ANIMAL_ITALIAN.IsItalian)
		{
			Util_AudioManager.Play("04 Che la sfida");
		}

        _prontMessage.SetActive(true);
        _waiting = 2f;
    }

    /// <summary>
    /// Public entry for the end of the coin reward. The first time ever it shows the coins tutorial
    /// (text 30301), whose finish handler sets kActionExit; otherwise it sets kActionExit at once.
    /// Within this class these are the only ways out of kActionGetCoins.
    /// </summary>
    public void CrystalEarned()
    {
        if (PlayerPrefs.GetInt("_tutorialCoins", 0) == 0)
        {
            PlayerPrefs.SetInt("_tutorialCoins", 1);
            PlayerPrefs.Save();
            _tutorial = (GameObject)Instantiate(_prefabTutorial);
            _tutorial.SetActive(true);
            _tutorial.GetComponent<ANIMAL_Tutorial>().AddTexts(new int[] { 30301 });
            _tutorial.GetComponent<ANIMAL_Tutorial>().OnTutorialFinished += new ANIMAL_Tutorial.DelegateTutorialFinished(HandleTutorial_OnTutorialFinished_TutorialCoins);
        }
        else
        {
            _state = State.kActionExit;
        }
    }
    
    /// <summary>
    /// Runs one step of the match state machine per frame, unless a tutorial, the loading overlay
    /// or a message box is present.
    /// </summary>
    void Update()
    {        
        if (_tutorial != null)
        {
            return;
        }

        if (_loadingToMainMenu != null)
        {
            if (_loadingToMainMenu.activeSelf)
            {
                return;
            }
        }

        if (_messageBox != null)
        {
            return;
        }

        switch (_state)
        {
            // Waits until the game properties exist and have loaded and the _waiting delay has run
            // out, then asks for battle info. The reply handler moves the setup on from
            // kGetIdOpponent.
            case State.kWait:
                if (ANIMAL_GameProperties.Instance == null)
                    break;
                
                if (!ANIMAL_GameProperties.Instance.IsLoaded)
                    break;

                _waiting -= Time.deltaTime;
                if (_waiting > 0f)
                    break;

                _state = State.kGetIdOpponent;

                ANIMAL_ServerControl.Instance.Game_GetInfoBattle(ANIMAL_GameData.Instance.MatchId.ToString());

                if (ANIMAL_GameLoading.Instance) {
                    ANIMAL_GameLoading.Instance.NextSteps();
                }
                
                break;

            // Set by the opponent-deck handler; the state is changed before the coroutine starts,
            // so this case runs only once.
            case State.kPrepareBattleGround:
                _state = State.kWaitingPlayerCards;
                StartCoroutine(__createPlayerCards());
                if (ANIMAL_GameLoading.Instance)
                {
                    ANIMAL_GameLoading.Instance.NextSteps();
                }
                break;

            case State.kWaitingPlayerCards:
                break;

            // The opponent's cards are built only after all the player's cards exist.
            case State.kCreatedPlayerCards:
                _state = State.kCreateOpponentCards;
                StartCoroutine(__createOpponentCards());
                if (ANIMAL_GameLoading.Instance)
                {
                    ANIMAL_GameLoading.Instance.NextSteps();
                }
                break;

            // Asks the loading screen to hide; kWaitingLoading then waits until its Instance is
            // gone.
            case State.kCreatedOpponentCards:
                if (ANIMAL_GameLoading.Instance)
                {
                    ANIMAL_GameLoading.Instance.Hide();
                }
                _state = State.kWaitingLoading;
                break;

            // A live loading screen keeps the match here; once Instance is null or destroyed, play
            // starts.
            case State.kWaitingLoading:
                if (ANIMAL_GameLoading.Instance)
                {
                    break;
                }

                Pronti();
                _state = State.kGame;                
                
                if (OnGameStarted != null) 
                    OnGameStarted();

                break;

            // Entered once per match. When the player holds black cards, the opening Caos pass
            // runs, local first and then remote. Otherwise any opponent Caos card is played in the
            // per-round opponent black-card phase.
            case State.kGame:
                _state = State.kActionChooseCards;

                if (_blackCardsLocal.Count > 0)
                {
                    _state = State.kActionCheckBlackCardCaosLocal;
                }

                if (ANIMAL_GameData.DUNGEONMODE || ANIMAL_GameData.ARENAMODE)
                {
                    ANIMAL_MusicManager.Dungeon();

					if (ANIMAL_ITALIAN.IsItalian)
					{
						Util_AudioManager.VolumeMusic(ANIMAL_MusicManager.kVolumeHall);
					}
                }
                else
                {
                    ANIMAL_MusicManager.Battle();                    
                }
                break;


                
            // Plays at most one player Caos card per pass: the first found in hand. Its ID is
            // recorded for decrementing, it leaves the hand and flies to the centre, and the next
            // state waits 0.5 seconds. With none in hand the check moves to the opponent's Caos.
            case State.kActionCheckBlackCardCaosLocal:
                    bool find = false;

                    for (int i = 0; i < _blackCardsLocal.Count;i++ )
                    {
                        _currentBlackCard = _blackCardsLocal[i];
                        ANIMAL_CardProperties p = _currentBlackCard.GetComponent<ANIMAL_CardEntity>().Properties;
                        if (p._type == ANIMAL_CardProperties.AAcard_Type.kBlack_Caos)
                        {
                            find = true;

                            _blackCardUsed.Add(_currentBlackCard.GetComponent<ANIMAL_CardBlackEntity>().Properties.ID);

                            _blackCardsLocal.RemoveAt(i);
                            _currentBlackCard.GetComponent<ANIMAL_CardWrapperEntity>().BeginAction(_currentBlackCard.transform.position, Vector3.zero);

                            Util_AudioManager.Play("CartaNera");
                    
                            if (_specialsToUse.Count > 0)
                            {
                                _currentBlackCard.GetComponent<ANIMAL_CardEntity>().AnimateRotate(Quaternion.AngleAxis(0f, new Vector3(0, 0, 1)));
                            }
                            else
                            {
                                _currentBlackCard.GetComponent<ANIMAL_CardEntity>().AnimateRotate(Quaternion.AngleAxis(0f, new Vector3(0, 0, 1)));
                            }
                    
                            _timer = 0.5f;

                            Util_AudioManager.Play("CartaNera");
                    
                            break;
                        }
                    }

                    if (!find)
                    {
                        _currentBlackCard = null;
                        _state = State.kActionCheckBlackCardCaosRemote;
                        
                    }
                    else
                        _state = State.kActionWaitingBlacksCardPlayer_Caos;

                break;

            // Starts the swaps only after the 0.5-second timer and the card's flight have both
            // ended. The spot is sorted one step below the black card's skin so it draws behind
            // it.
            case State.kActionWaitingBlacksCardPlayer_Caos:
                _timer -= Time.deltaTime;
                if (_timer > 0f)
                    break;

                if (!_currentBlackCard.GetComponent<ANIMAL_CardBlackEntity>().IsAction)
                {
                    Util_AudioManager.Play("CartaSpeciale");

                    _blackCardsSpot = (GameObject)Instantiate(_prefabsBlackCardSpot);
                    _blackCardsSpot.GetComponent<tk2dSprite>().SortingOrder = _currentBlackCard.GetComponent<ANIMAL_CardBlackEntity>().Skin.SortingOrder-1;
                    _state = State.kActionWaitingBlacksCardPlayer_CaosWait;
                    StartCoroutine(__actionBlackCardCaosLocal());
                }
                break;

            // Held here until __actionBlackCardCaosLocal sets kActionCheckBlackCardCaosRemote.
            case State.kActionWaitingBlacksCardPlayer_CaosWait:                
                break;

            case State.kActionWaitingBlacksCardPlayer_CaosDone:
                break;


            // The opponent's first Caos card, if any, is played the same way. A face-down card
            // (_turned) is flipped with Turn, others are just rotated upright. Opponent cards are
            // never recorded for decrementing.
            case State.kActionCheckBlackCardCaosRemote:
                    bool find1 = false;

                    ANIMAL_CardProperties pp = null;

                    for (int i = 0; i < _blackCardsRemote.Count; i++)
                    {
                        _currentBlackCard = _blackCardsRemote[i];
                        pp = _currentBlackCard.GetComponent<ANIMAL_CardEntity>().Properties;
                        if (pp._type == ANIMAL_CardProperties.AAcard_Type.kBlack_Caos)
                        {
                            find1 = true;

                            _blackCardsRemote.RemoveAt(i);
                            _currentBlackCard.GetComponent<ANIMAL_CardWrapperEntity>().BeginAction(_currentBlackCard.transform.position, Vector3.zero);

                            if (_currentBlackCard.GetComponent<ANIMAL_CardBlackEntity>()._turned)
                            {
                                _currentBlackCard.GetComponent<ANIMAL_CardWrapperEntity>().Turn(Quaternion.AngleAxis(0f, new Vector3(0, 0, 1)));
                            }
                            else
                            {
                                _currentBlackCard.GetComponent<ANIMAL_CardEntity>().AnimateRotate(Quaternion.AngleAxis(0f, new Vector3(0, 0, 1)));
                            }

                            Util_AudioManager.Play("CartaNera");
                    
                            _timer = 0.5f;

                            break;
                        }
                    }

                    if (!find1)
                    {
                        _currentBlackCard = null;
                        _state = State.kActionChooseCards;
                        
                    }
                    else
                        _state = State.kActionWaitingBlacksCardOpponent_Caos;

                break;

            // Same 0.5-second and arrival wait as the player's Caos, then the coroutine reorders
            // the player's cards and ends in kActionChooseCards.
            case State.kActionWaitingBlacksCardOpponent_Caos:
                _timer -= Time.deltaTime;
                if (_timer > 0f)
                    break;

                if (!_currentBlackCard.GetComponent<ANIMAL_CardBlackEntity>().IsAction)
                {
                    Util_AudioManager.Play("CartaSpeciale");

                    _blackCardsSpot = (GameObject)Instantiate(_prefabsBlackCardSpot);
                    _blackCardsSpot.GetComponent<tk2dSprite>().SortingOrder = _currentBlackCard.GetComponent<ANIMAL_CardBlackEntity>().Skin.SortingOrder-1;
                    _state = State.kActionWaitingBlacksCardOpponent_CaosWait;
                    StartCoroutine(__actionBlackCardCaosRemote());
                }
                break;

            case State.kActionWaitingBlacksCardOpponent_CaosWait:                
                break;

            case State.kActionWaitingBlacksCardOpponent_CaosDone:
                break;


            // Starts a round at _currentCardIndex, or ends the match at once when a skip flag is
            // set. The first round also waits for the ready voice line to finish.
            case State.kActionChooseCards:
                if (Util_AudioManager.IsSfxPlay("04 Che la sfida"))
                {
                    break;
                }

                // The skip path forces a 5 to 0 score, or 0 to 5 for a skip-and-lose, then records
                // results as the normal end does: dungeon Master and Cerbero wins, arena wins, or
                // a server save when online.
                if (_skipGameAndWin || _skipGameAndLose)
                {
                    _state = State.kShowResult;
                    _gameResult = (GameObject)Instantiate(_prefabsResult);

					ANIMAL_GameData.Instance.PointsLocal = 5;
					ANIMAL_GameData.Instance.PointsRemote = 0;

					int pointsLocal = ANIMAL_GameData.Instance.PointsLocal;
					int pointsRemote = ANIMAL_GameData.Instance.PointsRemote;

					if (_skipGameAndLose)
					{
						pointsLocal = 0;
						pointsRemote = 5;

						ANIMAL_GameData.Instance.PointsLocal = 0;
						ANIMAL_GameData.Instance.PointsRemote = 5;
					}

                    int idPlayerLocal = ANIMAL_GameData.Instance.IdPlayerLocal;
                    int idPlayerRemote = ANIMAL_GameData.Instance.IdPlayerRemote;
                    int matchID = ANIMAL_GameData.Instance.MatchId;

                    if (ANIMAL_GameData.OFFLINE || ANIMAL_GameData.DUNGEONMODE || ANIMAL_GameData.ARENAMODE)
                    {
						// A Master win also notifies the arena in arena mode, sets
						// DUNGEONMASTERDEFEAT and counts the win in "<player
						// ID>__dungeonMasterDefeat", or in the unprefixed key when no game data
						// instance exists.
						if (ANIMAL_DungeonMenu.CurrentMission != null && ANIMAL_DungeonMenu.CurrentMission._type == DungeonMissionType.kMaster)
						{
							if (pointsLocal > pointsRemote)
							{
                                if (ANIMAL_GameData.ARENAMODE)
                                {
                                    ANIMAL_DungeonArena.DefeatMaster();
                                }

								ANIMAL_GameData.DUNGEONMASTERDEFEAT = true;
								if (ANIMAL_GameData.Instance != null)
								{
									int c = PlayerPrefs.GetInt(ANIMAL_GameData.Instance.Player.GetID().ToString() + "__dungeonMasterDefeat");

									c++;

									PlayerPrefs.SetInt(ANIMAL_GameData.Instance.Player.GetID().ToString() + "__dungeonMasterDefeat", c);
									PlayerPrefs.Save();
								}
								else
								{
									int c = PlayerPrefs.GetInt("__dungeonMasterDefeat");

									c++;

									PlayerPrefs.SetInt("__dungeonMasterDefeat", c);
									PlayerPrefs.Save();
								}
							}
						}
						else
						if(ANIMAL_DungeonMenu.CurrentMission != null && ANIMAL_DungeonMenu.CurrentMission._type == DungeonMissionType.kCerbero)
						{
							if (pointsLocal > pointsRemote)
							{
								ANIMAL_GameData.DUNGEONMASTERDEFEAT = true;
								if (ANIMAL_GameData.Instance != null)
								{
									PlayerPrefs.SetInt(ANIMAL_GameData.Instance.Player.GetID().ToString() + "__dungeonCerberoDefeat",1);
									PlayerPrefs.Save();
								}
								else
								{
									PlayerPrefs.SetInt("__dungeonCerberoDefeat", 1);
									PlayerPrefs.Save();
								}
							}
						}
                        else
                        if (ANIMAL_GameData.ARENAMODE)
                        {
                            if (pointsLocal > pointsRemote)
                            {
                                ANIMAL_GameData.DUNGEONARENAMASTERDEFEAT = true;
                            }
                        }
                    }
                    else
                    {
                        ANIMAL_ServerControl.Instance.Game_SaveResultMatch(matchID.ToString(), idPlayerLocal.ToString(), idPlayerRemote.ToString(), pointsLocal.ToString(), pointsRemote.ToString());
                    }
                }
                else
                {
                    // Both sides' current cards and properties come from the same index of the
                    // parallel lists.
                    _currentCardLocal = _playerCards[_currentCardIndex];
                    _currentCardPlayerProperties = _playerPropertiesCards[_currentCardIndex];

                    _currentCardRemote = _opponentCards[_currentCardIndex];
                    _currentCardOpponentProperties = _opponentPropertiesCards[_currentCardIndex];

                    _state = State.kActionWaitingCards;

                    GameObject locBeginActionPlayer = _actionsLocators.transform.FindChild("LocBeginActionPlayer").gameObject;
                    GameObject locBeginActionOpponent = _actionsLocators.transform.FindChild("LocBeginActionOpponent").gameObject;

                    // Plays a combat sound by the local card's category; other types play nothing.
                    switch (_currentCardLocal.GetComponent<ANIMAL_CardEntity>().Properties.Type)
                    {
                        case ANIMAL_CardProperties.AAcard_Type.kLand:
                            Util_AudioManager.Play("Combat_Terrestri");
                            break;
                        case ANIMAL_CardProperties.AAcard_Type.kAmphibia:
                            Util_AudioManager.Play("Combat_AnfibiRettili");
                            break;
                        case ANIMAL_CardProperties.AAcard_Type.kWater:
                            Util_AudioManager.Play("Combat_Acquatici");
                            break;
                        case ANIMAL_CardProperties.AAcard_Type.kFlying:
                            Util_AudioManager.Play("Combat_Volatili");
                            break;
                        case ANIMAL_CardProperties.AAcard_Type.kInsects:
                            Util_AudioManager.Play("Combat_Insetti");
                            break;
                        case ANIMAL_CardProperties.AAcard_Type.kPrehistoric:
                            Util_AudioManager.Play("Combat_Preistorici");
                            break;
                    }

                    // A "GameBlackBackground" tagged object must exist; it is shown for the duel
                    // and hidden again in kActionResult.
                    GameObject gobg = GameObject.FindWithTag("GameBlackBackground");
                    gobg.GetComponent<ANIMAL_GameBlackBackground>().Show();

                    // The local card rises to the player locator's height, keeping its x and z,
                    // and the opponent card does the same toward its own locator.
                    _currentCardLocal.GetComponent<ANIMAL_CardWrapperEntity>().BeginAction(_currentCardLocal.transform.position, new Vector3(_currentCardLocal.transform.position.x, locBeginActionPlayer.transform.position.y, _currentCardLocal.transform.position.z));

                    // The opponent's cards lie face down from creation, so the current one is
                    // turned up before it rises.
                    if (_currentCardRemote.GetComponent<ANIMAL_CardEntity>()._turned) {
						_currentCardRemote.GetComponent<ANIMAL_CardWrapperEntity> ().Turn (Quaternion.identity);
					}

                    _currentCardRemote.GetComponent<ANIMAL_CardWrapperEntity>().BeginAction(_currentCardRemote.transform.position, new Vector3(_currentCardRemote.transform.position.x, locBeginActionOpponent.transform.position.y, _currentCardRemote.transform.position.z));
                    
                    // Every other card shrinks for the duel; kActionCardReturnToPack restores
                    // their size.
                    foreach (GameObject g in _playerCards)
                    {
                        if (_currentCardLocal != g) {
                            g.GetComponent<ANIMAL_CardWrapperEntity>().ToReducedSize();
                        }
                    }

                    foreach (GameObject g in _opponentCards)
                    {
                        if (_currentCardRemote != g) {
                            g.GetComponent<ANIMAL_CardWrapperEntity>().ToReducedSize();
                        }
                    }
                }                
                break;              

            // Once both cards have arrived, the player's black cards in hand are copied so that
            // each is offered once this round.
            case State.kActionWaitingCards:
                if (!_currentCardRemote.GetComponent<ANIMAL_CardWrapperEntity>().IsAction)
                    if (!_currentCardLocal.GetComponent<ANIMAL_CardWrapperEntity>().IsAction)
                    {
                        _state = State.kActionCheckBlacksCardPlayer;
                        _blackCardsInUse = new List<GameObject>(_blackCardsLocal);
                    }
                break;

            // Offers one player black card per pass. Each type triggers only under its own rule:
            // Double when the current local card is the player's weakest, Duplice in round 2,
            // Forza when it is the player's strongest, Involuzione when the opponent's current
            // card is the opponent's strongest, Veleno always, and Zombie in round 4. A card that
            // does not trigger stays in hand for later rounds. When the copy is empty, the
            // special-card phase follows.
            case State.kActionCheckBlacksCardPlayer:
                
                if (_blackCardsInUse.Count == 0)
                {
                    _state = State.kActionCheckSpecialPlayer;
                }
                else
                {

                    _currentBlackCard = _blackCardsInUse[0];
                    _blackCardsInUse.RemoveAt(0);

                    ANIMAL_CardProperties p = _currentBlackCard.GetComponent<ANIMAL_CardEntity>().Properties;
                    switch (p._type)
                    {
                        // Caos is handled only in the opening pass, so it is never played here.
                        case ANIMAL_CardProperties.AAcard_Type.kBlack_Caos:
                            break;

                        case ANIMAL_CardProperties.AAcard_Type.kBlack_Double:
                            
                            if (_currentCardLocal == _localCardWeaker)
                            {
                                _blackCardUsed.Add(_currentBlackCard.GetComponent<ANIMAL_CardBlackEntity>().Properties.ID);

                                _blackCardsLocal.Remove(_currentBlackCard);

                                // The black card parks beside the current card, offset by 30% of
                                // the card's width. It shifts right when the card is at negative
                                // x, or when the black card is on the right and the round is
                                // before 4; otherwise it shifts left. Example: a card at x = -2
                                // with width 1 gives x = -1.7.
                                Vector3 posi = _currentCardLocal.transform.position;

                                if (posi.x < 0f || ((_currentBlackCard.transform.position.x > 0f) && (_currentCardIndex < 4)))
                                {
                                    posi.x = posi.x + (_currentCardLocal.GetComponent<ANIMAL_CardEntity>().GetSize().x * 0.3f);
                                }
                                else
                                {
                                    posi.x = posi.x - (_currentCardLocal.GetComponent<ANIMAL_CardEntity>().GetSize().x * 0.3f);
                                }

                                _oldPriorityCardSpecial = _currentBlackCard.GetComponent<ANIMAL_CardWrapperEntity>().GetPriority();
                                _currentBlackCard.GetComponent<ANIMAL_CardWrapperEntity>().BeginAction(_currentBlackCard.transform.position, posi);
                                // Raised 300 above its old priority so it draws over the fighting
                                // cards while it acts; Zombie uses 500.
                                _currentBlackCard.GetComponent<ANIMAL_CardWrapperEntity>().SetPriority(_oldPriorityCardSpecial + 300);

                                Util_AudioManager.Play("CartaNera");

                                _state = State.kActionWaitingBlacksCardPlayer_Douple;
                                _timer = 0.5f;

                                if (_specialsToUse.Count > 0)
                                {
                                    _currentBlackCard.GetComponent<ANIMAL_CardEntity>().AnimateRotate(Quaternion.AngleAxis(0f, new Vector3(0, 0, 1)));
                                }
                                else
                                {
                                    _currentBlackCard.GetComponent<ANIMAL_CardEntity>().AnimateRotate(Quaternion.AngleAxis(0f, new Vector3(0, 0, 1)));
                                }
                                
                            }
                            break;

                        case ANIMAL_CardProperties.AAcard_Type.kBlack_Duplice:                            
                            if (_currentCardIndex == 2)
                            {                                
                                _blackCardUsed.Add(_currentBlackCard.GetComponent<ANIMAL_CardBlackEntity>().Properties.ID);
                                
                                _blackCardsLocal.Remove(_currentBlackCard);

                                Vector3 posi = _currentCardLocal.transform.position;

                                if (posi.x < 0f || ((_currentBlackCard.transform.position.x > 0f) && (_currentCardIndex < 4)))
                                {
                                    posi.x = posi.x + (_currentCardLocal.GetComponent<ANIMAL_CardEntity>().GetSize().x * 0.3f);
                                }
                                else
                                {
                                    posi.x = posi.x - (_currentCardLocal.GetComponent<ANIMAL_CardEntity>().GetSize().x * 0.3f);
                                }

                                _oldPriorityCardSpecial = _currentBlackCard.GetComponent<ANIMAL_CardWrapperEntity>().GetPriority();
                                _currentBlackCard.GetComponent<ANIMAL_CardWrapperEntity>().BeginAction(_currentBlackCard.transform.position, posi);
                                _currentBlackCard.GetComponent<ANIMAL_CardWrapperEntity>().SetPriority(_oldPriorityCardSpecial + 300);

                                Util_AudioManager.Play("CartaNera");

                                _state = State.kActionWaitingBlacksCardPlayer_Duplice;
                                _timer = 0.5f;

                                if (_specialsToUse.Count > 0)
                                {
                                    _currentBlackCard.GetComponent<ANIMAL_CardEntity>().AnimateRotate(Quaternion.AngleAxis(0f, new Vector3(0, 0, 1)));
                                }
                                else
                                {
                                    _currentBlackCard.GetComponent<ANIMAL_CardEntity>().AnimateRotate(Quaternion.AngleAxis(0f, new Vector3(0, 0, 1)));
                                }
                            }
                            break;

                        case ANIMAL_CardProperties.AAcard_Type.kBlack_Forza:
                            if (_currentCardLocal == _localCardStrong)
                            {
                                _blackCardUsed.Add(_currentBlackCard.GetComponent<ANIMAL_CardBlackEntity>().Properties.ID);
                                
                                _blackCardsLocal.Remove(_currentBlackCard);

                                Vector3 posi = _currentCardLocal.transform.position;

                                if (posi.x < 0f || ((_currentBlackCard.transform.position.x > 0f) && (_currentCardIndex < 4)))
                                {
                                    posi.x = posi.x + (_currentCardLocal.GetComponent<ANIMAL_CardEntity>().GetSize().x * 0.3f);
                                }
                                else
                                {
                                    posi.x = posi.x - (_currentCardLocal.GetComponent<ANIMAL_CardEntity>().GetSize().x * 0.3f);
                                }

                                _oldPriorityCardSpecial = _currentBlackCard.GetComponent<ANIMAL_CardWrapperEntity>().GetPriority();
                                _currentBlackCard.GetComponent<ANIMAL_CardWrapperEntity>().BeginAction(_currentBlackCard.transform.position, posi);
                                _currentBlackCard.GetComponent<ANIMAL_CardWrapperEntity>().SetPriority(_oldPriorityCardSpecial + 300);

                                Util_AudioManager.Play("CartaNera");

                                _state = State.kActionWaitingBlacksCardPlayer_Force;


                                if (_specialsToUse.Count > 0)
                                {
                                    _currentBlackCard.GetComponent<ANIMAL_CardEntity>().AnimateRotate(Quaternion.AngleAxis(0f, new Vector3(0, 0, 1)));
                                }
                                else
                                {
                                    _currentBlackCard.GetComponent<ANIMAL_CardEntity>().AnimateRotate(Quaternion.AngleAxis(0f, new Vector3(0, 0, 1)));
                                }
                            }
                            break;

                        case ANIMAL_CardProperties.AAcard_Type.kBlack_Involuzione:

                            if (_currentCardRemote == _remoteCardStrong)
                            {
                                _blackCardUsed.Add(_currentBlackCard.GetComponent<ANIMAL_CardBlackEntity>().Properties.ID);
                                
                                _blackCardsLocal.Remove(_currentBlackCard);

                                Vector3 posi = _currentCardRemote.transform.position;

                                if (posi.x < 0f || ((_currentBlackCard.transform.position.x > 0f) && (_currentCardIndex < 4)))
                                {
                                    posi.x = posi.x + (_currentCardRemote.GetComponent<ANIMAL_CardEntity>().GetSize().x * 0.3f);
                                }
                                else
                                {
                                    posi.x = posi.x - (_currentCardRemote.GetComponent<ANIMAL_CardEntity>().GetSize().x * 0.3f);
                                }

                                _oldPriorityCardSpecial = _currentBlackCard.GetComponent<ANIMAL_CardWrapperEntity>().GetPriority();
                                _currentBlackCard.GetComponent<ANIMAL_CardWrapperEntity>().BeginAction(_currentBlackCard.transform.position, posi);
                                _currentBlackCard.GetComponent<ANIMAL_CardWrapperEntity>().SetPriority(_oldPriorityCardSpecial + 300);

                                Util_AudioManager.Play("CartaNera");

                                _state = State.kActionWaitingBlacksCardPlayer_Involuzione;


                                if (_specialsToUse.Count > 0)
                                {
                                    _currentBlackCard.GetComponent<ANIMAL_CardEntity>().AnimateRotate(Quaternion.AngleAxis(0f, new Vector3(0, 0, 1)));
                                }
                                else
                                {
                                    _currentBlackCard.GetComponent<ANIMAL_CardEntity>().AnimateRotate(Quaternion.AngleAxis(0f, new Vector3(0, 0, 1)));
                                }
                            }
                            break;

                        case ANIMAL_CardProperties.AAcard_Type.kBlack_Veleno:
                            // Veleno triggers in any round and flies to the centre, where the
                            // Poison coroutine runs.
                            _blackCardUsed.Add(_currentBlackCard.GetComponent<ANIMAL_CardBlackEntity>().Properties.ID);

                            _blackCardsLocal.Remove(_currentBlackCard);
                            _currentBlackCard.GetComponent<ANIMAL_CardWrapperEntity>().BeginAction(_currentBlackCard.transform.position, Vector3.zero);
                            
                            if (_specialsToUse.Count > 0)
                            {
                                _currentBlackCard.GetComponent<ANIMAL_CardEntity>().AnimateRotate(Quaternion.AngleAxis(0f, new Vector3(0, 0, 1)));
                            }
                            else
                            {
                                _currentBlackCard.GetComponent<ANIMAL_CardEntity>().AnimateRotate(Quaternion.AngleAxis(0f, new Vector3(0, 0, 1)));
                            }

                            Util_AudioManager.Play("CartaNera");

                            _state = State.kActionWaitingBlacksCardPlayer_Poison;

                            break;

                        case ANIMAL_CardProperties.AAcard_Type.kBlack_Zombie:                            
                            if (_currentCardIndex == 4)
                            {
                                _blackCardUsed.Add(_currentBlackCard.GetComponent<ANIMAL_CardBlackEntity>().Properties.ID);

                                _blackCardsLocal.Remove(_currentBlackCard);

                                Vector3 posi = _currentCardLocal.transform.position;

                                if (posi.x < 0f || ((_currentBlackCard.transform.position.x > 0f) && (_currentCardIndex < 4)))
                                {
                                    posi.x = posi.x + (_currentCardLocal.GetComponent<ANIMAL_CardEntity>().GetSize().x * 0.3f);
                                }
                                else
                                {
                                    posi.x = posi.x - (_currentCardLocal.GetComponent<ANIMAL_CardEntity>().GetSize().x * 0.3f);
                                }

                                _oldPriorityCardSpecial = _currentBlackCard.GetComponent<ANIMAL_CardWrapperEntity>().GetPriority();
                                _currentBlackCard.GetComponent<ANIMAL_CardWrapperEntity>().BeginAction(_currentBlackCard.transform.position, posi);
                                _currentBlackCard.GetComponent<ANIMAL_CardWrapperEntity>().SetPriority(_oldPriorityCardSpecial + 500);

                                Util_AudioManager.Play("CartaNera");

                                _state = State.kActionWaitingBlacksCardPlayer_Zombie;
                                _timer = 0.5f;

                                if (_specialsToUse.Count > 0)
                                {
                                    _currentBlackCard.GetComponent<ANIMAL_CardEntity>().AnimateRotate(Quaternion.AngleAxis(0f, new Vector3(0, 0, 1)));
                                }
                                else
                                {
                                    _currentBlackCard.GetComponent<ANIMAL_CardEntity>().AnimateRotate(Quaternion.AngleAxis(0f, new Vector3(0, 0, 1)));
                                }
                            }
                            break;
                    }
                }

                break;

            // Once the black card has arrived, a Cerbero or "renna" opponent card gets the
            // no-effect particle and sound. Any other card is made Involved and given 2 seconds.
            // On the immune path _timer keeps its old value, so the wait ends as soon as that
            // value is at or below zero.
            case State.kActionWaitingBlacksCardPlayer_Involuzione:
                    string file = _currentCardRemote.GetComponent<ANIMAL_CardEntity>().Properties._fileAnimal;
                    if (!_currentBlackCard.GetComponent<ANIMAL_CardBlackEntity>().IsAction)
                    {
                        if (_currentCardRemote.GetComponent<ANIMAL_CardEntity>()._isCerbero || file == "renna")
                        {
                            GameObject p = Instantiate(_particleBlackCardNotEffect);
                            p.transform.position = _currentCardRemote.transform.position;

                            Util_AudioManager.Play("ErrorBlackCard");
                        }
                        else
                        {
                            Util_AudioManager.Play("PerdiPunto");

                            _currentCardRemote.GetComponent<ANIMAL_CardEntity>().Involved();
                            _timer = 2f;
                        }

                        _state = State.kActionWaitingBlacksCardPlayer_InvoluzioneWait;
                    }
                break;

            // Waits out the Involuzione timer, then hides the black card and waits in the Destroy
            // state for the hide to finish.
            case State.kActionWaitingBlacksCardPlayer_InvoluzioneWait:
                    _timer -= Time.deltaTime;
                    if (_timer > 0f)
                        break;

                    _currentBlackCard.GetComponent<ANIMAL_CardBlackEntity>().Hide();
                    _state = State.kActionWaitingBlackCardPlayer_Destroy;
                break;

            // Once the black card has arrived, its effect plays on the local card, and
            // HandleOnEffectDone gives the card the card's power as additional attack and defence.
            case State.kActionWaitingBlacksCardPlayer_Force:
                if (!_currentBlackCard.GetComponent<ANIMAL_CardBlackEntity>().IsAction)
                {
                    Util_AudioManager.Play("CartaSpeciale");
                    
                    _state = State.kActionWaitingBlackCardPlayer_Destroy;
                    _currentBlackCard.GetComponent<ANIMAL_CardBlackEntity>().Hide();
                    _currentBlackCard.GetComponent<ANIMAL_CardBlackEntity>().StartCardEffectToGameCard(_currentCardLocal, _currentCardLocal.GetComponent<ANIMAL_CardEntity>().GetPositionPower());
                    _currentBlackCard.GetComponent<ANIMAL_CardBlackEntity>().OnEffectDone += new ANIMAL_CardBlackEntity.DelegateEffectDone(HandleOnEffectDone);
                }
                break;

            case State.kActionWaitingBlacksCardPlayer_Poison:
                if (!_currentBlackCard.GetComponent<ANIMAL_CardBlackEntity>().IsAction)
                {
                    Util_AudioManager.Play("CartaSpeciale");
                    
                    _blackCardsSpot = (GameObject)Instantiate(_prefabsBlackCardSpot);
                    _blackCardsSpot.GetComponent<tk2dSprite>().SortingOrder = _currentBlackCard.GetComponent<ANIMAL_CardBlackEntity>().Skin.SortingOrder - 1;
                    _state = State.kActionWaitingBlacksCardPlayer_PoisonWait;
                    StartCoroutine(__actionBlackCardPoisonLocal());
                }
                break;

            case State.kActionWaitingBlacksCardPlayer_PoisonWait:                
                break;

            // Returns to the black-card check only after the hide started by the Poison coroutine
            // has finished.
            case State.kActionWaitingBlacksCardPlayer_PoisonDone:
                if (!_currentBlackCard.GetComponent<ANIMAL_CardBlackEntity>().IsAction)
                {
                    _state = State.kActionCheckBlacksCardPlayer;
                }
                break;

            // After the arrival and the 0.5-second timer, the player's slot 0 card attacks the
            // opponent's current card, passing 300 and the black card's Power.
            case State.kActionWaitingBlacksCardPlayer_Zombie:
                    if (_currentBlackCard.GetComponent<ANIMAL_CardBlackEntity>().IsAction)
                    {
                        break;
                    }

                    _timer -= Time.deltaTime;
                    if (_timer > 0f)
                        break;

                    Util_AudioManager.Play("CartaSpeciale");

                    _firstCard = _playerCards[0].GetComponent<ANIMAL_CardEntity>();
                    _firstCard.HideResults();
                    _firstCard.AttackCard(_currentCardRemote, 300, _currentBlackCard.GetComponent<ANIMAL_CardBlackEntity>().Power);
                    _state = State.kActionWaitingBlacksCardPlayer_ZombieWait;
                    _timer = 0.5f;
                break;

            // Waits for the attack and a further 0.5 seconds before hiding the black card and
            // removing any spot.
            case State.kActionWaitingBlacksCardPlayer_ZombieWait:
                    if (_firstCard.IsAction)
                    {
                        break;
                    }

                    _timer -= Time.deltaTime;
                    if (_timer > 0f)
                        break;

                    _currentBlackCard.GetComponent<ANIMAL_CardBlackEntity>().Hide();
                    _state = State.kActionWaitingBlacksCardPlayer_ZombieDone;

                    Destroy(_blackCardsSpot);
                break;

            case State.kActionWaitingBlacksCardPlayer_ZombieDone:
                    if (_currentBlackCard.GetComponent<ANIMAL_CardBlackEntity>().IsAction)
                    {
                        break;
                    }

                    _state = State.kActionCheckBlacksCardPlayer;
                break;

            // After the timer and the arrival, the current local card's properties are cloned. The
            // card then takes the properties and animal of the player's strongest card for this
            // duel. kActionWaitingAttack puts the clone back, so a weak card fights as the strong
            // one only in this round.
            case State.kActionWaitingBlacksCardPlayer_Douple:
                _timer -= Time.deltaTime;
                if (_timer > 0f)
                    break;

                if (_currentBlackCard.GetComponent<ANIMAL_CardBlackEntity>().IsAction)
                {
                    break;
                }

                Util_AudioManager.Play("CartaSpeciale");

                _originalCardPropertiesLocal = new ANIMAL_CardProperties();
                _originalCardPropertiesLocal.Clone(_currentCardLocal.GetComponent<ANIMAL_CardEntity>().Properties);                
                
                _currentCardLocal.GetComponent<ANIMAL_CardEntity>().SetProperties(_localCardStrong.GetComponent<ANIMAL_CardEntity>().Properties);
                _currentCardLocal.GetComponent<ANIMAL_CardEntity>().SetAnimal(_localCardStrong.GetComponent<ANIMAL_CardEntity>().Properties, true);

                _state = State.kActionWaitingBlacksCardPlayer_DoupleWait;

                _currentBlackCard.GetComponent<ANIMAL_CardBlackEntity>().Hide();
                break;

            // Moves on only when both the black card's hide and the local card's animal change
            // have finished.
            case State.kActionWaitingBlacksCardPlayer_DoupleWait:
                if (_currentBlackCard.GetComponent<ANIMAL_CardBlackEntity>().IsAction)
                {
                    break;
                }

                if (_currentCardLocal.GetComponent<ANIMAL_CardEntity>().IsAction)
                {
                    break;
                }

                _state = State.kActionWaitingBlackCardPlayer_Destroy;
                break;

            case State.kActionWaitingBlacksCardPlayer_DoupleDone:
                break; 

            // After the arrival and the timer, the player's cards in slots 0 and 4 both attack the
            // opponent's current card with the black card's Power.
            case State.kActionWaitingBlacksCardPlayer_Duplice:
                if (_currentBlackCard.GetComponent<ANIMAL_CardBlackEntity>().IsAction)
                {
                    break;
                }
                _timer -= Time.deltaTime;
                if (_timer > 0f)
                    break;

                Util_AudioManager.Play("CartaSpeciale");

                _secondCard = _playerCards[0].GetComponent<ANIMAL_CardEntity>();
                _secondCard.HideResults();
                _secondCard.AttackCard(_currentCardRemote, 300, _currentBlackCard.GetComponent<ANIMAL_CardBlackEntity>().Power);

                _forthCard = _playerCards[4].GetComponent<ANIMAL_CardEntity>();
                _forthCard.HideResults();
                _forthCard.AttackCard(_currentCardRemote, 300, _currentBlackCard.GetComponent<ANIMAL_CardBlackEntity>().Power);
                
                _state = State.kActionWaitingBlacksCardPlayer_DupliceWait;
                _timer = 0.5f;
                break;

            case State.kActionWaitingBlacksCardPlayer_DupliceWait:
                    if (_secondCard.IsAction || _forthCard.IsAction)
                    {
                        break;
                    }
                    _timer -= Time.deltaTime;
                    if (_timer > 0f)
                        break;

                    _currentBlackCard.GetComponent<ANIMAL_CardBlackEntity>().Hide();
                    _state = State.kActionWaitingBlacksCardPlayer_DupliceDone;

                    Destroy(_blackCardsSpot);
                break;

            case State.kActionWaitingBlacksCardPlayer_DupliceDone:
                    if (_currentBlackCard.GetComponent<ANIMAL_CardBlackEntity>().IsAction)
                    {
                        break;
                    }

                    _state = State.kActionCheckBlacksCardPlayer;
                    break;

            // The common end of every player black card: once the black card has stopped acting,
            // the next one in the copy is offered.
            case State.kActionWaitingBlackCardPlayer_Destroy:
                    if (!_currentBlackCard.GetComponent<ANIMAL_CardBlackEntity>().IsAction)
                    {
                        _state = State.kActionCheckBlacksCardPlayer;                        
                    }
                break;

            // Looks up which of the player's special slots apply to the current card's category.
            case State.kActionCheckSpecialPlayer:
                _specialsToUse = GetSpecialsByCard(_currentCardPlayerProperties, _playerCards, _playerPropertiesCards);
                if (_specialsToUse.Count > 0)
                {
                    _state = State.kActionChooseSpecialPlayer;
                }
                else
                {
                    _state = State.kActionCheckNearSameCardsPlayer;
                }
                break;
             
            // Plays the specials one at a time. Each flies beside the local card with the same 30%
            // offset rule as the black cards and is raised 300 in priority.
            case State.kActionChooseSpecialPlayer:
                if (_specialsToUse.Count == 0)
                {
                    _state = State.kActionCheckNearSameCardsPlayer;
                }
                else
                {
                    _currentSpecialCardsInUse = _specialsToUse[0];
                    _specialsToUse.RemoveAt(0);

                    Vector3 posi = _currentCardLocal.transform.position;

                    if (posi.x < 0f || ((_currentSpecialCardsInUse.transform.position.x > 0f) && (_currentCardIndex < 4)))
                    {
                        posi.x = posi.x + (_currentCardLocal.GetComponent<ANIMAL_CardEntity>().GetSize().x * 0.3f);
                    }
                    else
                    {
                        posi.x = posi.x - (_currentCardLocal.GetComponent<ANIMAL_CardEntity>().GetSize().x * 0.3f);
                    }

                    _oldPriorityCardSpecial = _currentSpecialCardsInUse.GetComponent<ANIMAL_CardWrapperEntity>().GetPriority();
                    _currentSpecialCardsInUse.GetComponent<ANIMAL_CardWrapperEntity>().BeginAction(_currentSpecialCardsInUse.transform.position, posi);
                    _currentSpecialCardsInUse.GetComponent<ANIMAL_CardWrapperEntity>().SetPriority(_oldPriorityCardSpecial + 300);

                    if (_specialsToUse.Count > 0)
                    {
                        _currentSpecialCardsInUse.GetComponent<ANIMAL_CardEntity>().AnimateRotate(Quaternion.AngleAxis(0f, new Vector3(0, 0, 1)));
                    }
                    else
                    {
                        _currentSpecialCardsInUse.GetComponent<ANIMAL_CardEntity>().AnimateRotate(Quaternion.AngleAxis(0f, new Vector3(0, 0, 1)));
                    }

                    _state = State.kActionMoveSpecialPlayer;
                }
                break;

            // When the special has arrived, its effect starts on the local card and
            // HandleOnEffectDone is hooked to receive the power.
            case State.kActionMoveSpecialPlayer:
                if (!_currentSpecialCardsInUse.GetComponent<ANIMAL_CardSpecialEntity>().IsAction)
                {
                    _state = State.kActionWaitingSpecialPlayer;
                    _currentSpecialCardsInUse.GetComponent<ANIMAL_CardSpecialEntity>().StartCardEffectToGameCard(_currentCardLocal, _currentCardLocal.GetComponent<ANIMAL_CardEntity>().GetPositionPower());
                    _currentSpecialCardsInUse.GetComponent<ANIMAL_CardSpecialEntity>().OnEffectDone += new ANIMAL_CardSpecialEntity.DelegateEffectDone(HandleOnEffectDone);
                }
                break;

            // After the effect the handler is unhooked so later effects do not reach this card.
            // The special then tilts back: -15 degrees for a card whose original x is positive, 15
            // otherwise.
            case State.kActionWaitingSpecialPlayer:
                if (!_currentSpecialCardsInUse.GetComponent<ANIMAL_CardSpecialEntity>().IsAction)
                {
                    _currentSpecialCardsInUse.GetComponent<ANIMAL_CardSpecialEntity>().OnEffectDone -= HandleOnEffectDone;
                    _currentSpecialCardsInUse.GetComponent<ANIMAL_CardSpecialEntity>().EndAction();

                    if (_currentSpecialCardsInUse.GetComponent<ANIMAL_CardEntity>().OriginalPosition.x > 0f)
                    {
                        _currentSpecialCardsInUse.GetComponent<ANIMAL_CardEntity>().AnimateRotate(Quaternion.AngleAxis(-15f, new Vector3(0, 0, 1)));
                    }
                    else
                    {
                        _currentSpecialCardsInUse.GetComponent<ANIMAL_CardEntity>().AnimateRotate(Quaternion.AngleAxis(15f, new Vector3(0, 0, 1)));
                    }

                    _state = State.kActionWaitingReturnSpecialCardPlayer;
                }
                break;

            // Restores the special's priority, then plays the next special or moves on to the
            // neighbour check.
            case State.kActionWaitingReturnSpecialCardPlayer:
                if (!_currentSpecialCardsInUse.GetComponent<ANIMAL_CardSpecialEntity>().IsAction)
                {
                    _currentSpecialCardsInUse.GetComponent<ANIMAL_CardWrapperEntity>().SetPriority(_oldPriorityCardSpecial);

                    if (_specialsToUse.Count == 0)
                    {
                        _state = State.kActionCheckNearSameCardsPlayer;
                    }
                    else
                    {
                        _state = State.kActionChooseSpecialPlayer;
                    }
                }
                break;

            // Same-type neighbours of the local card each attack the opponent's current card,
            // passing 10 and -1. The first attack starts after 0.05 seconds, and each waits 0.5
            // seconds plus the attack's end. With no neighbours, the opponent's black cards in
            // hand are copied for their phase.
            case State.kActionCheckNearSameCardsPlayer:
                _state = State.kActionWaitingNearCardsAttacksPlayer;
                _helperCardsToUse = ListHelpersCard(_playerCards);

                if (_helperCardsToUse.Count > 0)
                {
                    _state = State.kActionUseNearSameCardsPlayer;   
                    _waiting = 0.05f;
                }
                else
                {
                    _state = State.kActionCheckBlacksCardOpponent;
					_waiting = 0.05f;
                    _blackCardsInUse = new List<GameObject>(_blackCardsRemote);					
                }
                break;

            // Pops the next helper; the wait state returns here while helpers remain.
            case State.kActionUseNearSameCardsPlayer:
                _waiting -= Time.deltaTime;
                if (_waiting > 0f)
                    break;

                if (_helperCardsToUse.Count == 0)
                {
                    _state = State.kActionCheckBlacksCardOpponent;
                    _blackCardsInUse = new List<GameObject>(_blackCardsRemote);
                }
                else
                {
                    _currentHelperCard = _helperCardsToUse[0];
                    _helperCardsToUse.RemoveAt(0);

                    _currentHelperCard.GetComponent<ANIMAL_CardEntity>().AttackCard(_currentCardRemote, 10, -1);
                    _state = State.kActionWaitingNearCardsAttacksPlayer;
                    _waiting = 0.5f;
                }
                break;

            // Moves on only after the 0.5-second gap and the helper's attack both end; with no
            // helpers left, the opponent's black cards in hand are copied.
            case State.kActionWaitingNearCardsAttacksPlayer:
                _waiting -= Time.deltaTime;
                if (_waiting > 0f)
                    break;

                if (_currentHelperCard.GetComponent<ANIMAL_CardEntity>().IsAction)
                    break;

                if (_helperCardsToUse.Count == 0)
                {
                    _state = State.kActionCheckBlacksCardOpponent;   
                    _blackCardsInUse = new List<GameObject>(_blackCardsRemote);
                }
                else
                {
                    _state = State.kActionUseNearSameCardsPlayer;
                }
                break;

            // Offers one opponent black card per pass, with the rules mirrored for the opponent.
            // Double fires when the opponent's current card is the opponent's weakest, Forza when
            // it is the opponent's strongest, and Involuzione when the local current card is the
            // player's strongest. Duplice and Zombie use rounds 2 and 4 as on the player side.
            // Caos plays whenever it is met, and its coroutine reorders the player's cards and
            // restarts the round. Face-down cards are flipped with Turn.
            case State.kActionCheckBlacksCardOpponent:

                if (_blackCardsInUse.Count == 0)
                {
                    _state = State.kActionCheckSpecialOpponent;
                }
                else
                {

                    _currentBlackCard = _blackCardsInUse[0];
                    _blackCardsInUse.RemoveAt(0);

                    ANIMAL_CardProperties p = _currentBlackCard.GetComponent<ANIMAL_CardEntity>().Properties;
                    switch (p._type)
                    {
                        case ANIMAL_CardProperties.AAcard_Type.kBlack_Caos:
                            _blackCardsRemote.Remove(_currentBlackCard);

                            _currentBlackCard.GetComponent<ANIMAL_CardWrapperEntity>().BeginAction(_currentBlackCard.transform.position, Vector3.zero);
                            Util_AudioManager.Play("CartaNera");

                           _state = State.kActionWaitingBlacksCardOpponent_Caos;


                            if (_currentBlackCard.GetComponent<ANIMAL_CardBlackEntity>()._turned)
                            {
                                _currentBlackCard.GetComponent<ANIMAL_CardWrapperEntity>().Turn(Quaternion.AngleAxis(0f, new Vector3(0, 0, 1)));
                            }
                            else
                            {
                                _currentBlackCard.GetComponent<ANIMAL_CardEntity>().AnimateRotate(Quaternion.AngleAxis(0f, new Vector3(0, 0, 1)));
                            }
                            
                            _timer = 0.5f;
                            break;

                        case ANIMAL_CardProperties.AAcard_Type.kBlack_Double:

                            if (_currentCardRemote == _remoteCardWeaker)
                            {
                                _blackCardsRemote.Remove(_currentBlackCard);

                                Vector3 posi = _currentCardRemote.transform.position;

                                if (posi.x < 0f || ((_currentBlackCard.transform.position.x > 0f) && (_currentCardIndex < 4)))
                                {
                                    posi.x = posi.x + (_currentCardRemote.GetComponent<ANIMAL_CardEntity>().GetSize().x * 0.3f);
                                }
                                else
                                {
                                    posi.x = posi.x - (_currentCardRemote.GetComponent<ANIMAL_CardEntity>().GetSize().x * 0.3f);
                                }

                                _oldPriorityCardSpecial = _currentBlackCard.GetComponent<ANIMAL_CardWrapperEntity>().GetPriority();
                                _currentBlackCard.GetComponent<ANIMAL_CardWrapperEntity>().BeginAction(_currentBlackCard.transform.position, posi);
                                _currentBlackCard.GetComponent<ANIMAL_CardWrapperEntity>().SetPriority(_oldPriorityCardSpecial + 300);

                                Util_AudioManager.Play("CartaNera");

                                _state = State.kActionWaitingBlacksCardOpponent_Douple;
                                _timer = 0.5f;

                                if (_currentBlackCard.GetComponent<ANIMAL_CardBlackEntity>()._turned)
                                {
                                    _currentBlackCard.GetComponent<ANIMAL_CardWrapperEntity>().Turn(Quaternion.AngleAxis(0f, new Vector3(0, 0, 1)));
                                }
                                else
                                {
                                    _currentBlackCard.GetComponent<ANIMAL_CardEntity>().AnimateRotate(Quaternion.AngleAxis(0f, new Vector3(0, 0, 1)));
                                }
                            }
                            break;

                        case ANIMAL_CardProperties.AAcard_Type.kBlack_Duplice:
                            if (_currentCardIndex == 2)
                            {
                                _blackCardsRemote.Remove(_currentBlackCard);

                                Vector3 posi = _currentCardRemote.transform.position;

                                if (posi.x < 0f || ((_currentBlackCard.transform.position.x > 0f) && (_currentCardIndex < 4)))
                                {
                                    posi.x = posi.x + (_currentCardRemote.GetComponent<ANIMAL_CardEntity>().GetSize().x * 0.3f);
                                }
                                else
                                {
                                    posi.x = posi.x - (_currentCardRemote.GetComponent<ANIMAL_CardEntity>().GetSize().x * 0.3f);
                                }

                                _oldPriorityCardSpecial = _currentBlackCard.GetComponent<ANIMAL_CardWrapperEntity>().GetPriority();
                                _currentBlackCard.GetComponent<ANIMAL_CardWrapperEntity>().BeginAction(_currentBlackCard.transform.position, posi);
                                _currentBlackCard.GetComponent<ANIMAL_CardWrapperEntity>().SetPriority(_oldPriorityCardSpecial + 300);

                                Util_AudioManager.Play("CartaNera");

                                _state = State.kActionWaitingBlacksCardOpponent_Duplice;
                                _timer = 0.1f;

                                if (_currentBlackCard.GetComponent<ANIMAL_CardBlackEntity>()._turned)
                                {
                                    _currentBlackCard.GetComponent<ANIMAL_CardWrapperEntity>().Turn(Quaternion.AngleAxis(0f, new Vector3(0, 0, 1)));
                                }
                                else
                                {
                                    _currentBlackCard.GetComponent<ANIMAL_CardEntity>().AnimateRotate(Quaternion.AngleAxis(0f, new Vector3(0, 0, 1)));
                                }
                            }
                            break;

                        case ANIMAL_CardProperties.AAcard_Type.kBlack_Forza:
                            if (_currentCardRemote == _remoteCardStrong)
                            {
                                _blackCardsRemote.Remove(_currentBlackCard);

                                Vector3 posi = _currentCardRemote.transform.position;

                                if (posi.x < 0f || ((_currentBlackCard.transform.position.x > 0f) && (_currentCardIndex < 4)))
                                {
                                    posi.x = posi.x + (_currentCardRemote.GetComponent<ANIMAL_CardEntity>().GetSize().x * 0.3f);
                                }
                                else
                                {
                                    posi.x = posi.x - (_currentCardRemote.GetComponent<ANIMAL_CardEntity>().GetSize().x * 0.3f);
                                }

                                _oldPriorityCardSpecial = _currentBlackCard.GetComponent<ANIMAL_CardWrapperEntity>().GetPriority();
                                _currentBlackCard.GetComponent<ANIMAL_CardWrapperEntity>().BeginAction(_currentBlackCard.transform.position, posi);
                                _currentBlackCard.GetComponent<ANIMAL_CardWrapperEntity>().SetPriority(_oldPriorityCardSpecial + 300);

                                Util_AudioManager.Play("CartaNera");

                                if (_currentBlackCard.GetComponent<ANIMAL_CardBlackEntity>()._turned)
                                {
                                    _currentBlackCard.GetComponent<ANIMAL_CardWrapperEntity>().Turn(Quaternion.AngleAxis(0f, new Vector3(0, 0, 1)));
                                }
                                else
                                {
                                    _currentBlackCard.GetComponent<ANIMAL_CardEntity>().AnimateRotate(Quaternion.AngleAxis(0f, new Vector3(0, 0, 1)));
                                }

                                _state = State.kActionWaitingBlacksCardOpponent_Force;
                            }
                            break;

                        case ANIMAL_CardProperties.AAcard_Type.kBlack_Involuzione:

                            if (_currentCardLocal == _localCardStrong)
                            {
                                _blackCardsRemote.Remove(_currentBlackCard);

                                Vector3 posi = _currentCardLocal.transform.position;

                                if (posi.x < 0f || ((_currentBlackCard.transform.position.x > 0f) && (_currentCardIndex < 4)))
                                {
                                    posi.x = posi.x + (_currentCardLocal.GetComponent<ANIMAL_CardEntity>().GetSize().x * 0.3f);
                                }
                                else
                                {
                                    posi.x = posi.x - (_currentCardLocal.GetComponent<ANIMAL_CardEntity>().GetSize().x * 0.3f);
                                }

                                _oldPriorityCardSpecial = _currentBlackCard.GetComponent<ANIMAL_CardWrapperEntity>().GetPriority();
                                _currentBlackCard.GetComponent<ANIMAL_CardWrapperEntity>().BeginAction(_currentBlackCard.transform.position, posi);
                                _currentBlackCard.GetComponent<ANIMAL_CardWrapperEntity>().SetPriority(_oldPriorityCardSpecial + 300);

                                Util_AudioManager.Play("CartaNera");

                                _state = State.kActionWaitingBlacksCardOpponent_Involuzione;

                                if (_currentBlackCard.GetComponent<ANIMAL_CardBlackEntity>()._turned)
                                {
                                    _currentBlackCard.GetComponent<ANIMAL_CardWrapperEntity>().Turn(Quaternion.AngleAxis(0f, new Vector3(0, 0, 1)));
                                }
                                else
                                {
                                    _currentBlackCard.GetComponent<ANIMAL_CardEntity>().AnimateRotate(Quaternion.AngleAxis(0f, new Vector3(0, 0, 1)));
                                }
                            }
                            break;

                        case ANIMAL_CardProperties.AAcard_Type.kBlack_Veleno:
                            _blackCardsRemote.Remove(_currentBlackCard);
                            _currentBlackCard.GetComponent<ANIMAL_CardWrapperEntity>().BeginAction(_currentBlackCard.transform.position, Vector3.zero);
                            Util_AudioManager.Play("CartaNera");

                            if (_currentBlackCard.GetComponent<ANIMAL_CardBlackEntity>()._turned)
                            {
                                _currentBlackCard.GetComponent<ANIMAL_CardWrapperEntity>().Turn(Quaternion.AngleAxis(0f, new Vector3(0, 0, 1)));
                            }
                            else
                            {
                                _currentBlackCard.GetComponent<ANIMAL_CardEntity>().AnimateRotate(Quaternion.AngleAxis(0f, new Vector3(0, 0, 1)));
                            }

                            _state = State.kActionWaitingBlacksCardOpponent_Poison;

                            break;

                        case ANIMAL_CardProperties.AAcard_Type.kBlack_Zombie:
                            if (_currentCardIndex == 4)
                            {
                                _blackCardsRemote.Remove(_currentBlackCard);

                                Vector3 posi = _currentCardRemote.transform.position;

                                if (posi.x < 0f || ((_currentBlackCard.transform.position.x > 0f) && (_currentCardIndex < 4)))
                                {
                                    posi.x = posi.x + (_currentCardRemote.GetComponent<ANIMAL_CardEntity>().GetSize().x * 0.3f);
                                }
                                else
                                {
                                    posi.x = posi.x - (_currentCardRemote.GetComponent<ANIMAL_CardEntity>().GetSize().x * 0.3f);
                                }

                                _oldPriorityCardSpecial = _currentBlackCard.GetComponent<ANIMAL_CardWrapperEntity>().GetPriority();
                                _currentBlackCard.GetComponent<ANIMAL_CardWrapperEntity>().BeginAction(_currentBlackCard.transform.position, posi);
                                _currentBlackCard.GetComponent<ANIMAL_CardWrapperEntity>().SetPriority(_oldPriorityCardSpecial + 300);

                                Util_AudioManager.Play("CartaNera");
                                
                                _state = State.kActionWaitingBlacksCardOpponent_Zombie;
                                _timer = 0.5f;

                                if (_currentBlackCard.GetComponent<ANIMAL_CardBlackEntity>()._turned)
                                {
                                    _currentBlackCard.GetComponent<ANIMAL_CardWrapperEntity>().Turn(Quaternion.AngleAxis(0f, new Vector3(0, 0, 1)));
                                }
                                else
                                {
                                    _currentBlackCard.GetComponent<ANIMAL_CardEntity>().AnimateRotate(Quaternion.AngleAxis(0f, new Vector3(0, 0, 1)));
                                }
                            }
                            break;
                    }
                }

                break;

            case State.kActionWaitingBlacksCardOpponent_Douple:
                _timer -= Time.deltaTime;
                if (_timer > 0f)
                    break;

                if (_currentBlackCard.GetComponent<ANIMAL_CardBlackEntity>().IsAction)
                {
                    break;
                }

                Util_AudioManager.Play("CartaSpeciale");

                _originalCardPropertiesRemote = new ANIMAL_CardProperties();
                _originalCardPropertiesRemote.Clone(_currentCardRemote.GetComponent<ANIMAL_CardEntity>().Properties);

                Vector3 op = _currentCardRemote.GetComponent<ANIMAL_CardEntity>().OriginalScale;

                _currentCardRemote.GetComponent<ANIMAL_CardEntity>().SetProperties(_remoteCardStrong.GetComponent<ANIMAL_CardEntity>().Properties);
                _currentCardRemote.GetComponent<ANIMAL_CardEntity>().SetAnimal(_remoteCardStrong.GetComponent<ANIMAL_CardEntity>().Properties, true);

                _currentCardRemote.GetComponent<ANIMAL_CardEntity>().OriginalScale = op;

                _state = State.kActionWaitingBlacksCardOpponent_DoupleWait;
                _currentBlackCard.GetComponent<ANIMAL_CardBlackEntity>().Hide();
                break;

            case State.kActionWaitingBlacksCardOpponent_DoupleWait:
                if (_currentBlackCard.GetComponent<ANIMAL_CardBlackEntity>().IsAction)
                {
                    break;
                }

                if (_currentCardRemote.GetComponent<ANIMAL_CardEntity>().IsAction)
                {
                    break;
                }

                _state = State.kActionWaitingBlackCardOpponent_Destroy;
                break;

            case State.kActionWaitingBlacksCardOpponent_DoupleDone:
                break;

            
            // The local card is made Involved without the Cerbero or "renna" check that the
            // player's Involuzione makes, then 2 seconds pass before the hide.
            case State.kActionWaitingBlacksCardOpponent_Involuzione:
                if (!_currentBlackCard.GetComponent<ANIMAL_CardBlackEntity>().IsAction)
                {
                    Util_AudioManager.Play("PerdiPunto");

                    _currentCardLocal.GetComponent<ANIMAL_CardEntity>().Involved();
                    _timer = 2f;

                    _state = State.kActionWaitingBlacksCardOpponent_InvoluzioneWait;
                }
                break;

            case State.kActionWaitingBlacksCardOpponent_InvoluzioneWait:
                _timer -= Time.deltaTime;
                if (_timer > 0f)
                    break;

                _currentBlackCard.GetComponent<ANIMAL_CardBlackEntity>().Hide();
                _state = State.kActionWaitingBlackCardOpponent_Destroy;
                break;

            // The effect plays on the opponent's current card, and HandleOnEffectDone assigns the
            // power as its bonus.
            case State.kActionWaitingBlacksCardOpponent_Force:
                if (!_currentBlackCard.GetComponent<ANIMAL_CardBlackEntity>().IsAction)
                {
                    Util_AudioManager.Play("CartaSpeciale");

                    _state = State.kActionWaitingBlackCardOpponent_Destroy;
                    _currentBlackCard.GetComponent<ANIMAL_CardBlackEntity>().Hide();
                    _currentBlackCard.GetComponent<ANIMAL_CardBlackEntity>().StartCardEffectToGameCard(_currentCardRemote, _currentCardRemote.GetComponent<ANIMAL_CardEntity>().GetPositionPower());
                    _currentBlackCard.GetComponent<ANIMAL_CardBlackEntity>().OnEffectDone += new ANIMAL_CardBlackEntity.DelegateEffectDone(HandleOnEffectDone);
                }
                break;

            // Spawns the spot and starts __actionBlackCardPoisonRemote, which sets the wait and
            // done states itself.
            case State.kActionWaitingBlacksCardOpponent_Poison:
                if (!_currentBlackCard.GetComponent<ANIMAL_CardBlackEntity>().IsAction)
                {
                    Util_AudioManager.Play("CartaSpeciale");

                    _blackCardsSpot = (GameObject)Instantiate(_prefabsBlackCardSpot);
                    _blackCardsSpot.GetComponent<tk2dSprite>().SortingOrder = _currentBlackCard.GetComponent<ANIMAL_CardBlackEntity>().Skin.SortingOrder - 1;
                    _state = State.kActionWaitingBlacksCardOpponent_PoisonWait;
                    StartCoroutine(__actionBlackCardPoisonRemote());
                }
                break;

            case State.kActionWaitingBlacksCardOpponent_PoisonWait:                
                break;

            case State.kActionWaitingBlacksCardOpponent_PoisonDone:
                if (!_currentBlackCard.GetComponent<ANIMAL_CardBlackEntity>().IsAction)
                {
                    _state = State.kActionCheckBlacksCardOpponent;
                }
                break;

            // After the arrival and the 0.5-second timer, the opponent's slot 0 card attacks the
            // local current card with the black card's Power.
            case State.kActionWaitingBlacksCardOpponent_Zombie:
                    if (_currentBlackCard.GetComponent<ANIMAL_CardBlackEntity>().IsAction)
                    {
                        break;
                    }

                    _timer -= Time.deltaTime;
                    if (_timer > 0f)
                        break;

                    Util_AudioManager.Play("CartaSpeciale");

                    _firstCard = _opponentCards[0].GetComponent<ANIMAL_CardEntity>();
                    _firstCard.HideResults();
                    _firstCard.AttackCard(_currentCardLocal, 300, _currentBlackCard.GetComponent<ANIMAL_CardBlackEntity>().Power);
                    _state = State.kActionWaitingBlacksCardOpponent_ZombieWait;
                    _timer = 0.5f;
                break;

            case State.kActionWaitingBlacksCardOpponent_ZombieWait:
                    if (_firstCard.IsAction)
                    {
                        break;
                    }

                    _timer -= Time.deltaTime;
                    if (_timer > 0f)
                        break;

                    _currentBlackCard.GetComponent<ANIMAL_CardBlackEntity>().Hide();
                    _state = State.kActionWaitingBlacksCardOpponent_ZombieDone;

                    Destroy(_blackCardsSpot);
                break;

            case State.kActionWaitingBlacksCardOpponent_ZombieDone:
                    if (_currentBlackCard.GetComponent<ANIMAL_CardBlackEntity>().IsAction)
                    {
                        break;
                    }

                    _state = State.kActionWaitingBlackCardOpponent_Destroy;
                break;

            // Opponent slots 0 and 4 both attack the local current card with the black card's
            // Power; the timer here starts at 0.1 seconds instead of 0.5.
            case State.kActionWaitingBlacksCardOpponent_Duplice:
                    if (_currentBlackCard.GetComponent<ANIMAL_CardBlackEntity>().IsAction)
                    {
                        break;
                    }

                    _timer -= Time.deltaTime;
                    if (_timer > 0f)
                        break;

                    Util_AudioManager.Play("CartaSpeciale");

                    _secondCard = _opponentCards[0].GetComponent<ANIMAL_CardEntity>();
                    _secondCard.HideResults();
                    _secondCard.AttackCard(_currentCardLocal, 300, _currentBlackCard.GetComponent<ANIMAL_CardBlackEntity>().Power);

                    _forthCard = _opponentCards[4].GetComponent<ANIMAL_CardEntity>();
                    _forthCard.HideResults();
                    _forthCard.AttackCard(_currentCardLocal, 300, _currentBlackCard.GetComponent<ANIMAL_CardBlackEntity>().Power);

                    _state = State.kActionWaitingBlacksCardOpponent_DupliceWait;
                    _timer = 0.5f;
                break;

            case State.kActionWaitingBlacksCardOpponent_DupliceWait:
                    if (_secondCard.IsAction || _forthCard.IsAction)
                    {
                        break;
                    }

                    _timer -= Time.deltaTime;
                    if (_timer > 0f)
                        break;

                    _currentBlackCard.GetComponent<ANIMAL_CardBlackEntity>().Hide();
                    _state = State.kActionWaitingBlacksCardOpponent_DupliceDone;

                    Destroy(_blackCardsSpot);
                break;

            case State.kActionWaitingBlacksCardOpponent_DupliceDone:
                    if (_currentBlackCard.GetComponent<ANIMAL_CardBlackEntity>().IsAction)
                    {
                        break;
                    }

                    _state = State.kActionWaitingBlackCardOpponent_Destroy;
                    break;

            case State.kActionWaitingBlackCardOpponent_Destroy:
                    if (!_currentBlackCard.GetComponent<ANIMAL_CardBlackEntity>().IsAction)
                    {
                        _state = State.kActionCheckBlacksCardOpponent;
                    }
                break;

            // Looks up which of the opponent's special slots apply to the opponent's current card.
            case State.kActionCheckSpecialOpponent:
                _specialsToUse = GetSpecialsByCard(_currentCardOpponentProperties, _opponentCards, _opponentPropertiesCards);
                if (_specialsToUse.Count > 0)
                {
                    _state = State.kActionChooseSpecialOpponent;
                }
                else
                {
                    _state = State.kActionCheckNearSameCardsOpponent;
                }
                break;
            // The opponent's specials always shift toward the centre line, right from negative x
            // and left otherwise, and are raised by 200 rather than 300.
            case State.kActionChooseSpecialOpponent:
                if (_specialsToUse.Count == 0)
                {
                    _state = State.kActionCheckNearSameCardsOpponent;
                }
                else
                {
                    _currentSpecialCardsInUse = _specialsToUse[0];
                    _specialsToUse.RemoveAt(0);

                    Vector3 posi = _currentCardRemote.transform.position;

                    if (posi.x < 0f)
                    {
                        posi.x = posi.x + (_currentCardRemote.GetComponent<ANIMAL_CardEntity>().GetSize().x * 0.3f);
                    }
                    else
                    {
                        posi.x = posi.x - (_currentCardRemote.GetComponent<ANIMAL_CardEntity>().GetSize().x * 0.3f);
                    }

                    _oldPriorityCardSpecial = _currentSpecialCardsInUse.GetComponent<ANIMAL_CardWrapperEntity>().GetPriority();
                    _currentSpecialCardsInUse.GetComponent<ANIMAL_CardWrapperEntity>().BeginAction(_currentSpecialCardsInUse.transform.position, posi);
                    _currentSpecialCardsInUse.GetComponent<ANIMAL_CardWrapperEntity>().SetPriority(_oldPriorityCardSpecial + 200);

                    if (_currentSpecialCardsInUse.GetComponent<ANIMAL_CardEntity>()._turned)
                    {
                        _currentSpecialCardsInUse.GetComponent<ANIMAL_CardWrapperEntity>().Turn(Quaternion.AngleAxis(0f, new Vector3(0, 0, 1)));
                    }
                    else
                    {
                        _currentSpecialCardsInUse.GetComponent<ANIMAL_CardEntity>().AnimateRotate(Quaternion.AngleAxis(0f, new Vector3(0, 0, 1)));
                    }

                    _state = State.kActionMoveSpecialOpponent;
                }
                break;
            case State.kActionMoveSpecialOpponent:
                if (!_currentSpecialCardsInUse.GetComponent<ANIMAL_CardSpecialEntity>().IsAction)
                {
                    _state = State.kActionWaitingSpecialOpponent;
                    _currentSpecialCardsInUse.GetComponent<ANIMAL_CardSpecialEntity>().StartCardEffectToGameCard(_currentCardRemote, _currentCardRemote.GetComponent<ANIMAL_CardEntity>().GetPositionPower());
                    _currentSpecialCardsInUse.GetComponent<ANIMAL_CardSpecialEntity>().OnEffectDone += new ANIMAL_CardSpecialEntity.DelegateEffectDone(HandleOnEffectDone);
                }
                break;

            // After the effect the handler is unhooked and the special tilts back the mirrored
            // way: 15 degrees when its original x is positive, -15 otherwise.
            case State.kActionWaitingSpecialOpponent:
                if (!_currentSpecialCardsInUse.GetComponent<ANIMAL_CardSpecialEntity>().IsAction)
                {
                    _currentSpecialCardsInUse.GetComponent<ANIMAL_CardSpecialEntity>().OnEffectDone -= HandleOnEffectDone;
                    _currentSpecialCardsInUse.GetComponent<ANIMAL_CardSpecialEntity>().EndAction();
                    if (_currentSpecialCardsInUse.GetComponent<ANIMAL_CardEntity>().OriginalPosition.x > 0f)
                    {
                        _currentSpecialCardsInUse.GetComponent<ANIMAL_CardEntity>().AnimateRotate(Quaternion.AngleAxis(15f, new Vector3(0, 0, 1)));
                    }
                    else
                    {
                        _currentSpecialCardsInUse.GetComponent<ANIMAL_CardEntity>().AnimateRotate(Quaternion.AngleAxis(-15f, new Vector3(0, 0, 1)));
                    }
                    _state = State.kActionWaitingReturnSpecialCardOpponent;
                }
                break;

            case State.kActionWaitingReturnSpecialCardOpponent:
                if (!_currentSpecialCardsInUse.GetComponent<ANIMAL_CardSpecialEntity>().IsAction)
                {
                    _currentSpecialCardsInUse.GetComponent<ANIMAL_CardWrapperEntity>().SetPriority(_oldPriorityCardSpecial);

                    if (_specialsToUse.Count == 0)
                    {
                        _state = State.kActionCheckNearSameCardsOpponent;
                    }
                    else
                    {
                        _state = State.kActionChooseSpecialOpponent;
                    }
                }
                break;

            // Opponent neighbours attack the local current card the same way. With none, the duel
            // itself comes next.
            case State.kActionCheckNearSameCardsOpponent:
                _state = State.kActionWaitingNearCardsAttacksOpponent;
                _helperCardsToUse = ListHelpersCard(_opponentCards);

                if (_helperCardsToUse.Count > 0)
                {
                    _state = State.kActionUseNearSameCardsOpponent;
                    _waiting = 0.05f;
                }
                else
                {
                    _state = State.kActionAttack;
                    _waiting = 1f;
                }
                break;

            case State.kActionUseNearSameCardsOpponent:
                _waiting -= Time.deltaTime;
                if (_waiting > 0f)
                    break;

                if (_helperCardsToUse.Count == 0)
                {
                    _state = State.kActionCheckSpecialOpponent;                    
                }
                else
                {
                    _currentHelperCard = _helperCardsToUse[0];
                    _helperCardsToUse.RemoveAt(0);

                    _currentHelperCard.GetComponent<ANIMAL_CardEntity>().AttackCard(_currentCardLocal, 10, -1);
                    _state = State.kActionWaitingNearCardsAttacksOpponent;
                    _waiting = 0.5f;
                }
                break;

            // Once the 0.5-second gap and the helper's attack have ended, either the next helper
            // attacks or the duel starts.
            case State.kActionWaitingNearCardsAttacksOpponent:
                    _waiting -= Time.deltaTime;
                    if (_waiting > 0f)
                        break;

                    if (_currentHelperCard.GetComponent<ANIMAL_CardEntity>().IsAction)
                        break;
                
                    if (_helperCardsToUse.Count == 0)
                    {
                        _state = State.kActionAttack;
                        _waiting = 0.5f;
                    }
                    else
                    {
                        _state = State.kActionUseNearSameCardsOpponent;
                    }
                    break;

            // Each card is Hit by the other, then their Power values decide the round. The higher
            // one wins and plays animation 10 against the loser's 9. Equal Power marks both as
            // losers, which kActionResult treats as a draw, and both play 10.
            case State.kActionAttack:      

                _currentCardRemote.GetComponent<ANIMAL_CardEntity>().Hit(_currentCardLocal.GetComponent<ANIMAL_CardEntity>());
                _currentCardLocal.GetComponent<ANIMAL_CardEntity>().Hit(_currentCardRemote.GetComponent<ANIMAL_CardEntity>());

                if (_currentCardLocal.GetComponent<ANIMAL_CardEntity>().Power > _currentCardRemote.GetComponent<ANIMAL_CardEntity>().Power) {
					_loserLocal = false;
					_loserRemote = true;
					_currentCardLocal.GetComponent<ANIMAL_CardAnimations>().Attack(10);
					_currentCardRemote.GetComponent<ANIMAL_CardAnimations>().Attack(9);
				} else if (_currentCardLocal.GetComponent<ANIMAL_CardEntity>().Power < _currentCardRemote.GetComponent<ANIMAL_CardEntity>().Power) {
					_loserLocal = true;
					_loserRemote = false;
					_currentCardLocal.GetComponent<ANIMAL_CardAnimations>().Attack(9);
					_currentCardRemote.GetComponent<ANIMAL_CardAnimations>().Attack(10);
				} else {
					_loserLocal = true;
					_loserRemote = true;
					_currentCardLocal.GetComponent<ANIMAL_CardAnimations>().Attack(10);
					_currentCardRemote.GetComponent<ANIMAL_CardAnimations>().Attack(10);
				}

                // Only a male local card and a female remote card set these flags, which are
                // passed with both animals to the beat screen.
                bool _cardLocalIsMale = false;
                bool _cardRemoteIsFemale = false;

                if (_currentCardLocal.GetComponent<ANIMAL_CardEntity>().Properties.Grender == ANIMAL_CardProperties.AAcard_Grender.kMale)
                {
                    _cardLocalIsMale = true;
                }

                if (_currentCardRemote.GetComponent<ANIMAL_CardEntity>().Properties.Grender == ANIMAL_CardProperties.AAcard_Grender.kFemale)
                {
                    _cardRemoteIsFemale = true;
                }

                _animalsBeat.GetComponent<ANIMAL_BeatManager>().Show(_currentCardLocal.GetComponent<ANIMAL_CardEntity>().Animal, _currentCardRemote.GetComponent<ANIMAL_CardEntity>().Animal, _cardLocalIsMale, _cardRemoteIsFemale);
				
				_state = State.kActionWaitingAttack;
                break;

            case State.kActionWaitingAttack:
                if (!_currentCardRemote.GetComponent<ANIMAL_CardWrapperEntity>().IsAction)
                    if (!_currentCardLocal.GetComponent<ANIMAL_CardWrapperEntity>().IsAction)
                    {
                        if (_originalCardPropertiesLocal != null)
                        {
                            _currentCardLocal.GetComponent<ANIMAL_CardEntity>().SetProperties(_originalCardPropertiesLocal);
                            _currentCardLocal.GetComponent<ANIMAL_CardEntity>().SetAnimal(_originalCardPropertiesLocal, true);
                            _originalCardPropertiesLocal = null;
                        }

                        if (_originalCardPropertiesRemote != null)
                        {
                            _currentCardRemote.GetComponent<ANIMAL_CardEntity>().SetProperties(_originalCardPropertiesRemote);
                            _currentCardRemote.GetComponent<ANIMAL_CardEntity>().SetAnimal(_originalCardPropertiesRemote, true);
                            _originalCardPropertiesRemote = null;
                        }
                        
                        _state = State.kActionResult;
                        _animalsBeat.GetComponent<ANIMAL_BeatManager>().Hide();
                    }
                break;

			// A draw counts as a success for both cards and adds draw points. Otherwise the
			// loser's card is marked failed and the winner's side gets a point. A local loss also
			// shakes the camera.
			case State.kActionResult:
				if (_loserLocal && _loserRemote)
				{
                    // Draws are stored as true, the same as wins; only a local loss stores false.
                    _victoriesCard.Add(true);

					_currentCardLocal.GetComponent<ANIMAL_CardWrapperEntity>().ResultSuccessed();
					_currentCardRemote.GetComponent<ANIMAL_CardWrapperEntity>().ResultSuccessed();

                    Util_AudioManager.Play("OttieniPunto");

                    ANIMAL_GameUI.Instance.AddDrawPoints();
                    GameObject.FindWithTag("GameBlackBackground").GetComponent<ANIMAL_GameBlackBackground>().Hide();
                    
					_state = State.kActionCardReturnToPack;
					_waiting = 0.5f;
				}
				else
				{
					if (_loserLocal)
					{
                        Util_AudioManager.Play("PerdiPunto");

                        _victoriesCard.Add(false);

						_currentCardLocal.GetComponent<ANIMAL_CardWrapperEntity>().ResultFailed();
						ANIMAL_VibrationCamera.Vibration();
					}
					else
					{
                        Util_AudioManager.Play("OttieniPunto");

                        _victoriesCard.Add(true);

						_currentCardLocal.GetComponent<ANIMAL_CardWrapperEntity>().ResultSuccessed();
						ANIMAL_GameUI.Instance.AddPointsLocal();
					}

					if (_loserRemote)
					{
						_currentCardRemote.GetComponent<ANIMAL_CardWrapperEntity>().ResultFailed();
					}
					else
					{
						_currentCardRemote.GetComponent<ANIMAL_CardWrapperEntity>().ResultSuccessed();
						ANIMAL_GameUI.Instance.AddPointsRemote();
					}

					_state = State.kActionCardReturnToPack;
					_waiting = 0.5f;

					GameObject gobg = GameObject.FindWithTag("GameBlackBackground");
					gobg.GetComponent<ANIMAL_GameBlackBackground>().Hide();
				}
				
                break;

            // After the 0.5-second pause both duel cards go back to the pack and the rest return
            // to normal size.
            case State.kActionCardReturnToPack:
                _waiting -= Time.deltaTime;
                if (_waiting > 0f)
                    break;

                _currentCardLocal.GetComponent<ANIMAL_CardWrapperEntity>().EndAction();
                _currentCardRemote.GetComponent<ANIMAL_CardWrapperEntity>().EndAction();
                _state = State.kActionCartWaitingReturnToPack;

                foreach (GameObject g in _playerCards)
                {
                    if (_currentCardLocal != g) {
                        g.GetComponent<ANIMAL_CardWrapperEntity>().ToNormalSize();
                    }
                }

                foreach (GameObject g in _opponentCards)
                {
                    if (_currentCardRemote != g) {
                        g.GetComponent<ANIMAL_CardWrapperEntity>().ToNormalSize();
                    }
                }

                break;

            // Waits with a return until no card on either side is still moving. It then advances
            // the round, and after the fifth one records the result the same way as the skip path,
            // except that the arena master notification is not called here.
            case State.kActionCartWaitingReturnToPack:
                foreach (GameObject g in _playerCards)
                {
                    if (g.GetComponent<ANIMAL_CardWrapperEntity>().IsAction)
                        return;
                }

                foreach (GameObject g in _opponentCards)
                {
                    if (g.GetComponent<ANIMAL_CardWrapperEntity>().IsAction)
                        return;
                }

                _currentCardIndex++;

				_state = State.kActionChooseCards;
                if (_currentCardIndex >= 5)
                {
                    _state = State.kShowResult;
                    _gameResult = (GameObject)Instantiate(_prefabsResult);

                    int pointsLocal = ANIMAL_GameData.Instance.PointsLocal;
                    int pointsRemote = ANIMAL_GameData.Instance.PointsRemote;

                    int idPlayerLocal = ANIMAL_GameData.Instance.IdPlayerLocal;
                    int idPlayerRemote = ANIMAL_GameData.Instance.IdPlayerRemote;
                    int matchID = ANIMAL_GameData.Instance.MatchId;

                    if (ANIMAL_GameData.OFFLINE || ANIMAL_GameData.DUNGEONMODE || ANIMAL_GameData.ARENAMODE)
                    {
						if (ANIMAL_DungeonMenu.CurrentMission != null && ANIMAL_DungeonMenu.CurrentMission._type == DungeonMissionType.kMaster)
						{
							if (pointsLocal > pointsRemote)
							{
								ANIMAL_GameData.DUNGEONMASTERDEFEAT = true;
								if (ANIMAL_GameData.Instance != null)
								{
									int c = PlayerPrefs.GetInt(ANIMAL_GameData.Instance.Player.GetID().ToString() + "__dungeonMasterDefeat");

									c++;

									PlayerPrefs.SetInt(ANIMAL_GameData.Instance.Player.GetID().ToString() + "__dungeonMasterDefeat", c);
									PlayerPrefs.Save();
								}
								else
								{
									int c = PlayerPrefs.GetInt("__dungeonMasterDefeat");

									c++;

									PlayerPrefs.SetInt("__dungeonMasterDefeat", c);
									PlayerPrefs.Save();
								}
							}
						}
						else
						if(ANIMAL_DungeonMenu.CurrentMission != null && ANIMAL_DungeonMenu.CurrentMission._type == DungeonMissionType.kCerbero)
						{
							if (pointsLocal > pointsRemote)
							{
								ANIMAL_GameData.DUNGEONMASTERDEFEAT = true;
								if (ANIMAL_GameData.Instance != null)
								{
									PlayerPrefs.SetInt(ANIMAL_GameData.Instance.Player.GetID().ToString() + "__dungeonCerberoDefeat",1);
									PlayerPrefs.Save();
								}
								else
								{
									PlayerPrefs.SetInt("__dungeonCerberoDefeat", 1);
									PlayerPrefs.Save();
								}
							}
						}
                        else
                        if (ANIMAL_GameData.ARENAMODE)
                        {
                            if (pointsLocal > pointsRemote)
                            {
								ANIMAL_GameData.DUNGEONARENAMASTERDEFEAT = true;
                            }
                        }
                    }
                    else
                    {
                        ANIMAL_ServerControl.Instance.Game_SaveResultMatch(matchID.ToString(), idPlayerLocal.ToString(), idPlayerRemote.ToString(), pointsLocal.ToString(), pointsRemote.ToString());
                    }
                }
                break;

            // The result prefab was already created when this state was set; this only moves to
            // polling it.
            case State.kShowResult:                
                _state = State.kWaitResult;
                break;

            // When the result screen is done, online matches hide it and show the experience
            // popup. Offline matches go through TutorialEndMatch, which jumps straight to the exit
            // steps.
            case State.kWaitResult:
                if (_gameResult.GetComponent<ANIMAL_GameResult>().IsDone)
                {
                    if (!ANIMAL_GameData.OFFLINE)
                    {
                        Destroy(_gameResult);
                        _state = State.kActionEndMatch;

                        _gameobjectResultTextExperience = transform.FindChild("PopupEsperienza").gameObject;
                        _gameobjectResultTextExperience.SetActive(true);

                        _timer = 0f;
                    }
					else
					{
						TutorialEndMatch();
					}
                }

                break;

            // After one second it replaces each of the five fighting cards' properties with the
            // deck's copy, looked up by ID; a missing ID logs an error and keeps the in-match
            // properties. It then queues the five cards for experience and, for server matches
            // only, closes the match.
            case State.kActionEndMatch:
                _timer += Time.deltaTime;
                if (_timer < 1f)
                    break;

                _gameobjectResultTextExperience.SetActive(false);
                for (int i = 0; i < 5; i++)
                {
                    ANIMAL_CardEntity card = _playerCards[i].GetComponent<ANIMAL_CardEntity>();

                    ANIMAL_CardProperties p = ANIMAL_GameData.Instance.Player.Deck.GetCardByID(card.Properties.ID);
                    if (p!=null)
                    {
                        card.SetProperties(p);
                    }
                    else
                    {
                        DebugConsole.LogError("Errore proprietà non trovata per: " + card.Properties.ID.ToString());
                    }

                }

                for (int i = 0; i < 5; i++){
                    _cardsToAddExp.Add(_playerCards[i]);
                }

                _state = State.kActionEndMatchChooseCard;

                if (!ANIMAL_GameData.OFFLINE && !ANIMAL_GameData.DUNGEONMODE && !ANIMAL_GameData.ARENAMODE)
                {
                    ANIMAL_ServerControl.Instance.Game_CloseMatch(ANIMAL_GameData.Instance.MatchId.ToString(), ANIMAL_GameData.Instance.IdPlayerLocal.ToString());
                }
                break;

            // Once every card has its experience, it runs the bookkeeping for finished online and
            // dungeon matches. It bumps "_special" and posts the black-card counter, reports a win
            // to the leaderboard, counts dungeon wins, draws and losses per player, marks the room
            // avatar beaten after an ordinary dungeon win, and sets or clears the arena master
            // flag.
            case State.kActionEndMatchChooseCard:

                if (_cardsToAddExp.Count <= 0)
                {
                    if (!ANIMAL_GameData.OFFLINE)
                    {
						int pointsLocal = ANIMAL_GameData.Instance.PointsLocal;
						int pointsRemote = ANIMAL_GameData.Instance.PointsRemote;

						int special = PlayerPrefs.GetInt("_special");
                        special++;
						PlayerPrefs.SetInt("_special", special);

                        StartCoroutine(__blackCardCounterAdd());

						if (pointsLocal > pointsRemote)
						{
							AddMatchWinnerOnLeaderboard();
						}

                        if (pointsLocal > pointsRemote && ANIMAL_GameData.DUNGEONMODE)
                        {
							if (ANIMAL_GameData.Instance != null)
							{
								int _vittorie = PlayerPrefs.GetInt(ANIMAL_GameData.Instance.Player.GetID().ToString() + "dungeonAvversariSconfitti");

								_vittorie++;

								PlayerPrefs.SetInt(ANIMAL_GameData.Instance.Player.GetID().ToString() + "dungeonAvversariSconfitti", _vittorie);

								PlayerPrefs.Save();
							}
							else
							{
								int _vittorie = PlayerPrefs.GetInt("dungeonAvversariSconfitti");

								_vittorie++;

								PlayerPrefs.SetInt("dungeonAvversariSconfitti", _vittorie);

								PlayerPrefs.Save();
							}
                        }

                        if (pointsLocal > pointsRemote && ANIMAL_GameData.DUNGEONMODE && ANIMAL_DungeonMenu.CurrentMission != null && ANIMAL_DungeonMenu.CurrentMission._type != DungeonMissionType.kMaster && ANIMAL_DungeonMenu.CurrentMission._type != DungeonMissionType.kCerbero)
                        {
                            ANIMAL_DungeonMap.GetInstance().GetCurrentRoom().SetAvatarDefeat(ANIMAL_GameData.DungeonCurrentEnemy.Data);
                        }

                        if (pointsLocal == pointsRemote && ANIMAL_GameData.DUNGEONMODE)
                        {
							if (ANIMAL_GameData.Instance != null)
							{
								int _pareggi = PlayerPrefs.GetInt(ANIMAL_GameData.Instance.Player.GetID().ToString() + "dungeonScontriPareggiati");

								_pareggi++;

								PlayerPrefs.SetInt(ANIMAL_GameData.Instance.Player.GetID().ToString() + "dungeonScontriPareggiati", _pareggi);

								PlayerPrefs.Save();
							}
							else
							{
								int _pareggi = PlayerPrefs.GetInt("dungeonScontriPareggiati");

								_pareggi++;

								PlayerPrefs.SetInt("dungeonScontriPareggiati", _pareggi);

								PlayerPrefs.Save();
							}
                        }

                        if (pointsLocal < pointsRemote && ANIMAL_GameData.DUNGEONMODE)
                        {
							if (ANIMAL_GameData.Instance != null)
							{
								int _persi = PlayerPrefs.GetInt(ANIMAL_GameData.Instance.Player.GetID().ToString() + "dungeonScontriPersi");

								_persi++;

								PlayerPrefs.SetInt(ANIMAL_GameData.Instance.Player.GetID().ToString() + "dungeonScontriPersi", _persi);

								PlayerPrefs.Save();
							}
							else
							{
								int _persi = PlayerPrefs.GetInt("dungeonScontriPersi");

								_persi++;

								PlayerPrefs.SetInt("dungeonScontriPersi", _persi);

								PlayerPrefs.Save();
							}
                        }

                        if (pointsLocal > pointsRemote && ANIMAL_GameData.ARENAMODE)
                        {
                            ANIMAL_GameData.DUNGEONARENAMASTERDEFEAT = true;
                        }
                        else
                        {
                            ANIMAL_GameData.DUNGEONARENAMASTERDEFEAT = false;
                        }

                        PlayerPrefs.Save();

                        // A win with "_special" above _SPECIAL_CARD_EVERY resets the counter and
                        // awards a special card. If the setting were 3, the fourth counted match
                        // had to be a win. Otherwise the bot check follows.
                        if ((pointsLocal > pointsRemote) && (special > ANIMAL_GameProperties.Instance._SPECIAL_CARD_EVERY) || _testWinSpecialCard)
                        {
                            PlayerPrefs.SetInt("_special", 0);
                            PlayerPrefs.Save();                            

                            _state = State.kActionSpecialCard;
                        }
                        else
                        {
                            _state = State.kActionCheckBot;
                            
                            TutorialEndMatch();
                        }
                    } 
                    else
                    {
                        TutorialEndMatch();
                    }
                }
                else
                {
                    // Takes the next queued card and sends it to the centre for its experience.
                    _currentCardToAddExp = _cardsToAddExp[0];
                    _cardsToAddExp.RemoveAt(0);

                    _currentCardToAddExp.GetComponent<ANIMAL_CardEntity>().ResetAndMoveToCenter();
                    _state = State.kActionEndMatchMovedToCenter;
                }
                break;

            // Once the card is centred, its experience is _PERC_EXP_TO_WINNER or
            // _PERC_EXP_TO_LOSER percent of _POINTS_TO_WINNER, divided by _POINTS_DIV_DUNGEON in
            // dungeon and arena modes. Example: 50% of 20 is 10, and with a divisor of 2 it is 5.
            // Cards marked kSuccessed, which includes draws, get the winner share.
            case State.kActionEndMatchMovedToCenter:
                if (_currentCardToAddExp.GetComponent<ANIMAL_CardEntity>().IsAction)
                {
                    break;
                }

				float exp_Winner = (ANIMAL_GameProperties.Instance._PERC_EXP_TO_WINNER / 100f) * ANIMAL_GameProperties.Instance._POINTS_TO_WINNER;
				float exp_Loser = (ANIMAL_GameProperties.Instance._PERC_EXP_TO_LOSER / 100f) * ANIMAL_GameProperties.Instance._POINTS_TO_WINNER;

                if (ANIMAL_GameData.DUNGEONMODE || ANIMAL_GameData.ARENAMODE)
                {
                    exp_Winner = exp_Winner / ANIMAL_GameProperties.Instance._POINTS_DIV_DUNGEON;
                    exp_Loser = exp_Loser / ANIMAL_GameProperties.Instance._POINTS_DIV_DUNGEON;
                }

				if (_currentCardToAddExp.GetComponent<ANIMAL_CardEntity>().result == ANIMAL_CardEntity.Result.kSuccessed)
                {
					_currentCardToAddExp.GetComponent<ANIMAL_CardEntity>().AddExperience(exp_Winner);
                }
                else
                {
					_currentCardToAddExp.GetComponent<ANIMAL_CardEntity>().AddExperience(exp_Loser);
                }

                _waiting = 1f;
                _state = State.kActionEndMatchAddExp;
                break;

            // Waits for the experience animation and a further second, then returns the card to
            // its place; the next state loops back for the next card.
            case State.kActionEndMatchAddExp:
                if (_currentCardToAddExp.GetComponent<ANIMAL_CardEntity>().IsAddExperience())
                {
                    break;
                }

                _waiting -= Time.deltaTime;
                if (_waiting > 0f)
                    break;

                _currentCardToAddExp.GetComponent<ANIMAL_CardEntity>().MoveToOriginalPosition();
                _state = State.kActionEndMatchMoveToOriginal;

                break;

            case State.kActionEndMatchMoveToOriginal:
                if (_currentCardToAddExp.GetComponent<ANIMAL_CardEntity>().IsAction)
                {
                    break;
                }

                _state = State.kActionEndMatchChooseCard;
                 
                break;

            // Shows the Cerbero reward. kActionWaitSpecialCardCerbero does nothing itself, and
            // Handle_SpecialCardCerberoDone moves on from it.
            case State.kActionSpecialCardCerbero:
                _gameobjectResultTextExperience.SetActive(false);
                _gameobjectSpecialCard = (GameObject)Instantiate(_prefabsWinSpecialCardCerbero);
                _gameobjectSpecialCard.SetActive(true);
                _state = State.kActionWaitSpecialCardCerbero;
                break;

            case State.kActionSpecialCard:
                _gameobjectResultTextExperience.SetActive(false);
                _gameobjectSpecialCard = (GameObject)Instantiate(_prefabsWinSpecialCard);
                _gameobjectSpecialCard.SetActive(true);
                _state = State.kActionWaitSpecialCard;
                break;

            case State.kActionWaitSpecialCardCerbero:
                break;

            // When the reward screen is done, the one-time special tutorial runs and the bot check
            // follows.
            case State.kActionWaitSpecialCard:
				if (!_gameobjectSpecialCard.GetComponent<ANIMAL_GameWinSpecialCard>().IsDone)
					break;

				TutorialSpecial ();

				_state = State.kActionCheckBot;

                break;

			// kActionCheckBotWait is left only when __checkBot sets kActionEndMatchExit.
			case State.kActionCheckBot: //controlla se sono avversario Bot
				if (_checkBot)
				{
					StartCoroutine(__checkBot());
					_state = State.kActionCheckBotWait;
				}
				else
				{
					_state = State.kActionEndMatchExit;
				}
				break;

			case State.kActionCheckBotWait:
				break;

			// An arena loss sets the arena reset flag and parks the machine in kIdle behind
			// message text 30318. The box's OK handler resumes at kActionCheckCoins and destroys
			// the box, which lets Update run again.
			case State.kActionEndMatchExit:
                _state = State.kActionCheckCoins;

                int pointsLocalResult = ANIMAL_GameData.Instance.PointsLocal;
                int pointsRemoteResult = ANIMAL_GameData.Instance.PointsRemote;

                if (pointsLocalResult < pointsRemoteResult && ANIMAL_GameData.ARENAMODE)
                {
                    _state = State.kIdle;
                    ANIMAL_GameData.DUNGEONARENARESET = true;

                    _messageBox = (GameObject)Instantiate(_prefabsMessageBox);
                    _messageBox.SetActive(true);
                    _messageBox.GetComponent<ANIMAL_FormMessageBox>().OnOK += () =>
                    {
                        _state = State.kActionCheckCoins;
                        DestroyObject(_messageBox);
                    };
                    _messageBox.GetComponent<ANIMAL_FormMessageBox>().setCaption(string.Empty);
                    _messageBox.GetComponent<ANIMAL_FormMessageBox>().setText(Util_Texts.getText(30318));
                    _messageBox.GetComponent<ANIMAL_FormMessageBox>().Priority(100);
                }
                break;

            // A match with no local points, or an Italian build, goes straight to the exit.
            // Otherwise the coin popup opens, with an amount picked by outcome (win, loss or draw)
            // and by whether the opponent was found to be a bot. A positive amount plays the popup
            // and waits in kActionGetCoins. A zero amount shows the one-time coins tutorial, or
            // exits when it was already seen.
            case State.kActionCheckCoins:
                _state = State.kActionGetCoins;


                int coins = 0;
                int pointsLocalRes = ANIMAL_GameData.Instance.PointsLocal;
                int pointsRemoteRes = ANIMAL_GameData.Instance.PointsRemote;
                if (pointsLocalRes == 0)
                {
                    _state = State.kActionExit;
                }
                else
                {
                    if (ANIMAL_ITALIAN.IsItalian)
                    {
                        _state = State.kActionExit;
                    }
                    else
                    {

                        _prefabsGuiCoins.GetComponent<Util_iTweenMoveY>().enabled = true;

                        GameObject gcoins = (GameObject)Instantiate(_prefabsAddCoinsPopup);
                        gcoins.transform.position = Vector3.zero;
                        gcoins.SetActive(true);

                        int coinsToAdd = 1;

                        if (pointsLocalRes > pointsRemoteRes)
                        {
                            if (_userIsAbot)
                            {
                                if (ANIMAL_ITALIAN.IsItalian)
                                {
                                    coinsToAdd = (int)ANIMAL_GameProperties.Instance._COINS_WIN_VS_AI_AND_DUNGEON_ITA;
                                }
                                else
                                {
                                    coinsToAdd = (int)ANIMAL_GameProperties.Instance._COINS_WIN_VS_AI_AND_DUNGEON;
                                }
                            }
                            else
                            {
                                if (ANIMAL_ITALIAN.IsItalian)
                                {
                                    coinsToAdd = (int)ANIMAL_GameProperties.Instance._COINS_WIN_VS_PLAYER_ITA;
                                }
                                else
                                {
                                    coinsToAdd = (int)ANIMAL_GameProperties.Instance._COINS_WIN_VS_PLAYER;
                                }
                            }
                        }
                        else if (pointsLocalRes < pointsRemoteRes)
                        {
                            if (_userIsAbot)
                            {
                                if (ANIMAL_ITALIAN.IsItalian)
                                {
                                    coinsToAdd = (int)ANIMAL_GameProperties.Instance._COINS_LOSE_VS_AI_AND_DUNGEON_ITA;
                                }
                                else
                                {
                                    coinsToAdd = (int)ANIMAL_GameProperties.Instance._COINS_LOSE_VS_AI_AND_DUNGEON;
                                }
                            }
                            else
                            {
                                if (ANIMAL_ITALIAN.IsItalian)
                                {
                                    coinsToAdd = (int)ANIMAL_GameProperties.Instance._COINS_LOSE_VS_PLAYER_ITA;
                                }
                                else
                                {
                                    coinsToAdd = (int)ANIMAL_GameProperties.Instance._COINS_LOSE_VS_PLAYER;
                                }
                            }
                        }
                        else
                        {
                            if (_userIsAbot)
                            {
                                if (ANIMAL_ITALIAN.IsItalian)
                                {
                                    coinsToAdd = (int)ANIMAL_GameProperties.Instance._COINS_DRAW_VS_AI_AND_DUNGEON_ITA;
                                }
                                else
                                {
                                    coinsToAdd = (int)ANIMAL_GameProperties.Instance._COINS_DRAW_VS_AI_AND_DUNGEON;
                                }
                            }
                            else
                            {
                                if (ANIMAL_ITALIAN.IsItalian)
                                {
                                    coinsToAdd = (int)ANIMAL_GameProperties.Instance._COINS_DRAW_VS_PLAYER_ITA;
                                }
                                else
                                {
                                    coinsToAdd = (int)ANIMAL_GameProperties.Instance._COINS_DRAW_VS_PLAYER;
                                }
                            }
                        }

                        coins = coinsToAdd;
						if (coins > 0)
						{
							gcoins.GetComponent<ANIMAL_AddCoinsPopup>().Play(coins);
							gcoins.SetActive(true);
						}
						else
						if (PlayerPrefs.GetInt("_tutorialCoins", 0) == 0)
						{
							PlayerPrefs.SetInt("_tutorialCoins", 1);
							PlayerPrefs.Save();
							_tutorial = (GameObject)Instantiate(_prefabTutorial);
							_tutorial.SetActive(true);
							_tutorial.GetComponent<ANIMAL_Tutorial>().AddTexts(new int[]{30301});
			            	_tutorial.GetComponent<ANIMAL_Tutorial>().OnTutorialFinished += new ANIMAL_Tutorial.DelegateTutorialFinished(HandleTutorial_OnTutorialFinished_TutorialCoins);
						}
						else
						{
							_state = State.kActionExit;
						}
                    }
                }
                break;

            // After _timer reaches one second it counts calls in "__facebook_count". On the sixth
            // call (stored value above 4) it resets the count, and a logged-in winner by 4 or more
            // points, such as 5 to 1, gets the share buttons; every other case leaves at once.
            // _state ends as kExit on every path.
            case State.kActionExit:
                _timer += Time.deltaTime;
                if (_timer < 1f)
                    break;

                int share = PlayerPrefs.GetInt("__facebook_count", 0);
                if (share > 4)
                {
                    PlayerPrefs.SetInt("__facebook_count", 0);
                    PlayerPrefs.Save();

                    if (ANIMAL_Facebook.getInstance().IsLogon)
                    {
                        if (ANIMAL_GameData.Instance.PointsLocal > ANIMAL_GameData.Instance.PointsRemote && Mathf.Abs(ANIMAL_GameData.Instance.PointsLocal - ANIMAL_GameData.Instance.PointsRemote) >= 4)
                        {
                            _prefabsButtonsShareAndContinue.SetActive(true);

                            _state = State.kActionShare;
                        }
                        else
                        {
                            ExitToMainMenu();
                        }
                    }
                    else
                    {
                        ExitToMainMenu();
                    }
                }
                else
                {
                    share++;
                    PlayerPrefs.SetInt("__facebook_count", share);
                    PlayerPrefs.Save();

                    ExitToMainMenu();
                }

                _state = State.kExit;
                break;

            // Each error state shows one message box, then parks in kWaitingActionAfterError; OK
            // raises the loading overlay, so the match does not resume.
            case State.kGameNetworkError:
                _state = State.kGameError;
                ANIMAL_FormMessageBox fmb1 = MessageBox("Errore network! Verificare connessione!");
                fmb1.OnOK += new ANIMAL_FormMessageBox.DelegateButtonOK(HandleMessage_GameErrorOnOK);
                break;

            case State.kErrorOpponentCards:
                _state = State.kGameError;
                ANIMAL_FormMessageBox fmb2 = MessageBox("Errore creazione carte!");
                fmb2.OnOK += new ANIMAL_FormMessageBox.DelegateButtonOK(HandleMessage_GameErrorOnOK);
                break;

            case State.kErrorPlayerCards:
                _state = State.kGameError;
                ANIMAL_FormMessageBox fmb3 = MessageBox("Errore creazione carte!");
                fmb3.OnOK += new ANIMAL_FormMessageBox.DelegateButtonOK(HandleMessage_GameErrorOnOK);
                break;

            // kWaitingActionAfterError has no way out inside Update.
            case State.kGameError:
                _state = State.kWaitingActionAfterError;
                break;

            case State.kWaitingActionAfterError:
                break;
        }
    }
}
