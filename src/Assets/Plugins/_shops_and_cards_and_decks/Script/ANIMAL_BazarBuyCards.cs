/*
 * Shows, one at a time, the cards that a bazaar purchase grants, flipping each into view before
 * removing it. OnIntroFinished needs _cardsToRelease set; it starts __getBuyedCards, which posts a
 * request through __executeBuyCard and gets back an array of parsed card properties. Each returned
 * card is routed by its _grender value to a handler, which fills the shared _properties,
 * instantiates a prefab chosen by a fixed index and hands it to a Set method. That method parents
 * the card, shows its cover side and starts __statesGame to turn and pulse it. The loop waits,
 * destroys the card, and at the end raises _finishedEvent and destroys this object; the static
 * server events subscribed in OnEnable feed the same handlers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Linq;

using UnityEngine;
using UnityEngine.Events;

using ArabicSupport;

public class ANIMAL_BazarBuyCards : MonoBehaviour {

	/// <summary>
	/// The handlers index this list by fixed positions: 0 for the fallback special card, 1 to 10
	/// for the experience cards, 11 for animal cards and 12 for black cards. It therefore needs at
	/// least 13 entries, or Instantiate is never reached because the indexer throws.
	/// </summary>
	[Header("Prefabs Special card win")]
	public List<GameObject> _prefabsTemplateCard = null;

    /// <summary>
    /// Written only through the Text property, which sets this mesh and its shadow to the same
    /// string.
    /// </summary>
    [Header("Text inside popup")]
    public tk2dTextMesh _text = null;

    [Header("Text shadow inside popup")]
    public tk2dTextMesh _textShadow = null;

    [Space(5)]
    [Header("Inizia")]
    public UnityEvent _startEvent = null;

    [Header("Finito")]
    [Space(5)]
    public UnityEvent _finishedEvent = null;

	/// <summary>
	/// Raised in __getBuyedCards as soon as the server returns a non-null card array, before any
	/// card is shown, even if every entry in that array is null.
	/// </summary>
	public UnityEvent _acceptTransaction = null;

	/// <summary>
	/// Shared parse buffer that every handler overwrites through InitFromString before Create reads
	/// it. The experience-card branches do not parse, so their Create call sees whatever was parsed
	/// last.
	/// </summary>
	private ANIMAL_CardProperties _properties = new ANIMAL_CardProperties();

	/// <summary>
	/// Only _isDungeon is read in this class, in Start.
	/// </summary>
	public bool _isDungeon = true;
	public bool _isDungeonEasy = false;
	public bool _isDungeonNormal = false;
	public bool _isDungeonHard = false;
	public bool _isMaster = false;
	public bool _isCerbero = false;
	public bool _isScrigno = false;

	/// <summary>
	/// These three references are assigned by the Set methods and never reset. Once Destroy has
	/// run, Unity's overloaded == makes them compare equal to null, so the checks in the release
	/// loop skip them.
	/// </summary>
	private ANIMAL_CardSpecialEntity _currentSpecialCard = null;
	private ANIMAL_CardBlackEntity _currentBlackCard = null;
	private ANIMAL_CardEntity _currentCard = null;

	/// <summary>
	/// Most recently instantiated card; __statesGame reads it two seconds after it is started.
	/// </summary>
	private GameObject _templateCard = null;
	private GameObject _specialCard = null;
	private BazarExpCards _specialID = BazarExpCards.kNone;

	/// <summary>
	/// Feeds the special-card priority 100 - _count * 10; for example, _count 3 gives 70, which
	/// replaces the 100 set inside SetSpecialCard.
	/// </summary>
	public int _count = 0;

    /// <summary>
    /// Becomes true only after __statesGame has finished both of its two-second waits.
    /// </summary>
    public bool IsDone{ get{ return( _state == State.kDone ); } }

    string Text{
		set{
			_text.text = value;
			_textShadow.text = value;
		}
	}
    
	/// <summary>
	/// After 2 s, turns the card face up with whichever of the special or animal entity components
	/// it carries. It then adds a scale tween that grows the card from 0.5 to 0.55 and back, 0.5 s
	/// each way, and after another 2 s marks the state done. Each Set call starts its own copy.
	/// </summary>
	IEnumerator __statesGame(){
        yield return new WaitForSeconds( 2.0f );

        _state = State.kTurnCard;
		if( _templateCard.GetComponent<ANIMAL_CardSpecialEntity>() ){
			_templateCard.GetComponent<ANIMAL_CardSpecialEntity>().Turn( Quaternion.identity );
		}

		if( _templateCard.GetComponent<ANIMAL_CardEntity>() ){
			_templateCard.GetComponent<ANIMAL_CardEntity>().Turn( Quaternion.identity );
		}

		// AddComponent adds a fresh tween component on each run rather than reusing one.
		Util_iTweenScale script = _templateCard.AddComponent<Util_iTweenScale>();
		List<Util_iTweenScale.Node> args = new List<Util_iTweenScale.Node>();

		Util_iTweenScale.Node node = new Util_iTweenScale.Node();
		node._start = new Vector3( 0.5f, 0.5f, 0.5f );
		node._end = new Vector3( 0.55f, 0.55f, 0.55f );
		node._timeTo = 0.5f;
		args.Add( node );

		node = new Util_iTweenScale.Node();
		node._start = new Vector3( 0.55f, 0.55f, 0.55f );
		node._end = new Vector3( 0.5f, 0.5f, 0.5f );
		node._timeTo = 0.5f;
		args.Add( node );

		script.Play( args );

        yield return new WaitForSeconds( 2.0f );

		_state = State.kDone;
    }

	/// <summary>
	/// The events are static, so the matching removal in OnDisable keeps a disabled or destroyed
	/// popup from still receiving server cards.
	/// </summary>
	private void OnEnable(){
		ANIMAL_ServerCallback.OnGameGetSpecialCard += HandleServer_OnGameGetSpecialCard;
		ANIMAL_ServerCallback.OnGameGetAnimalCard += HandleServer_OnGameGetAnimalCard;
	}

	private void OnDisable(){
		ANIMAL_ServerCallback.OnGameGetSpecialCard -= HandleServer_OnGameGetSpecialCard;
		ANIMAL_ServerCallback.OnGameGetAnimalCard -= HandleServer_OnGameGetAnimalCard;
	}

	/// <summary>
	/// Each male card in the player's deck gets exp / 10 as a float; 500 becomes 50f. The deck is
	/// saved once, after the loop. If the game data, player or deck is null, nothing happens.
	/// </summary>
	private void AddExpToMale( int exp ){
		if( ANIMAL_GameData.Instance != null && ANIMAL_GameData.Instance.Player != null && ANIMAL_GameData.Instance.Player.Deck != null ){
			// save
			ANIMAL_Deck deck = ANIMAL_GameData.Instance.Player.Deck;
			
			for( int i = 0; i < deck.Cards().Count; i++ ){
				if( deck.Cards()[ i ].Grender == ANIMAL_CardProperties.AAcard_Grender.kMale ){
					deck.Cards()[ i ].AddExperience( (float)exp / 10f, true, false, true );
				}
			}
			
			deck.Save();
		}
	}

	/// <summary>
	/// Same as AddExpToMale but for female cards; 1500 becomes 150f per card.
	/// </summary>
	private void AddExpToFemale( int exp ){
		if( ANIMAL_GameData.Instance != null && ANIMAL_GameData.Instance.Player != null && ANIMAL_GameData.Instance.Player.Deck != null ){
			// save
			ANIMAL_Deck deck = ANIMAL_GameData.Instance.Player.Deck;
			
			for( int i = 0; i < deck.Cards().Count; i++ ){
				if( deck.Cards()[ i ].Grender == ANIMAL_CardProperties.AAcard_Grender.kFemale ){
					deck.Cards()[ i ].AddExperience( (float)exp / 10f, true, false, true );
				}
			}
			
			deck.Save();
		}
	}

    /// <summary>
    /// Parses the serialized properties and then builds an animal card from prefab 11.
    /// </summary>
    private void HandleServer_OnGameGetAnimalCard( string args ){
		_properties.InitFromString( args );

		_templateCard = Instantiate( _prefabsTemplateCard[ 11 ] );
		SetAnimalCard( _templateCard );
	}

	/// <summary>
	/// Parses the serialized properties and then builds a black card from prefab 12.
	/// </summary>
	private void HandleServer_OnGameGetBlackCard( string args ){
		_properties.InitFromString( args );

		_templateCard = Instantiate( _prefabsTemplateCard[ 12 ] );
		SetBlackCard( _templateCard );
	}

	/// <summary>
	/// Compares args with the names of the BazarExpCards values. A match picks a prefab, sets
	/// attack and defence to the card's amount, sets the priority and adds experience to cards of
	/// one gender. Any other string is treated as serialized properties for prefab 0.
	/// </summary>
	private void HandleServer_OnGameGetSpecialCard( string args ){
		if( args == BazarExpCards.kExpM_250.ToString() ){
			_templateCard = Instantiate( _prefabsTemplateCard[ 1 ] );
			SetSpecialCard( _templateCard );
			_templateCard.GetComponent<ANIMAL_CardSpecialEntity>().Attack = 250;
			_templateCard.GetComponent<ANIMAL_CardSpecialEntity>().Defence = 250;
			_templateCard.GetComponent<ANIMAL_CardSpecialEntity>().SetPriority( 100 - ( _count * 10 ) );
			// + exp
			AddExpToMale( 250 );
		} else if( args == BazarExpCards.kExpM_500.ToString() ){
			_templateCard = Instantiate( _prefabsTemplateCard[ 2 ] );
			SetSpecialCard( _templateCard );
			_templateCard.GetComponent<ANIMAL_CardSpecialEntity>().Attack = 500;
			_templateCard.GetComponent<ANIMAL_CardSpecialEntity>().Defence = 500;
			_templateCard.GetComponent<ANIMAL_CardSpecialEntity>().SetPriority( 100 - ( _count * 10 ) );
			// + exp
			AddExpToMale( 500 );
		} else if( args == BazarExpCards.kExpM_1000.ToString() ){
			_templateCard = Instantiate( _prefabsTemplateCard[ 3 ] );
			SetSpecialCard( _templateCard );
			_templateCard.GetComponent<ANIMAL_CardSpecialEntity>().Attack = 1000;
			_templateCard.GetComponent<ANIMAL_CardSpecialEntity>().Defence = 1000;
			_templateCard.GetComponent<ANIMAL_CardSpecialEntity>().SetPriority( 100 - ( _count * 10 ) );
			// + exp
			AddExpToMale( 1000 );
		} else if( args == BazarExpCards.kExpF_250.ToString() ){
			_templateCard = Instantiate( _prefabsTemplateCard[ 4 ] );
			SetSpecialCard( _templateCard );
			_templateCard.GetComponent<ANIMAL_CardSpecialEntity>().Attack = 250;
			_templateCard.GetComponent<ANIMAL_CardSpecialEntity>().Defence = 250;
			_templateCard.GetComponent<ANIMAL_CardSpecialEntity>().SetPriority( 100 - ( _count * 10 ) );
			// + exp
			AddExpToFemale( 250 );
		} else if( args == BazarExpCards.kExpF_500.ToString() ){
			_templateCard = Instantiate( _prefabsTemplateCard[ 5 ] );
			SetSpecialCard( _templateCard );
			_templateCard.GetComponent<ANIMAL_CardSpecialEntity>().Attack = 500;
			_templateCard.GetComponent<ANIMAL_CardSpecialEntity>().Defence = 500;
			_templateCard.GetComponent<ANIMAL_CardSpecialEntity>().SetPriority( 100 - ( _count * 10 ) );
			// + exp
			AddExpToFemale( 500 );
		} else if( args == BazarExpCards.kExpF_1000.ToString() ){
			_templateCard = Instantiate( _prefabsTemplateCard[ 6 ] );
			SetSpecialCard( _templateCard );
			_templateCard.GetComponent<ANIMAL_CardSpecialEntity>().Attack = 1000;
			_templateCard.GetComponent<ANIMAL_CardSpecialEntity>().Defence = 1000;
			_templateCard.GetComponent<ANIMAL_CardSpecialEntity>().SetPriority( 100 - ( _count * 10 ) );
			// + exp
			AddExpToFemale( 1000 );
		} else if( args == BazarExpCards.kExpF_1500.ToString() ){
			// The prefab indices for the 1500 and 5000 cards do not follow the enum order: F_1500
			// uses 10, M_1500 uses 9, F_5000 uses 8 and M_5000 uses 7.
			_templateCard = Instantiate( _prefabsTemplateCard[ 10 ] );
			SetSpecialCard( _templateCard );
			_templateCard.GetComponent<ANIMAL_CardSpecialEntity>().Attack = 1500;
			_templateCard.GetComponent<ANIMAL_CardSpecialEntity>().Defence = 1500;
			_templateCard.GetComponent<ANIMAL_CardSpecialEntity>().SetPriority( 100 - ( _count * 10 ) );
			// + exp
			AddExpToFemale( 1500 );
		} else if( args == BazarExpCards.kExpM_1500.ToString() ){
			_templateCard = Instantiate( _prefabsTemplateCard[ 9 ] );
			SetSpecialCard( _templateCard );
			_templateCard.GetComponent<ANIMAL_CardSpecialEntity>().Attack = 1500;
			_templateCard.GetComponent<ANIMAL_CardSpecialEntity>().Defence = 1500;
			_templateCard.GetComponent<ANIMAL_CardSpecialEntity>().SetPriority( 100 - ( _count * 10 ) );
			// + exp
			AddExpToMale( 1500 );
		} else if( args == BazarExpCards.kExpF_5000.ToString() ){
			_templateCard = Instantiate( _prefabsTemplateCard[ 8 ] );
			SetSpecialCard( _templateCard );
			_templateCard.GetComponent<ANIMAL_CardSpecialEntity>().Attack = 5000;
			_templateCard.GetComponent<ANIMAL_CardSpecialEntity>().Defence = 5000;
			_templateCard.GetComponent<ANIMAL_CardSpecialEntity>().SetPriority( 100 - ( _count * 10 ) );
			// + exp
			AddExpToFemale( 5000 );
		} else if( args == BazarExpCards.kExpM_5000.ToString() ){
			_templateCard = Instantiate( _prefabsTemplateCard[ 7 ] );
			SetSpecialCard( _templateCard );
			_templateCard.GetComponent<ANIMAL_CardSpecialEntity>().Attack = 5000;
			_templateCard.GetComponent<ANIMAL_CardSpecialEntity>().Defence = 5000;
			_templateCard.GetComponent<ANIMAL_CardSpecialEntity>().SetPriority( 100 - ( _count * 10 ) );
			// + exp
			AddExpToMale( 5000 );
		} else {
			// Fallback path: the priority goes through ANIMAL_CardEntity, not the special entity
			// that SetSpecialCard configures, so prefab 0 needs both components.
			_properties.InitFromString( args );
			_templateCard = Instantiate( _prefabsTemplateCard[ 0 ] );
			SetSpecialCard( _templateCard );
			_templateCard.GetComponent<ANIMAL_CardEntity>().SetPriority( 100 - ( _count * 10 ) );
		}
	}

	/// <summary>
	/// Needs a child named "Card"; the new card is placed at that child's origin, activated, and
	/// built from _properties. It then shows its cover, starts the flip coroutine and plays the win
	/// clip.
	/// </summary>
	private void SetAnimalCard( GameObject card ){
		card.transform.parent = transform.FindChild( "Card" ).transform;
		card.transform.position = Vector3.zero;
		// localPosition is set last, so the card ends at the parent's origin whatever the world
		// position was.
		card.transform.localPosition = Vector3.zero;
		
		card.SetActive( true );
		
		card.GetComponent<ANIMAL_CardEntity>().Create( _properties, true );
		card.GetComponent<ANIMAL_CardEntity>().TurnToCover( Quaternion.identity );
		card.GetComponent<ANIMAL_CardEntity>().SetPriority( 100 );

		_currentCard = card.GetComponent<ANIMAL_CardEntity>();

        StartCoroutine( __statesGame() );

        Util_AudioManager.Play( "VinciCartaSpeciale", 0f );
    }

    /// <summary>
    /// Same steps as SetAnimalCard but with the special entity component, whose priority the caller
    /// then overrides.
    /// </summary>
    private void SetSpecialCard( GameObject card ){
		card.transform.parent = transform.FindChild( "Card" ).transform;
		card.transform.position = Vector3.zero;
		card.transform.localPosition = Vector3.zero;
		
		card.SetActive( true );
		
		card.GetComponent<ANIMAL_CardSpecialEntity>().Create( _properties, true );
		card.GetComponent<ANIMAL_CardSpecialEntity>().TurnToCover( Quaternion.identity );
		card.GetComponent<ANIMAL_CardSpecialEntity>().SetPriority( 100 );

		_currentSpecialCard = card.GetComponent<ANIMAL_CardSpecialEntity>();

        StartCoroutine( __statesGame() );

        Util_AudioManager.Play( "VinciCartaSpeciale", 0f );
    }

	/// <summary>
	/// Same steps with the black entity component; __statesGame has no branch that turns this type,
	/// so the card only gets the scale pulse.
	/// </summary>
	private void SetBlackCard( GameObject card ){
		card.transform.parent = transform.FindChild( "Card" ).transform;
		card.transform.position = Vector3.zero;
		card.transform.localPosition = Vector3.zero;
		
		card.SetActive( true );
		
		card.GetComponent<ANIMAL_CardBlackEntity>().Create( _properties, true );
		card.GetComponent<ANIMAL_CardBlackEntity>().TurnToCover( Quaternion.identity );
		card.GetComponent<ANIMAL_CardBlackEntity>().SetPriority( 100 );

		_currentBlackCard = card.GetComponent<ANIMAL_CardBlackEntity>();

		StartCoroutine( __statesGame() );

		Util_AudioManager.Play( "VinciCartaSpeciale", 0f );
	}

	/// <summary>
	/// Posts type, user_id, count and version to the bazaar URL. The user_id falls back to a fixed
	/// literal when there is no game data or the player ID is negative. On a network error it logs
	/// and ends without calling the callback, so the caller's result stays null.
	/// </summary>
	private IEnumerator __executeBuyCard( string type, int count, System.Action<ANIMAL_CardProperties[]> cards ){
		WWWForm form = new WWWForm();
		form.AddField( "type", type );
		if( ANIMAL_GameData.Instance != null ){
			if( ANIMAL_GameData.Instance.Player.GetID() >= 0 ){
				form.AddField( "user_id", ANIMAL_GameData.Instance.Player.GetID().ToString() );
			}else{
				form.AddField( "user_id", "77940" );
			}
		}else{
			form.AddField( "user_id", "77940" );
		}
		form.AddField( "count", count );
		form.AddField( "version", ANIMAL_GameVersion.Version.ToString() );
		
		WWW www = new WWW( ANIMAL_Urls.kBazarDeck, form );
		yield return www;
		
		if( !string.IsNullOrEmpty( www.error ) ){
			Debug.LogError( www.error );
			yield break;
		}
		
		Debug.Log( www.text );
		
		// Sized by the requested count. If fewer card nodes arrive, the remaining slots stay null;
		// if more arrive, the index overflows and the catch passes null to the callback.
		ANIMAL_CardProperties[] ret = new ANIMAL_CardProperties[ count ];

		try{
			XDocument xml = XDocument.Parse( www.text );
			XElement nodesResult = xml.Element( "result" );
			// Without a result root, the callback still receives an array whose entries are all
			// null.
			if( nodesResult != null ){
				XElement nodeResult = nodesResult;
				if( nodeResult != null ){
					XElement messageNode = nodeResult.Element( "message" );
					if( messageNode != null ){
						Debug.Log( nodeResult.Value );
					}
					
					XElement errorNode = nodeResult.Element( "error" );
					if( errorNode != null ){
						// A negative error id is only logged, and the card nodes are still read; a
						// missing or non-numeric id attribute throws and ends in the catch.
						int error = int.Parse( errorNode.Attribute("id").Value );
						if( error < 0 ){
							Debug.LogError( ANIMAL_ServerProtocol.ReturnStringError( error ) );
						}
					}
					
					IEnumerable<XElement> cardNodes = nodeResult.Elements( "card" );
					int index = 0;
					foreach( XElement card in cardNodes ){
						string data = card.Attribute("value").Value;
						ANIMAL_CardProperties p = new ANIMAL_CardProperties();
						p.InitFromString( data );
						ret[ index++ ] = p;
					}
				}
			}

			cards( ret );

			Debug.LogWarning( string.Format( "__executeBuyCard: {0}", www.text ) );
			DebugConsole.LogWarning( string.Format( "__executeBuyCard: {0}", www.text ) );
		}catch( Exception err ){
			Debug.LogError( err.Message );
			cards( null );
		}
		
		yield return new WaitForEndOfFrame();
	}

	/// <summary>
	/// Takes the purchase size from Attack and the request type from TypeDesc, or, for kBustine,
	/// from _customParameter. Any other _grender value leaves the type as an empty string.
	/// </summary>
	private IEnumerator __getBuyedCards( ANIMAL_CardProperties properties ){
		yield return new WaitForEndOfFrame();

		// get buyed cards
		int count = properties.Attack;
		string type = "";
		
		switch( properties._grender ){
			case ANIMAL_CardProperties.AAcard_Grender.kMale:
			case ANIMAL_CardProperties.AAcard_Grender.kFemale:
			case ANIMAL_CardProperties.AAcard_Grender.kSpecial:
			case ANIMAL_CardProperties.AAcard_Grender.kBlack:
				type = properties.TypeDesc;
				break;
			case ANIMAL_CardProperties.AAcard_Grender.kBustine:
				type = properties._customParameter;
				break;
		}

		ANIMAL_CardProperties[] myCards = null;
		// The nested enumerator runs to completion before the next line, so the lambda has already
		// stored the array, or left myCards null, by then.
		yield return __executeBuyCard( type, count, ( ANIMAL_CardProperties[] cards ) => {
			myCards = cards;
		} );

		if( ( _acceptTransaction != null ) && ( myCards != null ) ){
			_acceptTransaction.Invoke();
		}
		
		// Each card is turned back into a string and re-parsed by its handler. A kBustine entry
		// matches no case but still goes through the waits. Each card takes at least 4 s: 2 s,
		// then until no current entity is in action, then 2 s more before Destroy.
		if( myCards != null ){
			foreach( ANIMAL_CardProperties card in myCards ){
				if( card == null ){
					continue;
				}

				switch( card._grender ){
					case ANIMAL_CardProperties.AAcard_Grender.kBlack:
						{
							HandleServer_OnGameGetBlackCard( card.ToString() );
						}
						break;
					case ANIMAL_CardProperties.AAcard_Grender.kMale:
					case ANIMAL_CardProperties.AAcard_Grender.kFemale:
						{
							HandleServer_OnGameGetAnimalCard( card.ToString() );
						}
						break;
					case ANIMAL_CardProperties.AAcard_Grender.kSpecial:
						{
							HandleServer_OnGameGetSpecialCard( card.ToString() );
						}
						break;
				}
					
				yield return new WaitForSeconds( 2.0f );

				if( _currentCard != null ){
					while( _currentCard.IsAction ){
						yield return new WaitForEndOfFrame();
					}
				}

				if( _currentBlackCard != null ){
					while( _currentBlackCard.IsAction ){
						yield return new WaitForEndOfFrame();
					}
				}

				if( _currentSpecialCard != null ){
					while( _currentSpecialCard.IsAction ){
						yield return new WaitForEndOfFrame();
					}
				}

				yield return new WaitForSeconds( 2.0f );
				
				if( _currentCard != null ){
					Destroy( _currentCard.gameObject );
				}

				if( _currentBlackCard != null ){
					Destroy( _currentBlackCard.gameObject );
				}

				if( _currentSpecialCard != null ){
					Destroy( _currentSpecialCard.gameObject );
				}
			}
		}
		
		// finished
		yield return new WaitForSeconds( 1.0f );
		_isfinished = true;
		if( _finishedEvent != null ){
			_finishedEvent.Invoke();
		}
				
		Destroy( gameObject );
	}

	/// <summary>
	/// Lets another coroutine yield until the release sequence ends, checking once per frame.
	/// </summary>
	public IEnumerator WaitFinishIt(){
		while( !_isfinished ){
			yield return new WaitForEndOfFrame();
		}
	}

	/// <summary>
	/// Must be assigned before OnIntroFinished. If it is null, the error path runs the same end
	/// steps at once: it sets the flag, raises the event and destroys the popup.
	/// </summary>
	public ANIMAL_CardProperties _cardsToRelease = null;
	public void OnIntroFinished(){
		if( _cardsToRelease == null ){
			Debug.LogError( "Errore non so che carte tornare" );
			_isfinished = true;

			if( _finishedEvent != null ){
				_finishedEvent.Invoke();
			}

			Destroy( gameObject );
			return;
		}
		
		StartCoroutine( __getBuyedCards( _cardsToRelease ) );
	}

	/// <summary>
	/// Fills the popup text from the text table and plays the victory clip. For dungeon rewards, it
	/// increments a PlayerPrefs counter and saves it right away, before the start event.
	/// </summary>
	void Start(){
        Text = Util_Texts.getText( 30327 );
        Util_AudioManager.Play( "Vittoria", 0f );
		
		if( _isDungeon ){
			int count = PlayerPrefs.GetInt( "dungeonCartaPremioVinte" );
			count++;
			PlayerPrefs.SetInt( "dungeonCartaPremioVinte", count );
			PlayerPrefs.Save();
		}
		
		if( _startEvent != null ){
			_startEvent.Invoke();
		}
	}


	/// <summary>
	/// Written only by __statesGame, moving from waiting through the turn to done, and read only by
	/// IsDone.
	/// </summary>
	private State _state = State.kWaiting;
	private bool _isfinished = false;
	private enum State{
		kWaiting,
		kTurnCard,
		kDone
	}

	void Update(){}
}
