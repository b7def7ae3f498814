/*
 * Declares a static event for each main-menu button, and each public Call method raises its event.
 * Start gathers the tk2dUIItem on each direct child and every item in the external list. Update
 * then turns the BoxColliders of the gathered active items on or off each frame, following the
 * Enable flag. The Deck, CreateGame, AcceptChallenge and Logout calls set Enable to false after
 * raising their events, which locks the menu until other code sets it back. Setting Enable while
 * an object tagged MessageBox exists always stores false.
 */
using UnityEngine;

public class ANIMAL_MainMenuButtons : MonoBehaviour 
{
    public delegate void DelegateButtonDeck();
    public static event DelegateButtonDeck OnButtonDeck;

    public delegate void DelegateButtonNewCard();
    public static event DelegateButtonNewCard OnButtonNewCard;

	public delegate void DelegateButtonVS();
	public static event DelegateButtonVS OnButtonVS;

    public delegate void DelegateButtonShop();
    public static event DelegateButtonVS OnButtonShop;

    public delegate void DelegateButtonProfile();
    public static event DelegateButtonProfile OnButtonProfile;

    public delegate void DelegateButtonTraining();
    public static event DelegateButtonTraining OnButtonTraining;

    public delegate void DelegateCreateGame();
    public static event DelegateCreateGame OnButtonCreateGame;

    public delegate void DelegateAcceptChallenge();
    public static event DelegateAcceptChallenge OnButtonAcceptChallenge;

    public delegate void DelegateButtonLogout();
    public static event DelegateButtonLogout OnButtonLogout;

    public delegate void DelegateButtonReload();
    public static event DelegateButtonReload OnButtonReload;

    public delegate void DelegateButtonMore();
    public static event DelegateButtonMore OnButtonMore;

    public delegate void DelegateButtonNotice();
    public static event DelegateButtonNotice OnButtonNotice;

    public delegate void DelegateButtonLeaderboard();
    public static event DelegateButtonLeaderboard OnButtonLeaderboard;

    public delegate void DelegateButtonFavorites();
    public static event DelegateButtonFavorites OnButtonFavorites;

    public delegate void DelegateButtonFacebookLogin();
    public static event DelegateButtonFacebookLogin OnButtonFacebookLogin;
	
    public delegate void DelegateButtonFacebookLogout ();
    public static event DelegateButtonFacebookLogout OnButtonFacebookLogout;

	public delegate void DelegateButtonBlackCounter ();
	public static event DelegateButtonBlackCounter OnButtonBlackCounter;

	/// <summary>
	/// Checks only the external list, not the child buttons, by comparing GameObject references.
	/// </summary>
	public bool IsAButton (GameObject button)
	{
		foreach (tk2dUIItem buttonI in _externalButtons) 
		{
			if (buttonI.gameObject == button)
				return true;
		}
	
		return false;
	}
    
	/// <summary>
	/// A public list, so Unity can fill it from the Inspector; Start adds these items to the
	/// managed set.
	/// </summary>
	public System.Collections.Generic.List < tk2dUIItem > _externalButtons;
    /// <summary>
    /// Filled once in Start; items that appear later are not picked up.
    /// </summary>
    private System.Collections.Generic.List < tk2dUIItem > _buttons = new System.Collections.Generic.List<tk2dUIItem>();

    private bool _enable = true;
    public bool Enable
    {
        get { return _enable; }
        // The MessageBox check happens only at the moment of assignment; a message box that opens
        // later does not change the stored flag.
        set
        { 
            _enable = value;

            if (GameObject.FindWithTag("MessageBox") != null)
                _enable = false;
        }
    }

    /// <summary>
    /// Inactive items are skipped and keep whatever collider state they last had; each managed item
    /// is expected to carry a BoxCollider.
    /// </summary>
    private void __enable()
    {
        foreach (tk2dUIItem it in _buttons)
        {
            if (it.gameObject.activeSelf)
                it.gameObject.GetComponent<BoxCollider>().enabled = true;
        }
    }

    private void __disable()
    {
        foreach (tk2dUIItem it in _buttons)
        {
            if (it.gameObject.activeSelf)
                it.GetComponent<BoxCollider>().enabled = false;
        }
    }

	/// <summary>
	/// Only direct children are inspected; an item that is both a child and in the external list is
	/// added twice, and both entries get the same state.
	/// </summary>
	private void Start () 
    {
        // global buttons
        for (int i = 0, e = transform.childCount; i < e; i++)
        {
            Transform t = transform.GetChild(i);
            tk2dUIItem b = t.GetComponent<tk2dUIItem>();
            
            if (b != null)
                _buttons.Add(b);

        }

        // external buttons
        foreach (tk2dUIItem it in _externalButtons)
        {
            _buttons.Add(it);
        }
    }
    
    // Update is called once per frame
	private void Update () 
    {
        // Applied every frame, so items reactivated later pick up the current state.
        if (_enable)
            __enable();
        else
            __disable();
        
	}

    // Buttons ---

    public void CallButtonDeck()
    {
        if (OnButtonDeck != null)
        {
            OnButtonDeck();
        }

        DebugConsole.Log("* CallButtonDeck");

        Debug.Log("* CallButtonDeck");

        // Disabled after the event, so subscribers run while the menu is still enabled.
        Enable = false;
    }

    public void CallButtonNewCard()
    {
        // This one logs before raising its event and leaves the menu enabled.
        DebugConsole.Log("* CallButtonNewCard");
        
        if (OnButtonNewCard != null)
        {
            OnButtonNewCard();
        }
    }

	public void CallButtonVS()
	{
		if (OnButtonVS != null)	
		{
			OnButtonVS ();
		}

		DebugConsole.Log ("* CallButtonVS");
	}

    public void CallButtonShop()
    {
        if (OnButtonShop != null)
        {
            OnButtonShop ();
        }

        DebugConsole.Log ("* CallButtonShop");
    }
	
	public void CallButtonProfile()
	{
        if (OnButtonProfile != null)
        {
            OnButtonProfile();
        }

		DebugConsole.Log("* CallButtonPrifile");    
	}

    public void CallButtonTraining()
    {
        if (OnButtonTraining != null)
        {
            OnButtonTraining();
        }

        DebugConsole.Log("* CallButtonPrifile");

        // Stores a flag value of 1 under the key _dungeonNuovoAlert and writes PlayerPrefs to
        // storage at once.
        PlayerPrefs.SetInt("_dungeonNuovoAlert", 1);
        PlayerPrefs.Save();
    }

    public void CallButtonCreateGame()
    {
        if (OnButtonCreateGame != null)
        {
            OnButtonCreateGame();
        }

        DebugConsole.Log("* CallButtonCreateGame");

        // Locks the menu until other code sets Enable back to true.
        Enable = false;
    }

    public void CallButtonAcceptChallenge()
    {
        if (OnButtonAcceptChallenge != null)
        {
            OnButtonAcceptChallenge();
        }

        DebugConsole.Log("* CallButtonAcceptChallenge");

        Enable = false;
    }


    public void CallButtonLogout()
    {
        if (OnButtonLogout != null)
        {
            OnButtonLogout();
        }

        // Logout also locks the menu, but writes no log.
        Enable = false;
    }

    public void CallButtonLeaderboard()
    {
        // This call and the ones below only raise their events and leave the menu enabled.
        if (OnButtonLeaderboard != null)
        {
            OnButtonLeaderboard();
        }
    }

    public void CallButtonReload()
    {
        if (OnButtonReload != null)
        {
            OnButtonReload();
        }
    }
   
    public void CallButtonMore()
    {
        if (OnButtonMore != null)
        {
            OnButtonMore();
        }
    }

    public void CallButtonNotice()
    {
        if (OnButtonNotice != null)
        {
            OnButtonNotice();
        }
    }

    public void CallButtonFavorite()
    {
        if (OnButtonFavorites != null)
        {
            OnButtonFavorites();
        }
    }

    public void CallButtonFacebookLogin()
    {
        if (OnButtonFacebookLogin != null)
        {
            OnButtonFacebookLogin();
        }
    }

    public void CallButtonFacebookLogout()
    {
        if (OnButtonFacebookLogout != null)
        {
            OnButtonFacebookLogout();
        }
    }

	public void CallButtonBlackCounter ()
	{
		// With no subscribers, the press does nothing.
		if (OnButtonBlackCounter != null)
		{
			OnButtonBlackCounter ();
		}
	}
}
