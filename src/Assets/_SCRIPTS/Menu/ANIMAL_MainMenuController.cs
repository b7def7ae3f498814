/*
 * Runs the main menu's startup and dialog flow, and keeps the menu's shared state in fields:
 * _messageBox holds the dialog that is currently open, and _tutorial holds the running tutorial.
 * When loading opens, any administrator message is shown first. After that, a one-time tutorial
 * check runs, and then StartGame picks the practice menu, the main menu or the login path. Dialog
 * and tutorial handlers unsubscribe themselves before they clear or destroy the object they were
 * wired to. PlayerPrefs flags and counters decide when one-time prompts appear. Two coroutines run
 * alongside this: one polls the server for ticker notices, and one loads the player's avatar into
 * shared game data.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public partial class ANIMAL_MainMenuController : MonoBehaviour
{
    #region FORM
    /// <summary>
    /// Resolves both text ids through Util_Texts.getText and passes the strings to the full
    /// overload. The returned form is discarded.
    /// </summary>
    private void ShowMessageBox(int caption, int text, int priority = 0)
    {
        ShowMessageBox( Util_Texts.getText(caption),
                        Util_Texts.getText(text),
                        priority);
    }

    /// <summary>
    /// Calls Disable before building the box so menu input stays blocked while it is open. The new
    /// instance overwrites _messageBox without destroying any earlier box. Returns the form
    /// component so callers can attach more handlers.
    /// </summary>
    private ANIMAL_FormMessageBox ShowMessageBox(string caption, string text, int priority = 0, ANIMAL_FormMessageBox.DelegateButtonOK functionOK = null, GameObject prefabs = null, bool exitButton = false)
    {
        Disable();

        if (prefabs == null)
        {
            _messageBox = (GameObject)Instantiate(_prefabsDialogMessageBox);
        }
        else
        {
            _messageBox = (GameObject)Instantiate(prefabs);
        }

        // Removes the waiting indicator, if one exists, so it does not stay on screen behind the
        // box.
        if (_attendere != null)
        {
            DestroyObject(_attendere);
            _attendere = null;
        }
        _messageBox.GetComponent<ANIMAL_FormMessageBox>().Priority(priority);
        _messageBox.GetComponent<ANIMAL_FormMessageBox>().setText(text);
        _messageBox.GetComponent<ANIMAL_FormMessageBox>().setCaption(caption);
        // Only one OK subscriber is attached: the caller's delegate when given, otherwise the
        // default handler.
        if (functionOK != null)
        {
            _messageBox.GetComponent<ANIMAL_FormMessageBox>().OnOK += functionOK;
        }
        else
        {
            _messageBox.GetComponent<ANIMAL_FormMessageBox>().OnOK += HandleMessageBox_OnOK;
        }
        // The close button is turned on only when the caller asks for it and the prefab has one.
        // Otherwise it keeps its state from the prefab.
        if (exitButton)
        {
            if (_messageBox.GetComponent<ANIMAL_FormMessageBox>()._buttonChiudi != null)
            {
                _messageBox.GetComponent<ANIMAL_FormMessageBox>()._buttonChiudi.SetActive(true);
            }
        }

        // The close event always goes to the default handler, even when a custom OK delegate was
        // supplied.
        _messageBox.GetComponent<ANIMAL_FormMessageBox>().OnCHIUDI += HandleMessageBox_OnOK;
        _messageBox.SetActive(true);
        return _messageBox.GetComponent<ANIMAL_FormMessageBox>();
    }

    /// <summary>
    /// Builds a yes/no box from the question prefab. Unlike ShowMessageBox, it does not call
    /// Disable and does not remove the waiting indicator.
    /// </summary>
    private void ShowMessageQuestion(string caption, string text, int priority = 0)
    {
        _messageBox = (GameObject)Instantiate(_prefabsDialogMessageQuestion);
        _messageBox.GetComponent<ANIMAL_FormMessageBox>().Priority(priority);
        _messageBox.GetComponent<ANIMAL_FormMessageBox>().setText(text);
        _messageBox.GetComponent<ANIMAL_FormMessageBox>().setCaption(caption);
        _messageBox.GetComponent<ANIMAL_FormMessageBox>().OnOK += HandleMessageQuestion_OnOK;
        _messageBox.GetComponent<ANIMAL_FormMessageBox>().OnNO += HandleMessageQuestion_OnNO;
        _messageBox.SetActive(true);
    }

    /// <summary>
    /// Same question prefab, but the answers go to the first step of account erasure.
    /// </summary>
    private void ShowMessageEraseAccount(string caption, string text, int priority = 0)
    {
        _messageBox = (GameObject)Instantiate(_prefabsDialogMessageQuestion);
        _messageBox.GetComponent<ANIMAL_FormMessageBox>().Priority(priority);
        _messageBox.GetComponent<ANIMAL_FormMessageBox>().setText(text);
        _messageBox.GetComponent<ANIMAL_FormMessageBox>().setCaption(caption);
        _messageBox.GetComponent<ANIMAL_FormMessageBox>().OnOK += HandleMessageQuestion_EraseOnOK;
        _messageBox.GetComponent<ANIMAL_FormMessageBox>().OnNO += HandleMessageQuestion_EraseOnNO;
        _messageBox.SetActive(true);
    }

    /// <summary>
    /// Second question in account erasure, wired to the confirm handlers.
    /// </summary>
    private void ShowMessageEraseAccountConfirm(string caption, string text, int priority = 0)
    {
        _messageBox = (GameObject)Instantiate(_prefabsDialogMessageQuestion);
        _messageBox.GetComponent<ANIMAL_FormMessageBox>().Priority(priority);
        _messageBox.GetComponent<ANIMAL_FormMessageBox>().setText(text);
        _messageBox.GetComponent<ANIMAL_FormMessageBox>().setCaption(caption);
        _messageBox.GetComponent<ANIMAL_FormMessageBox>().OnOK += HandleMessageQuestion_EraseConfirmOnOK;
        _messageBox.GetComponent<ANIMAL_FormMessageBox>().OnNO += HandleMessageQuestion_EraseConfirmOnNO;
        _messageBox.SetActive(true);
    }

    /// <summary>
    /// Any object already tagged "Login" is destroyed first, so at most one login dialog from this
    /// path exists. The connection check then runs.
    /// </summary>
    private void ShowDialogLogin()
    {
        if (GameObject.FindWithTag("Login"))
            Destroy(GameObject.FindWithTag("Login"));

        _dialogLogin = (GameObject)Instantiate(_prefabsDialogLogin);
        _dialogLogin.SetActive(true);

        CheckConnection();
    }
    #endregion

    #region UNITY CALLBACKS
    public void OnLoadDeckGame()
    {
        // Scene changes replace the whole menu scene, so no cleanup of dialogs is done here.
        SceneManager.LoadScene("FakeMainMenuDeck");
    }
    public void OnLoadDeck()
    {
        // The Italian build loads a scene whose name carries the ".IT" suffix.
        if (ANIMAL_ITALIAN.IsItalian)
        {
            SceneManager.LoadScene("FakeMainMenuDeckManagement.IT");
        }
        else
        {
            SceneManager.LoadScene("FakeMainMenuDeckManagement");
        }
    }
    public void OnLoadGame()
    {
        SceneManager.LoadScene("FakeGame");
    }

    public void OnLoadShop()
    {
        SceneManager.LoadScene("FakeShop");
    }

    public void OnLoadDungeon()
    {
        // Same language split as the deck management scene.
        if (ANIMAL_ITALIAN.IsItalian)
        {
            SceneManager.LoadScene("FakeDungeonMenu.IT");
        }
        else
        {
            SceneManager.LoadScene("FakeDungeonMenu");
        }
    }

    private void ShowRegisterOrLogin()
    {
        // Login or registration is handled entirely by OnStart.
        this.OnStart();
    }

    /// <summary>
    /// Decides where the menu goes after startup checks. If there is no connection, FromOS is
    /// forced true, which routes to the practice menu. FromOS is a one-shot flag and is cleared
    /// before use. When online, a negative player id leads to CreateMainMenu, which can itself go
    /// on to login if credentials are saved. Any other id goes straight to OnStart.
    /// </summary>
    private void StartGame()
    {
        if (ANIMAL_ServerPingWWW.IsConnect == false)
        {
            ANIMAL_GameData.FromOS = true;
        }

        if (ANIMAL_GameData.FromOS || ANIMAL_GameData.OFFLINE)
        {
            ANIMAL_GameData.FromOS = false;
            ShowMainMenuPraticaAndGioca();
        }
        else
        {
            if (ANIMAL_GameData.Instance.Player.GetID() < 0)
            {
                CreateMainMenu();
            }
            else
            {
                ShowRegisterOrLogin();
            }
        }
    }

    /// <summary>
    /// Same sequence as OnLoadingOpened, run when the update message is confirmed.
    /// </summary>
    private void HandleUpdateMessage_OnOK()
    {
        if (!string.IsNullOrEmpty(ANIMAL_AdministratorMessage.getInstance().Message))
        {
            // The administrator message gets priority 100 and an empty caption. Confirming it
            // continues the flow in HandleAdministratorMessage_OnOK.
            _messageBox = (GameObject)Instantiate(_prefabsDialogMessageBox);
            _messageBox.GetComponent<ANIMAL_FormMessageBox>().Priority(100);
            _messageBox.GetComponent<ANIMAL_FormMessageBox>().setText(ANIMAL_AdministratorMessage.getInstance().Message);
            _messageBox.GetComponent<ANIMAL_FormMessageBox>().setCaption(string.Empty);
            _messageBox.GetComponent<ANIMAL_FormMessageBox>().OnOK += HandleAdministratorMessage_OnOK;
            _messageBox.SetActive(true);
        }
        else
        {
            // A true result means a tutorial is now showing and will call StartGame itself when it
            // finishes, so StartGame must not run twice.
            if (CheckTutorialBlackCard() == false)
            {
                StartGame();
            }
        }
    }

    /// <summary>
    /// Entry point when loading completes. Either an administrator message is shown, or the flow
    /// continues to the tutorial check and StartGame.
    /// </summary>
    public void OnLoadingOpened()
    {
        if (!string.IsNullOrEmpty(ANIMAL_AdministratorMessage.getInstance().Message))
        {
            _messageBox = (GameObject)Instantiate(_prefabsDialogMessageBox);
            _messageBox.GetComponent<ANIMAL_FormMessageBox>().Priority(100);
            _messageBox.GetComponent<ANIMAL_FormMessageBox>().setText(ANIMAL_AdministratorMessage.getInstance().Message);
            _messageBox.GetComponent<ANIMAL_FormMessageBox>().setCaption(string.Empty);
            _messageBox.GetComponent<ANIMAL_FormMessageBox>().OnOK += HandleAdministratorMessage_OnOK;
            _messageBox.SetActive(true);
        }
        else
        {
            if (CheckTutorialBlackCard() == false)
            {
                StartGame();
            }
        }
    }

    /// <summary>
    /// Returns true when it has shown the tutorial, false otherwise. ResetMessage is called before
    /// anything else. With a saved user and the flag at 0, the tutorial is shown once and the flag
    /// is saved as 1. With no saved user, the flag is not read: a counter goes up on each call, and
    /// the tutorial is shown from the sixth call on. For example, a stored count of 5 becomes 6 and
    /// the tutorial appears.
    /// </summary>
    private bool CheckTutorialBlackCard()
    {
        ANIMAL_AdministratorMessage.getInstance().ResetMessage();
        string _user = PlayerPrefs.GetString("_user", string.Empty);
        int _dungeonIntroMessage = PlayerPrefs.GetInt("_blackCardIntroMessage", 0);

        if (string.IsNullOrEmpty(_user) == false &&
            _dungeonIntroMessage == 0)
        {
            PlayerPrefs.SetInt("_blackCardIntroMessage", 1);
            PlayerPrefs.Save();

            // The instance gets the prefab's parent so it sits in the same hierarchy, and its
            // position is zeroed. Finishing it leads to StartGame.
            _tutorial = (GameObject)Instantiate(_prefabsTutorialLeft);
            _tutorial.SetActive(true);
            _tutorial.GetComponent<ANIMAL_Tutorial>().AddTexts(new int[] { 30150, 30151, 30152, 30153, 30154, 30155 });
            _tutorial.GetComponent<ANIMAL_Tutorial>().OnTutorialFinished += HandleTutorial_OnTutorial_DungeonAvailable;
            _tutorial.transform.parent = _prefabsTutorialLeft.transform.parent;
            _tutorial.transform.localPosition = Vector3.zero;
            _tutorial.transform.position = Vector3.zero;

            // Menu input stays disabled until the tutorial's finish handler continues the flow.
            Disable();

            return true;
        }
        else
        {
            if (string.IsNullOrEmpty(_user))
            {
                // The count is stored with SetInt, and PlayerPrefs.Save runs only on the branch
                // that shows the tutorial.
                int _blackCardIntroMessageCount = PlayerPrefs.GetInt("_blackCardIntroMessageCount", 0);
                _blackCardIntroMessageCount++;
                PlayerPrefs.SetInt("_blackCardIntroMessageCount", _blackCardIntroMessageCount);
                if (_blackCardIntroMessageCount >= 6)
                {
                    PlayerPrefs.SetInt("_blackCardIntroMessage", 1);
                    PlayerPrefs.Save();

                    _tutorial = (GameObject)Instantiate(_prefabsTutorialLeft);
                    _tutorial.SetActive(true);
                    _tutorial.GetComponent<ANIMAL_Tutorial>().AddTexts(new int[] { 30150, 30151, 30152, 30153, 30154, 30155 });
                    _tutorial.GetComponent<ANIMAL_Tutorial>().OnTutorialFinished += HandleTutorial_OnTutorial_DungeonAvailable;
                    _tutorial.transform.parent = _prefabsTutorialLeft.transform.parent;
                    _tutorial.transform.localPosition = Vector3.zero;
                    _tutorial.transform.position = Vector3.zero;

                    Disable();

                    return true;
                }
            }
            return false;
        }
    }

    /// <summary>
    /// Same pattern as CheckTutorialBlackCard, using the dungeon flag, the dungeon prefab and three
    /// texts. With no saved user, the flag is set to 1 without showing anything, so a later call
    /// never shows this tutorial. The instance is parented under the left tutorial prefab's parent.
    /// </summary>
    private bool CheckTutorialDungeon()
    {
        ANIMAL_AdministratorMessage.getInstance().ResetMessage();
        string _user = PlayerPrefs.GetString("_user", string.Empty);
        int _dungeonIntroMessage = PlayerPrefs.GetInt("_dungeonIntroMessage", 0);

        if (string.IsNullOrEmpty(_user) == false &&
            _dungeonIntroMessage == 0)
        {
            PlayerPrefs.SetInt("_dungeonIntroMessage", 1);
            PlayerPrefs.Save();

            _tutorial = (GameObject)Instantiate(_prefabsTutorialDungeon);
            _tutorial.SetActive(true);
            _tutorial.GetComponent<ANIMAL_Tutorial>().AddTexts(new int[] { 20300, 20301, 20302 });
            _tutorial.GetComponent<ANIMAL_Tutorial>().OnTutorialFinished += HandleTutorial_OnTutorial_DungeonAvailable;
            _tutorial.transform.parent = _prefabsTutorialLeft.transform.parent;
            _tutorial.transform.localPosition = Vector3.zero;
            _tutorial.transform.position = Vector3.zero;

            Disable();

            return true;
        }
        else
        {
            if (string.IsNullOrEmpty(_user))
            {
                PlayerPrefs.SetInt("_dungeonIntroMessage", 1);
            }
            return false;
        }
    }
    #endregion

    #region FORM CALLBACKS
    /// <summary>
    /// Detaches and destroys the administrator message box, then, outside the BlockGame case, runs
    /// the tutorial check and possibly StartGame.
    /// </summary>
    private void HandleAdministratorMessage_OnOK()
    {
        _messageBox.GetComponent<ANIMAL_FormMessageBox>().OnOK -= HandleAdministratorMessage_OnOK;
        Destroy(_messageBox);
        _messageBox = null;

        if (ANIMAL_AdministratorMessage.getInstance().BlockGame)
        {

        }
        else
        {
            if (CheckTutorialBlackCard() == false)
            {
                StartGame();
            }
        }
    }

    /// <summary>
    /// Shared finish handler for both tutorials. It unsubscribes before dropping the reference,
    /// then resumes the startup flow through StartGame.
    /// </summary>
    private void HandleTutorial_OnTutorial_DungeonAvailable()
    {
        _tutorial.GetComponent<ANIMAL_Tutorial>().OnTutorialFinished -= HandleTutorial_OnTutorial_DungeonAvailable;
        _tutorial = null;
        StartGame();
    }

    /// <summary>
    /// Tutorial 1 continues into the main menu.
    /// </summary>
    private void HandleTutorial_OnTutorialFinished_Tutorial1()
    {
        _tutorial.GetComponent<ANIMAL_Tutorial>().OnTutorialFinished -= HandleTutorial_OnTutorialFinished_Tutorial1;
        _tutorial = null;

        CreateMainMenu();
    }

    /// <summary>
    /// Tutorial 2 continues into the post-registration step.
    /// </summary>
    private void HandleTutorial_OnTutorialFinished_Tutorial2()
    {
        _tutorial.GetComponent<ANIMAL_Tutorial>().OnTutorialFinished -= HandleTutorial_OnTutorialFinished_Tutorial2;
        _tutorial = null;
        this.OnRegisterDone();
    }

    /// <summary>
    /// Tutorial 3 continues into the login/registration start.
    /// </summary>
    private void HandleTutorial_OnTutorialFinished_Tutorial3()
    {
        _tutorial.GetComponent<ANIMAL_Tutorial>().OnTutorialFinished -= HandleTutorial_OnTutorialFinished_Tutorial3;
        _tutorial = null;
        this.OnStart();
    }

    /// <summary>
    /// Puts back the button and hall-scroll input that was disabled while this tutorial ran. No
    /// flow step follows.
    /// </summary>
    private void HandleTutorial_OnTutorialFinished_Tutorial4()
    {
        _buttonsScripts.Enable = true;
        _hallScroll.Enabled = true;
        _tutorial.GetComponent<ANIMAL_Tutorial>().OnTutorialFinished -= HandleTutorial_OnTutorialFinished_Tutorial4;
        _tutorial = null;
    }
    #endregion

    #region NEWS
    /// <summary>
    /// Endless coroutine for the news ticker. Each cycle waits for a connection, then waits seven
    /// seconds. If the ticker is not showing, it posts count=10 to the notice URL and parses the
    /// XML reply. Each notice's text attribute is joined with a dash separator. Before the next
    /// cycle it waits until the ticker stops showing.
    /// </summary>
    private IEnumerator __notice()
    {
        while (true)
        {
            float time = 7.0f;
            // Polls once per frame, so no request is sent while offline.
            while (ANIMAL_ServerPingWWW.IsConnect == false)
            {
                yield return new WaitForEndOfFrame();
            }

            yield return new WaitForSeconds(time);

            // Skips the request while the ticker is still showing text.
            if (_notice.IsShowed == false)
            {
                string url = ANIMAL_Urls.kNotice;

                yield return new WaitForEndOfFrame();

                WWWForm form = new WWWForm();
                form.AddField("count", "10");

                Debug.Log("*** WWW:__notice");
                WWW www = new WWW(url, form);

                yield return www;

                if (!string.IsNullOrEmpty(www.error))
                {
                    DebugConsole.LogError(www.error);
                }
                else
                {
                    // The request takes time, so _notice is checked again after it returns.
                    if (_notice != null)
                    {
                        if (www.text.Length > 0)
                        {
                            XDocument xml = XDocument.Parse(www.text);

                            Debug.Log(www.text);

                            XElement nodesResult = xml.Element("result");
                            if (nodesResult != null)
                            {
                                XElement nodeResult = nodesResult;

                                if (nodeResult != null)
                                {
                                    XElement messageNode = nodeResult.Element("message");
                                    if (messageNode != null)
                                    {
                                        DebugConsole.LogWarning("NOTICE " + nodeResult.Value);
                                    }

                                    XElement errorNode = nodeResult.Element("error");
                                    if (errorNode != null)
                                    {
                                        // An error id of 0 counts as success and is not logged. A
                                        // non-numeric id makes int.Parse throw.
                                        if (int.Parse(errorNode.Attribute("id").Value) != 0)
                                        {
                                            DebugConsole.LogError("NOTICE Error " + errorNode.Attribute("id").Value);
                                        }
                                    }

                                    IEnumerable<XElement> noticesResult = nodeResult.Elements("notice");
                                    if (noticesResult != null)
                                    {
                                        // The text starts with the separator and gets one after
                                        // every notice. For example, notices "A" and "B" give "
                                        // -    A    -    B    -    ".
                                        string ret = "    -    ";
                                        foreach (XElement node in noticesResult)
                                        {
                                            string coperta = node.Attribute("text").Value;
                                            ret += coperta;
                                            ret += "    -    ";
                                        }
                                        // Because the string starts with the separator, it equals
                                        // the bare separator exactly when there were no notices.
                                        // In that case the ticker keeps its old text.
                                        if (ret != string.Empty && ret != "    -    ")
                                        {
                                            _notice.Text = ret;
                                        }
                                    }
                                }
                            }

                            // Waits until the new text has finished showing before the outer loop
                            // goes on.
                            while (_notice.IsShowed)
                            {
                                yield return new WaitForEndOfFrame();
                            }
                        }
                    }
                }
            }

            // Also covers cycles where the fetch was skipped, so each cycle ends only once the
            // ticker is idle.
            while (_notice.IsShowed)
            {
                yield return new WaitForEndOfFrame();
            }
        }
    }
    #endregion

    #region GET AVATAR
    /// <summary>
    /// Posts the player id to the avatar URL and logs how long the query took. A network error is
    /// logged and reported through CallGameBattleDownloadedLocalCardsError. On success, every
    /// avatar attribute is copied into Player.Properties._avatar. If the result has no avatar
    /// element, message box 20014/20035 is shown. The numeric attributes go through int.Parse, so a
    /// missing or non-numeric value throws.
    /// </summary>
    private IEnumerator __getAvatar()
    {
        if (ANIMAL_GameData.Instance != null)
        {
            string url = ANIMAL_Urls.kGetAvatar;

            yield return new WaitForEndOfFrame();

            WWWForm form = new WWWForm();
            {
                form.AddField("user_id", ANIMAL_GameData.Instance.Player.GetID().ToString());

                Debug.Log("*** WWW:__getAvatar");

                WWW www = new WWW(url, form);

                float t = Time.time;

                yield return www;

                Debug.LogWarning("*** query time: " + (Time.time - t).ToString() + "sec");

                if (!string.IsNullOrEmpty(www.error))
                {
                    DebugConsole.LogError(www.error);
                    ANIMAL_ServerCallback.CallGameBattleDownloadedLocalCardsError(www.error);
                }
                else
                {
                    Debug.Log(www.text);

                    XDocument xml = XDocument.Parse(www.text);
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
                                }

                                XElement errorNode = nodeResult.Element("error");
                                if (errorNode != null)
                                {
                                }

                                XElement avatarNode = nodeResult.Element("avatar");
                                if (avatarNode != null)
                                {
                                    string avatar_hair = avatarNode.Attribute("avatar_hair").Value;
                                    string avatar_face = avatarNode.Attribute("avatar_face").Value;
                                    string avatar_dressup = avatarNode.Attribute("avatar_dressup").Value;
                                    string avatar_dressdown = avatarNode.Attribute("avatar_dressdown").Value;
                                    string avatar_gadget = avatarNode.Attribute("avatar_gadget").Value;
                                    string avatar_sex = avatarNode.Attribute("avatar_sex").Value;
                                    string avatar_win = avatarNode.Attribute("avatar_win").Value;
                                    string avatar_lose = avatarNode.Attribute("avatar_lose").Value;
                                    string avatar_draw = avatarNode.Attribute("avatar_draw").Value;
                                    string avatar_color = avatarNode.Attribute("avatar_color").Value;

                                    // avatar_bot is optional. The value is lowercased before
                                    // bool.Parse, so "True" and "true" both parse.
                                    bool avatarBot = false;
                                    if (avatarNode.Attribute("avatar_bot") != null)
                                    {
                                        string avatar_bot = avatarNode.Attribute("avatar_bot").Value;
                                        avatarBot = bool.Parse(avatar_bot.ToLower());
                                        ANIMAL_GameData.Instance.Player.Properties._avatar._isBot = avatarBot;
                                    }

                                    // NumberStyles.Any includes the currency flag, under which the
                                    // currency decimal separator is accepted. Setting it to "."
                                    // lets a version such as "1.5" parse under cultures that use a
                                    // comma.
                                    CultureInfo ci = (CultureInfo)CultureInfo.CurrentCulture.Clone();
                                    ci.NumberFormat.CurrencyDecimalSeparator = ".";

                                    // When the version attribute is absent, the stored _version is
                                    // left untouched.
                                    float version = 0.0f;
                                    if (avatarNode.Attribute("avatar_version") != null)
                                    {
                                        string avatar_version = avatarNode.Attribute("avatar_version").Value;
                                        version = float.Parse(avatar_version, System.Globalization.NumberStyles.Any, ci);
                                        ANIMAL_GameData.Instance.Player.Properties._avatar._version = version;
                                    }

                                    ANIMAL_GameData.Instance.Player.Properties._avatar._challenge_win = int.Parse(avatar_win);
                                    ANIMAL_GameData.Instance.Player.Properties._avatar._challenge_lose = int.Parse(avatar_lose);
                                    ANIMAL_GameData.Instance.Player.Properties._avatar._challenge_draw = int.Parse(avatar_draw);

                                    ANIMAL_GameData.Instance.Player.Properties._avatar._index_body = int.Parse(avatar_dressup);
                                    ANIMAL_GameData.Instance.Player.Properties._avatar._index_legs = int.Parse(avatar_dressdown);
                                    ANIMAL_GameData.Instance.Player.Properties._avatar._index_color = int.Parse(avatar_color);
                                    ANIMAL_GameData.Instance.Player.Properties._avatar._index_gadget = int.Parse(avatar_gadget);
                                    ANIMAL_GameData.Instance.Player.Properties._avatar._index_hair = int.Parse(avatar_hair);
                                    ANIMAL_GameData.Instance.Player.Properties._avatar._index_head = int.Parse(avatar_face);
                                    // Only an exact "M" gives MALE. Any other value, including "m"
                                    // or an empty string, gives FEMALE.
                                    if (avatar_sex == "M")
                                    {
                                        ANIMAL_GameData.Instance.Player.Properties._avatar._grender = (int)((float)
                                         ANIMAL_JSON_GRENDER.GRENDER.MALE);
                                    }
                                    else
                                    {
                                        ANIMAL_GameData.Instance.Player.Properties._avatar._grender = (int)((float)ANIMAL_JSON_GRENDER.GRENDER.FEMALE);
                                    }
                                    // The daily action runs only outside the Italian build, and
                                    // only once per controller instance because of _daily. The
                                    // nested coroutine finishes before avatars are created.
                                    if (ANIMAL_ITALIAN.IsItalian == false)
                                    {
                                        if (_daily == false)
                                        {
                                            _daily = true;
                                            yield return __dailyAction();
                                        }
                                    }
                                    // Order here: show the counter, wait for CreateAvatars, then
                                    // load the deck and raise the avatar-updated callback.
                                    _prefabsBlackCardsCounter.SetActive(true);
                                    yield return CreateAvatars();

                                    ANIMAL_ServerControl.Instance.Deck_Load(ANIMAL_GameData.Instance.Player.GetID().ToString());
                                    ANIMAL_ServerCallback.CallAvatarUpdated();
                                }
                                else
                                {
                                    ShowMessageBox(Util_Texts.getText(20014), Util_Texts.getText(20035));
                                }
                            }
                        }
                    }
                    else
                    {
                        ShowMessageBox(Util_Texts.getText(20014), Util_Texts.getText(20035));
                    }
                }
            }
        }
    }
    #endregion

    #region MAIN MENU
    /// <summary>
    /// PlayerPrefs.GetString returns an empty string when the key is missing. Only when both user
    /// and password are saved does this skip the menu and go to login. Otherwise it instantiates
    /// the main menu with its three handlers.
    /// </summary>
    private void CreateMainMenu()
    {
        string _user = PlayerPrefs.GetString("_user");
        string _pass = PlayerPrefs.GetString("_pass");
        if (_user != string.Empty && _pass != string.Empty)
        {
            ShowRegisterOrLogin();
        }
        else
        {

            _mainMenu = (GameObject)Instantiate(_prefabsMainMenu);
            _mainMenu.GetComponent<ANIMAL_MainMenu>().OnLogin += HandleMainMenu_OnLogin;
            _mainMenu.GetComponent<ANIMAL_MainMenu>().OnRegister += HandleMainMenu_OnRegister;
            _mainMenu.GetComponent<ANIMAL_MainMenu>().OnExit += HandleMainMenu_OnExit;
            _mainMenu.SetActive(true);
        }
    }

    /// <summary>
    /// Does nothing when no menu exists. It hides the menu and unsubscribes all three handlers
    /// before destroying it, so no event reaches this controller afterwards.
    /// </summary>
    private void DestroyMainMenu()
    {
        if (_mainMenu != null)
        {
            _mainMenu.SetActive(false);
            _mainMenu.GetComponent<ANIMAL_MainMenu>().OnLogin -= HandleMainMenu_OnLogin;
            _mainMenu.GetComponent<ANIMAL_MainMenu>().OnRegister -= HandleMainMenu_OnRegister;
            _mainMenu.GetComponent<ANIMAL_MainMenu>().OnExit -= HandleMainMenu_OnExit;
            Destroy(_mainMenu);
            _mainMenu = null;
        }
    }

    /// <summary>
    /// Each main-menu handler destroys the menu before moving on, so the menu never stays under the
    /// next screen.
    /// </summary>
    private void HandleMainMenu_OnExit()
    {
        DestroyMainMenu();
        ShowMainMenuPraticaAndGioca();
    }

    private void HandleMainMenu_OnRegister()
    {
        DestroyMainMenu();
        OnRegister();
    }
    
    private void HandleMainMenu_OnLogin()
    {
        DestroyMainMenu();
        ShowRegisterOrLogin();
    }
    #endregion

    #region FACEBOOK
    /// <summary>
    /// The login and logout buttons are kept mutually exclusive: exactly one of them is active.
    /// </summary>
    private void EnableFacebookButtonON()
    {
        _buttonFacebookLogout.SetActive(true);
        _buttonFacebookLogin.SetActive(false);
    }

    private void EnableFacebookButtonOFF()
    {
        _buttonFacebookLogout.SetActive(false);
        _buttonFacebookLogin.SetActive(true);
    }

    /// <summary>
    /// Both login failure and logout show the login button and give back menu input.
    /// </summary>
    private void HandleFacebook_OnError()
    {
        EnableFacebookButtonOFF();
        _buttonsScripts.Enable = true;
        _hallScroll.Enabled = true;
    }
    
    private void HandleFacebook_OnLogon()
    {
        EnableFacebookButtonON();
        _buttonsScripts.Enable = true;
        _hallScroll.Enabled = true;
    }

    private void HandleFacebook_OnLogut()
    {
        HandleFacebook_OnError();
    }
    #endregion

    #region FACEBOOK FORM
    /// <summary>
    /// Input comes back half a second after the call rather than at once.
    /// </summary>
    private IEnumerator __enableWithDelay()
    {
        yield return new WaitForSeconds(0.5f);
        _buttonsScripts.Enable = true;
        _hallScroll.Enabled = true;
    }

    /// <summary>
    /// Runs only when Facebook is not logged in and no dialog is open. With the flag at 0, it shows
    /// the prompt, disables input and sets the flag to 1. With the flag at 1, it counts each call
    /// instead and re-enables input. The flag is reset to 0 when the count reaches exactly 10, so
    /// the next call prompts again. For example, a stored 9 becomes 10. The count is not reset
    /// here.
    /// </summary>
    private void CreateFormFacebook()
    {
        if (ANIMAL_Facebook.getInstance().IsLogon == false && _messageBox == null)
        {
            int facebookLogoutDisable = PlayerPrefs.GetInt("_facebookLogoutDisable");
            if (facebookLogoutDisable == 0)
            {
                _messageBox = (GameObject)Instantiate(_prefabsDialogMessageBoxFacebook);
                _messageBox.GetComponent<ANIMAL_FormMessageBoxFacebook>().OnOK += HandleMessageBoxFacebook_OnOK;
                _messageBox.GetComponent<ANIMAL_FormMessageBoxFacebook>().OnNO += HandleMessageBoxFacebook_OnNO;
                _messageBox.SetActive(true);
                Disable();

                PlayerPrefs.SetInt("_facebookLogoutDisable", 1);
            }
            else
            {
                int facebookLogoutCounter = PlayerPrefs.GetInt("_facebookLogoutCount");
                facebookLogoutCounter++;
                PlayerPrefs.SetInt("_facebookLogoutCount", facebookLogoutCounter);
                if (facebookLogoutCounter == 10)
                {
                    PlayerPrefs.SetInt("_facebookLogoutDisable", 0);
                }
                Enable();
            }
        }
        else
        {
            Enable();
        }
    }

    /// <summary>
    /// Closes the prompt and starts Facebook login. Input is re-enabled later by the logon or error
    /// handler, not here.
    /// </summary>
    private void HandleMessageBoxFacebook_OnOK()
    {
        _messageBox.GetComponent<ANIMAL_FormMessageBoxFacebook>().OnOK -= HandleMessageBoxFacebook_OnOK;
        _messageBox.GetComponent<ANIMAL_FormMessageBoxFacebook>().OnNO -= HandleMessageBoxFacebook_OnNO;
        Destroy(_messageBox);
        _messageBox = null;
        ANIMAL_Facebook.getInstance().Login();
    }
    
    /// <summary>
    /// The null test covers the case where the box is already gone. Input is always given back
    /// after the delay.
    /// </summary>
    private void HandleMessageBoxFacebook_OnNO()
    {
        if (_messageBox)
        {
            _messageBox.GetComponent<ANIMAL_FormMessageBoxFacebook>().OnOK -= HandleMessageBoxFacebook_OnOK;
            _messageBox.GetComponent<ANIMAL_FormMessageBoxFacebook>().OnNO -= HandleMessageBoxFacebook_OnNO;
            Destroy(_messageBox);
            _messageBox = null;
        }
        StartCoroutine(__enableWithDelay());
    }
    
    
    /// <summary>
    /// Shown only when the Facebook SDK reports no login and no other dialog is open. Input is
    /// re-enabled after the delay in both cases, even while this dialog stays open.
    /// </summary>
    private void CreateFormFacebookLoginMessage()
    {
        if (Facebook.Unity.FB.IsLoggedIn == false && _messageBox == null)
        {
            _messageBox = (GameObject)Instantiate(_prefabsDialogMessageBoxFacebookLogin);
            _messageBox.GetComponent<ANIMAL_FormMessageBoxFacebookLogin>().OnOK += HandleMessageBoxFacebookLogin_OnOK;
            _messageBox.GetComponent<ANIMAL_FormMessageBoxFacebookLogin>().OnNO += HandleMessageBoxFacebookLogin_OnNO;
            _messageBox.SetActive(true);
        }
        StartCoroutine(__enableWithDelay());
    }
    
    /// <summary>
    /// Same teardown as the first Facebook prompt: unsubscribe, destroy, clear _messageBox, then
    /// start login.
    /// </summary>
    private void HandleMessageBoxFacebookLogin_OnOK()
    {
        _messageBox.GetComponent<ANIMAL_FormMessageBoxFacebookLogin>().OnOK -= HandleMessageBoxFacebookLogin_OnOK;
        _messageBox.GetComponent<ANIMAL_FormMessageBoxFacebookLogin>().OnNO -= HandleMessageBoxFacebookLogin_OnNO;
        Destroy(_messageBox);
        _messageBox = null;
        ANIMAL_Facebook.getInstance().Login();
    }
    #endregion
}
