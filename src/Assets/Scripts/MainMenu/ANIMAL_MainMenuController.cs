/*
 * Runs part of the main menu: yes/no dialogs for Facebook login, Facebook logout and quitting on
 * the back button, input locking and unlocking for the menu, and attaching and detaching the
 * menu's handlers on many static events. The field _messageBox holds the single open dialog. A
 * dialog is instantiated from a prefab, its OK/NO handlers are attached and Disable locks the
 * menu. When the user answers, the handlers are detached, the object is destroyed, _messageBox is
 * cleared and __enableWithDelay is started to unlock input. OnDisable undoes OnEnable's
 * subscriptions and tears down any dialog still open.
 */
using UnityEngine;

using Gem.MSDSTools;
using UnityEngine.UI;
using ArabicSupport;

using ChartboostSDK;

public partial class ANIMAL_MainMenuController : MonoBehaviour {    

    /// <summary>
    /// Handles NO on the Facebook login dialog. Both handlers are detached before Destroy so the
    /// controller is no longer reachable through the dialog's events. Clearing _messageBox matters
    /// because HandleController_OnButtonBack and OnDisable test it for null to decide whether a
    /// dialog is open.
    /// </summary>
    void HandleMessageBoxFacebookLogin_OnNO()
	{
        _messageBox.GetComponent<ANIMAL_FormMessageBoxFacebookLogin>().OnOK -= HandleMessageBoxFacebookLogin_OnOK;
        _messageBox.GetComponent<ANIMAL_FormMessageBoxFacebookLogin>().OnNO -= HandleMessageBoxFacebookLogin_OnNO;
        Destroy(_messageBox);
        _messageBox = null;
        StartCoroutine(__enableWithDelay());
    }
	//	========================================================================================== Gestione messageBox Facebook Logout.

	void CreateFormFacebookLogoutMessage() 
	{
		// The logout dialog is shown only when ANIMAL_Facebook reports a logged-on session.
		// Otherwise the call does nothing, and the menu is never disabled.
		if (ANIMAL_Facebook.getInstance ().IsLogon)
		{
			_messageBox = Instantiate (_prefabsDialogMessageBoxFacebookLogout) as GameObject;
			_messageBox.GetComponent<ANIMAL_FormMessageBoxFacebookLogout>().OnOK += HandleMessageBoxFacebookLogout_OnOK;
			_messageBox.GetComponent<ANIMAL_FormMessageBoxFacebookLogout>().OnNO += HandleMessageBoxFacebookLogout_OnNO;	
			_messageBox.SetActive(true);	
			// Menu input is locked only after the dialog is active, so the dialog's own buttons
			// remain the only active controls.
			Disable();
		}
	}

	/// <summary>
	/// On OK the dialog is torn down first and then the logout is requested. Input is unlocked
	/// through the delayed coroutine rather than at once, the same as on NO.
	/// </summary>
	void HandleMessageBoxFacebookLogout_OnOK() 
	{
        _messageBox.GetComponent<ANIMAL_FormMessageBoxFacebookLogout>().OnOK -= HandleMessageBoxFacebookLogout_OnOK;
        _messageBox.GetComponent<ANIMAL_FormMessageBoxFacebookLogout>().OnNO -= HandleMessageBoxFacebookLogout_OnNO;
        Destroy(_messageBox);
        _messageBox = null;
        ANIMAL_Facebook.getInstance().Logout();
        StartCoroutine(__enableWithDelay());
    }

    /// <summary>
    /// On NO the dialog is closed without any Facebook call, and input is unlocked through the same
    /// coroutine path.
    /// </summary>
    void HandleMessageBoxFacebookLogout_OnNO() 
	{
        _messageBox.GetComponent<ANIMAL_FormMessageBoxFacebookLogout>().OnOK -= HandleMessageBoxFacebookLogout_OnOK;
        _messageBox.GetComponent<ANIMAL_FormMessageBoxFacebookLogout>().OnNO -= HandleMessageBoxFacebookLogout_OnNO;
        Destroy(_messageBox);
        _messageBox = null;
        StartCoroutine(__enableWithDelay());
    }




	
	/// <summary>
	/// Wrapper that only opens the logout confirmation. The actual logout happens only if the user
	/// presses OK.
	/// </summary>
	void CallFacebookLogout()
	{
        CreateFormFacebookLogoutMessage ();            
	}
	/// <summary>
	/// Wrapper that only opens the login confirmation dialog.
	/// </summary>
	void CallFacebookLogin()
	{
        CreateFormFacebookLoginMessage();
    }

	//	========================================================================================== Abilitazione/Disabilitazione.	    
	void Enable() 
	{
		// Unlike the dialog handlers, which only start the coroutine, Enable also puts the state
		// machine back into kWaitAction before input is unlocked.
		_state = State.kWaitAction;
	    StartCoroutine (__enableWithDelay());
    }
    
	/// <summary>
	/// Locks input by turning off the button script and the hall scroll. Each one is null-checked,
	/// so a call before they are assigned does nothing.
	/// </summary>
	void Disable() 
	{         
		if (_buttonsScripts!=null) _buttonsScripts.Enable = false;	    
		if (_hallScroll!=null) _hallScroll.Enabled=false;		    
	}   

    //	========================================================================================== Base
    void OnEnable()
    {
        // se il gioco rientra dalla modalità training reimposta il flag.
        ANIMAL_GameData.DUNGEONMODE = false;

        // ========================================================================================== Ascolto Eventi da Login.
        ANIMAL_FormLogin.OnLogin += HandleLogin_OnLogin;
        // These events are static, so a subscription outlives this component unless it is removed.
        // Every += here has a matching -= in OnDisable. Without it, each re-enable would add a
        // duplicate handler, and the handler would keep firing after the menu is disabled.
        ANIMAL_FormLogin.OnExit += HandleLogin_OnExit;
        ANIMAL_FormLogin.OnRegister += HandleLogin_OnRegister;
        ANIMAL_FormLogin.OnErrorLoginMissingPassword += HandleLogin_OnErrorLoginMissingPassword;
        ANIMAL_FormLogin.OnErrorLoginMissingUser += HandleLogin_OnErrorLoginMissingUser;
        ANIMAL_FormLogin.OnRecoverPassword += HandleLogin_OnRecoverPassword;

        // ========================================================================================== Ascolto Eventi da Register.
        ANIMAL_FormRegister.OnExit += HandleRegister_OnExit;
        ANIMAL_FormRegister.OnRegister += HandleRegister_OnRegister;
        // Registration results come through ANIMAL_ServerCallback and not through the register
        // form. This is why both sources are subscribed in this block.
        ANIMAL_ServerCallback.OnRegisterError += HandleRegister_Error;
        ANIMAL_ServerCallback.OnRegisterDone += HandleRegister_Done;

        // ========================================================================================== Ascolto Eventi Server.	    
        ANIMAL_ServerCallback.OnError += HandleServer_OnError;
        ANIMAL_ServerCallback.OnLogon += HandleServer_OnLogon;
        ANIMAL_ServerCallback.OnLoginError += HandleServer_OnLoginError;
        ANIMAL_ServerCallback.OnAlertError += HandleServer_OnAlertError;
        ANIMAL_ServerCallback.OnCreatedNewDeck += HandleServer_OnCreatedNewDeck;
        ANIMAL_ServerCallback.OnLoadedDeck += HandleServer_OnLoadedDeck;
        ANIMAL_ServerCallback.OnAvatarUpdated += HandleServer_OnAvatarUpdated;


        // ========================================================================================== Ascolto Eventi Ping. (test connessione internet)
        ANIMAL_ServerPingWWW.OnPingDone += HandlePing_OnInternetOnLine;
        // Success and failure of the connectivity ping are two separate events, so each needs its
        // own handler.
        ANIMAL_ServerPingWWW.OnPingError += HandlePing_OnInternetOffLine;

        // ========================================================================================== Ascolto Eventi Download Carte
        ANIMAL_ServerDownloadCards.OnImagesError += HandleDownload_OnDownloadImagesError;
        ANIMAL_ServerDownloadCards.OnImagesDownloaded += HandleDownload_OnImagesDownloaded;

        // ========================================================================================== Ascolto Eventi Update Carte
        ANIMAL_ServerUpdateCards.OnImagesUpdated += HandleUpdate_OnImagesUpdated;
        // An update failure is routed to a handler in the Download family, not the Update family.
        // Keep this pairing when renaming.
        ANIMAL_ServerUpdateCards.OnImagesUpdateError += HandleDownload_OnUpdateImagesError;

        // ========================================================================================== Ascolto Eventi Pulsanti
        ANIMAL_MainMenuButtons.OnButtonDeck += HandleButtons_OnButtonDeck;
        ANIMAL_MainMenuButtons.OnButtonCreateGame += HandleButtons_OnButtonCreateGame;
        ANIMAL_MainMenuButtons.OnButtonAcceptChallenge += HandleButtons_OnButtonAcceptChallenge;
        ANIMAL_MainMenuButtons.OnButtonVS += HandleButtons_OnButtonVS;
        // Unlike the other button handlers, the shop button is bound to a handler named after the
        // event source.
        ANIMAL_MainMenuButtons.OnButtonShop += ANIMAL_MainMenuButtons_OnButtonShop;
        ANIMAL_MainMenuButtons.OnButtonProfile += HandleButtons_OnButtonProfile;
        ANIMAL_MainMenuButtons.OnButtonTraining += HandleButtons_OnButtonTraining;        
        ANIMAL_MainMenuButtons.OnButtonLogout += HandleButtons_OnButtonLogout;
        ANIMAL_MainMenuButtons.OnButtonLeaderboard += HandleButtons_OnButtonLeaderboard;
        ANIMAL_MainMenuButtons.OnButtonReload += HandleButtons_OnButtonReload;
        ANIMAL_MainMenuButtons.OnButtonMore += HandleButtons_OnButtonMore;
        ANIMAL_MainMenuButtons.OnButtonNewCard += HandleButtons_OnButtonNewCard;
        ANIMAL_MainMenuButtons.OnButtonNotice += HandleButtons_OnButtonNotice;
        ANIMAL_MainMenuButtons.OnButtonFavorites += HandleButtons_OnButtonFavorites;
        // The black-counter handler uses the singular HandleButton_ prefix, which OnDisable must
        // also use to detach it.
        ANIMAL_MainMenuButtons.OnButtonBlackCounter += HandleButton_OnButtonBlackCounter;

        
        // ========================================================================================== Ascolto Eventi Bottoni Scroll
        ANIMAL_FilterButtonMatchClosed.OnPressButton += HandleButtonMatchClosed_OnPressButton;
        ANIMAL_FilterButtonMatchCombat.OnPressButton += HandleButtonMatchCombat_OnPressButton;
        ANIMAL_FilterButtonMatchPending.OnPressButton += HandleButtonMatchPending_OnPressButton;
        ANIMAL_FilterButtonMatchAccept.OnPressButton += HandleButtonMatchAccept_OnPressButton;
        ANIMAL_FilterButtonChallengeAvatar.OnPressButton += HandleButtonChallengeAvatar_OnPressButton;
        // Both the challenge filter and the ranking filter buttons call the same handler.
        ANIMAL_FilterButtonClassificaAvatar.OnPressButton += HandleButtonChallengeAvatar_OnPressButton;

        ANIMAL_Avatar.OnAvatarPressed += HandleAvatar_OnAvatarPressed;
        ANIMAL_Avatar.OnAvatarBaloonShowed += HandleAvatar_OnAvatarBaloonShowed;

        // Both outcomes of the new-challenge check are handled, so the menu hears whether or not a
        // challenge exists.
        ANIMAL_CheckNewChallenge.OnPlayerHaveChallenge += HandleServer_OnPlayerHaveChallenge;
        ANIMAL_CheckNewChallenge.OnPlayerNoChallenge += HandleServer_OnPlayerNoChallenge;

        ANIMAL_Facebook.OnLogon += HandleFacebook_OnLogon;
        ANIMAL_Facebook.OnLogut += HandleFacebook_OnLogut;
        ANIMAL_Facebook.OnError += HandleFacebook_OnError;

        // IAP
		ANIMAL_Purchaser.OnClose += ANIMAL_Purchaser_OnClose;
		// While the purchase UI is open the menu is locked, and it is re-enabled when that UI
		// closes (see the two handlers below).
		ANIMAL_Purchaser.OnOpen += ANIMAL_Purchaser_OnOpen;        


        // Write File in Download
        Util_Texture2D.OnWriteFile += HandleOnWriteFile;

    
        // ========================================================================================== Ascolto Changing Language
        Util_Texts.OnDownloadedText += HandleTexts_OnDownloadedText;        

        
        // The back-button source may be missing, so subscription is skipped when its Instance is
        // null. OnDisable applies the same guard when detaching.
        if (Util_Controller.Instance) Util_Controller.Instance.OnButtonBack += HandleController_OnButtonBack;
            
        
        // Calls ShowBaloon by name first after 6 seconds and then every 6 seconds. The string is
        // not checked at compile time, so renaming ShowBaloon silently stops the calls.
        // CancelInvoke in OnDisable stops the repetition.
        InvokeRepeating("ShowBaloon",6,6);

        // The Facebook button's look is set from the SDK's login state each time the menu is
        // enabled.
        if (Facebook.Unity.FB.IsLoggedIn)
            EnableFacebookButtonON();
        else EnableFacebookButtonOFF();

        // An interstitial is cached at the Default location only once Chartboost reports it is
        // initialized. Otherwise no ad is requested.
        if (Chartboost.isInitialized())
        {            
            Chartboost.cacheInterstitial(CBLocation.Default);
        }
        
    }

    /// <summary>
    /// IAP :/
    /// </summary>
	private void ANIMAL_Purchaser_OnOpen()
	{
		// Locks the menu while the purchase UI is open.
		Disable();
	}
    /// <summary>
    /// IAP :/
    /// </summary>
    private void ANIMAL_Purchaser_OnClose()
    {
		// Goes through Enable and not just the coroutine, so the state also returns to kWaitAction
		// after the purchase UI closes.
		Enable ();
    }        


    /// <summary>
    /// Se le lingue sono aggiornate dal server
    /// </summary>
    private void HandleTexts_OnDownloadedText()
    {
        // Only logs the updated text table. No on-screen text is refreshed here.
        Debug.Log(Util_Texts.getInstance().ToString());
    }

    /// <summary>
    /// Gestisce il tasto back
    /// </summary>
    /// <param name="instance"></param>
    private void HandleController_OnButtonBack(Util_Controller instance)
    {
        // The exit prompt opens only when the hall scroll is enabled and no dialog is open. A back
        // press while another dialog is up, or while the menu is locked, is ignored, and this also
        // stops the exit dialog from stacking on itself.
        if (_hallScroll.Enabled && _messageBox==null)
        {
            // The menu is locked before the dialog appears, so the scroll and buttons can't react
            // while the prompt is shown.
            Disable();

            _messageBox = Instantiate(_prefabsDialogMessageBoxExit) as GameObject;
            // The caption is left empty and the body text is looked up in Util_Texts with id
            // 20041.
            _messageBox.GetComponent<ANIMAL_FormMessageBox>().setCaption(string.Empty);
            _messageBox.GetComponent<ANIMAL_FormMessageBox>().setText(Util_Texts.getText(20041));
            _messageBox.GetComponent<ANIMAL_FormMessageBox>().OnOK += HandleMessageExit_OnOK;
            _messageBox.GetComponent<ANIMAL_FormMessageBox>().OnNO += HandleMessageExit_OnNO;
            _messageBox.SetActive(true);
        }
    }



    /// <summary>
    /// Handles OK on the exit prompt by quitting the application.
    /// </summary>
    private void HandleMessageExit_OnOK()
    {
        // Destroy takes effect only at the end of the frame, so the dialog is hidden first to
        // remove it from view at once.
        _messageBox.SetActive(false);

        _messageBox.GetComponent<ANIMAL_FormMessageBox>().OnOK -= HandleMessageExit_OnOK;
        _messageBox.GetComponent<ANIMAL_FormMessageBox>().OnNO -= HandleMessageExit_OnNO;
        Destroy(_messageBox);
        _messageBox = null;
        // Application.Quit is requested after the dialog cleanup, so _messageBox is already null
        // if the quit does not end the app right away.
        Application.Quit();
    }

    /// <summary>
    /// Handles NO on the exit prompt: it closes the dialog and unlocks input through the delayed
    /// coroutine.
    /// </summary>
    private void HandleMessageExit_OnNO()
    {
        _messageBox.GetComponent<ANIMAL_FormMessageBox>().OnOK -= HandleMessageExit_OnOK;
        _messageBox.GetComponent<ANIMAL_FormMessageBox>().OnNO -= HandleMessageExit_OnNO;
        Destroy(_messageBox);
        _messageBox = null;
        StartCoroutine(__enableWithDelay());	
    }

    /// <summary>
    /// Detaches the handlers attached in OnEnable, tears down the challenge form and any open
    /// dialog, and stops the repeating balloon call.
    /// </summary>
    void OnDisable()
    {
        // ========================================================================================== Ascolto Eventi Linguaggio
        Util_Texts.OnDownloadedText -= HandleTexts_OnDownloadedText;  

        // ========================================================================================== Ascolto Eventi da Login
        ANIMAL_FormLogin.OnLogin -= HandleLogin_OnLogin;
        ANIMAL_FormLogin.OnExit -= HandleLogin_OnExit;		
        ANIMAL_FormLogin.OnRegister -= HandleLogin_OnRegister;
        // This line removes the same OnLogin handler again. Removing a handler that is no longer
        // attached has no effect in C#.
        ANIMAL_FormLogin.OnLogin -= HandleLogin_OnLogin;
        ANIMAL_FormLogin.OnErrorLoginMissingPassword -= HandleLogin_OnErrorLoginMissingPassword;
        ANIMAL_FormLogin.OnErrorLoginMissingUser -= HandleLogin_OnErrorLoginMissingUser;
        ANIMAL_FormLogin.OnRecoverPassword -= HandleLogin_OnRecoverPassword;

        // ========================================================================================== Ascolto Eventi da Register
        ANIMAL_FormRegister.OnExit -= HandleRegister_OnExit;
        ANIMAL_FormRegister.OnRegister -= HandleRegister_OnRegister;
        ANIMAL_ServerCallback.OnRegisterError -= HandleRegister_Error;
        ANIMAL_ServerCallback.OnRegisterDone -= HandleRegister_Done;

        // ========================================================================================== Ascolto Eventi Server.	    
        ANIMAL_ServerCallback.OnError -= HandleServer_OnError;
        ANIMAL_ServerCallback.OnLogon -= HandleServer_OnLogon;
        ANIMAL_ServerCallback.OnLoginError -= HandleServer_OnLoginError;
        ANIMAL_ServerCallback.OnAlertError -= HandleServer_OnAlertError;
        ANIMAL_ServerCallback.OnCreatedNewDeck -= HandleServer_OnCreatedNewDeck;
        ANIMAL_ServerCallback.OnLoadedDeck -= HandleServer_OnLoadedDeck;
        ANIMAL_ServerCallback.OnAvatarUpdated -= HandleServer_OnAvatarUpdated;


        // ========================================================================================== Ascolto Eventi Ping. (test connessione internet)
        ANIMAL_ServerPingWWW.OnPingDone -= HandlePing_OnInternetOnLine;
        ANIMAL_ServerPingWWW.OnPingError -= HandlePing_OnInternetOffLine;

        // ========================================================================================== Ascolto Eventi Download Carte
        ANIMAL_ServerDownloadCards.OnImagesError -= HandleDownload_OnDownloadImagesError;
        ANIMAL_ServerDownloadCards.OnImagesDownloaded -= HandleDownload_OnImagesDownloaded;

        // ========================================================================================== Ascolto Eventi Update Carte
        ANIMAL_ServerUpdateCards.OnImagesUpdated -= HandleUpdate_OnImagesUpdated;
        ANIMAL_ServerUpdateCards.OnImagesUpdateError -= HandleDownload_OnUpdateImagesError;

        // ========================================================================================== Ascolto Eventi Pulsanti
        ANIMAL_MainMenuButtons.OnButtonDeck -= HandleButtons_OnButtonDeck;
        ANIMAL_MainMenuButtons.OnButtonCreateGame -= HandleButtons_OnButtonCreateGame;
        ANIMAL_MainMenuButtons.OnButtonAcceptChallenge -= HandleButtons_OnButtonAcceptChallenge;
        ANIMAL_MainMenuButtons.OnButtonVS -= HandleButtons_OnButtonVS;
        ANIMAL_MainMenuButtons.OnButtonShop -= ANIMAL_MainMenuButtons_OnButtonShop;
        ANIMAL_MainMenuButtons.OnButtonProfile -= HandleButtons_OnButtonProfile;
        ANIMAL_MainMenuButtons.OnButtonLogout -= HandleButtons_OnButtonLogout;		
        ANIMAL_MainMenuButtons.OnButtonTraining -= HandleButtons_OnButtonTraining;
        ANIMAL_MainMenuButtons.OnButtonReload -= HandleButtons_OnButtonReload;
        ANIMAL_MainMenuButtons.OnButtonMore -= HandleButtons_OnButtonMore;
        ANIMAL_MainMenuButtons.OnButtonNewCard -= HandleButtons_OnButtonNewCard;
        ANIMAL_MainMenuButtons.OnButtonNotice -= HandleButtons_OnButtonNotice;
        ANIMAL_MainMenuButtons.OnButtonLeaderboard -= HandleButtons_OnButtonLeaderboard;
        ANIMAL_MainMenuButtons.OnButtonFavorites -= HandleButtons_OnButtonFavorites;
        // The singular HandleButton_ name matches the one used when subscribing. A mismatch here
        // would leave the handler attached.
        ANIMAL_MainMenuButtons.OnButtonBlackCounter -= HandleButton_OnButtonBlackCounter;

        // ========================================================================================== Ascolto Eventi Menu Scroll        
        ANIMAL_FilterButtonMatchClosed.OnPressButton -= HandleButtonMatchClosed_OnPressButton;
        ANIMAL_FilterButtonMatchCombat.OnPressButton -= HandleButtonMatchCombat_OnPressButton;
        ANIMAL_FilterButtonMatchPending.OnPressButton -= HandleButtonMatchPending_OnPressButton;
        ANIMAL_FilterButtonMatchAccept.OnPressButton -= HandleButtonMatchAccept_OnPressButton;
        ANIMAL_FilterButtonChallengeAvatar.OnPressButton -= HandleButtonChallengeAvatar_OnPressButton;
        // Both filter buttons were bound to one handler, so each must detach it on its own.
        ANIMAL_FilterButtonClassificaAvatar.OnPressButton -= HandleButtonChallengeAvatar_OnPressButton;

        ANIMAL_Avatar.OnAvatarPressed -= HandleAvatar_OnAvatarPressed;
        ANIMAL_Avatar.OnAvatarBaloonShowed -= HandleAvatar_OnAvatarBaloonShowed;
        // IAP
        ANIMAL_Purchaser.OnClose -= ANIMAL_Purchaser_OnClose;
		ANIMAL_Purchaser.OnOpen -= ANIMAL_Purchaser_OnOpen;        

        // Write File in Download
        Util_Texture2D.OnWriteFile -= HandleOnWriteFile;
        
        // Any open challenge form is closed along with the menu.
        DestroyChallengeForm();

        // A dialog may still be open when the menu is disabled. Its type is found by probing its
        // components, and only the handlers matching that type are detached. GetComponent gives
        // null when the component is absent, and Unity treats that as false.
        if (_messageBox!=null)
        {

            if ( _messageBox.GetComponent<ANIMAL_FormMessageBox>()) _messageBox.GetComponent<ANIMAL_FormMessageBox>().OnOK -= HandleMessageBox_OnOK;

            if (_messageBox.GetComponent<ANIMAL_FormMessageBoxFacebookLogout>())
            {
                _messageBox.GetComponent<ANIMAL_FormMessageBoxFacebookLogout>().OnOK -= HandleMessageBoxFacebookLogout_OnOK;
                _messageBox.GetComponent<ANIMAL_FormMessageBoxFacebookLogout>().OnNO -= HandleMessageBoxFacebookLogout_OnNO;
            }

            if (_messageBox.GetComponent<ANIMAL_FormMessageBoxFacebookLogin>())
            {
                _messageBox.GetComponent<ANIMAL_FormMessageBoxFacebookLogin>().OnOK -= HandleMessageBoxFacebookLogin_OnOK;
                _messageBox.GetComponent<ANIMAL_FormMessageBoxFacebookLogin>().OnNO -= HandleMessageBoxFacebookLogin_OnNO;
               
            }
            // The dialog is destroyed and the field cleared, so a later OnEnable starts with no
            // dialog open and the back button can open its prompt again.
            Destroy(_messageBox);
            _messageBox = null;            
        }


        ANIMAL_CheckNewChallenge.OnPlayerHaveChallenge -= HandleServer_OnPlayerHaveChallenge;
        ANIMAL_CheckNewChallenge.OnPlayerNoChallenge -= HandleServer_OnPlayerNoChallenge;

        ANIMAL_Facebook.OnLogon -= HandleFacebook_OnLogon;
        ANIMAL_Facebook.OnLogut -= HandleFacebook_OnLogut;
        ANIMAL_Facebook.OnError -= HandleFacebook_OnError;

        // Mirrors the null guard used when subscribing to the back button.
        if (Util_Controller.Instance != null) Util_Controller.Instance.OnButtonBack -= HandleController_OnButtonBack;

        // Stops the ShowBaloon repetition started with InvokeRepeating. Without it the calls would
        // continue while the component is disabled.
        CancelInvoke();
    }             

}
