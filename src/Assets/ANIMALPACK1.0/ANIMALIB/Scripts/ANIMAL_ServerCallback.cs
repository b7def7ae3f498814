/*
 * Relays results from code that talks to the game server to the rest of the game, through delegate
 * types and static events. The results cover logon, coins, registration, decks, battle info, card
 * downloads, match creation, result saving, match closing and avatars. Static Call methods raise
 * these events. A caller reports an outcome by calling the matching Call method, and listeners
 * subscribe with += and receive its arguments unchanged. The only state is the subscriber lists
 * held by the static events. No instance is needed, so the class works whether or not it is
 * attached to a scene object.
 */
using UnityEngine;

public class ANIMAL_ServerCallback : MonoBehaviour
{
	//CALLBACK
	public delegate void DelegateLogon(string args0);
	/// <summary>
	/// Static events keep a reference to every subscribed handler until it is removed with -=, so a
	/// subscriber that is destroyed without unsubscribing is still called and still kept in memory.
	/// </summary>
	public static event DelegateLogon OnLogon;

	public delegate void DelegateGetCoins(int coins);
	/// <summary>
	/// The coin count is carried as a plain int; the value passed to CallGetCoins reaches every
	/// handler unchanged.
	/// </summary>
	public static event DelegateGetCoins OnGetCoins;

	public delegate void DelegateLoginError(string args0);
	public static event DelegateLoginError OnLoginError;

	public delegate void DelegateAlertError(string args0);
	public static event DelegateAlertError OnAlertError;

	public delegate void DelegateRegisterError(string error);
	public static event DelegateRegisterError OnRegisterError;

	public delegate void DelegateRegisterDone();
	public static event DelegateRegisterDone OnRegisterDone;

	public delegate void DelegateError(string error);
	public static event DelegateError OnError;

	public delegate void DelegateCreatedNewDeck(string args0);
	public static event DelegateCreatedNewDeck OnCreatedNewDeck;

	public delegate void DelegateLoadedDeck(string args0);
	public static event DelegateLoadedDeck OnLoadedDeck;

	public delegate void DelegateSavedDeck();
	public static event DelegateSavedDeck OnSavedDeck;

	public delegate void DelegateSavedDeckError(string error);
	public static event DelegateSavedDeckError OnSavedDeckError;

	public delegate void DelegateSavedCardOnDeck();
	public static event DelegateSavedCardOnDeck OnSavedCardOnDeck;

	/// <summary>
	/// The four values keep their order through CallGetInfoBattle: first user's id and name, then
	/// second user's id and name.
	/// </summary>
	public delegate void DelegateGameGetInfoBattle(int user_id1, string user_name1, int user_id2, string user_name2);
	public static event DelegateGameGetInfoBattle OnGameGetInfoBattle;

	public delegate void DelegateGameGetInfoBattleError(string error);
	public static event DelegateGameGetInfoBattleError OnGameGetInfoBattleError;

	/// <summary>
	/// The Player card events are raised by the CallGameBattleDownloadedLocalCards methods and the
	/// Opponent card events by the CallGameBattleDownloadedRemoteCards methods, so search for those
	/// names when tracing what triggers them.
	/// </summary>
	public delegate void DelegateGameBattleDownloadedPlayerCards(string args);
	public static event DelegateGameBattleDownloadedPlayerCards OnGameBattleDownloadedPlayerCards;

	public delegate void DelegateGameBattleDownloadedPlayerCardsError(string error);
	public static event DelegateGameBattleDownloadedPlayerCardsError OnGameBattleDownloadedPlayerCardsError;

	public delegate void DelegateGameBattleDownloadedOpponentCards(string args);
	public static event DelegateGameBattleDownloadedOpponentCards OnGameBattleDownloadedOpponentCards;

	public delegate void DelegateGameBattleDownloadedOpponentCardsError(string error);
	public static event DelegateGameBattleDownloadedOpponentCardsError OnGameBattleDownloadedOpponentCardsError;

	public delegate void DelegateGameGetSpecialCard(string args);
	public static event DelegateGameGetSpecialCard OnGameGetSpecialCard;

	public delegate void DelegateGameGetSpecialCardError(string error);
	public static event DelegateGameGetSpecialCardError OnGameGetSpecialCardError;

	public delegate void DelegateGameGetBlackCard(string args);
	public static event DelegateGameGetBlackCard OnGameGetBlackCard;

	public delegate void DelegateGameGetBlackCardError(string error);
	public static event DelegateGameGetBlackCardError OnGameGetBlackCardError;

	public delegate void DelegateGameGetAnimalCard(string args);
	public static event DelegateGameGetAnimalCard OnGameGetAnimalCard;

	public delegate void DelegateGameGetAnimalCardError(string error);
	public static event DelegateGameGetAnimalCardError OnGameGetAnimalCardError;

	public delegate void DelegateCreateMatchInviteSent(string matchID);
	public static event DelegateCreateMatchInviteSent OnCreateMatchInviteSent;

	public delegate void DelegateCreateMatchStartGame(string error);
	/// <summary>
	/// CallCreateMatchStartGame passes its matchID argument through this delegate's single string
	/// parameter, whatever that parameter is named.
	/// </summary>
	public static event DelegateCreateMatchStartGame OnCreateMatchStartGame;

	public delegate void DelegateCreateMatchError(string error);
	public static event DelegateCreateMatchError OnCreateMatchError;

	public delegate void DelegateSaveResultMatch();
	/// <summary>
	/// These save-result events carry the OnGameBattle prefix but are raised by CallSaveResultMatch
	/// and CallSaveResultMatchError.
	/// </summary>
	public static event DelegateSaveResultMatch OnGameBattleSaveResultMatch;

	public delegate void DelegateSaveResultMatchError(string error);
	public static event DelegateSaveResultMatchError OnGameBattleSaveResultMatchError;

	public delegate void DelegateCloseMatch();
	public static event DelegateCloseMatch OnGameCloseMatch;

	public delegate void DelegateCloseMatchError(string error);
	public static event DelegateCloseMatchError OnGameCloseMatchError;

	public delegate void DelegateAvatarSaved();
	public static event DelegateAvatarSaved OnAvatarSaved;

	public delegate void DelegateAvatarUpdated();
	public static event DelegateAvatarUpdated OnAvatarUpdated;

	/// <summary>
	/// Each Call method checks its event for null and then invokes it synchronously on the caller's
	/// thread. Every handler therefore runs before the Call method returns. An exception thrown by
	/// one handler propagates to the caller and skips the handlers after it.
	/// </summary>
	public static void CallLogon(string arg0)
	{
		// An event with no subscribers is null; invoking it without this check would throw
		// NullReferenceException, so an outcome with no listener is silently dropped.
		if (OnLogon != null)
		{
			OnLogon(arg0);
		}
	}

	public static void CallGetCoins(int coins)
	{
		if (OnGetCoins != null)
		{
			OnGetCoins(coins);
		}
	}

	public static void CallLoginError(string arg0)
	{
		if (OnLoginError != null)
		{
			OnLoginError(arg0);
		}
	}

	public static void CallAlertError(string arg0)
	{
		if (OnAlertError != null)
		{
			OnAlertError(arg0);
		}
	}

	public static void CallRegisterError(string args0)
	{
		if (OnRegisterError != null)
		{
			OnRegisterError(args0);
		}
	}

	/// <summary>
	/// Raises OnRegisterDone; it takes no arguments, so listeners learn only that registration
	/// finished.
	/// </summary>
	public static void CallResisterDone()
	{
		if (OnRegisterDone != null)
		{
			OnRegisterDone();
		}
	}

	public static void CallCreatedNewDeck(string arg0)
	{
		if (OnCreatedNewDeck != null)
		{
			OnCreatedNewDeck(arg0);
		}
	}

	public static void CallLoadedDeck(string arg0)
	{
		if (OnLoadedDeck != null)
		{
			OnLoadedDeck(arg0);
		}
	}

	public static void CallSavedDeck()
	{
		if (OnSavedDeck != null)
		{
			OnSavedDeck();
		}
	}

	public static void CallSavedDeckError(string error)
	{
		if (OnSavedDeckError != null)
		{
			OnSavedDeckError(error);
		}
	}

	public static void CallSavedCardOnDeck()
	{
		if (OnSavedCardOnDeck != null)
		{
			OnSavedCardOnDeck();
		}
	}

	/// <summary>
	/// Forwards the two user ids and names in the order received; handlers must not assume which
	/// one is the local player unless the caller guarantees it.
	/// </summary>
	public static void CallGetInfoBattle (int user_id1, string user_name1, int user_id2, string user_name2)
	{
		if (OnGameGetInfoBattle != null)
		{
			OnGameGetInfoBattle (user_id1, user_name1, user_id2, user_name2);
		}
	}

	public static void CallGetInfoBattleError (string error)
	{
		if (OnGameGetInfoBattleError != null)
		{
			OnGameGetInfoBattleError (error);
		}
	}

	/// <summary>
	/// Local in this method name maps to Player in the event name it raises.
	/// </summary>
	public static void CallGameBattleDownloadedLocalCards (string args)
	{
		if (OnGameBattleDownloadedPlayerCards != null)
		{
			OnGameBattleDownloadedPlayerCards (args);
		}
	}

	public static void CallGameBattleDownloadedLocalCardsError (string error)
	{
		if (OnGameBattleDownloadedPlayerCardsError != null)
		{
			OnGameBattleDownloadedPlayerCardsError (error);
		}
	}

	/// <summary>
	/// Remote in this method name maps to Opponent in the event name it raises.
	/// </summary>
	public static void CallGameBattleDownloadedRemoteCards (string args)
	{
		if (OnGameBattleDownloadedOpponentCards != null)
		{
			OnGameBattleDownloadedOpponentCards (args);
		}
	}

	public static void CallGameBattleDownloadedRemoteCardsError (string error)
	{
		if (OnGameBattleDownloadedOpponentCardsError != null)
		{
			OnGameBattleDownloadedOpponentCardsError (error);
		}
	}

	public static void CallGameGetSpecialCard(string args)
	{
		if (OnGameGetSpecialCard != null)
		{
			OnGameGetSpecialCard(args);
		}
	}

	public static void CallGameGetSpecialCardError(string error)
	{
		if (OnGameGetSpecialCardError != null)
		{
			OnGameGetSpecialCardError(error);
		}
	}

	public static void CallGameGetBlackCard(string args)
	{
		if (OnGameGetBlackCard != null)
		{
			OnGameGetBlackCard(args);
		}
	}

	public static void CallGameGetBlackCardError(string error)
	{
		if (OnGameGetBlackCardError != null)
		{
			OnGameGetBlackCardError(error);
		}
	}

	public static void CallGameGetAnimalCard(string args)
	{
		if (OnGameGetAnimalCard != null)
		{
			OnGameGetAnimalCard(args);
		}
	}

	public static void CallGameGetAnimalCardError(string error)
	{
		if (OnGameGetAnimalCardError != null)
		{
			OnGameGetAnimalCardError(error);
		}
	}

	public static void CallCreateMatchInviteSent (string matchID)
	{
		if (OnCreateMatchInviteSent != null)
		{
			OnCreateMatchInviteSent (matchID);
		}
	}

	/// <summary>
	/// Forwards matchID to OnCreateMatchStartGame unchanged.
	/// </summary>
	public static void CallCreateMatchStartGame (string matchID)
	{
		if (OnCreateMatchStartGame != null)
		{
			OnCreateMatchStartGame (matchID);
		}
	}

	public static void CallCreateMatchError (string error)
	{
		if (OnCreateMatchError != null)
		{
			OnCreateMatchError (error);
		}
	}

	public static void CallSaveResultMatch()
	{
		if (OnGameBattleSaveResultMatch != null)
		{
			OnGameBattleSaveResultMatch();
		}
	}

	public static void CallSaveResultMatchError(string error)
	{
		if (OnGameBattleSaveResultMatchError != null)
		{
			OnGameBattleSaveResultMatchError(error);
		}
	}

	/// <summary>
	/// Takes no arguments; listeners learn only that the match close completed.
	/// </summary>
	public static void CallCloseMatch()
	{
		if (OnGameCloseMatch != null)
		{
			OnGameCloseMatch();
		}
	}

	public static void CallCloseMatchError(string error)
	{
		if (OnGameCloseMatchError != null)
		{
			OnGameCloseMatchError(error);
		}
	}

	public static void CallAvatarSaved()
	{
		if (OnAvatarSaved != null)
		{
			OnAvatarSaved();
		}
	}

	/// <summary>
	/// Signals without data; any avatar details must be obtained by the handler itself.
	/// </summary>
	public static void CallAvatarUpdated()
	{
		if (OnAvatarUpdated != null)
		{
			OnAvatarUpdated();
		}
	}
}
