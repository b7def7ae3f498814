/*
 * Controls input for the Bazar screen. Its tk2dUIItem buttons and the deck controller are switched
 * off while a modal element is up (a message box, the card-earned sequence) and switched back on
 * afterwards. A message box built by MessageBox blocks the back button until its OK handler clears
 * it. The OK handler then either shows _loadingClosing or restores input, depending on
 * _errorJumpToMainMenu. The back button and the end of the tutorial both lead to _loadingClosing.
 * Server callbacks are subscribed only while the component is enabled.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using tk2dRuntime.TileMap;

public class ANIMAL_Bazar : MonoBehaviour
{
	[Header("Close and load Hall")]
	public GameObject _loadingClosing;
	public GameObject _prefabsMessageBox;
	public GameObject _prefabsTutorial;
	public List<tk2dUIItem> _buttons;

	//*-*-* Deck Card Controller
	public ANIMAL_BazarController _deckController;

	//*-*-* Opening/Closing
	GameObject _messageBox = null;

	GameObject _messagePartitaCreata = null;

	//*-*-* Tutorial for (Black and Renna)
	GameObject 	_tutorial	= null;
	bool 		_tutorialBlacksCardAndRenna=false;
    public bool _errorJumpToMainMenu=true;
    int _matchIdCreated = -1;

    enum State
    {
        kIdle,
        kWaitingAlimantation
    }


    /// <summary>
    /// Each call instantiates a new box and overwrites _messageBox. OnPressBackButton stays blocked
    /// while the field is non-null, and HandleMessageBox_OnOK is the only place that clears it.
    /// </summary>
    void MessageBox(string error)
	{
		_messageBox = (GameObject)Instantiate(_prefabsMessageBox);
		_messageBox.SetActive(true);
		_messageBox.GetComponent<ANIMAL_FormMessageBox>().OnOK+=new ANIMAL_FormMessageBox.DelegateButtonOK(HandleMessageBox_OnOK);;
		_messageBox.GetComponent<ANIMAL_FormMessageBox>().setCaption("ANIMAL ACTION");
		_messageBox.GetComponent<ANIMAL_FormMessageBox>().setText(error);

		Disable();
	}


	//Jump to MainMenu
	IEnumerator __toMainMenu()
	{
		// The flag is set before the one-second wait, so it is already in place when the scene
		// load starts.
		ANIMAL_GameData.Instance.FromMainMenuDeck = true;
		yield return new WaitForSeconds(1);
		UnityEngine.SceneManagement.SceneManager.LoadScene("FakeMainMenu");
	}


	public void OnToMainMenu()
	{
		StartCoroutine(__toMainMenu());
	}


	//*---------------------------*
	// EVENTS
	//*---------------------------*
	
	void OnPressBackButton()
	{
		// Back is ignored while any object tagged "Tutorial" exists or a message box is open, so
		// it cannot close the screen underneath them.
		if (GameObject.FindWithTag("Tutorial") != null)
			return;

		if (_messageBox != null)
			return;
		
		_loadingClosing.SetActive(true);
		Disable();
	}
	
	
	void HandleServer_OnSavedDeckError(string error)
	{
		DebugConsole.LogError(error);
	}
	
	
	void HandleServer_OnPingDone()
	{
		ANIMAL_SafeSaveCards.Restore();
	}
	
	
	void HandleServer_OnPingError ()
	{
	}
	
	
	IEnumerator __waitToExit()
	{
		yield return new WaitForSeconds(1);
		// Unity's Destroy takes effect only after the current frame. The one-second delay lets the
		// tutorial object disappear before the tag check in OnPressBackButton runs again.
		OnPressBackButton();
	}

	void HandleTutorial_OnTutorialFinished_Tutorial ()
	{
		Destroy(_tutorial);
		StartCoroutine(__waitToExit());
	}
	

	void HandleMessageBox_OnOK ()
	{
		// A delegate made from the same handler compares equal, so this removes the subscription
		// added in MessageBox before the box is destroyed.
		_messageBox.GetComponent<ANIMAL_FormMessageBox>().OnOK-=new ANIMAL_FormMessageBox.DelegateButtonOK(HandleMessageBox_OnOK);
		Destroy(_messageBox);
		_messageBox=null;

        if (_errorJumpToMainMenu)
        {
			_loadingClosing.SetActive(true);
		}
        else
        {
        	Enable();
		}
	}
	
	public void HandleCardEarnedFinished ()
	{
		Enable();
	}
	
	
	public void HandleCardEarnedStart ()
	{
		Disable();
	}
	
	
	public void Enable()
	{
		foreach (var item in _buttons)
		{
			item.enabled = true;
		}
		
		_deckController.Enabled = true;
	}
	
	
	public void Disable()
	{
		// Only the components are switched off, not their GameObjects, so the buttons stay in the
		// scene.
		foreach (var item in _buttons)
		{
			item.enabled = false;
		}

		if (_deckController)
			_deckController.Enabled = false;
	}
	
	
	void OnEnable ()
	{
		// The events are static and keep a reference to this handler. Pairing += here with -= in
		// OnDisable stops calls reaching a disabled or destroyed screen.
		ANIMAL_ServerCallback.OnSavedDeckError+=new ANIMAL_ServerCallback.DelegateSavedDeckError(HandleServer_OnSavedDeckError);
		ANIMAL_ServerPingWWW.OnPingError+=new ANIMAL_ServerPingWWW.PingError(HandleServer_OnPingError);
		ANIMAL_ServerPingWWW.OnPingDone+=new ANIMAL_ServerPingWWW.PingDone(HandleServer_OnPingDone);
	}
	
	
	void OnDisable ()
	{
		ANIMAL_ServerCallback.OnSavedDeckError-=new ANIMAL_ServerCallback.DelegateSavedDeckError(HandleServer_OnSavedDeckError);
		ANIMAL_ServerPingWWW.OnPingError-=new ANIMAL_ServerPingWWW.PingError(HandleServer_OnPingError);
		ANIMAL_ServerPingWWW.OnPingDone-=new ANIMAL_ServerPingWWW.PingDone(HandleServer_OnPingDone);
	}
}
