/*
 * Handles the main menu's button and dialog events: logout, avatar reload, the "more" and credits
 * panels, news, the black-card counter, the favorites tutorial, card registration, and the
 * challenge lists loaded from the server. Most handlers follow one pattern: call Disable() to
 * block menu input, instantiate a child prefab and subscribe to its events. The matching close
 * handler then unsubscribes, destroys the object and restores input through Enable() or through
 * _buttonsScripts.Enable and _hallScroll.Enabled. The challenge-list coroutines share the _busy
 * flag, so only one server query fills _challengeForm at a time. Each query re-enables the form's
 * buttons when it ends.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public partial class ANIMAL_MainMenuController : MonoBehaviour {
    private void HandleButtons_OnButtonLogout() {
        // Removes the stored credentials so the next start does not log in automatically. The
        // "_rememberme" flag is also cleared further down, and PlayerPrefs.Save() runs only after
        // every key change, so all of them are written together.
        PlayerPrefs.DeleteKey("_user");
        PlayerPrefs.DeleteKey("_pass");
        _buttonLogout.SetActive(false);
        DebugConsole.LogWarning("LOGOUT EFFETTUTATO");

        Disable();

        // The hall avatars belong to the logged-in session. They are destroyed and the list is
        // emptied before CreateMainMenu() rebuilds the menu for a logged-out player with no
        // properties and zero coins.
        foreach (GameObject o in _avatars)
            Destroy(o);
        _avatars.Clear();

        ANIMAL_GameData.Instance.Player.Properties = null;
        ANIMAL_GameData.Instance.Player._coins = 0;
        CreateMainMenu();

        ShowMessageBox(Util_Texts.getText(20026), Util_Texts.getText(20027), 0);

        PlayerPrefs.SetInt("_rememberme", 0);
        PlayerPrefs.Save();

        _daily = false;
    }
    private void HandleButtons_OnButtonReload() {
        // The waiting overlay is created only if none exists, so repeated reload presses do not
        // stack overlays. The old avatars are cleared before CreateAvatars starts, so the new set
        // does not mix with the previous one.
        if (_attendere == null)
            _attendere = Instantiate(_prefabsAttendere);
        foreach (GameObject o in _avatars)
            Destroy(o);
        _avatars.Clear();
        StartCoroutine(CreateAvatars());
    }
    private void HandleButtons_OnButtonMore() {
        // Only one "more" panel may exist at a time. Its exit and credits handlers both
        // unsubscribe and null _more, which allows a later press to open it again.
        if (_more != null)
            return;
        
        _more = Instantiate(_prefabsMore);
        _more.SetActive(true);
        _more.GetComponent<ANIMAL_MainMenuMore>().OnMainMenuMoreExit += HandleMainMenuMore_OnMainMenuExit;
        _more.GetComponent<ANIMAL_MainMenuMore>().OnMainMenuMoreCredits += HandleMainMenuMore_OnMainMenuMoreCredits;

        Disable();
    }
    private void HandleButtons_OnButtonNewCard() {
        // The four text entries are joined with newlines into one body for the large message box.
        // HandleMessageBox_NewCard is the OK callback.
        ShowMessageBox(Util_Texts.getText(20014), Util_Texts.getText(20028) + "\n" + Util_Texts.getText(20029) + "\n" + Util_Texts.getText(20030) + "\n" + Util_Texts.getText(20031), 5, HandleMessageBox_NewCard, _prefabsDialogMessageBoxBig, true);
    }
    private void HandleMessageBox_NewCard() {
        if (_messageBox != null) {
            // The handler is removed before the box is destroyed, so the destroyed component keeps
            // no reference to this controller. Menu input comes back through the delayed enable
            // coroutine, and then the external page opens.
            _messageBox.GetComponent<ANIMAL_FormMessageBox>().OnOK -= HandleMessageBox_NewCard;
            Destroy(_messageBox); _messageBox = null;
        }

        StartCoroutine(__enableWithDelay());
        Application.OpenURL(ANIMAL_Urls.kNewCard);
    }
    private IEnumerator __News() {
        // The lambda captures this local. The loop below polls it once per frame until ANIMAL_News
        // raises OnClose, and only then destroys the news object and re-enables the menu.
        bool _close = false;

        GameObject o = Instantiate(_prefabsNews); o.SetActive(true);
        // Calls Save() on the notification component of _newsObject while the news panel opens.
        _newsObject.GetComponent<ANIMAL_Notifica>().Save();

        ANIMAL_News.OnClose += () => { _close = true; return; };

        while (!_close)
            yield return new WaitForEndOfFrame();

        GameObject.DestroyObject(o);
        Enable();
    }
    private void HandleButtons_OnButtonNotice() {
        // Notices are ignored while a tutorial is on screen. The tutorial handlers set _tutorial
        // back to null when they finish.
        if (_tutorial != null) return;

        _buttonNotice.SetActive(false);
        Disable();
        StartCoroutine(__News());
        Disable();
    }
    private IEnumerator __showBlackCounter() {
        // Waits one frame, runs the first horizontal tween for 5 seconds, then switches to the
        // second tween. A new UnityEvent replaces _onFinished, which drops any earlier listeners.
        // The added listener turns the tween off and hides the counter, and the loop below ends
        // once that listener has disabled the tween.
        yield return new WaitForEndOfFrame();

        _prefabsBlackCardsCounter.GetComponent<Util_iTweenMoveX>().enabled = true;
        yield return new WaitForSeconds(5f);

        _prefabsBlackCardsCounter.GetComponent<Util_iTweenMoveX>().enabled = false;
        _prefabsBlackCardsCounter.GetComponent<Util_iTweenMoveX2>().enabled = true;
        _prefabsBlackCardsCounter.GetComponent<Util_iTweenMoveX2>()._onFinished = new UnityEngine.Events.UnityEvent();
        _prefabsBlackCardsCounter.GetComponent<Util_iTweenMoveX2>()._onFinished.AddListener(() => { _prefabsBlackCardsCounter.GetComponent<Util_iTweenMoveX2>().enabled = false; _prefabsBlackCardsCounter.SetActive(false); return; });

        while (_prefabsBlackCardsCounter.GetComponent<Util_iTweenMoveX2>().enabled)
            yield return new WaitForEndOfFrame();
    }
    private void HandleButton_OnButtonBlackCounter() {
        // A press while the progress bar is already showing is ignored, so ShowHideBar() only runs
        // to open it.
        if (_prefabsBlackCardsCounter.GetComponent<ANIMAL_CardBlackProgressBar>().IsShowing())
            return;
        _prefabsBlackCardsCounter.GetComponent<ANIMAL_CardBlackProgressBar>().ShowHideBar();
    }
    private void HandleButtons_OnButtonFavorites() {
        // A positive stored value means the favorites tutorial was seen. _checkTutorial forces the
        // tutorial anyway. Because the flag is saved before the tutorial is shown, an exit partway
        // through still counts as seen, so the tutorial appears only once unless _checkTutorial is
        // set.
        bool tutorialSeen = PlayerPrefs.GetInt("_tutorialFavorite") > 0;
        if (_checkTutorial) tutorialSeen = false;

        if (tutorialSeen) {
            CreateFavoriteForm();
        }
        else {
            PlayerPrefs.SetInt("_tutorialFavorite", 1);
            PlayerPrefs.Save();
            Disable();

            _tutorial = Instantiate(_prefabsTutorialRight); _tutorial.SetActive(true);
            // Passes the two text ids the tutorial pages display. When the tutorial finishes,
            // HandleTutorial_OnTutorialFinished_TutorialFavorite opens the favorites form.
            _tutorial.GetComponent<ANIMAL_Tutorial>().AddTexts(new int[] { 3111, 3112 });
            _tutorial.GetComponent<ANIMAL_Tutorial>().OnTutorialFinished += HandleTutorial_OnTutorialFinished_TutorialFavorite;
        }
    }
    private void HandleTutorial_OnTutorialFinished_TutorialFavorite() {
        _tutorial.GetComponent<ANIMAL_Tutorial>().OnTutorialFinished -= HandleTutorial_OnTutorialFinished_TutorialFavorite;
        // Clearing _tutorial also lets the notice button respond again.
        _tutorial = null;
        CreateFavoriteForm();
    }
    private void HandleButtons_OnButtonLeaderboard() {
        // The avatar profile is destroyed and nulled before the leaderboard form is built.
        GameObject.DestroyObject(_avatarProfile); _avatarProfile = null;
        CreateClassificaForm();
    }
    private void HandleRegisterCard_OnRegisterCard(string code) {
        // Both form events are unsubscribed before the form is destroyed. On a successful
        // registration the menu is disabled, not restored, while the confirmation message box is
        // shown.
        _registerCard.GetComponent<ANIMAL_FormRegisterCard>().OnRegisterCard -= HandleRegisterCard_OnRegisterCard;
        _registerCard.GetComponent<ANIMAL_FormRegisterCard>().OnClose -= HandleRegisterCard_OnClose;

        Disable();

        Destroy(_registerCard); _registerCard = null;
        ShowMessageBox(string.Empty, Util_Texts.getText(20032));
    }
    private void HandleRegisterCard_OnClose() {
        _registerCard.GetComponent<ANIMAL_FormRegisterCard>().OnRegisterCard -= HandleRegisterCard_OnRegisterCard;
        _registerCard.GetComponent<ANIMAL_FormRegisterCard>().OnClose -= HandleRegisterCard_OnClose;

        // Closing without registering restores hall input directly through the buttons script and
        // the scroll, not through Enable().
        _buttonsScripts.Enable = true;
        _hallScroll.Enabled = true;
        Destroy(_registerCard); _registerCard = null;
    }

    private void HandleMainMenuMore_OnMainMenuMoreCredits() {
        // Opening the credits sets the music to the credits volume. It also tears down the "more"
        // panel that raised this event, so once the credits finish the hall appears with no "more"
        // panel left open.
        Disable();

        Util_AudioManager.VolumeMusic(ANIMAL_MusicManager.kVolumeCredits);

        _credits = Instantiate(_prefabsCredits);
        _credits.GetComponent<ANIMAL_MainMenuCredits>().OnFinished += HandleCredits_OnFinished;

        _more.GetComponent<ANIMAL_MainMenuMore>().OnMainMenuMoreExit -= HandleMainMenuMore_OnMainMenuExit;
        _more.GetComponent<ANIMAL_MainMenuMore>().OnMainMenuMoreCredits -= HandleMainMenuMore_OnMainMenuMoreCredits;
        GameObject.DestroyObject(_more); _more = null;
    }
    private void HandleCredits_OnFinished() {
        // Restores the hall music and its volume, which undoes the changes made when the credits
        // opened, and gives input back to the hall.
        ANIMAL_MusicManager.Hall();
        _credits.GetComponent<ANIMAL_MainMenuCredits>().OnFinished -= HandleCredits_OnFinished;
        GameObject.DestroyObject(_credits); _credits = null;

        _buttonsScripts.Enable = true;
        _hallScroll.Enabled = true;

        Util_AudioManager.VolumeMusic(ANIMAL_MusicManager.kVolumeHall);
    }
    private void HandleMainMenuMore_OnMainMenuExit() {
        _buttonsScripts.Enable = true;
        _hallScroll.Enabled = true;

        _more.GetComponent<ANIMAL_MainMenuMore>().OnMainMenuMoreExit -= HandleMainMenuMore_OnMainMenuExit;
        _more.GetComponent<ANIMAL_MainMenuMore>().OnMainMenuMoreCredits -= HandleMainMenuMore_OnMainMenuMoreCredits;
        GameObject.DestroyObject(_more); _more = null;
    }
    private void HandleButtonMatchPending_OnPressButton(ANIMAL_ServerProtocol.FILTER_MATCH.Data Data) {
    }
    private void HandleButtonChallengeAvatar_OnPressButton(ANIMAL_ServerProtocol.AVATAR Data) {
        // Starts the challenge against the chosen avatar before destroying the leaderboard,
        // challenge and favorites forms, so the request is issued from whichever list raised the
        // press.
        HandleAvatarBaloon_OnPressedChallenge(Data);
        DestroyClassificaForm();
        DestroyChallengeForm();
        DestroyFavoriteForm();
    }
    private void HandleButtonMatchAccept_OnPressButton(ANIMAL_ServerProtocol.FILTER_MATCH.Data Data) {
        // The local id is the logged-in player. The remote id is whichever of user1 and user2 is
        // not the local player. For example, with local id 42, user1 42 and user2 7, the remote id
        // becomes 7. The deck-loading screen then opens with menu input disabled.
        ANIMAL_GameData.Instance.MatchId = Data._matchId;
        ANIMAL_GameData.Instance.IdPlayerLocal = ANIMAL_GameData.Instance.Player.GetID();

        if (ANIMAL_GameData.Instance.IdPlayerLocal != Data._user1_id)
            ANIMAL_GameData.Instance.IdPlayerRemote = Data._user1_id;
        else
            ANIMAL_GameData.Instance.IdPlayerRemote = Data._user2_id;
            
        DestroyChallengeForm();
        _loadingToDeckGame.SetActive(true);
        Disable();
    }
    private void HandleButtonMatchCombat_OnPressButton(ANIMAL_ServerProtocol.FILTER_MATCH.Data Data) {
        // A null row is ignored. This handler picks the remote player by comparing user2 with the
        // local id, then opens the game-loading screen instead of the deck screen.
        if (Data == null)
            return;
        ANIMAL_GameData.Instance.MatchId = Data._matchId;
        ANIMAL_GameData.Instance.IdPlayerLocal = ANIMAL_GameData.Instance.Player.GetID();

        if (Data._user2_id != ANIMAL_GameData.Instance.Player.GetID())
            ANIMAL_GameData.Instance.IdPlayerRemote = Data._user2_id;
        else
            ANIMAL_GameData.Instance.IdPlayerRemote = Data._user1_id;

        DestroyChallengeForm();
        _loadingToGame.SetActive(true);

        Disable();
    }
    private void HandleButtonMatchClosed_OnPressButton(ANIMAL_ServerProtocol.FILTER_MATCH.Data Data) {
        // A MatchId of -1 is stored here, not the row's own id, while the remote player is taken
        // from the row. The flow then continues to the deck screen.
        ANIMAL_GameData.Instance.MatchId = -1;
        if (ANIMAL_GameData.Instance.Player.GetID() == Data._user1_id)
            ANIMAL_GameData.Instance.IdPlayerRemote = Data._user2_id;
        else
            ANIMAL_GameData.Instance.IdPlayerRemote = Data._user1_id;

        DestroyChallengeForm();
        _loadingToDeckGame.SetActive(true);

        Disable();
    }
    private IEnumerator __querySfideChiuse(GameObject content, ANIMAL_ServerCommands.MathFilter filter) {
        string url = ANIMAL_Urls.kMatchFilter;

        // Waiting one frame first lets the caller's DisableButtons() run before any work. The loop
        // then holds this query until any running query clears _busy, so only one request fills
        // the list at a time.
        yield return new WaitForEndOfFrame();
        while (_busy)
            yield return new WaitForEndOfFrame();

        _busy = true;

        WWWForm form = new WWWForm();
        // All list queries post the player id, the numeric filter value, a row limit (50 for
        // matches, 100 for avatars) and the game version.
        form.AddField("user_id", ANIMAL_GameData.Instance.Player.GetID().ToString());
        form.AddField("filter", ((int)filter).ToString());
        form.AddField("count", "50");
        form.AddField("version", ANIMAL_GameVersion.Version.ToString());

        Debug.Log("*** WWW:__querySfideChiuse");
        WWW www = new WWW(url, form);

        float elapsedTime = Time.time;
        yield return www;
        Debug.LogWarning("*** query time: " + (Time.time - elapsedTime).ToString() + "sec");

        // On a transport error the error is reported through ANIMAL_ServerCallback and no rows are
        // added. In both branches the list is refreshed, the waiting indicator is hidden, _busy is
        // cleared and the buttons come back, so a failed query does not lock the form.
        if (!string.IsNullOrEmpty(www.error)) {
            DebugConsole.LogError(www.error);
            ANIMAL_ServerCallback.CallCreateMatchError(www.error);
        }
        else {
            Debug.Log(www.text);
            ANIMAL_ServerProtocol.RESULT result = ANIMAL_ServerProtocol.Parse_CommandFilterMatch(www.text);
            // A null parse result or null match block adds no rows. The list still refreshes
            // below, in that case with no rows added.
            if (result != null && result._filterMatch != null) {
                foreach (ANIMAL_ServerProtocol.FILTER_MATCH.Data match in result._filterMatch._matches) {
                    GameObject o = Instantiate(_prefabsChallengeRecordPartiteChiuso);
                    o.GetComponent<ANIMAL_FilterButtonMatchClosed>().Data = match;
                    _challengeForm.GetComponent<ANIMAL_SfideScrollList>().AddElement(o);
                }
            }
        }

        _challengeForm.GetComponent<ANIMAL_SfideScrollList>().UpdateContent();
        _challengeForm.GetComponent<ANIMAL_SfideScrollList>().HideAttendere();

        _busy = false;

        _challengeForm.GetComponent<ANIMAL_SfideScrollList>().EnableButtons();

        yield return null;
    }
    private void HandleChallenge_OnFilterCompletate(GameObject content) {
        // Destroys the first child of the content's first child, when there is one, before the new
        // query fills the list. StartCoroutine runs the coroutine up to its first yield before
        // DisableButtons() on the next line, and that yield comes before any list change, so the
        // buttons are disabled before the query does anything.
        Transform t = content.transform.GetChild(0);
        if (t != null) {
            GameObject firstNode = t.gameObject;
            if (firstNode != null && firstNode.transform.childCount > 0)
                Destroy(content.transform.GetChild(0).GetChild(0).gameObject);
        }

        StartCoroutine(__querySfideChiuse(content, ANIMAL_ServerCommands.MathFilter.kClosed));
        _challengeForm.GetComponent<ANIMAL_SfideScrollList>().DisableButtons();
    }
    private void HandleChallenge_RemoveMatch(ANIMAL_ServerProtocol.FILTER_MATCH.Data Data) {
        // The row is kept in pDataMatchToErase so the question dialog's answer can act on it after
        // the challenge form has been destroyed.
        pDataMatchToErase = Data;
        ShowMessageQuestion(string.Empty, Util_Texts.getText(20033) + "\n" + Data._user1_name + " VS " + Data._user2_name + "?");

        DestroyChallengeForm();
    }
    private void HandleChallenge_OnExit() {
        // Exit is refused while a query is running, so the form is not destroyed while a coroutine
        // still writes into it.
        if (_busy)
            return;
        Enable();
        DestroyChallengeForm();
    }
    private IEnumerator __querySfideInAttesa(GameObject content, ANIMAL_ServerCommands.MathFilter filter) {
        string url = ANIMAL_Urls.kMatchFilter;

        yield return new WaitForEndOfFrame();
        while (_busy)
            yield return new WaitForEndOfFrame();

        _busy = true;

        // This variant clears the previous first grandchild inside the coroutine, after it has
        // taken _busy, rather than in the filter handler.
        Transform t = content.transform.GetChild(0);
        GameObject firstNode = t.gameObject;
        if (firstNode != null && firstNode.transform.childCount > 0)
            Destroy(content.transform.GetChild(0).GetChild(0).gameObject);

        WWWForm form = new WWWForm();
        form.AddField("user_id", ANIMAL_GameData.Instance.Player.GetID().ToString());
        form.AddField("filter", ((int)filter).ToString());
        form.AddField("count", "50");
        form.AddField("version", ANIMAL_GameVersion.Version.ToString());

        Debug.Log("*** WWW:__querySfideInAttesa");
        WWW www = new WWW(url, form);

        float elapsedTime = Time.time;
        yield return www;
        Debug.LogWarning("*** query time: " + (Time.time - elapsedTime).ToString() + "sec");

        if (!string.IsNullOrEmpty(www.error)) {
            DebugConsole.LogError(www.error);
            ANIMAL_ServerCallback.CallCreateMatchError(www.error);
        }
        else {
            Debug.Log(www.text);
            ANIMAL_ServerProtocol.RESULT result = ANIMAL_ServerProtocol.Parse_CommandFilterMatch(www.text);
            if (result != null && result._filterMatch != null) {
                foreach (ANIMAL_ServerProtocol.FILTER_MATCH.Data match in result._filterMatch._matches) {
                    // A row whose user1 is the local player gets the pending prefab. Any other row
                    // gets the accept prefab, so the list shows both the waiting rows and the rows
                    // that can be accepted.
                    if (match._user1_id == ANIMAL_GameData.Instance.Player.GetID()) {
                        GameObject o = Instantiate(_prefabsChallengeRecordPartiteInAttesa);
                        o.GetComponent<ANIMAL_FilterButtonMatchPending>().Data = match;
                        _challengeForm.GetComponent<ANIMAL_SfideScrollList>().AddElement(o);
                    }
                    else {
                        GameObject o = Instantiate(_prefabsChallengeRecordPartiteAccetta);
                        o.GetComponent<ANIMAL_FilterButtonMatchAccept>().Data = match;
                        _challengeForm.GetComponent<ANIMAL_SfideScrollList>().AddElement(o);
                    }
                }
            }
        }

        _challengeForm.GetComponent<ANIMAL_SfideScrollList>().UpdateContent();
        _challengeForm.GetComponent<ANIMAL_SfideScrollList>().HideAttendere();

        _busy = false;
        _challengeForm.GetComponent<ANIMAL_SfideScrollList>().EnableButtons();

        yield return null;
    }
    private void HandleChallange_OnFilterInAttesa(GameObject content) {
        Transform t = content.transform.GetChild(0);
        if (t != null) {
            GameObject firstNode = t.gameObject;
            if (firstNode != null && firstNode.transform.childCount > 0)
                Destroy(content.transform.GetChild(0).GetChild(0).gameObject);
        }

        _challengeForm.GetComponent<ANIMAL_SfideScrollList>().DisableButtons();
        StartCoroutine(__querySfideInAttesa(content, ANIMAL_ServerCommands.MathFilter.kInAttesa));
    }
    private IEnumerator __querySfideDaGiocare(GameObject content, ANIMAL_ServerCommands.MathFilter filter) {
        string url = ANIMAL_Urls.kMatchFilter;

        yield return new WaitForEndOfFrame();
        while (_busy)
            yield return new WaitForEndOfFrame();
        
        _busy = true;

        WWWForm form = new WWWForm();
        form.AddField("user_id", ANIMAL_GameData.Instance.Player.GetID().ToString());
        form.AddField("filter", ((int)filter).ToString());
        form.AddField("count", "50");
        form.AddField("version", ANIMAL_GameVersion.Version.ToString());

        Debug.Log("*** WWW:__querySfideDaGiocare");
        WWW www = new WWW(url, form);

        float elapsedTime = Time.time;
        yield return www;
        Debug.LogWarning("*** query time: " + (Time.time - elapsedTime).ToString() + "sec");

        if (!string.IsNullOrEmpty(www.error)) {
            DebugConsole.LogError(www.error);
            ANIMAL_ServerCallback.CallCreateMatchError(www.error);
        }
        else {
            Debug.Log(www.text);
            ANIMAL_ServerProtocol.RESULT result = ANIMAL_ServerProtocol.Parse_CommandFilterMatch(www.text);
            if (result != null && result._filterMatch != null) {
                foreach (ANIMAL_ServerProtocol.FILTER_MATCH.Data match in result._filterMatch._matches) {
                    // Each row uses the combat prefab. The row is added to the list before its
                    // Data is set.
                    GameObject o = Instantiate(_prefabsChallengeRecordPartiteInCorso);
                    _challengeForm.GetComponent<ANIMAL_SfideScrollList>().AddElement(o);
                    o.GetComponent<ANIMAL_FilterButtonMatchCombat>().Data = match;
                }
            }
        }

        _challengeForm.GetComponent<ANIMAL_SfideScrollList>().UpdateContent();
        _challengeForm.GetComponent<ANIMAL_SfideScrollList>().HideAttendere();

        // The extra frame runs before _busy is cleared and the buttons are re-enabled. The avatar
        // query below does the same.
        yield return null;

        _busy = false;
        _challengeForm.GetComponent<ANIMAL_SfideScrollList>().EnableButtons();
    }
    private void HandleChallenge_OnFilterInCorso(GameObject content) {
        Transform t = content.transform.GetChild(0);
        if (t != null) {
            GameObject firstNode = t.gameObject;
            if (firstNode != null && firstNode.transform.childCount > 0)
                Destroy(content.transform.GetChild(0).GetChild(0).gameObject);
        }

        StartCoroutine(__querySfideDaGiocare(content, ANIMAL_ServerCommands.MathFilter.kDaGiocare));
        _challengeForm.GetComponent<ANIMAL_SfideScrollList>().DisableButtons();
    }
    private IEnumerator __queryAvatarsDaSfidare(GameObject content, ANIMAL_ServerCommands.AvatarFilter filter) {
        string url = ANIMAL_Urls.kAvatarFilter;

        yield return new WaitForEndOfFrame();
        while (_busy)
            yield return new WaitForEndOfFrame();

        _busy = true;

        int i = (int)filter;
        WWWForm form = new WWWForm();
        form.AddField("user_id", ANIMAL_GameData.Instance.Player.GetID().ToString());
        form.AddField("filter", i.ToString());
        form.AddField("count", "100");
        form.AddField("version", ANIMAL_GameVersion.Version.ToString());

        Debug.Log("*** WWW:__queryAvatarsDaSfidare");
        WWW www = new WWW(url, form);

        float elapsedTime = Time.time;
        yield return www;
        Debug.LogWarning("*** query time: " + (Time.time - elapsedTime).ToString() + "sec");

        if (!string.IsNullOrEmpty(www.error)) {
            DebugConsole.LogError(www.error);
            ANIMAL_ServerCallback.CallCreateMatchError(www.error);
        }
        else {
            Debug.Log(www.text);
            ANIMAL_ServerProtocol.RESULT result = ANIMAL_ServerProtocol.Parse_CommandFilterAvatar(www.text);
            if (result != null && result._hallAvatars != null) {
                List<ANIMAL_ServerProtocol.AVATAR> avas = result._hallAvatars._avatars;
                // Sorts by _challenge_win in descending order: the comparer returns 1 when x has
                // fewer wins. For example, wins of 3, 7 and 5 are ordered 7, 5, 3.
                avas.Sort(delegate(ANIMAL_ServerProtocol.AVATAR x, ANIMAL_ServerProtocol.AVATAR y) {
                    if (x._challenge_win == y._challenge_win)
                        return 0;
                    else if (x._challenge_win < y._challenge_win)
                        return 1;
                    else
                        return -1;
                });

                // An exception while building rows logs a warning and skips the remaining avatars.
                // The list is still refreshed and the buttons are still re-enabled afterwards.
                try {
                    int index = 0;
                    foreach (ANIMAL_ServerProtocol.AVATAR avatar in avas) {
                        // The local player is left out of the list and does not advance index. So
                        // index counts only the rows actually shown, and Check() runs just for the
                        // first ten that carry the favourite component.
                        if (avatar._id == ANIMAL_GameData.Instance.Player.GetID())
                            continue;

                        GameObject o = Instantiate(_prefabsChallengeAvatars);
                        _challengeForm.GetComponent<ANIMAL_SfideScrollList>().AddElement(o);

                        if (index < 10 && o.GetComponent<ANIMAL_RecordCheckFavourite>() != null)
                            o.GetComponent<ANIMAL_RecordCheckFavourite>().Check(avatar._id);

                        o.GetComponent<ANIMAL_FilterButtonChallengeAvatar>().Data = avatar;

                        index = index + 1;
                    }
                }
                catch (Exception e) { Debug.LogWarning(e.Message); }
            }
        }

        _challengeForm.GetComponent<ANIMAL_SfideScrollList>().UpdateContent();
        _challengeForm.GetComponent<ANIMAL_SfideScrollList>().HideAttendere();

        yield return null;

        _busy = false;
        _challengeForm.GetComponent<ANIMAL_SfideScrollList>().EnableButtons();
    }
    private void HandleChallenge_OnFilterAvatars(GameObject content) {
        Transform t = content.transform.GetChild(0);
        if (t != null) {
            GameObject firstNode = t.gameObject;
            if (firstNode != null && firstNode.transform.childCount > 0)
                Destroy(content.transform.GetChild(0).GetChild(0).gameObject);
        }

        // This handler and the OnLine handler both pass kOnline. The All and OffLine handlers pass
        // their own filters to the same query.
        StartCoroutine(__queryAvatarsDaSfidare(content, ANIMAL_ServerCommands.AvatarFilter.kOnline));
        _challengeForm.GetComponent<ANIMAL_SfideScrollList>().DisableButtons();
    }
    private void HandleChallenge_OnFilterAvatarsAll(GameObject content) {
        Transform t = content.transform.GetChild(0);
        if (t != null) {
            GameObject firstNode = t.gameObject;
            if (firstNode != null && firstNode.transform.childCount > 0)
                Destroy(content.transform.GetChild(0).GetChild(0).gameObject);
        }

        StartCoroutine(__queryAvatarsDaSfidare(content, ANIMAL_ServerCommands.AvatarFilter.kAll));
        _challengeForm.GetComponent<ANIMAL_SfideScrollList>().DisableButtons();
    }
    private void HandleChallenge_OnFilterAvatarsOnLine(GameObject content) {
        Transform t = content.transform.GetChild(0);
        if (t != null) {
            GameObject firstNode = t.gameObject;
            if (firstNode != null && firstNode.transform.childCount > 0)
                Destroy(content.transform.GetChild(0).GetChild(0).gameObject);
        }

        StartCoroutine(__queryAvatarsDaSfidare(content, ANIMAL_ServerCommands.AvatarFilter.kOnline));
        _challengeForm.GetComponent<ANIMAL_SfideScrollList>().DisableButtons();
    }
    private void HandleChallenge_OnFilterAvatarsOffLine(GameObject content) {
        Transform t = content.transform.GetChild(0);
        if (t != null) {
            GameObject firstNode = t.gameObject;
            if (firstNode != null && firstNode.transform.childCount > 0)
                Destroy(content.transform.GetChild(0).GetChild(0).gameObject);
        }

        StartCoroutine(__queryAvatarsDaSfidare(content, ANIMAL_ServerCommands.AvatarFilter.kOffline));
        _challengeForm.GetComponent<ANIMAL_SfideScrollList>().DisableButtons();
    }
    private void HandleChallenge_OnFilterAvatarsSearch(GameObject content) {
        Transform t = content.transform.GetChild(0);
        if (t != null) {
            GameObject firstNode = t.gameObject;
            if (firstNode != null && firstNode.transform.childCount > 0)
                Destroy(content.transform.GetChild(0).GetChild(0).gameObject);
        }

        // The search form replaces a direct query. The list buttons stay disabled here, and
        // CreateFormSearchAvatar disables the menu while the search form is open.
        _challengeForm.GetComponent<ANIMAL_SfideScrollList>().DisableButtons();
        CreateFormSearchAvatar(content);
    }
    private void CreateFormSearchAvatar(GameObject content) {
        // OnExit and OnSearch are subscribed before the form is activated, so it can raise both as
        // soon as it is shown. The content parameter is not used by this method.
        _formSearch = Instantiate(_prefabsSearch);
        _formSearch.GetComponent<ANIMAL_Search>().OnExit += HandleSearch_OnExit;
        _formSearch.GetComponent<ANIMAL_Search>().OnSearch += HandleSearch_OnSearch;
        _formSearch.SetActive(true);
        Disable();
    }
}
