/*
 * Holds game balance values in a persistent singleton, as inspector-editable fields with defaults:
 * card levels, rewards, coin payouts, bazaar sell rates, feeding, daily rewards, purchase bags and
 * notification timings. On Start, and again whenever Load is called, it gets INI text from one of
 * two sources. It either downloads it from ANIMAL_Urls.kGameProperties in a WWW coroutine or reads
 * the assigned TextAsset. It then overwrites each field from that INI, passing the current value
 * as the fallback. IsLoaded becomes true only after a parse succeeds, so readers can tell when
 * loaded values are in place. A failed download or parse leaves the defaults.
 */
using UnityEngine;
using System.Collections;

public class ANIMAL_GameProperties : MonoBehaviour {
    static ANIMAL_GameProperties _instance;

    public static ANIMAL_GameProperties Instance
    {
        get { return _instance; }
    }

    public TextAsset _fileINI;
    /// <summary>
    /// These two lose payouts have no initializer, so they are 0 until the INI sets them.
    /// </summary>
    public float _COINS_LOSE_VS_AI_AND_DUNGEON;
    public float _COINS_LOSE_VS_AI_AND_DUNGEON_ITA;

    /// <summary>
    /// Chooses the source for Start and Load: true fetches from the URL over several frames, false
    /// parses _fileINI immediately.
    /// </summary>
    public bool _downloadConfig;
    
    /// BALANCE

    // can upgrade cards
    public int _MAX_CARD_LEVEL = 99;
    public int _MAX_POINTS_FOR_LEVEL = 10;

    /// prize distribution for winner, loser or draw
    public int _POINTS_TO_WINNER = 100;
    public int _SPECIAL_CARD_EVERY = 10;
    public int _BLACK_CARD_EVERY = 100;

    // exp
    public int _PERC_EXP_TO_WINNER = 100;
    public int _PERC_EXP_TO_LOSER = 40;
    

    // points for winner = points / X
    public float _POINTS_DIV_DUNGEON = 2.0f;

    // when the player lost watching a video on IAP, you can restart
    // this is the points the player attack the boss card
    public int _HELPER_CARD_ATTACK = 5;

    // this is the divisor to join the cards
    // if a card divide for x, the are cards in the pet range
    // if the card divide by y > x, then are cards in the adult range
    // if the card is 0 or above evo the ana cards in the evo range
    //
    // every card above max level of pet or adult are evo
    public int _MAX_LEVEL_FOR_PET = 33;
    /// <summary>
    /// Unlike the other keys, these two are read from the PET and ADULT sections, each under the
    /// key MAX_LEVEL.
    /// </summary>
    public int _MAX_LEVEL_FOR_ADULT = 66;

    // on Bazar sell cards, you need to be able to sell it fast and go buy other that you need
    
    // sell a card to the machine, sell for... 
    // some start values has / 100 cause they came in %
    public float _BAZAR_SELL_PET = 10.0f;
    /// <summary>
    /// Before a load these hold the raw percentage defaults 10, 15 and 20 (20, 30 and 40 for the
    /// _ITA set); loadFromFileINI replaces them with fractions.
    /// </summary>
    public float _BAZAR_SELL_ADULT = 15.0f;
    public float _BAZAR_SELL_EVO = 20.0f;
    public float _BAZAR_SELL_PET_ITA = 20.0f;
    public float _BAZAR_SELL_ADULT_ITA = 30.0f;
    public float _BAZAR_SELL_EVO_ITA = 40.0f;
    public float _BAZAR_SELL_SPECIAL = 1.0f;
    public float _BAZAR_SELL_BLACK = 3.0f;
    public float _BAZAR_SELL_SPECIAL_ITA = 1.0f;
    public float _BAZAR_SELL_BLACK_ITA = 3.0f;

    // coins on current level indication
    public float _COINS_WIN_VS_PLAYER = 20;
    public float _COINS_WIN_VS_AI_AND_DUNGEON = 3;
    public float _COINS_DRAW_VS_PLAYER = 10;
    public float _COINS_DRAW_VS_AI_AND_DUNGEON = 1;
    public float _COINS_LOSE_VS_PLAYER = 3;

    public float _COINS_WIN_VS_PLAYER_ITA = 20;
    public float _COINS_WIN_VS_AI_AND_DUNGEON_ITA = 3;
    public float _COINS_DRAW_VS_PLAYER_ITA = 10;
    public float _COINS_DRAW_VS_AI_AND_DUNGEON_ITA = 1;
    public float _COINS_LOSE_VS_PLAYER_ITA = 3;


    // FEEDING ZONE
    // this is how many time a card can be feed before be blocked
    public int _FEEDING_COUNT = 5;
    // for bread it takes 5 and then he is feed
    public int _FEEDING_GAIN_BREAD = 5;
    // for wait it takes 5 and then he is feed
    public int _FEEDING_GAIN_WATER = 5;
    // after this time the card will restart
    public int _FEEDING_TIMER_TO_ENABLE_CARD = 10;
    /// <summary>
    /// The INI key is spelled FEEDINT_GAIN_EXP as well, and the lookup matches that exact string.
    /// </summary>
    public int _FEEDINT_GAIN_EXP = 2;

    // DAILY REWARD
    // daily reward reward
    public int _DAILY_REWARD_1 = 10;
    public int _DAILY_REWARD_2 = 20;
    public int _DAILY_REWARD_3 = 40;
    public int _DAILY_REWARD_4 = 100;
    public int _DAILY_REWARD_5 = 200;

    // IAP PROPERTIES HERE
    public int _IAP_BAG_1 = 150;
    public int _IAP_BAG_2 = 400;
    public int _IAP_BAG_3 = 1000;
    public int _IAP_BAG_4 = 10000;
    public int _IAP_VIDEO = 5;
    public int _IAP_VIDEO_TIME = 3600;
    public int _NOTIFYTIME_MESSAGE_1 = 86400;
    public int _NOTIFYTIME_MESSAGE_2 = 259200;
    public int _NOTIFYTIME_MESSAGE_3 = 10800;
    // END IAP PROPERTIES 

    string _url = ANIMAL_Urls.kGameProperties;
    /// <summary>
    /// Has no storage of its own: it always returns _MAX_CARD_LEVEL, so it follows whatever
    /// MAX_CARD_LEVEL the INI sets.
    /// </summary>
    public int _MAX_LEVEL_FOR_EVOLUTED { get { return _MAX_CARD_LEVEL;} }

    public bool IsLoaded { get { return loaded; } }

    /// <summary>
    /// Set only at the end of a successful loadFromFileINI and never reset, so after one success it
    /// stays true even if a later Load fails.
    /// </summary>
    bool loaded = false;

    /// <summary>
    /// The first instance survives scene changes and later copies are destroyed, so Instance keeps
    /// pointing at one set of balance values.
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

    /// <summary>
    /// Yielding the WWW suspends the coroutine until the request finishes; Time.time read before
    /// and after gives the elapsed seconds for the log, in scaled game time.
    /// </summary>
    IEnumerator download(string url)
    {
        Debug.Log("*** WWW:download");
        WWW www = new WWW(url);
        float t = Time.time;
        yield return www;
        Debug.LogWarning("*** query time: " + (Time.time - t).ToString() + "sec");
        // On a network error nothing is parsed and IsLoaded stays as it was, leaving the defaults
        // or earlier values in effect.
        if (www.error != null)
        {
            DebugConsole.LogError("+ Error download " + url);
        }
        else
        {
            Debug.Log("*** DOWNLOADED CONFIG");
            Debug.Log(www.text);
            loadFromFileINI(www.text);
        }

        yield return new WaitForEndOfFrame();
    }

    void loadFromFileINI(string file)
    {
        INIParser parser = new INIParser();
        Debug.Log(file);
        parser.OpenFromString(file);
        // A non-zero parser error returns before any field is assigned, so a malformed file leaves
        // every value as it was.
        if(parser.error != 0)
        {
            DebugConsole.LogError("+ Error read ini file");
            return;
        }

        // Each ReadValue receives the field's current value as the fallback used when the key is
        // absent.
        _MAX_CARD_LEVEL = parser.ReadValue("CONFIG", "MAX_CARD_LEVEL", _MAX_CARD_LEVEL);
        _MAX_POINTS_FOR_LEVEL = parser.ReadValue("CONFIG", "MAX_POINTS_FOR_LEVEL", _MAX_POINTS_FOR_LEVEL);

        _POINTS_DIV_DUNGEON = parser.ReadValue("CONFIG", "POINTS_DIV_DUNGEON", _POINTS_DIV_DUNGEON);
        _POINTS_TO_WINNER = parser.ReadValue("CONFIG", "POINTS_TO_WINNER", _POINTS_TO_WINNER);
        // The exp percentages are read from keys named PERC_POINTS_TO_WINNER and
        // PERC_POINTS_TO_LOSER, not PERC_EXP_.
        _PERC_EXP_TO_WINNER = parser.ReadValue("CONFIG", "PERC_POINTS_TO_WINNER", _PERC_EXP_TO_WINNER);
        _PERC_EXP_TO_LOSER = parser.ReadValue("CONFIG", "PERC_POINTS_TO_LOSER", _PERC_EXP_TO_LOSER);
        _HELPER_CARD_ATTACK = parser.ReadValue("CONFIG", "HELPER_CARD_ATTACK", _HELPER_CARD_ATTACK);
        _SPECIAL_CARD_EVERY = parser.ReadValue("CONFIG", "SPECIAL_CARD_EVERY", _SPECIAL_CARD_EVERY);
        _BLACK_CARD_EVERY = parser.ReadValue("CONFIG", "BLACK_CARD_EVERY", _BLACK_CARD_EVERY);
        _FEEDINT_GAIN_EXP = parser.ReadValue("CONFIG", "FEEDINT_GAIN_EXP", _FEEDINT_GAIN_EXP);
        _FEEDING_COUNT = parser.ReadValue("CONFIG", "FEEDING_COUNT", _FEEDING_COUNT);
        _FEEDING_GAIN_BREAD = parser.ReadValue("CONFIG", "FEEDING_GAIN_BREAD", _FEEDING_GAIN_BREAD);
        _FEEDING_GAIN_WATER = parser.ReadValue("CONFIG", "FEEDING_GAIN_WATER", _FEEDING_GAIN_WATER);
        _FEEDING_TIMER_TO_ENABLE_CARD = parser.ReadValue("CONFIG", "FEEDING_TIMER_TO_ENABLE_CARD", _FEEDING_TIMER_TO_ENABLE_CARD);
        _DAILY_REWARD_1 = parser.ReadValue("CONFIG", "DAILY_REWARD_1", _DAILY_REWARD_1);
        _DAILY_REWARD_2 = parser.ReadValue("CONFIG", "DAILY_REWARD_2", _DAILY_REWARD_2);
        _DAILY_REWARD_3 = parser.ReadValue("CONFIG", "DAILY_REWARD_3", _DAILY_REWARD_3);
        _DAILY_REWARD_4 = parser.ReadValue("CONFIG", "DAILY_REWARD_4", _DAILY_REWARD_4);
        _DAILY_REWARD_5 = parser.ReadValue("CONFIG", "DAILY_REWARD_5", _DAILY_REWARD_5);
        _IAP_BAG_1 = parser.ReadValue("CONFIG", "IAP_BAG_1", _IAP_BAG_1);
        _IAP_BAG_2 = parser.ReadValue("CONFIG", "IAP_BAG_2", _IAP_BAG_2);
        _IAP_BAG_3 = parser.ReadValue("CONFIG", "IAP_BAG_3", _IAP_BAG_3);
        _IAP_BAG_4 = parser.ReadValue("CONFIG", "IAP_BAG_4", _IAP_BAG_4);
        _IAP_VIDEO = parser.ReadValue("CONFIG", "IAP_VIDEO", _IAP_VIDEO);
        _IAP_VIDEO_TIME = parser.ReadValue("CONFIG", "IAP_VIDEO_TIME", _IAP_VIDEO_TIME);
        _NOTIFYTIME_MESSAGE_1 = parser.ReadValue("CONFIG", "NOTIFYTIME_MESSAGE_1", _NOTIFYTIME_MESSAGE_1);
        _NOTIFYTIME_MESSAGE_2 = parser.ReadValue("CONFIG", "NOTIFYTIME_MESSAGE_2", _NOTIFYTIME_MESSAGE_2);
        _NOTIFYTIME_MESSAGE_3 = parser.ReadValue("CONFIG", "NOTIFYTIME_MESSAGE_3", _NOTIFYTIME_MESSAGE_3);
        
        _MAX_LEVEL_FOR_PET = parser.ReadValue("PET", "MAX_LEVEL", _MAX_LEVEL_FOR_PET);
        _MAX_LEVEL_FOR_ADULT = parser.ReadValue("ADULT", "MAX_LEVEL", _MAX_LEVEL_FOR_ADULT);

        _BAZAR_SELL_PET = parser.ReadValue("CONFIG", "BAZAR_SELL_PET", _BAZAR_SELL_PET);
        // Converts the value from percent to a fraction, e.g. a key value of 25 becomes 0.25.
        _BAZAR_SELL_PET = _BAZAR_SELL_PET / 100.0f;
        _BAZAR_SELL_ADULT = parser.ReadValue("CONFIG", "BAZAR_SELL_ADULT", _BAZAR_SELL_ADULT);
        _BAZAR_SELL_ADULT = _BAZAR_SELL_ADULT / 100.0f;
        _BAZAR_SELL_EVO = parser.ReadValue("CONFIG", "BAZAR_SELL_EVO", _BAZAR_SELL_EVO);
        _BAZAR_SELL_EVO = _BAZAR_SELL_EVO / 100.0f;

        _BAZAR_SELL_PET_ITA = parser.ReadValue("CONFIG", "BAZAR_SELL_PET_ITA", _BAZAR_SELL_PET_ITA);
        _BAZAR_SELL_PET_ITA = _BAZAR_SELL_PET_ITA / 100.0f;
        _BAZAR_SELL_ADULT_ITA = parser.ReadValue("CONFIG", "BAZAR_SELL_ADULT_ITA", _BAZAR_SELL_ADULT_ITA);
        _BAZAR_SELL_ADULT_ITA = _BAZAR_SELL_ADULT_ITA / 100.0f;
        _BAZAR_SELL_EVO_ITA = parser.ReadValue("CONFIG", "BAZAR_SELL_EVO_ITA", _BAZAR_SELL_EVO_ITA);
        _BAZAR_SELL_EVO_ITA = _BAZAR_SELL_EVO_ITA / 100.0f;
        _BAZAR_SELL_SPECIAL = parser.ReadValue("CONFIG", "BAZAR_SELL_SPECIAL", _BAZAR_SELL_SPECIAL);
        // Dividing by 1.0 leaves the value unchanged, so special and black rates stay in the INI's
        // own units, e.g. 3 stays 3.
        _BAZAR_SELL_SPECIAL = _BAZAR_SELL_SPECIAL / 1.0f;
        _BAZAR_SELL_BLACK = parser.ReadValue("CONFIG", "BAZAR_SELL_BLACK", _BAZAR_SELL_BLACK);
        _BAZAR_SELL_BLACK = _BAZAR_SELL_BLACK / 1.0f;

        _BAZAR_SELL_SPECIAL_ITA = parser.ReadValue("CONFIG", "BAZAR_SELL_SPECIAL_ITA", _BAZAR_SELL_SPECIAL_ITA);
        _BAZAR_SELL_SPECIAL_ITA = _BAZAR_SELL_SPECIAL_ITA / 1.0f;
        _BAZAR_SELL_BLACK_ITA = parser.ReadValue("CONFIG", "BAZAR_SELL_BLACK_ITA", _BAZAR_SELL_BLACK_ITA);
        _BAZAR_SELL_BLACK_ITA = _BAZAR_SELL_BLACK_ITA / 1.0f;

        _COINS_WIN_VS_PLAYER = parser.ReadValue("CONFIG", "COINS_WIN_VS_PLAYER", _COINS_WIN_VS_PLAYER);
        _COINS_WIN_VS_AI_AND_DUNGEON = parser.ReadValue("CONFIG", "COINS_WIN_VS_AI_AND_DUNGEON", _COINS_WIN_VS_AI_AND_DUNGEON);
        _COINS_DRAW_VS_PLAYER = parser.ReadValue("CONFIG", "COINS_DRAW_VS_PLAYER", _COINS_DRAW_VS_PLAYER);
        _COINS_DRAW_VS_AI_AND_DUNGEON = parser.ReadValue("CONFIG", "COINS_DRAW_VS_AI_AND_DUNGEON", _COINS_DRAW_VS_AI_AND_DUNGEON);
        _COINS_LOSE_VS_PLAYER = parser.ReadValue("CONFIG", "COINS_LOSE_VS_PLAYER", _COINS_LOSE_VS_PLAYER);
        _COINS_LOSE_VS_AI_AND_DUNGEON = parser.ReadValue("CONFIG", "COINS_LOSE_VS_AI_AND_DUNGEON", _COINS_LOSE_VS_AI_AND_DUNGEON);

        _COINS_WIN_VS_PLAYER_ITA = parser.ReadValue("CONFIG", "COINS_WIN_VS_PLAYER_ITA", _COINS_WIN_VS_PLAYER_ITA);
        _COINS_WIN_VS_AI_AND_DUNGEON_ITA = parser.ReadValue("CONFIG", "COINS_WIN_VS_AI_AND_DUNGEON_ITA", _COINS_WIN_VS_AI_AND_DUNGEON_ITA);
        _COINS_DRAW_VS_PLAYER_ITA = parser.ReadValue("CONFIG", "COINS_DRAW_VS_PLAYER_ITA", _COINS_DRAW_VS_PLAYER_ITA);
        _COINS_DRAW_VS_AI_AND_DUNGEON_ITA = parser.ReadValue("CONFIG", "COINS_DRAW_VS_AI_AND_DUNGEON_ITA", _COINS_DRAW_VS_AI_AND_DUNGEON_ITA);
        _COINS_LOSE_VS_PLAYER_ITA = parser.ReadValue("CONFIG", "COINS_LOSE_VS_PLAYER_ITA", _COINS_LOSE_VS_PLAYER_ITA);
        _COINS_LOSE_VS_AI_AND_DUNGEON_ITA = parser.ReadValue("CONFIG", "COINS_LOSE_VS_AI_AND_DUNGEON_ITA", _COINS_LOSE_VS_AI_AND_DUNGEON_ITA);

        // loaded is set only after every field has been assigned, and the method runs in one call,
        // so IsLoaded never reports a partly applied file.
        parser.Close();
        loaded = true;
    }

    // Use this for initialization
    void Start()
    {
        // With _downloadConfig set, the values arrive some frames later, so code reading Instance
        // early sees defaults until IsLoaded is true; the local path fills them in before Start
        // returns.
        if (_downloadConfig)
            StartCoroutine(download(_url));
        else
            loadFromFileINI(_fileINI.text);


        // Reads the profiler sample limit and writes the same value back, so the limit is left
        // unchanged.
        int t = Profiler.maxNumberOfSamplesPerFrame;
        Profiler.maxNumberOfSamplesPerFrame = t;

    }

    /// <summary>
    /// Repeats Start's choice of source; each call re-reads and reapplies every value, and with
    /// downloading enabled it starts another request.
    /// </summary>
    public void Load()
    {
        if (_downloadConfig)
            StartCoroutine(download(_url));
        else
            loadFromFileINI(_fileINI.text);
    }
}
