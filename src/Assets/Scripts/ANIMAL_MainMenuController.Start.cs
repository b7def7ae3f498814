/*
 * Runs the main menu's startup: Start clears logon, disables the menu and starts hall music, and
 * OnStart then picks one path. In offline mode OnStart checks a series of PlayerPrefs tutorial
 * flags in a fixed priority order. It shows at most one tutorial per call and returns early,
 * skipping login. Otherwise it auto-logs in with saved credentials, shows the login dialog, or
 * enables the menu and reports logon. Update passes Escape to the back-button handler while the
 * menu buttons are enabled.
 */
using UnityEngine;

public partial class ANIMAL_MainMenuController : MonoBehaviour
{
    #region INSPECTOR -----------
    /// <summary>
    /// Phases kept in _state; OnStart always resets it to kUnkow.
    /// </summary>
    private enum State : int
    {
        kUnkow,
        kWaitLoading,
        kWaitLogin,
        kWaitDownloadCards,
        kWaitDeck,
        kWaitAction,
    }
    #endregion -----------
    
    public void OnStart()
    {
        // Only one waiting overlay is created; later calls reuse it.
        if (_attendere == null)
            _attendere = (GameObject)GameObject.Instantiate(_prefabsAttendere);

        if (ANIMAL_GameData.OFFLINE)
        {
            // PlayerPrefs.GetInt returns 0 for a missing key, so a fresh install counts zero
            // matches and treats every tutorial flag as not yet seen.
            int matches = PlayerPrefs.GetInt("_matches");
            int showTutorial = PlayerPrefs.GetInt("_tutorial10");
            // With _checkTutorial set, the seen flag is ignored and the tutorial shows on every
            // call.
            if (_checkTutorial)
                showTutorial = 0;
            
            // Example: matches = 3 with the flag at 0 shows this tutorial; matches = 2 falls
            // through to the next check.
            if (matches >= 3 && showTutorial == 0)
            {
                // The flag is saved before the tutorial appears, so it is not shown again on a
                // later start.
                PlayerPrefs.SetInt("_tutorial10", 1);
                PlayerPrefs.Save();

                // Menu input stays off while the tutorial overlay is up.
                Disable();
                
                _tutorial = (GameObject)GameObject.Instantiate(_prefabsTutorialRight);
                _tutorial.SetActive(true);
                _tutorial.GetComponent<ANIMAL_Tutorial>().AddTexts(new int[] {3100});
                _tutorial.GetComponent<ANIMAL_Tutorial>().OnTutorialFinished += HandleTutorial_OnTutorialFinished_Tutorial3;
                
                // Returning here skips the login steps, the FromMainMenuDeck reset and the state
                // reset below.
                return;
            }

            int showTutorial2 = PlayerPrefs.GetInt("_tutorial9");
            if (_checkTutorial)
                showTutorial2 = 0;
            
            // Reached when matches is exactly 2, or when it is 3 or more and _tutorial10 is
            // already set.
            if (matches >= 2 && showTutorial2 == 0)
            {
                PlayerPrefs.SetInt("_tutorial9", 1);
                PlayerPrefs.Save();
                
                Disable();
                
                _tutorial = (GameObject)GameObject.Instantiate(_prefabsTutorialRight);
                _tutorial.SetActive(true);
                _tutorial.GetComponent<ANIMAL_Tutorial>().AddTexts(new int[] {3090, 3091});
                _tutorial.GetComponent<ANIMAL_Tutorial>().OnTutorialFinished += HandleTutorial_OnTutorialFinished_Tutorial3;
                
                return;
            }
            
            // This tutorial applies only when the deck screen set FromMainMenuDeck before
            // returning here.
            if (ANIMAL_GameData.Instance != null && ANIMAL_GameData.Instance.FromMainMenuDeck)
            {
                int showTutorial3 = PlayerPrefs.GetInt("_tutorial8");
                if (_checkTutorial)
                    showTutorial3 = 0;
                
                if (showTutorial3 == 0)
                {
                    PlayerPrefs.SetInt("_tutorial8", 1);
                    PlayerPrefs.Save();
                    
                    Disable();
                    
                    _tutorial = (GameObject)GameObject.Instantiate(_prefabsTutorialRight);
                    _tutorial.SetActive(true);
                    _tutorial.GetComponent<ANIMAL_Tutorial>().AddTexts(new int[] {3080});
                    _tutorial.GetComponent<ANIMAL_Tutorial>().OnTutorialFinished += HandleTutorial_OnTutorialFinished_Tutorial3;
                    
                    return;
                }
            }
            
            // This flag works differently: it fires on value 1 and moves to 2. A missing key (0)
            // skips it, and _checkTutorial forces it to 1.
            int showTutorial4 = PlayerPrefs.GetInt("_symerex");
            if (_checkTutorial)
                showTutorial4 = 1;
            
            if (showTutorial4 == 1)
            {
                PlayerPrefs.SetInt("_symerex", 2);
                PlayerPrefs.Save();
                
                Disable();
                
                _tutorial = (GameObject)GameObject.Instantiate(_prefabsTutorialLeft);
                _tutorial.SetActive(true);
                _tutorial.GetComponent<ANIMAL_Tutorial>().AddTexts(new int[] {3060});
                _tutorial.GetComponent<ANIMAL_Tutorial>().OnTutorialFinished += HandleTutorial_OnTutorialFinished_Tutorial3;
                
                return;
            }
        }

        // Saved login data; missing keys give 0 and empty strings.
        int rememberme = PlayerPrefs.GetInt("_rememberme");
        string user = PlayerPrefs.GetString("_user");
        string password = PlayerPrefs.GetString("_pass");

        if (ANIMAL_GameData.Instance)
        {
            // Auto-login needs both the remember-me flag and a live connection; otherwise the
            // login dialog is shown.
            if (rememberme > 0 && ANIMAL_ServerPingWWW.IsConnect)
            {
                DebugConsole.LogWarning("* Autologin");
                ANIMAL_ServerControl.Instance.User_Login(user, password);                
            }
            else
            {
                ShowDialogLogin();
            }
        }
        else 
        {
            if (!ANIMAL_ServerPingWWW.IsConnect || (rememberme == 0))
            {
                ShowDialogLogin();
            }
            else
            {
                // Turns on logout, the menu buttons and hall scrolling, then reports logon with
                // the stored player's ID.
                _buttonLogout.SetActive(true);
                _buttonsScripts.Enable = true;
                _hallScroll.Enabled = true;

                ANIMAL_ServerCallback.CallLogon(ANIMAL_GameData.Instance.Player.GetID().ToString());                
            }
        }

        if (ANIMAL_GameData.Instance && ANIMAL_GameData.Instance.FromMainMenuDeck)
        {
            // Clearing the flag limits the _tutorial8 check to the first OnStart after returning
            // from the deck screen.
            ANIMAL_GameData.Instance.FromMainMenuDeck = false;
        }
        
        _state = State.kUnkow;
    }

    /// <summary>
    /// After registration, reuses an existing login dialog by re-enabling it, or creates a new one.
    /// </summary>
    private void OnRegisterDone()
    {
        if (_dialogLogin != null)
        {
            _dialogLogin.GetComponent<ANIMAL_FormLogin>().Enable();
            _dialogLogin.SetActive(true);
        }
        else
        {
            ShowDialogLogin();
        }
    }

    /// <summary>
    /// Shows a random message balloon over one randomly picked avatar. This happens at most once
    /// while _avatarBaloonShow stays set. If the picked avatar is offline, nothing shows on this
    /// call.
    /// </summary>
    private void ShowBaloon()
    {
        if (_avatarBaloonShow)
            return;
        
        if (_avatars.Count == 0)
            return;
        
        // Integer Random.Range excludes its upper bound, so index always falls inside the list.
        int index = Random.Range(0, _avatars.Count);
        GameObject avatar = _avatars[index];
        
        if (avatar != null)
        {
            if (!avatar.GetComponent<ANIMAL_Avatar>().Data._online)
                return;
            
            // Text codes run from 200 to 208, because the integer upper bound 209 is excluded.
            avatar.GetComponent<ANIMAL_Avatar>().ShowBaloon(Util_Texts.getText(Random.Range(200, 209)));
            
            _avatarBaloonShow = true;
        }
    }
    
	private void Start()
    {
        Util_File.UseTag("");

        // Logon is cleared and the menu disabled, so nothing is clickable until OnStart chooses
        // between tutorial and login.
        ANIMAL_GameData.Logon = false;

        _buttonsScripts = _buttons.GetComponent<ANIMAL_MainMenuButtons>();        
        Disable();
        
        // Frees assets no longer referenced after the scene change.
        Resources.UnloadUnusedAssets();
        
        ANIMAL_MusicManager.Hall();
        Util_AudioManager.VolumeMusic(ANIMAL_MusicManager.kVolumeHall);
    }
    
    /// <summary>
    /// Shows the login dialog with its form disabled, disables the menu and opens a message box, so
    /// only the message box takes input.
    /// </summary>
    private void HandleOnWriteFile(string file)
    {
        ShowDialogLogin();
        _dialogLogin.GetComponent<ANIMAL_FormLogin>().Disable();
        Disable();
        ShowMessageBox(7, 25, 1);
    }
	
	private void Update()
    {
	    switch (_state)
        {
            case State.kWaitLoading:
                break;
            case State.kWaitLogin:
                break;
            case State.kWaitAction:
                break;
        }

        // Back is accepted only while the menu buttons are enabled, so tutorials and dialogs that
        // disable the menu block it. GetKey is true on every frame the key is held.
        if (_buttonsScripts.Enable && Input.GetKey(KeyCode.Escape))
        {
            HandleController_OnButtonBack(Util_Controller.Instance);
        }
	}
}
