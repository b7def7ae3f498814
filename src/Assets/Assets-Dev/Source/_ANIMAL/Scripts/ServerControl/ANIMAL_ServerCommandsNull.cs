/*
 * Answers login, deck and arcade card requests on the device itself, with no network call. Each
 * coroutine builds its result from the two assigned text assets, the player's deck in
 * ANIMAL_GameData, or a deck file under Application.persistentDataPath. It then reports the result
 * through the matching static ANIMAL_ServerCallback method and yields once. Card and special
 * assets are read as newline-separated lines, and lines starting with '#' are skipped. Arcade
 * draws pick lines at random with replacement, so one hand can repeat a card.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ANIMAL_ServerCommandsNull: MonoBehaviour
{
	//----------// 
	// EXECUTES //
	//----------// 
	
	public IEnumerator __userLogin( string user, string pass )
	{
		// USER NULL
		
		DebugConsole.Log( "* ANIMAL_ServerCommandsNull: Caricare dati verso il server" );
		
		// Credentials are not checked; every login reports the fixed id "-1" to the callback.
		ANIMAL_ServerCallback.CallLogon( "-1" );
		
		yield return null;
	}
	
	/// <summary>
	/// Source text for new decks and arcade hands, one card per line. It must be assigned before
	/// any deck creation or card draw, since .text is read directly.
	/// </summary>
	public TextAsset _cards;
	public TextAsset _specials;

	
	//-------//
	// DECKS //
	//-------//
	
	private void CreateNewDeck( string idplayer )
	{
		DebugConsole.LogWarning( "* ANIMAL_ServerCommandsNull: Creazione NUOVO DECK per l'utente" + idplayer );
		// No file is written in this method; the callback only tells listeners that a fresh
		// in-memory deck was built.
		ANIMAL_GameData.Instance.Player.Deck.CreateDeck( _cards.text );
		ANIMAL_ServerCallback.CallCreatedNewDeck( idplayer );
	}
	
	public IEnumerator __deckLoad( string idplayer )
	{
		DebugConsole.Log( "* ANIMAL_ServerCommandsNull: Carica deck per l'utente: " + idplayer.ToString() );

		// Per-player file: for example, idplayer "7" gives <persistentDataPath>/deck_7.bin, the
		// same path that __deckSave and __deckSaveCard write.
		string file = Application.persistentDataPath + "/deck_" + idplayer.ToString() + ".bin";

		// Exactly one callback fires per call: CallLoadedDeck for a file that holds cards,
		// otherwise CallCreatedNewDeck (through CreateNewDeck) when the file is missing or loads
		// with no cards.
		if( Util_File.Exists( file, true )	)
		{
			// LOAD
			ANIMAL_GameData.Instance.Player.Deck.LoadFromFile( file );
			
			
			// FIX: Se le carte non sono state generate correttamente.... lo faccio ora
			if( ANIMAL_GameData.Instance.Player.Deck.Cards().Count <= 0 )
			{
				CreateNewDeck( idplayer );
			}
			else
			{
				ANIMAL_ServerCallback.CallLoadedDeck( idplayer );
			}
		}
		else
		{
			CreateNewDeck( idplayer );
		}
		
		yield return null;
	}
	
	public IEnumerator __deckLoadBlack( string idplayer )
	{
		DebugConsole.Log( "* ANIMAL_ServerCommandsNull: Carica deck per l'utente: " + idplayer.ToString() );

		string file = "black_cards.bin";

		if( Util_File.Exists( file, false )	)
		{
			// LOAD
			ANIMAL_GameData.Instance.Player.Deck.LoadBlackFromFile( file );		
			
			// The loaded callback fires only when at least one black card was read; a missing or
			// empty file ends the coroutine with no callback at all.
			if( ANIMAL_GameData.Instance.Player.Deck.CardsBlack().Count > 0 )
			{
				ANIMAL_ServerCallback.CallLoadedDeck( idplayer );	
			}
		}

		yield return null;
	}
	
	public IEnumerator __deckSaveCard( string idplayer, string argsCard )
	{
		// Serialises the deck currently held in ANIMAL_GameData through its ToString and writes
		// that text to the player's deck file.
		string args = ANIMAL_GameData.Instance.Player.Deck.ToString();
		
		DebugConsole.Log( "* ANIMAL_ServerCommandsNull: Salva carta nel deck per l'utente: " + idplayer.ToString() );
		
		string file = Application.persistentDataPath + "/deck_" + idplayer.ToString() + ".bin";

		Util_File f = new Util_File( file, Util_File.Type.kWrite, 0x8000, true, false );
        if( f != null )
        {
            f.Write( args );
            f.Close( true, false );
        }

		ANIMAL_ServerCallback.CallSavedDeck();
		yield return null;
	}
	
	public IEnumerator __deckSave( string idplayer, string args )
	{
		DebugConsole.Log( "* ANIMAL_ServerCommandsNull: Salva deck per l'utente: " + idplayer.ToString() );
		
		string file = Application.persistentDataPath + "/deck_" + idplayer.ToString() + ".bin";
		
		// Writes the caller's text as given rather than the in-memory deck; CallSavedDeck still
		// follows even if OpenWrite returned null.
		Util_File f = Util_File.OpenWrite( file, 0x8000 );
        if( f != null )
        {
            f.Write( args );
            f.Close( true, false );
        }

		ANIMAL_ServerCallback.CallSavedDeck();
		yield return null;
	}
	

	//---------------//
	// MINI GAMES  // 
	//---------------//



	
	//-------//
	// ARCADE  //
	//-------//
	
	public IEnumerator __gameArcadeGetInfoBattle( int user_id1, string user_name1, int user_id2, string user_name2 )
	{
		ANIMAL_ServerCallback.CallGetInfoBattle( user_id1, user_name1, user_id2, user_name2 );	
		yield return null;
	}
	
	public IEnumerator __gameArcadeGetPlayerCards( string battle, string player  )
	{   
		List<string> cards = new List<string>();
	
		char[] splitters = new char[] { '\n' };
		
		// Splitting only on '\n' leaves any trailing '\r' on each line, and RemoveEmptyEntries
		// drops blank lines before the '#' test.
		string[] row = _cards.text.Split( splitters, System.StringSplitOptions.RemoveEmptyEntries );	
		foreach( string s in row )
        {
			if( s[0] == '#' ) continue;
			if( s.Length == 0 ) continue;
			
			cards.Add( s );	
		}
		
		string args = string.Empty;
		int i = 0;
		// Draws five card lines with replacement. Random.Range with int bounds excludes the upper
		// bound, so indices run 0..Count-1. The asset needs at least one non-comment line, or the
		// indexing throws.
		while( i < 5 )
		{
			args += cards[Random.Range(0,cards.Count)] + "\n";	
			i++;
		}

		
		List<string> specials = new List<string>();
	
		char[] splittersSpecials = new char[] { '\n' };

		string[] rowSpecials = _specials.text.Split( splittersSpecials, System.StringSplitOptions.RemoveEmptyEntries );	
		foreach( string s in rowSpecials )
        {
			if( s[0] == '#' ) continue;
			if( s.Length == 0 ) continue;
			
			specials.Add( s );	
		}

		// Two special lines follow the five cards, giving seven lines that each end in '\n':
		// c1..c5, then s1 and s2.
		args += specials[Random.Range(0,specials.Count)] + "\n";	
		args += specials[Random.Range(0,specials.Count)] + "\n";	
		
		ANIMAL_ServerCallback.CallGameBattleDownloadedLocalCards( args );	
		yield return null;
	}
	
	/// <summary>
	/// Same draw as __gameArcadeGetPlayerCards, five cards then two specials, but delivered through
	/// the remote-cards callback.
	/// </summary>
	public IEnumerator __gameArcadeGetOpponentCards( string battle, string player  )
	{   
		List<string> cards = new List<string>();
	
		char[] splitters = new char[] { '\n' };
		
		string[] row = _cards.text.Split( splitters, System.StringSplitOptions.RemoveEmptyEntries );	
		foreach( string s in row )
        {
			if( s[0] == '#' ) continue;
			if( s.Length == 0 ) continue;
			
			cards.Add( s );	
		}
		
		string args = string.Empty;
		int i = 0;
		while( i < 5 )
		{
			args += cards[Random.Range(0,cards.Count)] + "\n";	
			i++;
		}

		
		List<string> specials = new List<string>();
	
		char[] splittersSpecials = new char[] { '\n' };

		string[] rowSpecials = _specials.text.Split( splittersSpecials, System.StringSplitOptions.RemoveEmptyEntries );	
		foreach( string s in rowSpecials )
        {
			if( s[0] == '#' ) continue;
			if( s.Length == 0 ) continue;
			
			specials.Add( s );	
		}

		args += specials[Random.Range(0,specials.Count)] + "\n";	
		args += specials[Random.Range(0,specials.Count)] + "\n";	
		
		ANIMAL_ServerCallback.CallGameBattleDownloadedRemoteCards( args );	
		yield return null;
	}
	
	public IEnumerator __gameArcadeGetSpecialCards( string player  )
	{   
		List<string> specials = new List<string>();
	
		char[] splittersSpecials = new char[] { '\n' };

		string[] rowSpecials = _specials.text.Split( splittersSpecials, System.StringSplitOptions.RemoveEmptyEntries );	
		foreach( string s in rowSpecials )
        {
			if( s[0] == '#' ) continue;
			if( s.Length == 0 ) continue;
			
			specials.Add( s );	
		}

		// Picks one special line uniformly; an asset with no non-comment lines makes the index
		// throw.
		int index = Random.Range(0,specials.Count);
		
		ANIMAL_ServerCallback.CallGameGetSpecialCard( specials[index] );
		yield return null;
	}
}
