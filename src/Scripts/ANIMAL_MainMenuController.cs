/*
 * Runs the main-menu hall through a login session. Server callbacks for logon, login failure and
 * general errors close whichever transient forms are open, then either reopen the login dialog
 * under a message box or carry the logon forward. A successful logon may first fetch a
 * changed-version alert, limited by a static per-run flag and by a counter stored in a local file
 * across launches. After that, ContinueLogon sets the download state, starts the avatar and
 * card-download coroutines, and starts a periodic avatar ping that loops while
 * ANIMAL_GameData.Logon stays true. Losing the connection collapses the open forms and falls back
 * to the Gioca path, which opens either the main menu or, on the first run, a tutorial. Dialog
 * instances live in private fields whose null value means "not open".
 */
using System;
using UnityEngine;
using System.Xml.Linq;
using System.Collections;
using System.Collections.Generic;

public partial class ANIMAL_MainMenuController : MonoBehaviour
{
    /// <summary>
    /// When ticked in the Inspector, HandlePraticaAndGioca_OnGioca ignores the saved _tutorial1
    /// flag, so the first tutorial is shown on every entry instead of only the first one.
    /// </summary>
    public bool _checkTutorial = false;

    /// <summary>
    /// Prefab templates that the handlers clone with Instantiate; a clone is kept in a matching
    /// private field whenever the controller must later unsubscribe from its events and destroy it.
    /// </summary>
    [Header("PREFABS")]
    public GameObject _prefabsDialogRegister;
    public GameObject _prefabsDialogLogin;
    public GameObject _prefabsDialogMessageBox;
    public GameObject _prefabsDialogMessageBoxUpdate;
    public GameObject _prefabsDialogMessageBoxBig;
    public GameObject _prefabsDialogMessageAlertChangedVersion;
    public GameObject _prefabsDialogMessageBoxFacebook;
    public GameObject _prefabsDialogMessageBoxFacebookLogin;
    public GameObject _prefabsDialogMessageBoxFacebookLogout;
    public GameObject _prefabsDialogMessageBoxExit;
    public GameObject _prefabsDialogMessageQuestion;
    public GameObject _prefabsDialogDownload;
    public GameObject _prefabsDialogUpdate;
    public GameObject _prefabsChallenge;
    public GameObject _prefabsClassifica;
    public GameObject _prefabsChallengeRecordPartiteInCorso;
    public GameObject _prefabsChallengeRecordPartiteInAttesa;
    public GameObject _prefabsChallengeRecordPartiteAccetta;
    public GameObject _prefabsChallengeRecordPartiteChiuso;
    public GameObject _prefabsChallengeAvatars;
    public GameObject _prefabsClassificaAvatars;
    public GameObject _prefabsAttendere;
    public GameObject _prefabsAvatar;
    public GameObject _prefabsMore;
    public GameObject _prefabsSearch;
    public GameObject _prefabsFavoriteForm;
    public GameObject _prefabsInfoCharacter;
    public GameObject _prefabsAvatarProfile;
    public GameObject _prefabsTutorialLeft;
    public GameObject _prefabsTutorialRight;
    public GameObject _prefabsTutorialMission;
    public GameObject _prefabsTutorialNotice;
    public GameObject _prefabsTutorialDungeon;
    public GameObject _prefabsCredits;
    public GameObject _prefabsRegisterCard;
    public GameObject _prefabsRecoverPassword;
    public GameObject _prefabsPraticaAndGioca;
    public GameObject _prefabsMainMenu;
    public GameObject _prefabsTitleGame;
    public GameObject _prefabsBlackCardsCounter;
    public GameObject _prefabsDaily;
    public GameObject _blackCardsWin;

    [Space(10)] [Header("GameObject dove risiedono tutti i pulsanti della scena")]
    public GameObject _buttons;

    [Header("Loading per quando si carica il mazzo di carte")]
    [Space(10)]
    public GameObject _loadingToDeck;

    [Space(10)]
    [Header("Loading per quando si carica la sfida")]
    public GameObject _loadingToGame;

    [Space(10)]
    [Header("Loading per quando si carica lo shop")]
    public GameObject _loadingToShop;

    [Space(10)]
    [Header("Loading per quando si carica la scena per creare il mazzo Sfida")]
    public GameObject _loadingToDeckGame;

    [Space(10)]
    [Header("Loading per quando si carica la scena Dungeon")]
    public GameObject _loadingToDungeon;

    [Space(10)]
    [Header("Lista locators dove appariranno gli avatar")]
    public GameObject _avatarsLocators;

    [Space(10)]
    [Header("GameObject per la gestione delle NEWS")]
    public ANIMAL_Notice _notice;

    [Header("Pulsante di logout")]
    [Space(10)]
    public GameObject _buttonLogout;

    [Space(10)]
    [Header("Pulsante di login a facebook")]
    public GameObject _buttonFacebookLogin;

    [Space(10)]
    [Header("Pulsante di logout da facebook")]
    public GameObject _buttonFacebookLogout;

    [Space(10)]
    [Header("GameObject che fa il check per controllare se ci sono missioni o meno")]
    public GameObject _newChallengeController;

    [Header("Pulsante New che appare a centro HALL")]
    [Space(10)]
    public GameObject _buttonNotice;

    [Space(10)][Header("Gestione Scroll")]
    public ANIMAL_Scroll _hallScroll;

    [Space(5)]
    public GameObject _prefabsNews;

    [Space(5)]
    public GameObject _newsObject;

    /// <summary>
    /// Live instances of open forms, or null when closed; the handlers test these against null to
    /// decide which forms to tear down and which path to take next.
    /// </summary>
    private GameObject _dialogLogin = null;
    private GameObject _dialogRegister = null;
    private GameObject _dialogRecoverPassword = null;
    private List<GameObject> _avatars = new List<GameObject>();
    private ANIMAL_MainMenuButtons _buttonsScripts = null;
    private GameObject _challengeForm = null;
    private GameObject _classificaForm = null;
    private GameObject _attendere = null;
    private GameObject _messageBox = null;
    private GameObject _formSearch = null;
    private GameObject _favoriteForm = null;
    private GameObject _infoCharacter = null;
    private GameObject _avatarProfile = null;
    private GameObject _tutorial = null;
    private GameObject _more = null;
    private GameObject _credits = null;
    private GameObject _registerCard = null;
    private GameObject _recoverPassword = null;
    private ANIMAL_ServerProtocol.FILTER_MATCH.Data pDataMatchToErase;
    private GameObject _praticaAndGioca = null;
    private GameObject _mainMenu = null;
    /// <summary>
    /// Static, so the changed-version alert is fetched at most once per run of the app even if this
    /// controller is created again; the counter file limits it separately across launches.
    /// </summary>
    private static bool _checkAlertMessage = false;
    private bool _avatarBaloonShow = false;
    private bool _busy = false;

    /// <summary>
    /// Set to kWaitDownloadCards by ContinueLogon; the offline handler reads it to tell a drop
    /// during the logon download apart from a drop at any other time.
    /// </summary>
    private State _state;
    private static bool _thereAreIncompatibleCard = false;
    private static bool _daily = false;
    private GameObject _dailyGameObject = null;


    /// <summary>
    /// Disables the menu before showing the purchase error text, with no OK handler attached to the
    /// box.
    /// </summary>
    public void IAP_ErrorPurchase(string message)
    {
        Disable();

        ShowMessageBox("Error", message, 0, null);
    }

    /// <summary>
    /// Returns true when the server version differs from the local one in either direction, after
    /// disabling the menu and opening a box: text 20015 when the server is higher (local 1.2,
    /// server 1.3), text 20016 when the local build is higher. On an exact float match it does
    /// nothing and returns false, so callers should halt their own flow only on true.
    /// </summary>
    private bool CheckVersion(float version)
    {
        if(version != ANIMAL_GameVersion.Version)
        {
            Disable();

            if(ANIMAL_GameVersion.Version < version)
            {
                ShowMessageBox(Util_Texts.getText(20014), Util_Texts.getText(20015), 100, HandleMessageBox_CheckVersion);
            }
            else
            {
                ShowMessageBox(Util_Texts.getText(20014), Util_Texts.getText(20016), 100, HandleMessageBox_CheckVersion);
            }

            return true;
        }

        return false;
    }
    /// <summary>
    /// Closes the version box, then re-enables whatever lies beneath it: the enemy profile if one
    /// is open, nothing while the _attendere overlay exists, and otherwise the whole menu through
    /// __enableWithDelay.
    /// </summary>
    private void HandleMessageBox_CheckVersion()
    {
        if(_messageBox != null)
        {
            // Unsubscribing before Destroy keeps the destroyed box's OnOK from still pointing at
            // this controller; the same order is used for every form below.
            _messageBox.GetComponent<ANIMAL_FormMessageBox>().OnOK -= HandleMessageBox_CheckVersion;
            Destroy(_messageBox);
            _messageBox = null;
        }

        if(_infoCharacter != null)
        {
            _infoCharacter.GetComponent<ANIMAL_AvatarEnemyProfile>().Enable();
        }
        else if(_attendere != null)
        {
            // nothing..
        }
        else
        {
            StartCoroutine(__enableWithDelay());
        }
    }

    /// <summary>
    /// Only one box is tracked in _messageBox, so when one is already open the offline notice is
    /// skipped rather than replacing it and losing its handler.
    /// </summary>
    private void CheckConnection()
    {
        if (!ANIMAL_ServerPingWWW.IsConnect)
        {
            if (_messageBox != null) return;

            ShowMessageBox(9, 10, 10);
        }
    }

    private void HandlePing_OnInternetOnLine()
    {
        ANIMAL_SafeSaveCards.Restore();
    }

    /// <summary>
    /// Returns early while a tutorial or the credits are showing; otherwise it closes the forms
    /// that need the server and falls back to the Gioca entry path.
    /// </summary>
    private void HandlePing_OnInternetOffLine()
    {
        if (_tutorial != null)
        {
            return;
        }

        if(_credits != null)
        {
            return;
        }

        if(_recoverPassword != null)
        {
            _recoverPassword.GetComponent<ANIMAL_FormRecoverPassword>().OnOK -= HandleRecoverPassword_OnOK;
            _recoverPassword.GetComponent<ANIMAL_FormRecoverPassword>().OnError -= HandleRecoverPassword_OnError;
            Destroy(_recoverPassword);
            _recoverPassword = null;
        }

        if(_registerCard != null)
        {
            _registerCard.GetComponent<ANIMAL_FormRegisterCard>().OnRegisterCard -= HandleRegisterCard_OnRegisterCard;
            _registerCard.GetComponent<ANIMAL_FormRegisterCard>().OnClose -= HandleRegisterCard_OnClose;
            Destroy(_registerCard);
            _registerCard = null;
        }

        if(_attendere != null)
        {
            Destroy(_attendere);
            _attendere = null;
        }

        if(_more != null)
        {
            _more.GetComponent<ANIMAL_MainMenuMore>().OnMainMenuMoreExit -= HandleMainMenuMore_OnMainMenuExit;
            _more.GetComponent<ANIMAL_MainMenuMore>().OnMainMenuMoreCredits -= HandleMainMenuMore_OnMainMenuMoreCredits;
            Destroy(_more);
            _more = null;
        }

        DestroyChallengeForm();
        DestroyMainMenu();
        DestroyFavoriteForm();

        // A drop during the logon download only removes the login dialog; any other drop also
        // clears the message box, avatars, avatar profile and logout button before the same
        // fallback.
        if(_state == State.kWaitDownloadCards)
        {
            Destroy(_dialogLogin);

            ShowMainMenuPraticaAndGioca();
        }
        else
        {
            if (_messageBox != null)
            {
                _messageBox.GetComponent<ANIMAL_FormMessageBox>().OnOK -= HandleMessageBox_OnOK;
                Destroy(_messageBox);
                _messageBox = null;
            }

            // Destroy only queues each avatar for removal, so the list is cleared afterwards to
            // drop the references to objects that are about to die.
            foreach (GameObject gobj in _avatars)
            {
                Destroy(gobj);
            }

            if (_avatarProfile != null)
            {
                _avatarProfile.GetComponent<ANIMAL_AvatarProfile>().OnExit -= HandleAvatarProfile_OnExit;
                Destroy(_avatarProfile);
            }

            _buttonLogout.SetActive(false);

            _avatars.Clear();

            ShowMainMenuPraticaAndGioca();
        }
    }

    /// <summary>
    /// No choice is offered here: the call goes straight into the Gioca handler.
    /// </summary>
    private void ShowMainMenuPraticaAndGioca()
    {
        HandlePraticaAndGioca_OnGioca();
    }
    /// <summary>
    /// Does nothing when the form is not open, which lets both handlers call it unconditionally,
    /// including when Gioca is reached from the offline fallback with no form shown.
    /// </summary>
    private void DestroyMainMenuPraticaAndGioca()
    {
        if (_praticaAndGioca != null)
        {
            _praticaAndGioca.GetComponent<ANIMAL_MainMenuPraticaAndGioca>().OnGioca -= HandlePraticaAndGioca_OnGioca;
            _praticaAndGioca.GetComponent<ANIMAL_MainMenuPraticaAndGioca>().OnPratica -= HandlePraticaAndGioca_OnPratica;
            Destroy(_praticaAndGioca);
            _praticaAndGioca = null;
        }
    }
    /// <summary>
    /// Pratica runs with ANIMAL_GameData.OFFLINE set to true, and the loading object for the
    /// deck-game scene takes the place of the destroyed form.
    /// </summary>
    private void HandlePraticaAndGioca_OnPratica()
    {
        ANIMAL_GameData.OFFLINE = true;

        DestroyMainMenuPraticaAndGioca();

        _loadingToDeckGame.SetActive(true);
    }
    /// <summary>
    /// PlayerPrefs.GetInt returns 0 for a missing key, so on the first run tutorial is false. The
    /// flag is then stored as 1, and the right-hand tutorial with texts 3000 to 3003 opens over a
    /// disabled menu. On later runs (stored 1 &gt; 0) the main menu is created directly.
    /// </summary>
    private void HandlePraticaAndGioca_OnGioca()
    {
        ANIMAL_GameData.OFFLINE = false;

        DestroyMainMenuPraticaAndGioca();

        bool tutorial = PlayerPrefs.GetInt("_tutorial1") > 0;

        if (_checkTutorial)
        {
            tutorial = false;
        }

        if (tutorial)
        {
            CreateMainMenu();
        }
        else
        {
            // The flag is saved before the tutorial starts, so quitting partway through still
            // counts the tutorial as seen.
            PlayerPrefs.SetInt("_tutorial1", 1);
            PlayerPrefs.Save();

            Disable();

            _tutorial = Instantiate(_prefabsTutorialRight) as GameObject;
            _tutorial.SetActive(true);
            _tutorial.GetComponent<ANIMAL_Tutorial>().AddTexts(new int[]{ 3000, 3001, 3002, 3003 });
            _tutorial.GetComponent<ANIMAL_Tutorial>().OnTutorialFinished += HandleTutorial_OnTutorialFinished_Tutorial1;
        }
    }

    /// <summary>
    /// A failed first image download returns to the login dialog, disabled beneath the error box.
    /// </summary>
    private void HandleDownload_OnDownloadImagesError()
    {
        ShowDialogLogin();
        _dialogLogin.GetComponent<ANIMAL_FormLogin>().Disable();

        ShowMessageBox(7, 13, 1);
    }
    /// <summary>
    /// A failed image update does not stop the hall: avatars are still created, and the error box
    /// is shown alongside them.
    /// </summary>
    private void HandleDownload_OnUpdateImagesError()
    {
        StartCoroutine(CreateAvatars());

        ShowMessageBox(4, 13, 1);
    }
    /// <summary>
    /// The image count is not read here.
    /// </summary>
    private void HandleUpdate_OnImagesUpdated(int count)
    {
        StartCoroutine(CreateAvatars());
    }
    private void HandleDownload_OnImagesDownloaded(int count)
    {
        Instantiate(_prefabsDialogUpdate);
    }

    /// <summary>
    /// Clearing Logon also ends the __avatarPing loop at its next check. Unlike the login-error
    /// path, this handler reopens nothing and only logs the error after closing the transient
    /// forms.
    /// </summary>
    private void HandleServer_OnError(string error)
    {
        ANIMAL_GameData.Logon = false;

        if(_attendere != null)
        {
            Destroy(_attendere);
            _attendere = null;
        }

        if(_credits != null)
        {
            _credits.GetComponent<ANIMAL_MainMenuCredits>().OnFinished -= HandleCredits_OnFinished;
            Destroy(_credits);
            _credits = null;
        }

        if(_recoverPassword != null)
        {
            _recoverPassword.GetComponent<ANIMAL_FormRecoverPassword>().OnOK -= HandleRecoverPassword_OnOK;
            _recoverPassword.GetComponent<ANIMAL_FormRecoverPassword>().OnError -= HandleRecoverPassword_OnError;
            Destroy(_recoverPassword);
            _recoverPassword = null;
        }

        if(_registerCard != null)
        {
            _registerCard.GetComponent<ANIMAL_FormRegisterCard>().OnRegisterCard -= HandleRegisterCard_OnRegisterCard;
            _registerCard.GetComponent<ANIMAL_FormRegisterCard>().OnClose -= HandleRegisterCard_OnClose;
            Destroy(_registerCard);
            _registerCard = null;
        }

        if(_more != null)
        {
            _more.GetComponent<ANIMAL_MainMenuMore>().OnMainMenuMoreExit -= HandleMainMenuMore_OnMainMenuExit;
            _more.GetComponent<ANIMAL_MainMenuMore>().OnMainMenuMoreCredits -= HandleMainMenuMore_OnMainMenuMoreCredits;
            Destroy(_more);
            _more = null;
        }

        DebugConsole.LogError(error);
    }

    /// <summary>
    /// Adds Time.deltaTime each frame and sends a ping once t exceeds 5 seconds; at 60 fps that is
    /// after roughly 300 frames. t is reset before the request, and the coroutine is suspended
    /// while waiting for the response, so that waiting time does not count toward the next
    /// interval.
    /// </summary>
    private IEnumerator __avatarPing()
    {
        float t = 0;

        // ContinueLogon starts this loop only when Logon changes from false to true; the error and
        // login-error handlers set it back to false, which ends the loop.
        while (ANIMAL_GameData.Logon)
        {
            t = t + Time.deltaTime;
            if (t > 5)
            {
                t = 0;

                string url = ANIMAL_Urls.kAvatarPing;

                yield return new WaitForEndOfFrame();

                WWWForm form = new WWWForm();
                form.AddField("user_id", ANIMAL_GameData.Instance.Player.GetID().ToString());
                form.AddField("version", ANIMAL_GameVersion.Version.ToString());

                WWW www = new WWW(url, form);

                yield return www;

                if (!string.IsNullOrEmpty(www.error))
                {
                    DebugConsole.LogError(www.error);
                }
                else
                {
                    DebugConsole.LogError("Ping done");
                }
            }
            yield return new WaitForEndOfFrame();
        }
    }

    /// <summary>
    /// Posts the player id to the rank-update URL once per logon. A network error is shown to the
    /// player in a box, while a success only logs the response text.
    /// </summary>
    private IEnumerator __updateRank()
    {
        yield return new WaitForEndOfFrame();

        WWWForm form = new WWWForm();
        form.AddField("user_id", ANIMAL_GameData.Instance.Player.GetID().ToString());
        WWW www = new WWW(ANIMAL_Urls.kRankUpdate, form);

        yield return www;

        if (!string.IsNullOrEmpty(www.error))
        {
            DebugConsole.LogError(www.error);

            ShowMessageBox("Error", www.error, 0, null);
        }
        else
        {
            Debug.Log(www.text);
        }
    }

    /// <summary>
    /// Closes leftover forms, then decides whether to fetch the changed-version alert. A counter in
    /// _checkalert.bin (0 when the file is absent) allows the fetch on the first three logons
    /// across launches, and the static flag allows one per run. For example, a stored 2 means fetch
    /// and write 3; on the next launch 3 skips to ContinueLogon. Texts, game properties, dungeon
    /// data and the rank update are requested in both cases.
    /// </summary>
    private void HandleServer_OnLogon(string arg0)
    {
        if(_attendere != null)
        {
            Destroy(_attendere);
            _attendere = null;
        }

        if(_credits != null)
        {
            _credits.GetComponent<ANIMAL_MainMenuCredits>().OnFinished -= HandleCredits_OnFinished;
            Destroy(_credits);
            _credits = null;
        }

        if(_registerCard != null)
        {
            _registerCard.GetComponent<ANIMAL_FormRegisterCard>().OnRegisterCard -= HandleRegisterCard_OnRegisterCard;
            _registerCard.GetComponent<ANIMAL_FormRegisterCard>().OnClose -= HandleRegisterCard_OnClose;
            Destroy(_registerCard);
            _registerCard = null;
        }

        if(_more != null)
        {
            _more.GetComponent<ANIMAL_MainMenuMore>().OnMainMenuMoreExit -= HandleMainMenuMore_OnMainMenuExit;
            _more.GetComponent<ANIMAL_MainMenuMore>().OnMainMenuMoreCredits -= HandleMainMenuMore_OnMainMenuMoreCredits;
            Destroy(_more);
            _more = null;
        }

        int checks = 0;

        Util_File f = null;

        if(Util_File.Exists("_checkalert.bin"))
        {
            f = new Util_File("_checkalert.bin", Util_File.Type.kRead, 1024 * 32);
            checks = f.ReadInt32();
            f.Close();
        }

        if(!_checkAlertMessage && checks < 3)
        {
            _checkAlertMessage = true;

            StartCoroutine(__checkAlertMessage());

            // The counter is written back before the fetch returns, so a fetch that fails or
            // cannot be parsed still uses up one of the three allowed checks.
            ++checks;

            f = new Util_File("_checkalert.bin", Util_File.Type.kWrite, 1024 * 32);
            f.Write(checks);
            f.Close();
        }
        else
        {
            ContinueLogon();
        }

        Util_Texts.getInstance().DownloadFromServer();

        ANIMAL_GameProperties.Instance.Load();

        ANIMAL_DungeonGameData.GetInstance().Load();

        StartCoroutine(__updateRank());
    }

    /// <summary>
    /// ContinueLogon runs directly on a network error, on XML that fails to parse, when there is no
    /// changed_version node, or when its value is false. A true value instead shows the alert over
    /// a disabled menu, and ContinueLogon waits for that alert's OnExit handler.
    /// </summary>
    private IEnumerator __checkAlertMessage()
    {
        string url = ANIMAL_Urls.kAvatarAlertChangedVersion;

        yield return new WaitForEndOfFrame();

        WWW www = new WWW(url);

        yield return www;

        if (!string.IsNullOrEmpty(www.error))
        {
            DebugConsole.LogError(www.error);

            ContinueLogon();
        }
        else
        {
            Debug.Log(www.text);

            // Records whether changed_version already chose the continuation, so the fallback at
            // the end does not call ContinueLogon a second time.
            bool handled = false;

            XDocument xml = null;
            try
            {
                xml = XDocument.Parse(www.text);
            }
            catch (Exception e)
            {
                DebugConsole.LogError(e.Message);
            }
            if (xml != null)
            {
                XElement nodesResult = xml.Element("result");
                if (nodesResult != null)
                {
                    XElement nodeResult = nodesResult;
                    if (nodeResult != null)
                    {
                        XElement messageNode = nodeResult.Element("message");
                        if (messageNode != null)
                        {
                            Debug.Log(nodeResult.Value);
                        }

                        XElement errorNode = nodeResult.Element("error");
                        if (errorNode != null)
                        {
                            XAttribute id = errorNode.Attribute("id");
                            int _error = int.Parse(id.Value);
                            // Only negative error ids open a box, and that box is shown in
                            // addition to the continuation chosen by changed_version below.
                            if (_error < 0)
                            {
                                ShowMessageBox(string.Empty, ANIMAL_ServerProtocol.ReturnStringError(_error), 0, null);
                            }
                        }

                        XElement recoverNode = nodeResult.Element("changed_version");
                        if (recoverNode != null)
                        {
                            XAttribute v = recoverNode.Attribute("value");
                            string value = v.Value;
                            bool bvalue = bool.Parse(value.ToLower());

                            if (bvalue)
                            {
                                _messageBox = Instantiate(_prefabsDialogMessageAlertChangedVersion) as GameObject;
                                _messageBox.GetComponent<ANIMAL_MessageAlertChangedVersion>().OnExit += HandleAlertMessageChangedVersione_OnExit;
                                Disable();
                                handled = true;
                            }
                            else
                            {
                                handled = true;
                                ContinueLogon();
                            }
                        }
                    }
                }
            }

            if (!handled)
            {
                ContinueLogon();
            }
        }
    }
    /// <summary>
    /// Sets kWaitDownloadCards before starting avatar fetching and the card download, so a
    /// connection drop from here on takes the download branch of the offline handler. Game Center
    /// sign-in is requested only when an instance exists and is not yet authenticated.
    /// </summary>
    private void ContinueLogon()
    {
        _state = State.kWaitDownloadCards;

        StartCoroutine(__getAvatar());
        StartCoroutine(__downloadCards());

        _buttonLogout.SetActive(true);

        if (GameCenter.Instance && !GameCenter.Instance.IsAuthenticated())
        {
            GameCenter.Instance.Authenticate();
        }

        if (!ANIMAL_GameData.Logon)
        {
            ANIMAL_GameData.Logon = true;

            StartCoroutine(__avatarPing());
        }
    }

    /// <summary>
    /// Closes the alert and resumes the logon that the alert had paused.
    /// </summary>
    private void HandleAlertMessageChangedVersione_OnExit()
    {
        _messageBox.GetComponent<ANIMAL_MessageAlertChangedVersion>().OnExit -= HandleAlertMessageChangedVersione_OnExit;
        Destroy(_messageBox);

        ContinueLogon();
    }

    private IEnumerator __downloadCards()
    {
        // at the end of the download ANIMAL_GameManager loads the deck again and the update refills the hall:
        // the dialog opens after the logon's own deck has been checked for new challenges and its question answered
        bool _checked = false;
        // The lambdas are stored in locals so that the very same delegate instances can be removed
        // afterwards; a new lambda written inside -= would not match and would stay subscribed.
        ANIMAL_CheckNewChallenge.DelegatePlayerHaveChallenge have = () => _checked = true;
        ANIMAL_CheckNewChallenge.DelegatePlayerNoChallenge no = () => _checked = true;

        ANIMAL_CheckNewChallenge.OnPlayerHaveChallenge += have;
        ANIMAL_CheckNewChallenge.OnPlayerNoChallenge += no;

        // Waits one frame at a time until either check has fired and no box is open, so the
        // download dialog does not open while a box is up; if neither event fires, the coroutine
        // keeps waiting.
        while (!_checked || _messageBox != null)
            yield return new WaitForEndOfFrame();

        ANIMAL_CheckNewChallenge.OnPlayerHaveChallenge -= have;
        ANIMAL_CheckNewChallenge.OnPlayerNoChallenge -= no;

        Instantiate(_prefabsDialogDownload);
    }

    private void HandleServer_OnAvatarUpdated()
    {
        return;
    }

    /// <summary>
    /// Closes credits, the register card and the More panel, but leaves Logon, the _attendere
    /// overlay and any open dialog as they are, then only logs the error.
    /// </summary>
    private void HandleServer_OnAlertError(string error)
    {
        if (_credits != null)
        {
            _credits.GetComponent<ANIMAL_MainMenuCredits>().OnFinished -= HandleCredits_OnFinished;
            Destroy(_credits);
            _credits = null;
        }

        if (_registerCard != null)
        {
            _registerCard.GetComponent<ANIMAL_FormRegisterCard>().OnRegisterCard -= HandleRegisterCard_OnRegisterCard;
            _registerCard.GetComponent<ANIMAL_FormRegisterCard>().OnClose -= HandleRegisterCard_OnClose;
            Destroy(_registerCard);
            _registerCard = null;
        }

        if (_more != null)
        {
            _more.GetComponent<ANIMAL_MainMenuMore>().OnMainMenuMoreExit -= HandleMainMenuMore_OnMainMenuExit;
            _more.GetComponent<ANIMAL_MainMenuMore>().OnMainMenuMoreCredits -= HandleMainMenuMore_OnMainMenuMoreCredits;
            Destroy(_more);
            _more = null;
        }

        DebugConsole.LogError(error);
    }

    /// <summary>
    /// Ends the session by setting Logon to false, which stops the ping loop. It then closes
    /// transient forms, reopens the login dialog disabled under a box carrying the server's error
    /// text, and destroys the avatars from the previous session.
    /// </summary>
    private void HandleServer_OnLoginError(string error)
    {
        ANIMAL_GameData.Logon = false;

        if(_attendere != null)
        {
            Destroy(_attendere);
            _attendere = null;
        }

        if(_credits != null)
        {
            _credits.GetComponent<ANIMAL_MainMenuCredits>().OnFinished -= HandleCredits_OnFinished;
            Destroy(_credits);
            _credits = null;
        }

        if(_registerCard != null)
        {
            _registerCard.GetComponent<ANIMAL_FormRegisterCard>().OnRegisterCard -= HandleRegisterCard_OnRegisterCard;
            _registerCard.GetComponent<ANIMAL_FormRegisterCard>().OnClose -= HandleRegisterCard_OnClose;
            Destroy(_registerCard);
            _registerCard = null;
        }

        if(_more != null)
        {
            _more.GetComponent<ANIMAL_MainMenuMore>().OnMainMenuMoreExit -= HandleMainMenuMore_OnMainMenuExit;
            _more.GetComponent<ANIMAL_MainMenuMore>().OnMainMenuMoreCredits -= HandleMainMenuMore_OnMainMenuMoreCredits;
            Destroy(_more);
            _more = null;
        }

        DebugConsole.LogError(error);

        ShowDialogLogin();
        _dialogLogin.GetComponent<ANIMAL_FormLogin>().Disable();
        ShowMessageBox(Util_Texts.getText(20017), error, 0, null);

        foreach (GameObject gobj in _avatars)
        {
            Destroy(gobj);
        }

        _avatars.Clear();
    }

    /// <summary>
    /// Without a Facebook logon, a player with no pending challenges gets the Facebook form
    /// straight away.
    /// </summary>
    private void HandleServer_OnPlayerNoChallenge()
    {
        if (!ANIMAL_Facebook.getInstance().IsLogon)
        {
            CreateFormFacebook();
        }
    }
    /// <summary>
    /// With challenges pending, text 20018 is shown only when no other box is open. Without a
    /// Facebook logon, its OK leads on to the Facebook form; with one, the box carries no OK
    /// handler.
    /// </summary>
    private void HandleServer_OnPlayerHaveChallenge()
    {
        if (!ANIMAL_Facebook.getInstance().IsLogon)
        {
            if (_messageBox == null)
            {
                ShowMessageBox(Util_Texts.getText(20014), Util_Texts.getText(20018), 5, HandleServer_MessagePlayerHaveChallengeOK);
            }
        }
        else
        {
            if (_messageBox == null)
            {
                ShowMessageBox(Util_Texts.getText(20014), Util_Texts.getText(20018), 5, null);
            }
        }
    }
    /// <summary>
    /// Removes the box before disabling the menu, so the Facebook form opens over a disabled hall.
    /// </summary>
    private void HandleServer_MessagePlayerHaveChallengeOK()
    {
        if (_messageBox != null)
        {
            _messageBox.GetComponent<ANIMAL_FormMessageBox>().OnOK -= HandleServer_MessagePlayerHaveChallengeOK;
            Destroy(_messageBox);
            _messageBox = null;
        }

        Disable();

        CreateFormFacebook();
    }

    /// <summary>
    /// Re-enables the menu once the server reports a newly created deck; the string argument is not
    /// read.
    /// </summary>
    private void HandleServer_OnCreatedNewDeck(string args0)
    {
        Enable();
    }
}
