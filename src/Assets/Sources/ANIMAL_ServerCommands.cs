/*
 * Wraps each client request to the game server in a Unity coroutine. Each one posts a WWWForm to a
 * URL from ANIMAL_Urls, waits for the reply, parses it with the matching ANIMAL_ServerProtocol
 * parser and reports the outcome through static ANIMAL_ServerCallback methods instead of return
 * values, so callers must run them with StartCoroutine on this MonoBehaviour. The match methods
 * first check the global ANIMAL_GameData OFFLINE, DUNGEONMODE and ARENAMODE flags and build cards
 * locally. In those modes data passes between calls through PlayerPrefs: __gameCreateMatch writes
 * the player's cards and __gameArcadeGetPlayerCards reads them back, so match creation must run
 * first. Login fills the shared player data and then starts the coin request, and __deckLoad
 * reports that it has finished through IsDeckLoaded.
 */
using System;
using System.Collections;
using System.Text;
using System.Xml.Serialization;
using System.Collections.Generic;
using UnityEngine;

public class ANIMAL_ServerCommands : MonoBehaviour 
{
	public enum AvatarFilter
	{
		kAll,
		kOnline,
		kOffline
	}

	/// <summary>
	/// Match states carried as signed integers: waiting is 0 and the other states count down from
	/// -1 to -4.
	/// </summary>
	public enum MathFilter
	{
		kInAttesa    = 0,
		kDaGiocare   = -1,
		kClosed      = -2,
		kWin         = -3,
		kLose        = -4
	}

	/// <summary>
	/// Read only in offline mode. The text is split into lines and lines starting with '#' are
	/// skipped; the position of each remaining line is the card index used by __gameCreateMatch and
	/// by the random picks in __gameArcadeGetOpponentCards.
	/// </summary>
	public TextAsset	_cardsOffline = null;

	/// <summary>
	/// Registers an account. Success is signalled by a parsed error object with a non-negative id,
	/// which triggers CallResisterDone. A negative id is turned into text by ReturnStringError, and
	/// a missing error object or a transport failure both end in CallRegisterError.
	/// </summary>
	public IEnumerator __registerUser( string user,string pass, int secret_question, string secret_answer )
	{
		string url = ANIMAL_Urls.kRegister;
		// Waits for the end of the current frame before building the request, so nothing is sent
		// in the frame that started the coroutine.
		yield return new WaitForEndOfFrame();

		WWWForm form = new WWWForm();
		form.AddField("username",user);
		form.AddField("password",pass);
		// The caller's zero-based index is sent shifted by one: index 0 goes out as "1", index 2
		// as "3".
		form.AddField("secret_question",(secret_question + 1).ToString());
		form.AddField("secret_answer", secret_answer);
		form.AddField("version", ANIMAL_GameVersion.Version.ToString());
		Debug.Log("*** WWW:__registerUser");
		WWW www = new WWW(url,form);
		// Time.time is read before yielding on the request and again after it, so the logged
		// difference is the round-trip time in game-time seconds; every request below uses the
		// same pattern.
		float queryTime = Time.time;
		yield return www;
		Debug.LogWarning("*** query time: " + (Time.time - queryTime).ToString() + "sec");
		// A transport error skips parsing entirely and passes the raw WWW error text to the
		// callback.
		if ( !string.IsNullOrEmpty(www.error) )
		{
			DebugConsole.LogError( www.error );
			ANIMAL_ServerCallback.CallRegisterError( www.error );
		}
		else
		{
			Debug.Log(www.text);
			ANIMAL_ServerProtocol.RESULT result = ANIMAL_ServerProtocol.Parse_CommandRegister( www.text );
			if ( result._error!=null && result._error._id>=0 )
			{
				ANIMAL_ServerCallback.CallResisterDone();
			}
			else if ( result._error != null )
			{
				ANIMAL_ServerCallback.CallRegisterError( ANIMAL_ServerProtocol.ReturnStringError(result._error._id) );
			}
			else
			{
				ANIMAL_ServerCallback.CallRegisterError( "Errore di registrazione, contattare l'amministratore!");
			}
		}
	}

	/// <summary>
	/// Fetches the coin count for a user id. Unlike the other requests, it neither waits for the
	/// end of frame nor sends the version field. The whole response body must be a bare integer;
	/// int.Parse accepts surrounding whitespace, so "120\n" gives 120. An empty or non-numeric body
	/// throws, is caught and only logged, so no callback fires, and a transport error is likewise
	/// only logged.
	/// </summary>
	public IEnumerator __userGetCoins( int id )
	{
		WWWForm form = new WWWForm();
		form.AddField("user_id",id);
		Debug.Log("*** WWW:ANIMAL_Gui get coins by user id");
		WWW www = new WWW(ANIMAL_Urls.kCoinsGet,form);
		yield return www;
		if ( !string.IsNullOrEmpty(www.error) )
			DebugConsole.LogError( www.error );
			
		else
		{
			Debug.Log(www.text);
			try
			{
				int coins = int.Parse(www.text);
				//set number
				ANIMAL_ServerCallback.CallGetCoins( coins );
			}
			catch(Exception e )
			{
				DebugConsole.LogWarning("__userGetCoins: "+e.Message);
				Debug.LogWarning(e.Message);
			}
		}
	}

	/// <summary>
	/// Logs a user in. The parsed result is checked in a fixed order: an XML error message wins
	/// even if login data is also present, then the login data, then a server error id, and last
	/// the fallback message for wrong credentials. A null result gets its own generic error.
	/// </summary>
	public IEnumerator __userLogin( string user,string pass )
	{
		string url = ANIMAL_Urls.kLogin;
		yield return new WaitForEndOfFrame();
		
		WWWForm form = new WWWForm();
		form.AddField("username",user);
		form.AddField("password",pass);
		form.AddField("version", ANIMAL_GameVersion.Version.ToString());

		Debug.Log("*** WWW:__userLogin");
		WWW www = new WWW(url,form);
		float queryTime = Time.time;
		yield return www;
		Debug.LogWarning("*** query time: " + (Time.time - queryTime).ToString() + "sec");
		if ( !string.IsNullOrEmpty(www.error) )
		{
			DebugConsole.LogError( www.error );
			ANIMAL_ServerCallback.CallLoginError( www.error );
		}
		else
		{
			Debug.Log(www.text);
			ANIMAL_ServerProtocol.RESULT result = ANIMAL_ServerProtocol.Parse_CommandLogin(www.text);
			if ( result!=null )
			{
				if ( result._xml!=null )
				{
					ANIMAL_ServerCallback.CallLoginError( result._xml._error );
				}
				else if ( result._login!=null )
				{
                    // The player properties are stored before CallLogon runs, so anything that
                    // callback triggers already sees the logged-in player.
                    ANIMAL_GameData.Instance.Player.Properties = result._login._player;
					ANIMAL_ServerCallback.CallLogon( result._login._player._avatar._id.ToString() );
					// The coin request runs as its own coroutine. Login does not wait for it, and
					// the coin total arrives later through CallGetCoins.
					StartCoroutine( __userGetCoins( result._login._player._avatar._id ) );
				}
				else if ( result._error != null )
				{
					ANIMAL_ServerCallback.CallLoginError( ANIMAL_ServerProtocol.ReturnStringError(result._error._id) );
				}
				else
				{
					ANIMAL_ServerCallback.CallLoginError("User o password errati!");
				}
			}
			else
			{
				ANIMAL_ServerCallback.CallLoginError("Error (__userLogin)! Contact server administrator!");
			}
		}
	}

	/// <summary>
	/// Cleared when __deckLoad starts and set when it ends on every path, failures included, so it
	/// tells that the load finished, not that it succeeded.
	/// </summary>
	private bool _deckLoaded = false;
	public	bool IsDeckLoaded{ get{ return this._deckLoaded; } }

	/// <summary>
	/// Downloads the player's deck. A reply is examined only when it has a deck section; after
	/// that, an XML error, a card list, or neither are told apart. Loaded cards replace the local
	/// deck through CreateDeck, and the incompatible-cards flag from the reply is copied onto the
	/// player.
	/// </summary>
	public	IEnumerator __deckLoad( string idplayer )
	{
		_deckLoaded = false;
		string url = ANIMAL_Urls.kDeck;
		yield return new WaitForEndOfFrame();

		WWWForm form = new WWWForm();
		form.AddField("user_id",idplayer);
		form.AddField("version", ANIMAL_GameVersion.Version.ToString());

		Debug.Log("*** WWW:__deckLoad");
		WWW www = new WWW(url,form);
		float queryTime = Time.time;
		yield return www;
		Debug.LogWarning("*** query time: " + (Time.time - queryTime).ToString() + "sec");
		if ( !string.IsNullOrEmpty(www.error) )
		{
			DebugConsole.LogError( www.error );
			ANIMAL_ServerCallback.CallLoginError( www.error );
		}
		else
		{
			Debug.Log(www.text);
			ANIMAL_ServerProtocol.RESULT result = ANIMAL_ServerProtocol.Parse_DeckCommand( www.text );
			// A reply without a deck section falls to the generic error even if it carries an XML
			// error message.
			if ( result!=null && result._deck!=null )
			{
				if ( result._xml!=null )
				{
					ANIMAL_ServerCallback.CallLoginError( result._xml._error );
					yield return null;
				}
				else if ( result._deck._cards!=null )
				{
					DebugConsole.LogWarning("* ANIMAL_ServerCommands: __deckLoad loaded");
					// Cards are joined one per line with a trailing newline, so ["a","b"] becomes
					// "a\nb\n" before CreateDeck receives it.
					string buffCards = string.Empty;
					foreach( string card in result._deck._cards )
						buffCards += (card+"\n");
					ANIMAL_GameData.Instance.Player.Deck.CreateDeck(buffCards);
					ANIMAL_GameData.Instance.Player.TheAreIncompatibleCard = result._thereAreIncompatibleCards;
					// The callback gets the id stored in the player data, not the idplayer
					// argument.
					ANIMAL_ServerCallback.CallLoadedDeck( ANIMAL_GameData.Instance.Player.GetID().ToString() );
					_deckLoaded = true;
					yield return null;
				}
				else
				{
					ANIMAL_ServerCallback.CallLoginError("Error read cards on DECK! Contact server administrator!");
				}
			}
			else
			{
				ANIMAL_ServerCallback.CallLoginError("Error (__deckLoad)! Contact server administrator!");
			}
		}
		// Every path through the method reaches this line, so code polling IsDeckLoaded sees it
		// become true once the coroutine ends.
		_deckLoaded = true;
		yield return null;
	}

	/// <summary>
	/// Starts __deckSave as a separate coroutine and returns after one frame. A caller that waits
	/// on this coroutine therefore neither waits for the save nor sees its result.
	/// </summary>
	public  IEnumerator __deckSaveCard( string idplayer, string argsCard ) 
	{
		StartCoroutine( __deckSave(idplayer,argsCard) );
		yield return null;
	}

	/// <summary>
	/// Sends the deck to the server. In offline mode it returns after one frame without sending
	/// anything. The args string holds one card per line and zero-length lines are dropped, so
	/// "a\n\nb\n" gives two cards and a count of 2. When no cards remain, no request is made.
	/// </summary>
	public	IEnumerator __deckSave( string idplayer, string args )
	{
		if ( ANIMAL_GameData.OFFLINE==true )
		{
			yield return null;
			yield break;
		}

		List<string> cards = new List<string>();
		char[] splitters = new char[] { '\n' };
		// Only zero-length entries are removed. A line holding just spaces survives the split and
		// is counted as a card, even though trimming leaves it empty.
		string[] cardsData = args.Split(splitters, StringSplitOptions.RemoveEmptyEntries);
		int countCardFound = 0;
		foreach(string card in cardsData)
		{
			cards.Add( card.Trim() );
			countCardFound++;
		}

		
		string id_player = idplayer;
		string count = cards.Count.ToString();
		if ( cards.Count > 0 )
		{
			string url = ANIMAL_Urls.kDeckUpdate;
			yield return new WaitForEndOfFrame();

			WWWForm form = new WWWForm();
			form.AddField("user_id",id_player);
			form.AddField("count",count);
			string cardsVariable = string.Empty;
			// The cards field is built from the split entries before trimming, joined with commas
			// and with no trailing comma: ["a","b","c"] gives "a,b,c".
			for( int i = 0; i < cardsData.Length; i++ )
			{
				if ( i+1< cardsData.Length )
					cardsVariable += (cardsData[i] + ",");
				else
					cardsVariable += cardsData[i];
			}
			form.AddField("cards",cardsVariable);
			Debug.Log ("Save card:"+cardsVariable);

			// One more frame passes between building the form and sending it.
			yield return null;

			Debug.Log("*** WWW:__deckSave");
			WWW www = new WWW(url,form);
			float queryTime = Time.time;
			yield return www;
			Debug.LogWarning("*** query time: " + (Time.time - queryTime).ToString() + "sec");
			if ( !string.IsNullOrEmpty(www.error) )
			{
				DebugConsole.LogError( www.error );
				ANIMAL_ServerCallback.CallSavedDeckError( www.error );
				// Only a transport failure hands the unsplit args to ANIMAL_SafeSaveCards; errors
				// reported by the server below do not.
				ANIMAL_SafeSaveCards.Save(idplayer, args);
			}
			else
			{
				Debug.Log(www.text);
				ANIMAL_ServerProtocol.RESULT result = ANIMAL_ServerProtocol.Parse_UpdateCommand( www.text );
				// Checked in order: a missing update section gives a generic error, then an XML
				// error message is reported, then an error id is read, where a negative id is a
				// failure and any other id counts as saved. Only a reply with none of these is
				// checked against the number of cards sent.
				if ( result._update==null )
				{
					ANIMAL_ServerCallback.CallSavedDeckError( "Error (__deckSave)! Contact server administrator!" );
				}
				else if ( result._xml!=null )
				{
					ANIMAL_ServerCallback.CallSavedDeckError( result._xml._error );
					yield return null;
				}
				else if ( result._error!=null )
				{
					if ( result._error._id <0 )
					{
						ANIMAL_ServerCallback.CallSavedDeckError( "Error (__deckSave)! Contact server administrator!" );
					}
					else
					{
						ANIMAL_ServerCallback.CallSavedDeck();
						yield return null;
					}
				}
				else
				{
					if ( result._update._count!=countCardFound )
					{
						ANIMAL_ServerCallback.CallSavedDeckError("Error, I have update " + result._update._count.ToString() + "("+countCardFound.ToString()+")");
					}
					else
					{
						ANIMAL_ServerCallback.CallSavedDeck();
					}
					yield return null;
				}
			}
		}
		yield return null;
	}

	/// <summary>
	/// Prepares a match. Offline, dungeon and arena modes never contact the server: they store the
	/// chosen cards in PlayerPrefs for __gameArcadeGetPlayerCards and start the game at once, with
	/// id "-1" offline or "-2" in dungeon and arena. Online, the ids and cards travel in one
	/// semicolon-separated params field, and the reply decides between starting the game and
	/// reporting that an invite was sent.
	/// </summary>
	public IEnumerator __gameCreateMatch( string matchID,string localID, string remoteID, string cards )
	{
		if ( ANIMAL_GameData.OFFLINE==true )
		{
			List<string> cardsBuffer = new List<string>();
			char[] splitters = new char[] { '\n' };
			string[] row = this._cardsOffline.text.Split(splitters, StringSplitOptions.RemoveEmptyEntries);
			foreach( string data in row )
			{
				// A split with RemoveEmptyEntries never yields an empty string, so data[0] is
				// always valid here.
				if ( data[0]=='#' ) continue;
				if ( data.Length==0 ) continue;
				cardsBuffer.Add(data);
			}

			string cars = string.Empty;
			splitters = new char[] { '@' };
			// In offline mode, cards is a list of indices separated by '@'. "0@3" picks the first
			// and fourth non-comment lines of _cardsOffline and stores them one per line, each
			// followed by a newline. A non-numeric entry or an index past the end throws.
			string[] row2 = cards.Split(splitters, StringSplitOptions.RemoveEmptyEntries);
			foreach(string idData in row2 )
			{
				int idCard = int.Parse(idData);
				cars += (cardsBuffer[idCard]+"\n");
			}
			PlayerPrefs.SetString("_offline_cards", cars);
			PlayerPrefs.Save();

			ANIMAL_ServerCallback.CallCreateMatchStartGame("-1");
			yield break;
		}
		if ( ANIMAL_GameData.DUNGEONMODE==true)
		{
			// The raw '@'-separated id list is stored unchanged; __gameArcadeGetPlayerCards
			// resolves the ids against the player's deck later.
			PlayerPrefs.SetString("_dungeon_player_cards", cards);
			PlayerPrefs.Save();

			ANIMAL_ServerCallback.CallCreateMatchStartGame("-2");
			yield break;
		}
		// Same as the dungeon branch, including the PlayerPrefs key and the "-2" id.
		if ( ANIMAL_GameData.ARENAMODE==true)
		{
			PlayerPrefs.SetString("_dungeon_player_cards", cards);
			PlayerPrefs.Save();

			ANIMAL_ServerCallback.CallCreateMatchStartGame("-2");
			yield break;
		}

		string parameters = string.Empty;
		string url = ANIMAL_Urls.kMatch;
		yield return new WaitForEndOfFrame();

		// An existing match sends only its id and the cards, e.g. "42;" followed by the cards. A
		// new match, marked by "-1", also sends both player ids: "-1;7;9;" followed by the cards.
		if ( matchID != "-1" )
		{
			parameters += (matchID + ";");
			parameters += cards;
		}
		else
		{
			parameters += (matchID + ";");
			parameters += (localID + ";");
			parameters += (remoteID + ";");
			parameters += cards;
		}

		WWWForm form = new WWWForm();
		form.AddField("params",parameters);

		Debug.Log("*** WWW:__gameCreateMatch");
		WWW www = new WWW(url,form);
		float queryTime = Time.time;
		yield return www;
		Debug.LogWarning("*** query time: " + (Time.time - queryTime).ToString() + "sec");
		if ( !string.IsNullOrEmpty(www.error) )
		{
			DebugConsole.LogError( www.error );
			ANIMAL_ServerCallback.CallCreateMatchError( www.error );
		}
		else
		{
			Debug.Log(www.text);
			ANIMAL_ServerProtocol.RESULT result = ANIMAL_ServerProtocol.Parse_CommandCreateMatch( www.text );
			// Without match data, only the create-match and match-already-exists error ids are
			// shown with their own text. Every other id, and a missing error, give the generic
			// creation failure.
			if ( result._createMatch==null )
			{
				if ( result._error==null )
				{
					ANIMAL_ServerCallback.CallCreateMatchError("Errore creazione del match!");
				} else
				{
					ANIMAL_ServerProtocol.ERRORTYPE errorType = (ANIMAL_ServerProtocol.ERRORTYPE) result._error._id;
					if ( errorType==ANIMAL_ServerProtocol.ERRORTYPE.kERROR_CREATE_MATCH ||errorType== ANIMAL_ServerProtocol.ERRORTYPE.kERROR_MATCH_JUST_EXIST)
						ANIMAL_ServerCallback.CallCreateMatchError( ANIMAL_ServerProtocol.ReturnStringError(result._error._id) );
					else
						ANIMAL_ServerCallback.CallCreateMatchError("Errore creazione del match!");
					yield return null;
				}
			}
			else if ( result._error._id < 0 )
			{
				ANIMAL_ServerCallback.CallCreateMatchError( ANIMAL_ServerProtocol.ReturnStringError(result._error._id) );
			}
			else if ( ANIMAL_GameData.Instance.MatchId!=-1 )
			{
				ANIMAL_ServerCallback.CallCreateMatchStartGame( result._createMatch._id.ToString() );
			}
			else
			{
				ANIMAL_ServerCallback.CallCreateMatchInviteSent( result._createMatch._id.ToString() );
			}
		}
	}

	/// <summary>
	/// Gets the names and ids of both sides of a battle. Offline uses two fixed names with ids -1
	/// and -2. Dungeon and arena pair the local player with an enemy whose id is -2 and whose name
	/// defaults to "Nemico". In dungeon mode the name is the last space-separated word of the
	/// current mission name, so "Dark Cave Master" gives "Master"; in arena mode it is the first
	/// string read from the arena mission file, if that file opens.
	/// </summary>
	public	IEnumerator __gameArcadeGetInfoBattle( string matchID)
	{
		if ( ANIMAL_GameData.OFFLINE==true 
			||  ANIMAL_GameData.DUNGEONMODE==true
			||  ANIMAL_GameData.ARENAMODE==true)
		{
			if ( ANIMAL_GameData.DUNGEONMODE==true || ANIMAL_GameData.ARENAMODE==true)
			{
				// read name master
				string masterName = "Nemico";
				if ( ANIMAL_GameData.DUNGEONMODE==true)
				{
					char[] splitters = new char[] { ' ' };
					string[] rows = ANIMAL_DungeonMenu.CurrentMission._name.Split(splitters, StringSplitOptions.RemoveEmptyEntries);
					masterName = rows[rows.Length-1];
				}
				else
				{
					int id = 0;
					if ( ANIMAL_GameData.Instance!=null )
						 id = ANIMAL_GameData.Instance.Player.GetID();
					string fileTitle = "_dungeonarena_mission.bin";
					Util_File dungeonfile = Util_File.OpenRead(fileTitle,true,false);
					if ( dungeonfile!=null )
					{
						masterName = dungeonfile.ReadString();
						dungeonfile.Close(false,false);
					}
				}
				ANIMAL_ServerCallback.CallGetInfoBattle( ANIMAL_GameData.Instance.Player.GetID(), ANIMAL_GameData.Instance.Player.GetName(), -2, masterName);
			}
			else
			{
				ANIMAL_ServerCallback.CallGetInfoBattle( -1, "Giocatore 1", -2, "Giocatore 2");
			}

			// Waits two frames before finishing, after the callback has already fired.
			yield return null;
			yield return null;
			yield break;
		}
		string url = ANIMAL_Urls.kGetMatchInfo;
		yield return new WaitForEndOfFrame();
		
		WWWForm form = new WWWForm();
		form.AddField("match_id",matchID.ToString());
		
		Debug.Log("*** WWW:__gameArcadeGetInfoBattle");
		WWW www = new WWW(url,form);
		float queryTime = Time.time;
		yield return www;
		Debug.LogWarning("*** query time: " + (Time.time - queryTime).ToString() + "sec");
		if ( !string.IsNullOrEmpty(www.error) )
		{
			DebugConsole.LogError( www.error );
			ANIMAL_ServerCallback.CallGetInfoBattleError( www.error );
		}
		else
		{
			Debug.Log(www.text);
			ANIMAL_ServerProtocol.RESULT result = ANIMAL_ServerProtocol.Parse_CommandGameGetInfoMatch( www.text );
			if ( result._infoMatch!=null )
			{
				ANIMAL_ServerCallback.CallGetInfoBattle( result._infoMatch._user_id1, result._infoMatch._user_name1, result._infoMatch._user_id2, result._infoMatch._user_name2);
			}
			else if ( result._error._id <0 )
			{
				ANIMAL_ServerCallback.CallGetInfoBattleError(ANIMAL_ServerProtocol.ReturnStringError(result._error._id));
			}
			else
			{
				ANIMAL_ServerCallback.CallGetInfoBattleError("Errore informazioni battaglia!");
			}
		}
		yield return null;
	}

	/// <summary>
	/// Returns the local player's battle cards as newline-separated text. Offline, it returns what
	/// __gameCreateMatch stored; PlayerPrefs.GetString yields an empty string if nothing was
	/// stored. Dungeon and arena turn the stored '@'-separated ids into deck cards, one per line.
	/// Online, the server's card text is passed on unchanged.
	/// </summary>
	public	IEnumerator __gameArcadeGetPlayerCards( string matchID, string playerID )
	{
		if ( ANIMAL_GameData.OFFLINE==true )
		{
			string cards = PlayerPrefs.GetString("_offline_cards");
			ANIMAL_ServerCallback.CallGameBattleDownloadedLocalCards(cards);
			yield return null;
			yield break;
		}
		
		if ( ANIMAL_GameData.DUNGEONMODE==true || ANIMAL_GameData.ARENAMODE==true)
		{
			string cards = PlayerPrefs.GetString("_dungeon_player_cards");
			char[] splitters = new char[] { '@' };
			string[] cardsID = cards.Split(splitters, StringSplitOptions.RemoveEmptyEntries);
			cards = string.Empty;
			foreach(string id in cardsID)
			{
				// Each id is looked up in the player's deck, and string concatenation appends the
				// card's ToString output followed by a newline.
				ANIMAL_CardProperties card = ANIMAL_GameData.Instance.Player.Deck.GetCardByID(int.Parse(id));
				cards += (card + "\n");
			}
			ANIMAL_ServerCallback.CallGameBattleDownloadedLocalCards(cards);
			yield return null;
			yield break;
		}

		string url = ANIMAL_Urls.kGetMatchCards;
		yield return new WaitForEndOfFrame();
		
		WWWForm form = new WWWForm();
		form.AddField("match_id",matchID.ToString());
		form.AddField("user_id",playerID.ToString());
		
		Debug.Log("*** WWW:__gameArcadeGetPlayerCards");
		WWW www = new WWW(url,form);
		float queryTime = Time.time;
		yield return www;
		Debug.LogWarning("*** query time: " + (Time.time - queryTime).ToString() + "sec");
		if ( !string.IsNullOrEmpty(www.error) )
		{
			DebugConsole.LogError( www.error );
			ANIMAL_ServerCallback.CallGameBattleDownloadedLocalCardsError( www.error );
		}
		else
		{
			Debug.Log(www.text);
			ANIMAL_ServerProtocol.RESULT result = ANIMAL_ServerProtocol.Parse_CommandGameGetCards( www.text );
			// Checked in order: missing card data maps the error id to text, then an XML error
			// message is reported, then a negative error id. Only after all three are the cards
			// passed on.
			if ( result._gameCards==null)
			{
				ANIMAL_ServerCallback.CallGameBattleDownloadedLocalCardsError(ANIMAL_ServerProtocol.ReturnStringError(result._error._id));			
			}
			else if ( result._xml!=null )
			{
				ANIMAL_ServerCallback.CallGameBattleDownloadedLocalCardsError( result._xml._error );
			}
			else if ( result._error._id < 0 )
			{
				ANIMAL_ServerCallback.CallGameBattleDownloadedLocalCardsError( ANIMAL_ServerProtocol.ReturnStringError(result._error._id));
			}
			else
			{
				ANIMAL_ServerCallback.CallGameBattleDownloadedLocalCards(result._gameCards._args);
			}
			yield return null;
		}
		yield return null;
	}

	/// <summary>
	/// Builds or downloads five opponent cards and hands them to
	/// CallGameBattleDownloadedRemoteCards. Offline, the cards come from _cardsOffline; arena and
	/// dungeon use an enemy avatar or a card pack; online, the server supplies them.
	/// </summary>
	public	IEnumerator __gameArcadeGetOpponentCards( string matchID, string playerID  )
	{
		if ( ANIMAL_GameData.OFFLINE==true )
		{
			List<string> cards = new List<string>();
			char[] splitters = new char[] { '\n' };
			string[] row = this._cardsOffline.text.Split(splitters, StringSplitOptions.RemoveEmptyEntries);
			foreach( string data in row )
			{
				if ( data[0]=='#' ) continue;
				if ( data.Length==0 ) continue;
				cards.Add(data);
			}

			string args = string.Empty;
			// The five indices are drawn independently, so one card can be picked more than once.
			// Each draw spans 0 to Count*1000-1 and is divided by 1000 with integer division,
			// which maps the ends to 0 and Count-1: with 40 cards, a draw of 25999 becomes index
			// 25.
			int[] index = new int[5] { RandomFromDistribution.RandomRangeNormalDistribution(0,cards.Count*1000-1,RandomFromDistribution.ConfidenceLevel_e._60)/1000, RandomFromDistribution.RandomRangeNormalDistribution(0,cards.Count*1000-1,RandomFromDistribution.ConfidenceLevel_e._60)/1000, RandomFromDistribution.RandomRangeNormalDistribution(0,cards.Count*1000-1,RandomFromDistribution.ConfidenceLevel_e._60)/1000, RandomFromDistribution.RandomRangeNormalDistribution(0,cards.Count*1000-1,RandomFromDistribution.ConfidenceLevel_e._60)/1000, RandomFromDistribution.RandomRangeNormalDistribution(0,cards.Count*1000-1,RandomFromDistribution.ConfidenceLevel_e._60)/1000 };
			for( int i = 0; i < 5; i++ )
				args +=  (cards[index[i]]+"\n");
			ANIMAL_ServerCallback.CallGameBattleDownloadedRemoteCards(args);
			yield return null;
			yield return null;
			yield break;
		}
		// Arena mode uses the current arena enemy's own cards when one is set. Otherwise it takes
		// five cards of the mission's master type from the card pack named by the cardpack_master
		// parameter, falling back to "pack0" when that name is empty.
		if ( ANIMAL_GameData.ARENAMODE )
		{
			// costruisce un mazzo predefinito
			string args = string.Empty;
			ANIMAL_DungeonMap dungeonMap = ANIMAL_DungeonMap.GetInstance();
			if ( ANIMAL_GameData.DungeonArenaCurrentEnemy!=null)
			{
				ANIMAL_DungeonMapNode.Avatar avatar = ANIMAL_GameData.DungeonArenaCurrentEnemy;
				// Unlike the offline branch, the bounds here are the array indices themselves,
				// with no scaling by 1000.
				int[] index = new int[5] { 
					RandomFromDistribution.RandomRangeNormalDistribution(0,avatar._cards.Length-1,RandomFromDistribution.ConfidenceLevel_e._60), 
					RandomFromDistribution.RandomRangeNormalDistribution(0,avatar._cards.Length-1,RandomFromDistribution.ConfidenceLevel_e._60),
					RandomFromDistribution.RandomRangeNormalDistribution(0,avatar._cards.Length-1,RandomFromDistribution.ConfidenceLevel_e._60),
					RandomFromDistribution.RandomRangeNormalDistribution(0,avatar._cards.Length-1,RandomFromDistribution.ConfidenceLevel_e._60),
					RandomFromDistribution.RandomRangeNormalDistribution(0,avatar._cards.Length-1,RandomFromDistribution.ConfidenceLevel_e._60) 
				};
				for( int i = 0; i < 5; i++ )
					args +=  (avatar._cards[index[i]]+"\n");
			}
			else
			{
				string cardPackName = ANIMAL_DungeonGameData.GetInstance().GetParameters().Values["cardpack_master"]._string;
				if ( string.IsNullOrEmpty(cardPackName) ) cardPackName = "pack0";
				ANIMAL_DungeonGameData.CardPack cardsPack = ANIMAL_DungeonGameData.GetInstance().GetCardPackByName(cardPackName);
				
				ANIMAL_DungeonMenu.Mission mission = ANIMAL_DungeonMenu.CurrentMission;
				
				string card1 = cardsPack.GetRandomCardByType((ANIMAL_DungeonGameData.CardPack.Type)mission._masterType);
				string card2 = cardsPack.GetRandomCardByType((ANIMAL_DungeonGameData.CardPack.Type)mission._masterType);
				string card3 = cardsPack.GetRandomCardByType((ANIMAL_DungeonGameData.CardPack.Type)mission._masterType);
				string card4 = cardsPack.GetRandomCardByType((ANIMAL_DungeonGameData.CardPack.Type)mission._masterType);
				string card5 = cardsPack.GetRandomCardByType((ANIMAL_DungeonGameData.CardPack.Type)mission._masterType);
				
				// This branch joins the five cards with no trailing newline, while the avatar
				// branch ends every card with one.
				args = card1 + "\n" + card2 + "\n" + card3 + "\n" + card4 + "\n" + card5;
			}
			ANIMAL_ServerCallback.CallGameBattleDownloadedRemoteCards(args);
			yield break;
		}
		
		// Dungeon mode takes an ordinary enemy's cards from the avatar in the current room that
		// matches DungeonCurrentEnemy.Data. Master and Cerbero missions, or a missing dungeon map,
		// use the card-pack path instead.
		if ( ANIMAL_GameData.DUNGEONMODE==true )
		{
			// costruisce un mazzo predefinito
			string args = string.Empty;
			ANIMAL_DungeonMap dungeonMap = ANIMAL_DungeonMap.GetInstance();
			if ( dungeonMap!=null && ANIMAL_DungeonMenu.CurrentMission._type!=DungeonMissionType.kMaster&& ANIMAL_DungeonMenu.CurrentMission._type!=DungeonMissionType.kCerbero)
			{
				ANIMAL_DungeonMapNode.Avatar avatar = dungeonMap.GetCurrentRoom().GetAvatarByData( ANIMAL_GameData.DungeonCurrentEnemy.Data );
				int[] index = new int[5] { 
					RandomFromDistribution.RandomRangeNormalDistribution(0,avatar._cards.Length-1,RandomFromDistribution.ConfidenceLevel_e._60), 
					RandomFromDistribution.RandomRangeNormalDistribution(0,avatar._cards.Length-1,RandomFromDistribution.ConfidenceLevel_e._60),
					RandomFromDistribution.RandomRangeNormalDistribution(0,avatar._cards.Length-1,RandomFromDistribution.ConfidenceLevel_e._60),
					RandomFromDistribution.RandomRangeNormalDistribution(0,avatar._cards.Length-1,RandomFromDistribution.ConfidenceLevel_e._60),
					RandomFromDistribution.RandomRangeNormalDistribution(0,avatar._cards.Length-1,RandomFromDistribution.ConfidenceLevel_e._60) 
				};
				for( int i = 0; i < 5; i++ )
					args +=  (avatar._cards[index[i]]+"\n");
			}
			else
			{
				string cardPackName = ANIMAL_DungeonGameData.GetInstance().GetParameters().Values["cardpack_master"]._string;
				if ( string.IsNullOrEmpty(cardPackName) ) cardPackName = "pack0";
				ANIMAL_DungeonGameData.CardPack cardsPack = ANIMAL_DungeonGameData.GetInstance().GetCardPackByName(cardPackName);

				ANIMAL_DungeonMenu.Mission mission = ANIMAL_DungeonMenu.CurrentMission;

				string card1 = cardsPack.GetRandomCardByType((ANIMAL_DungeonGameData.CardPack.Type)mission._masterType);
				string card2 = cardsPack.GetRandomCardByType((ANIMAL_DungeonGameData.CardPack.Type)mission._masterType);
				string card3 = cardsPack.GetRandomCardByType((ANIMAL_DungeonGameData.CardPack.Type)mission._masterType);
				string card4 = cardsPack.GetRandomCardByType((ANIMAL_DungeonGameData.CardPack.Type)mission._masterType);
				string card5 = cardsPack.GetRandomCardByType((ANIMAL_DungeonGameData.CardPack.Type)mission._masterType);
				
				args = card1 + "\n" + card2 + "\n" + card3 + "\n" + card4 + "\n" + card5;
			}
			ANIMAL_ServerCallback.CallGameBattleDownloadedRemoteCards(args);
			yield break;
		}

		// Uses the same endpoint and fields as __gameArcadeGetPlayerCards; only the callbacks
		// differ.
		string url = ANIMAL_Urls.kGetMatchCards;
		yield return new WaitForEndOfFrame();
		
		WWWForm form = new WWWForm();
		form.AddField("match_id",matchID.ToString());
		form.AddField("user_id",playerID.ToString());
		
		Debug.Log("*** WWW:__gameArcadeGetOpponentCards");
		WWW www = new WWW(url,form);
		float queryTime = Time.time;
		yield return www;
		Debug.LogWarning("*** query time: " + (Time.time - queryTime).ToString() + "sec");
		if ( !string.IsNullOrEmpty(www.error) )
		{
			DebugConsole.LogError( www.error );
			ANIMAL_ServerCallback.CallGameBattleDownloadedRemoteCardsError( www.error );
		}
		else
		{
			Debug.Log(www.text);
			ANIMAL_ServerProtocol.RESULT result = ANIMAL_ServerProtocol.Parse_CommandGameGetCards( www.text );
			if ( result._gameCards==null)
			{
				ANIMAL_ServerCallback.CallGameBattleDownloadedRemoteCardsError(ANIMAL_ServerProtocol.ReturnStringError(result._error._id));			
			}
			else if ( result._xml!=null )
			{
				ANIMAL_ServerCallback.CallGameBattleDownloadedRemoteCardsError( result._xml._error );
			}
			else if ( result._error._id < 0 )
			{
				ANIMAL_ServerCallback.CallGameBattleDownloadedRemoteCardsError( ANIMAL_ServerProtocol.ReturnStringError(result._error._id));
			}
			else
			{
				ANIMAL_ServerCallback.CallGameBattleDownloadedRemoteCards(result._gameCards._args);
			}
			yield break;
		}

		yield return null;
	}
	
	/// <summary>
	/// Reports a finished match. Both player ids and their points go to the server; points1 pairs
	/// with user_id1 and points2 with user_id2. A missing result section maps the error id to text,
	/// a negative id is a failure, and anything else ends in CallSaveResultMatch.
	/// </summary>
	public	IEnumerator __gameArcadeSaveResultMatch( string matchID, string localID, string remoteID, string localPoints, string remotePoints )
	{
		string url = ANIMAL_Urls.kMatchResult;
		yield return new WaitForEndOfFrame();
		
		WWWForm form = new WWWForm();
		form.AddField("match_id",matchID.ToString());
		form.AddField("user_id1",localID.ToString());
		form.AddField("user_id2",remoteID.ToString());
		form.AddField("points1",localPoints.ToString());
		form.AddField("points2",remotePoints.ToString());
		
		Debug.Log("*** WWW:__gameArcadeSaveResultMatch");
		WWW www = new WWW(url,form);
		float queryTime = Time.time;
		yield return www;
		Debug.LogWarning("*** query time: " + (Time.time - queryTime).ToString() + "sec");
		if ( !string.IsNullOrEmpty(www.error) )
		{
			DebugConsole.LogError( www.error );
			ANIMAL_ServerCallback.CallSaveResultMatchError( www.error );
		}
		else
		{
			Debug.Log(www.text);
			ANIMAL_ServerProtocol.RESULT result = ANIMAL_ServerProtocol.Parse_CommandGameSaveResult( www.text );
			if ( result._gameResult==null)
			{
				ANIMAL_ServerCallback.CallSaveResultMatchError(ANIMAL_ServerProtocol.ReturnStringError(result._error._id));			
			}
			else if ( result._error._id < 0 )
			{
				ANIMAL_ServerCallback.CallSaveResultMatchError( ANIMAL_ServerProtocol.ReturnStringError(result._error._id)) ;
			}
			else
			{
				ANIMAL_ServerCallback.CallSaveResultMatch();
			}
			yield return null;
		}
		
		yield return null;
	}

	/// <summary>
	/// Requests a special card for the player and sends the game version as the login and deck
	/// requests do. The reply follows the same checks as the result save, and the card text goes to
	/// CallGameGetSpecialCard.
	/// </summary>
	public	IEnumerator __gameArcadeGetSpecialCards( string playerID )
	{
		string url = ANIMAL_Urls.kDeckSpecial;
		yield return new WaitForEndOfFrame();
		
		WWWForm form = new WWWForm();
		form.AddField("user_id",playerID);
		form.AddField("version", ANIMAL_GameVersion.Version.ToString());
		
		Debug.Log("*** WWW:__gameArcadeGetSpecialCards");
		WWW www = new WWW(url,form);
		float queryTime = Time.time;
		yield return www;
		Debug.LogWarning("*** query time: " + (Time.time - queryTime).ToString() + "sec");
		if ( !string.IsNullOrEmpty(www.error) )
		{
			DebugConsole.LogError( www.error );
			ANIMAL_ServerCallback.CallGameGetSpecialCardError( www.error );
		}
		else
		{
			Debug.Log(www.text);
			ANIMAL_ServerProtocol.RESULT result = ANIMAL_ServerProtocol.Parse_CommandGameSpecialCard( www.text );
			if ( result._specialCard==null)
			{
				ANIMAL_ServerCallback.CallGameGetSpecialCardError(ANIMAL_ServerProtocol.ReturnStringError(result._error._id));			
			}
			else if ( result._error._id < 0 )
			{
				ANIMAL_ServerCallback.CallGameGetSpecialCardError( ANIMAL_ServerProtocol.ReturnStringError(result._error._id) );
			}
			else
			{
				ANIMAL_ServerCallback.CallGameGetSpecialCard(result._specialCard._card);
			}
			yield return null;
		}
		
		yield return null;
	}

	/// <summary>
	/// Same flow as the special-card request, but against the black-card endpoint with its own
	/// parser and callbacks.
	/// </summary>
	public	IEnumerator __gameArcadeGetBlackCards( string playerID )
	{
		string url = ANIMAL_Urls.kDeckBlack;
		yield return new WaitForEndOfFrame();
		
		WWWForm form = new WWWForm();
		form.AddField("user_id",playerID);
		form.AddField("version", ANIMAL_GameVersion.Version.ToString());
		
		Debug.Log("*** WWW:__gameArcadeGetBlackCards");
		WWW www = new WWW(url,form);
		float queryTime = Time.time;
		yield return www;
		Debug.LogWarning("*** query time: " + (Time.time - queryTime).ToString() + "sec");
		if ( !string.IsNullOrEmpty(www.error) )
		{
			DebugConsole.LogError( www.error );
			ANIMAL_ServerCallback.CallGameGetBlackCardError( www.error );
		}
		else
		{
			Debug.Log(www.text);
			ANIMAL_ServerProtocol.RESULT result = ANIMAL_ServerProtocol.Parse_CommandGameBlackCard( www.text );
			if ( result._blackCard==null)
			{
				ANIMAL_ServerCallback.CallGameGetBlackCardError(ANIMAL_ServerProtocol.ReturnStringError(result._error._id));			
			}
			else if ( result._error._id < 0 )
			{
				ANIMAL_ServerCallback.CallGameGetBlackCardError( ANIMAL_ServerProtocol.ReturnStringError(result._error._id)) ;
			}
			else
			{
				ANIMAL_ServerCallback.CallGameGetBlackCard(result._blackCard._card);
			}
			yield return null;
		}
		
		yield return null;
	}

	/// <summary>
	/// Requests an animal-card reward, using typeMission to pick the reward level sent to the
	/// server. "kHard" or "kHardFilterCard" send 3; everything else, including "kNormal",
	/// "kNormalFilterCard" and any unknown value, sends 2.
	/// </summary>
	public	IEnumerator __gameArcadeGetAnimalCards( string playerID, string typeMission )
	{
		string url = ANIMAL_Urls.kDeckAnimal;
		yield return new WaitForEndOfFrame();
		
		WWWForm form = new WWWForm();
		form.AddField("user_id",playerID);
		form.AddField("version", ANIMAL_GameVersion.Version.ToString());

		//aggiungo il parametro del tipo di premio da estrarre in base alla difficolta:
		if(typeMission == "kHardFilterCard" || typeMission == "kHard")
			form.AddField("level_reward", 3);//premio matto
		else if(typeMission == "kNormalFilterCard" || typeMission == "kNormal")
			form.AddField("level_reward", 2);//premio difficile
		else
			form.AddField("level_reward", 2);//assegnamo un buon premio per qualsiasi tipo di quest
		
		Debug.Log("*** WWW:__gameArcadeGetAnimalCards");
		WWW www = new WWW(url,form);
		float queryTime = Time.time;
		yield return www;
		Debug.LogWarning("*** query time: " + (Time.time - queryTime).ToString() + "sec");
		if ( !string.IsNullOrEmpty(www.error) )
		{
			DebugConsole.LogError( www.error );
			ANIMAL_ServerCallback.CallGameGetAnimalCardError( www.error );
		}
		else
		{
			Debug.Log(www.text);
			ANIMAL_ServerProtocol.RESULT result = ANIMAL_ServerProtocol.Parse_CommandGameAnimalCard( www.text );
			if ( result._animalCard==null)
			{
				ANIMAL_ServerCallback.CallGameGetAnimalCardError(ANIMAL_ServerProtocol.ReturnStringError(result._error._id));			
			}
			else if ( result._error._id < 0 )
			{
				ANIMAL_ServerCallback.CallGameGetAnimalCardError( ANIMAL_ServerProtocol.ReturnStringError(result._error._id)) ;
			}
			else
			{
				ANIMAL_ServerCallback.CallGameGetAnimalCard(result._animalCard._card);
			}
			yield return null;
		}
		
		yield return null;
	}

	/// <summary>
	/// Closes a match for one player. The reply is checked like the result save, and success ends
	/// in CallCloseMatch.
	/// </summary>
	public IEnumerator __gameArcadeCloseMatch( string matchID, string playerID )
	{
		string url = ANIMAL_Urls.kMatchClose;
		yield return new WaitForEndOfFrame();
		
		WWWForm form = new WWWForm();
		form.AddField("match_id",matchID);
		form.AddField("user_id",playerID);

		Debug.Log("*** WWW:__gameArcadeCloseMatch");
		WWW www = new WWW(url,form);
		float queryTime = Time.time;
		yield return www;
		Debug.LogWarning("*** query time: " + (Time.time - queryTime).ToString() + "sec");
		if ( !string.IsNullOrEmpty(www.error) )
		{
			DebugConsole.LogError( www.error );
			ANIMAL_ServerCallback.CallCloseMatchError( www.error );
		}
		else
		{
			Debug.Log(www.text);
			ANIMAL_ServerProtocol.RESULT result = ANIMAL_ServerProtocol.Parse_CommandGameCloseMatch( www.text );
			if ( result._closeMatch==null)
			{
				ANIMAL_ServerCallback.CallCloseMatchError(ANIMAL_ServerProtocol.ReturnStringError(result._error._id));			
			}
			else if ( result._error._id < 0 )
			{
				ANIMAL_ServerCallback.CallCloseMatchError( ANIMAL_ServerProtocol.ReturnStringError(result._error._id)) ;
			}
			else
			{
				ANIMAL_ServerCallback.CallCloseMatch();
			}
			yield return null;
		}
		
		yield return null;
	}
}
