/*
 * Provides a single, persistent entry point for server requests. Each public method packs its
 * arguments into five positional strings and starts _execute. _execute routes the command to a
 * coroutine on the ANIMAL_ServerCommands component, or, for the black deck, on
 * ANIMAL_ServerCommandsNull; both are found with GetComponent on this GameObject. Nothing is
 * returned here: the command components report results through their own callbacks. Every call
 * starts an independent coroutine, so commands are not queued and several may run at once.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ANIMAL_ServerControl: MonoBehaviour
{
	/// <summary>
	/// Card list text passed to CreateDeck in Awake; it must be assigned on the instance that
	/// survives.
	/// </summary>
	public TextAsset _cards;
	/// <summary>
	/// Deck built once in Awake from _cards; hidden from the Inspector but reachable by other
	/// scripts.
	/// </summary>
	[HideInInspector]public ANIMAL_Deck _deckServer;
	
	/// <summary>
	/// Selects the branch in _execute; the meaning of arg0..arg4 differs for each command.
	/// </summary>
	enum Command
	{
		kLogin,
		kRegister,
		kLoadDeck,
		kLoadDeckBlack,
		kSaveDeck,
		kSaveCard,
		kMatchFilter,
		kCreateMatch,
		kGameArcadeGetInfoBattle,
		kGameArcadeGetCardsPlayer,
		kGameArcadeGetCardsOpponent,
		kGameSaveResultMatch,
		kGameGetSpecialCard,
		kGameGetBlackCard,
		kGameGetAnimalCard,
		kGameCloseMatch
	}
	
    /// <summary>
    /// Holds the first instance to run Awake; later copies are destroyed, so Instance stays the
    /// same object across scene loads.
    /// </summary>
    private static ANIMAL_ServerControl _instance = null;
    public static ANIMAL_ServerControl Instance { get { return _instance; } }
   	
    void Awake( )
    {
        if( _instance == null )
        {
            DontDestroyOnLoad( gameObject );
            _instance = this;
        }
        else if( _instance != this )
        {
            Destroy( gameObject );
            // The return skips deck creation for a copy that is being destroyed, so _deckServer is
            // built only on the kept instance.
            return;
        }
		
		_deckServer = new ANIMAL_Deck();
		_deckServer.CreateDeck( _cards.text );
	}
	
	/// <summary>
	/// The defaults let a branch ignore trailing arguments, though every public method here passes
	/// all five. Each branch waits for its nested coroutine with yield return StartCoroutine, and
	/// the final yield null ends this routine one frame later.
	/// </summary>
	IEnumerator _execute( Command command, string arg0 = "",
													 string arg1 = "",
													 string arg2 = "",
													 string arg3 = "",
													 string arg4 = "" )
	{
		switch( command )
		{
			case Command.kRegister :  // ARGS: user,pass,domanda,risposta //
			DebugConsole.Log( "ANIMAL_ServerControl: Command.kLogin" );
			// arg2 carries the question number as text. User_Register produces it with
			// int.ToString, so int.Parse turns it back: 3 -> "3" -> 3. Any non-numeric text would
			// throw here.
			yield return StartCoroutine( GetComponent<ANIMAL_ServerCommands>().__registerUser( arg0, arg1, int.Parse(arg2), arg3 ) );
			break;
			
			case Command.kLogin :
			DebugConsole.Log( "ANIMAL_ServerControl: Command.kLogin" );
			yield return StartCoroutine( GetComponent<ANIMAL_ServerCommands>().__userLogin( arg0, arg1 ) );
			break;
			//--------------------------------------------//
			
			case Command.kLoadDeck :
			DebugConsole.Log( "ANIMAL_ServerControl: Command.kLoadDeck" );
			yield return StartCoroutine( GetComponent<ANIMAL_ServerCommands>().__deckLoad( arg0 ) );
			break;
			
			case Command.kLoadDeckBlack :
			DebugConsole.Log( "ANIMAL_ServerControl: Command.kLoadDeck" );
			// This is the only branch that uses ANIMAL_ServerCommandsNull, so that component must
			// sit on this GameObject for Deck_LoadBlack to work.
			yield return StartCoroutine( GetComponent<ANIMAL_ServerCommandsNull>().__deckLoadBlack( arg0 ) );
			break;
			
			case Command.kSaveDeck :
			DebugConsole.Log( "ANIMAL_ServerControl: Command.kSaveDeck" );
			yield return StartCoroutine( GetComponent<ANIMAL_ServerCommands>().__deckSave( arg0, arg1 ) );
			break;
			
			
			//-------------------------------------//
			case Command.kMatchFilter :  
			DebugConsole.Log( "ANIMAL_ServerControl: Command.kMatchFilter" );
			// kMatchFilter is routed to __gameCreateMatch with the same four arguments as
			// kCreateMatch.
			yield return StartCoroutine( GetComponent<ANIMAL_ServerCommands>().__gameCreateMatch( arg0, arg1, arg2, arg3 ) );
			break;
			//--------------------------------------//
			
			//-------------------------------------//
			case Command.kCreateMatch :  
			DebugConsole.Log( "ANIMAL_ServerControl: Command.kCreateMatch" );
			yield return StartCoroutine( GetComponent<ANIMAL_ServerCommands>().__gameCreateMatch( arg0, arg1, arg2, arg3 ) );
			break;
			//--------------------------------------//
			
			//-------------------------------------//
			case Command.kGameArcadeGetInfoBattle :
			DebugConsole.Log( "ANIMAL_ServerControl: Command.kGameArcadeGetInfoBattle" );
			// Only the match id is passed on; arg1 to arg4 are empty for this command.
			yield return StartCoroutine( GetComponent<ANIMAL_ServerCommands>().__gameArcadeGetInfoBattle( arg0 ) );
			break;
				
			case Command.kGameArcadeGetCardsPlayer :
			DebugConsole.Log( "ANIMAL_ServerControl: Command.kGameArcadeGetCardsPlayer" );
			yield return StartCoroutine( GetComponent<ANIMAL_ServerCommands>().__gameArcadeGetPlayerCards( arg0, arg1 ) );
			break;
			
			case Command.kGameArcadeGetCardsOpponent :
			DebugConsole.Log( "ANIMAL_ServerControl: Command.kGameArcadeGetCardsOpponent" );
			yield return StartCoroutine( GetComponent<ANIMAL_ServerCommands>().__gameArcadeGetOpponentCards( arg0, arg1 ) );
			break;
				
			case Command.kGameSaveResultMatch :  
			DebugConsole.Log( "ANIMAL_ServerControl: Command.kGameSaveResultMatch" );
			// All five arguments are used: battle id, the two player ids, then local and remote
			// points, in Game_SaveResultMatch's order.
			yield return StartCoroutine( GetComponent<ANIMAL_ServerCommands>().__gameArcadeSaveResultMatch( arg0, arg1, arg2, arg3, arg4 ) );	
			break;
			//--------------------------------------//

			//----------------------------------//
			case Command.kGameGetSpecialCard :  
			DebugConsole.Log( "ANIMAL_ServerControl: Command.kGetSpecialCard" );
			yield return StartCoroutine( GetComponent<ANIMAL_ServerCommands>().__gameArcadeGetSpecialCards( arg0 ) );	
			break;
			//--------------------------------//
			
			//----------------------------------//
			case Command.kGameGetBlackCard :  
			DebugConsole.Log( "ANIMAL_ServerControl: Command.kGameGetBlackCard" );
			yield return StartCoroutine( GetComponent<ANIMAL_ServerCommands>().__gameArcadeGetBlackCards( arg0 ) );	
			break;
			//--------------------------------//
			
			//----------------------------------//
			case Command.kGameGetAnimalCard :  
			DebugConsole.Log( "ANIMAL_ServerControl: Command.kGameGetAnimalCard" );
			yield return StartCoroutine( GetComponent<ANIMAL_ServerCommands>().__gameArcadeGetAnimalCards( arg0, arg1 ) );	
			break;
			//--------------------------------//
			
			
			//-------- SAVE CARD ----------------//
			case Command.kSaveCard :
			DebugConsole.Log( "ANIMAL_ServerControl: Command.kSaveCard" );
			// Card saves go through the same __deckSave call as kSaveDeck: arg0 is the player id
			// and arg1 is the text to store.
			yield return StartCoroutine( GetComponent<ANIMAL_ServerCommands>().__deckSave( arg0, arg1 ) );
			break;
			//--------------------------------//
			
			//-------- GAMES ----------------//
			case Command.kGameCloseMatch :
			DebugConsole.Log( "ANIMAL_ServerControl: Command.kGameCloseMatch" );
			yield return StartCoroutine( GetComponent<ANIMAL_ServerCommands>().__gameArcadeCloseMatch( arg0, arg1 ) );
			break;
			//-------------------------------//
		}
		
		yield return null;
	}
	
	//---------
	// LOGIN //
	//---------
	public void User_Login( string user, string pass )
	{
		StartCoroutine( _execute( Command.kLogin, user, pass, string.Empty, string.Empty, string.Empty ) );
	}
		
	//--REGISTER--------//
	
	public void User_Register( string user, string pass, int question, string risposta)
	{
		StartCoroutine( _execute( Command.kRegister, user, pass, question.ToString(), risposta, string.Empty ) );
	}
	
	//------//
	// DIRS //
	//------//
	
	public bool IsDeckLoaded
	{
		// Reads the flag from the ANIMAL_ServerCommands component on each access; nothing is
		// cached here.
		get { return GetComponent<ANIMAL_ServerCommands>().IsDeckLoaded;}
	}
		
	//--LOAD--------//
	
	public void Deck_Load( string arg0 )
	{
		StartCoroutine( _execute( Command.kLoadDeck, arg0, string.Empty, string.Empty, string.Empty, string.Empty ) );
	}
	
	public void Deck_LoadBlack( string arg0 )
	{
		StartCoroutine( _execute( Command.kLoadDeckBlack, arg0, string.Empty, string.Empty, string.Empty, string.Empty ) );
	}
	
	//--SAVE--------//
	
	public void Deck_Save( string arg0 )
	{
		// The player id is read from ANIMAL_GameData at call time and becomes arg0; the caller's
		// text goes in arg1.
		StartCoroutine( _execute( Command.kSaveDeck, ANIMAL_GameData.Instance.Player.GetID().ToString(), arg0, string.Empty, string.Empty, string.Empty ) );
	}
	
	public void Deck_SaveCard( string arg0 )
	{
		StartCoroutine( _execute( Command.kSaveCard, ANIMAL_GameData.Instance.Player.GetID().ToString(), arg0, string.Empty, string.Empty, string.Empty ) );
	}
	
	/// <summary>
	/// Overload that saves under an explicit id instead of the current player's.
	/// </summary>
	public void Deck_SaveCard( int playerID, string arg0 )
	{
		StartCoroutine( _execute( Command.kSaveCard, playerID.ToString(), arg0, string.Empty, string.Empty, string.Empty ) );
	}
	
	
	//--------------//
	// MINI GAMES //
	//--------------//
	
	//--ARCADE--//
	
	public void Game_CreateMatch( string matchID, string localID, string remoteID, string cards )
	{
		// Argument order maps straight onto __gameCreateMatch: match id, local id, remote id, card
		// text.
		StartCoroutine( _execute( Command.kCreateMatch,
								  matchID, localID, remoteID, cards, string.Empty ) );
	}
	
	public void Game_GetCardsForBattlePlayer( string battleID, string playerID  )
	{
		StartCoroutine( _execute( Command.kGameArcadeGetCardsPlayer, battleID, playerID, string.Empty, string.Empty, string.Empty ) );
	}
	
	public void Game_GetCardsForBattleOpponent( string battleID, string playerID  )
	{
		StartCoroutine( _execute( Command.kGameArcadeGetCardsOpponent, battleID, playerID, string.Empty, string.Empty, string.Empty ) );
	}
	
	public void Game_GetInfoBattle( string matchID )
	{
		StartCoroutine( _execute( Command.kGameArcadeGetInfoBattle, matchID, string.Empty, string.Empty, string.Empty, string.Empty ) );
	}
	
	public void Game_SaveResultMatch( string battleID, string localID, string remoteID, string localPoints, string remotePoints )
	{
		StartCoroutine( _execute( Command.kGameSaveResultMatch, battleID, localID, remoteID, localPoints, remotePoints ) );
	}
	
	public void Game_GetSpecialCard( string playerID )
	{
		StartCoroutine( _execute( Command.kGameGetSpecialCard, playerID, string.Empty, string.Empty, string.Empty, string.Empty ) );	
	}
	
	public void Game_GetBlackCard( string playerID )
	{
		StartCoroutine( _execute( Command.kGameGetBlackCard, playerID, string.Empty, string.Empty, string.Empty, string.Empty ) );	
	}	
	
	public void Game_GetAnimalCard( string playerID, DungeonMissionType typeMission )
	{
		// The mission type travels as its enum member name, produced by ToString, in the second
		// argument.
		StartCoroutine( _execute( Command.kGameGetAnimalCard, playerID, typeMission.ToString(), string.Empty, string.Empty, string.Empty ) );	
	}	
	
	public void Game_CloseMatch( string matchId, string playerId )
	{
		StartCoroutine( _execute( Command.kGameCloseMatch, matchId, playerId, string.Empty, string.Empty, string.Empty ) );
	}
}
