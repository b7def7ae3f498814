/*
 * Plays the popup that awards a black card. Enabling it subscribes to the server's black-card
 * callback and starts a timed sequence. That sequence shows a message and requests the card, then
 * later raises the finished event, removes the card and hides the popup. When card data arrives,
 * from the server or from a fixed string when either singleton is absent, the handler adds it to
 * the deck and builds the face-down card under the "Card" child. The handler then starts a second
 * coroutine that turns the card and pulses it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Events;

public class ANIMAL_WinBlackCard : MonoBehaviour
{
    [Header("Prefabs Special card win")]
    public GameObject _prefabsTemplateCard;
    [Header("Text inside popup")]
    public tk2dTextMesh _text;
    [Header("Text shadow inside popup")]
    public tk2dTextMesh _textShadow;
    [Header("Node with texts gitf")]
    public GameObject _nodeTextsGift;
    [Header("Node dungeon completato")]
    public GameObject _nodeDungeonCompletato;
    [Header("Spot black card")]
    public GameObject _spot;
    [Header("Layer to show card")]
    public string _forceLayer = string.Empty;
    [Header("Finito")]
    public UnityEvent _finishedEvent;


    /// <summary>
    /// Stages of the reveal: waiting, then turning once the card flips, then done about six seconds
    /// after the card arrives; IsDone reports the last.
    /// </summary>
    private enum State
    {
        kWaiting,
        kTurnCard,
        kDone
    }

    private ANIMAL_CardProperties _properties = new ANIMAL_CardProperties();
    private ANIMAL_CardBlackEntity _currentBlackCard;
    private GameObject _templateCard;
    private GameObject _blackCard;
    private State _state;

    public bool IsDone
    {
        get { return _state == State.kDone; }
    }

    /// <summary>
    /// Writes the same text to the label and its shadow so they stay matched.
    /// </summary>
    private string Text
    {
        set 
        {
            _text.text = value;
            _textShadow.text = value;
        }
    }

    private IEnumerator __statesGame()
    {
        yield return new WaitForSeconds(2f);
        _state = State.kTurnCard;

        _templateCard.GetComponent<ANIMAL_CardBlackEntity>().Turn(Quaternion.identity);        
        Util_iTweenScale script = _templateCard.AddComponent<Util_iTweenScale>();
        List<Util_iTweenScale.Node> args = new List<Util_iTweenScale.Node>();
        {
            Util_iTweenScale.Node node = new Util_iTweenScale.Node();
            // Two half-second steps scale the card from 0.5 to 0.55 and back, a short pulse right
            // after it turns face up.
            node._start = new Vector3(0.5f, 0.5f, 0.5f);
            node._end = new Vector3(0.55f, 0.55f, 0.55f);
            node._timeTo = 0.5f;
            args.Add(node);
        }
        {
            Util_iTweenScale.Node node = new Util_iTweenScale.Node();
            node._start = new Vector3(0.55f, 0.55f, 0.55f);
            node._end = new Vector3(0.5f, 0.5f, 0.5f);
            node._timeTo = 0.5f;
            args.Add(node);
        }
        script.Play(args);
        yield return new WaitForSeconds(4f);

        _state = State.kDone;
    }

    private void HandleServer_OnGameGetBlackCard(string args)
    {
        // The card joins the player's deck before any visuals are made, so it is kept even if the
        // template instantiation yields null.
        ANIMAL_GameData.Instance.Player.Deck.AddCardFromString(args);
        _properties.InitFromString(args);        

        _templateCard = Instantiate(_prefabsTemplateCard) as GameObject;
        if (_templateCard != null)
        {
            if (!string.IsNullOrEmpty(_forceLayer))
                _templateCard.layer = LayerMask.NameToLayer(_forceLayer);

            _templateCard.transform.parent = transform.FindChild("Card").transform;
            _templateCard.transform.position = Vector3.zero;
            _templateCard.transform.localPosition = Vector3.zero;
            _templateCard.SetActive(true);
            _templateCard.GetComponent<ANIMAL_CardBlackEntity>().Create(_properties, true);
            // Built face down with priority 100; __statesGame turns it face up two seconds later.
            _templateCard.GetComponent<ANIMAL_CardBlackEntity>().TurnToCover(Quaternion.identity);
            _templateCard.GetComponent<ANIMAL_CardBlackEntity>().SetPriority(100);
            _currentBlackCard = _templateCard.GetComponent<ANIMAL_CardBlackEntity>();

            GameObject spot = Instantiate(_spot) as GameObject;
            spot.transform.parent = _templateCard.transform;
            spot.transform.position = Vector3.zero;
            spot.transform.localPosition = Vector3.zero;
            // Parented to the card so it moves with it, and scaled 2x in x and y.
            spot.transform.localScale = new Vector3(2f, 2f, 1f);
            spot.SetActive(true);

            Util_AudioManager.Play("VinciCartaSpeciale");
        }       

        StartCoroutine(__statesGame());
    }

    private IEnumerator __giveBlackCardOrOtherCard()
    {
        yield return new WaitForSeconds(2f);
        
        Text = Util_Texts.getText(20052);

        yield return new WaitForSeconds(1f);

        if (ANIMAL_ServerControl.Instance != null && ANIMAL_GameData.Instance != null)
        {
            // The server answers through OnGameGetBlackCard, which OnEnable subscribed, so the
            // handler runs whenever the reply arrives.
            ANIMAL_ServerControl.Instance.Game_GetBlackCard(ANIMAL_GameData.Instance.Player.GetID().ToString());
        }
        else
        {
            string serverArgs = string.Empty;
            //comune
            serverArgs = "665713@B@30103@bkdb@none@none@0@0@0@0.000@0.000@0.000@0@0@0.0@0@0@1";
            HandleServer_OnGameGetBlackCard(serverArgs);
        }

        // About four seconds after the request, the finished event fires and the template card is
        // destroyed, independent of the reveal state.
        yield return new WaitForSeconds(2f);
        while (_currentBlackCard != null && _currentBlackCard.IsAction)
            break;
        yield return new WaitForSeconds(2f);
        if (_finishedEvent != null)
            _finishedEvent.Invoke();
        if (_templateCard != null)
            Destroy(_templateCard);
        gameObject.SetActive(false);
    }

    // Use this for initialization
    void Start()
    {
        _text.text = Util_Texts.getText(30221);
    }

    void OnEnable()
    {
        // Subscribing before starting the sequence lets the reply be handled; OnDisable removes
        // the handler so a hidden popup no longer reacts.
        ANIMAL_ServerCallback.OnGameGetBlackCard += HandleServer_OnGameGetBlackCard;

        StartCoroutine(__giveBlackCardOrOtherCard());
    }

    void OnDisable()
    {
        ANIMAL_ServerCallback.OnGameGetBlackCard -= HandleServer_OnGameGetBlackCard;
    }

    // Update is called once per frame
    void Update()
    {
    }
}
