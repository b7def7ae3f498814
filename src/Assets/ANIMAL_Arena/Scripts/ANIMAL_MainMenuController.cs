/*
 * Runs the main menu's hall flows: searching avatars, listing favourites and the ranking, awarding
 * a black card, and placing hall avatars on screen. Each flow is a coroutine that posts a WWWForm
 * to a server URL, parses the reply with ANIMAL_ServerProtocol and instantiates prefab rows into a
 * scroll-list form. The favourites and ranking queries wait on the shared _busy flag, so they run
 * one at a time. _attendere is the shared wait overlay, and _messageBox gates later steps.
 * CreateAvatars keeps polling the card count until it reaches five, then loads the hall, then may
 * start the black card presentation.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.Advertisements;

public partial class ANIMAL_MainMenuController : MonoBehaviour 
{
    /// <summary>
    /// Unsubscribes both handlers before destroying the search form, so its component keeps no
    /// references to this controller. SetActive(false) hides the form at once, because Destroy only
    /// takes effect at the end of the frame.
    /// </summary>
    void DestroyFormSearchAvatar()
    {
        ANIMAL_Search _script = _formSearch.GetComponent<ANIMAL_Search>();
        _script.OnExit -= HandleSearch_OnExit;
        _script.OnSearch -= HandleSearch_OnSearch;
        _formSearch.SetActive(false);
        GameObject.Destroy(_formSearch);
    }
    /// <summary>
    /// Posts the typed name to the avatar search URL and fills the Sfide list with the matches,
    /// sorted by challenge wins and without the local player. Whatever the outcome, the list is
    /// then refreshed, its wait indicator hidden and its buttons re-enabled.
    /// </summary>
    IEnumerator __search(string name)
    {
        // HandleSearch_OnSearch destroys the search form right after StartCoroutine returns at
        // this yield, so the request is sent after that teardown.
        yield return new WaitForEndOfFrame();

        WWWForm form = new WWWForm();
        form.AddField("username", name);
        form.AddField("version", ANIMAL_GameVersion.Version.ToString());
        WWW www = new WWW(ANIMAL_Urls.kAvatarSearch, form);
        yield return www;
        // On a transport error the message goes to the create-match error callback and no rows are
        // added, but the cleanup after this branch still runs.
        if (!string.IsNullOrEmpty(www.error))
        {
            DebugConsole.LogError(www.error);
            ANIMAL_ServerCallback.CallCreateMatchError(www.error);
        }
        else
        {
            Debug.Log(www.text);
            XDocument xml = XDocument.Parse(www.text);
            if (xml != null)
            {
                ANIMAL_ServerProtocol.RESULT result = ANIMAL_ServerProtocol.Parse_CommandFilterAvatar(www.text);
                if (result != null) 
                {
                    if (result._hallAvatars != null)
                    {
                        List<ANIMAL_ServerProtocol.AVATAR> avatars = result._hallAvatars._avatars;
                        // Sorts by _challenge_win in descending order, so wins of 12, 30 and 7
                        // become 30, 12, 7. Equal wins compare as 0, and List.Sort is not stable,
                        // so ties may swap places.
                        avatars.Sort(
                            delegate(ANIMAL_ServerProtocol.AVATAR x, ANIMAL_ServerProtocol.AVATAR y)
                            {
                                if (x._challenge_win == y._challenge_win)
                                    return 0;
                                if (x._challenge_win > y._challenge_win)
                                    return -1;
                                return 1;
                            });

                        foreach (ANIMAL_ServerProtocol.AVATAR avatar in avatars)
                        {
                            // Leaves the player's own avatar out, so a search that matches the
                            // player's name gives no row for them.
                            if (avatar._id != ANIMAL_GameData.Instance.Player.GetID())
                            {
                                // Each row is a new challenge-avatar prefab instance. It is added
                                // to the list first, then gets its favourite check and its data.
                                GameObject o = GameObject.Instantiate(_prefabsChallengeAvatars) as GameObject;
                                _challengeForm.GetComponent<ANIMAL_SfideScrollList>().AddElement(o);
                                o.GetComponent<ANIMAL_RecordCheckFavourite>().Check(avatar._id);
                                o.GetComponent<ANIMAL_FilterButtonChallengeAvatar>().Data = avatar;
                            }
                        }
                    }
                }
            }
        }
        // Runs after both success and failure, so the list leaves its waiting state either way.
        _challengeForm.GetComponent<ANIMAL_SfideScrollList>().UpdateContent();
        _challengeForm.GetComponent<ANIMAL_SfideScrollList>().HideAttendere();
        // Waits one more frame before clearing _busy and re-enabling the buttons.
        yield return null;
        // Clears the flag that __queryAvatarsPreferiti and __queryClassifica poll before they
        // start.
        _busy = false;

        _challengeForm.GetComponent<ANIMAL_SfideScrollList>().EnableButtons();
        GameObject.Destroy(_attendere);
    }
    /// <summary>
    /// Handles the search form's OnSearch event. The coroutine runs up to its first yield, then the
    /// form is destroyed, and the request goes out in a later frame.
    /// </summary>
    void HandleSearch_OnSearch(string name)
    {
        _challengeForm.GetComponent<ANIMAL_SfideScrollList>().ShowAttendere();
        StartCoroutine(__search(name));
        DestroyFormSearchAvatar();


    }
    /// <summary>
    /// Cancel path: with no request made, it puts the Sfide list (if it still exists) back into an
    /// idle, clickable state, then tears down the search form.
    /// </summary>
    void HandleSearch_OnExit()
    {
        if (_challengeForm != null)
        {
            _challengeForm.GetComponent<ANIMAL_SfideScrollList>().UpdateContent();
            _challengeForm.GetComponent<ANIMAL_SfideScrollList>().HideAttendere();
            _challengeForm.GetComponent<ANIMAL_SfideScrollList>().EnableButtons();
        }
        DestroyFormSearchAvatar();
    }
    /// <summary>
    /// Loads up to 50 favourite avatars for the local player into the Preferiti list, sorted by
    /// challenge wins in descending order. The list is refreshed and its wait indicator hidden
    /// whether or not the request succeeds.
    /// </summary>
    IEnumerator __queryAvatarsPreferiti(GameObject content)
    {
        string url = ANIMAL_Urls.kAvatarFavoriteGET;
        yield return new WaitForEndOfFrame();

        // Waits one frame at a time while another query holds _busy, then claims it. Coroutines
        // run on the main thread, so no other coroutine can run between the loop exit and the
        // assignment.
        while (_busy)
        {
            yield return new WaitForEndOfFrame();
        }
        _busy = true;
        
        WWWForm form = new WWWForm();
        form.AddField("user_id", ANIMAL_GameData.Instance.Player.GetID().ToString());
        // Asks for up to 50 records and sends the count as a string field.
        form.AddField("count", "50");
        form.AddField("version", ANIMAL_GameVersion.Version.ToString());
        Debug.Log("*** WWW:__queryAvatarsPreferiti");
        WWW www = new WWW(url, form);
        // Time.time read before and after the yield gives the round trip for the warning log:
        // readings of 12.4 and 13.1 log 0.7sec.
        float _tmpTime = Time.time;
        yield return www;
        Debug.LogWarning("*** query time: " + (Time.time - _tmpTime).ToString() + "sec");
        if (!string.IsNullOrEmpty(www.error))
        {
            DebugConsole.LogError(www.error);
            ANIMAL_ServerCallback.CallCreateMatchError(www.error);
        }
        else
        {
            Debug.Log(www.text);
            ANIMAL_ServerProtocol.RESULT result = ANIMAL_ServerProtocol.Parse_CommandFilterAvatar(www.text);
            if (result != null)
            {
                if (result._hallAvatars != null)
                {
                    List<ANIMAL_ServerProtocol.AVATAR> avatars = result._hallAvatars._avatars;
                    // Uses the same wins-descending order as the search. Unlike the search, it
                    // does not leave out the player's own id.
                    avatars.Sort(
                        delegate(ANIMAL_ServerProtocol.AVATAR x, ANIMAL_ServerProtocol.AVATAR y)
                        {
                            if (x._challenge_win == y._challenge_win)
                                return 0;
                            if (x._challenge_win > y._challenge_win)
                                return -1;
                            return 1;
                        });

                    foreach (ANIMAL_ServerProtocol.AVATAR avatar in avatars)
                    {
                        GameObject o = GameObject.Instantiate(_prefabsChallengeAvatars) as GameObject;
                        _favoriteForm.GetComponent<ANIMAL_PreferitiScrollList>().AddElement(o);
                        // Sets Data before the favourite check, the reverse of the order used for
                        // search rows.
                        o.GetComponent<ANIMAL_FilterButtonChallengeAvatar>().Data = avatar;
                        o.GetComponent<ANIMAL_RecordCheckFavourite>().Check(avatar._id);
                    }
                }
            }
        }
        // Refresh and hide run on both the success and the error path.
        _favoriteForm.GetComponent<ANIMAL_PreferitiScrollList>().UpdateContent();
        _favoriteForm.GetComponent<ANIMAL_PreferitiScrollList>().HideAttendere();
        yield return null;
        // Frees _busy after one more frame. Only then are the buttons re-enabled, which undoes the
        // DisableButtons call made in HandleChallenge_OnFavoriteAvatars.
        _busy = false;

        _favoriteForm.GetComponent<ANIMAL_PreferitiScrollList>().EnableButtons();

        
    }
    /// <summary>
    /// Removes the first entry under the content's first child (the title container), then starts
    /// the favourites query. The list's buttons stay disabled until that query finishes.
    /// </summary>
    void HandleChallenge_OnFavoriteAvatars(GameObject content)
    {
        Transform _title = content.transform.GetChild(0);
        GameObject _buttonContainer = _title.gameObject;
        if (_buttonContainer != null)
        {
            if (_buttonContainer.transform.childCount > 0)
            {
                // Removes only the grandchild at index 0 on each call; any further children of the
                // title container stay.
                GameObject.Destroy(content.transform.GetChild(0).GetChild(0).gameObject);
            }
        }


        StartCoroutine(__queryAvatarsPreferiti(content));
  
        // The coroutine paused at its first WaitForEndOfFrame, so the buttons are disabled before
        // any request is sent.
        _favoriteForm.GetComponent<ANIMAL_PreferitiScrollList>().DisableButtons();
              
    }
    /// <summary>
    /// Creates and shows the favourites form and subscribes three handlers, which
    /// DestroyFavoriteForm later removes. The menu stays disabled while the form is open.
    /// </summary>
    void CreateFavoriteForm()
    {
        _favoriteForm = GameObject.Instantiate(_prefabsFavoriteForm) as GameObject;
        _favoriteForm.SetActive(true);
        _favoriteForm.GetComponent<ANIMAL_PreferitiScrollList>().OnExit += HandleFavoriteForm_OnExit;
        _favoriteForm.GetComponent<ANIMAL_PreferitiScrollList>().OnFilterCerca += HandleFavoriteForm_OnFilterCerca;
        _favoriteForm.GetComponent<ANIMAL_PreferitiScrollList>().OnFilterPreferiti += HandleFavoriteForm_OnFilterPreferiti;
        Disable();
    }

    /// <summary>
    /// Pressing the Preferiti filter reloads the list along the same path as the first load.
    /// </summary>
    void HandleFavoriteForm_OnFilterPreferiti(GameObject content)
    {
        HandleChallenge_OnFavoriteAvatars(content);
    }

    void HandleFavoriteForm_OnFilterCerca(GameObject content)
    {
        
    }
    /// <summary>
    /// A second call does nothing, because _favoriteForm is set to null after the first destroy.
    /// </summary>
    void DestroyFavoriteForm()
    {
        if (_favoriteForm != null)
        {
            _favoriteForm.GetComponent<ANIMAL_PreferitiScrollList>().OnExit -= HandleFavoriteForm_OnExit;
            _favoriteForm.GetComponent<ANIMAL_PreferitiScrollList>().OnFilterCerca -= HandleFavoriteForm_OnFilterCerca;
            _favoriteForm.GetComponent<ANIMAL_PreferitiScrollList>().OnFilterPreferiti -= HandleFavoriteForm_OnFilterPreferiti;
            
            Destroy(_favoriteForm);
            _favoriteForm = null;
        }
    }
    /// <summary>
    /// Closes the favourites form and turns hall buttons and scrolling back on directly, without
    /// calling Enable.
    /// </summary>
    void HandleFavoriteForm_OnExit()
    {
        DestroyFavoriteForm();
        _buttonsScripts.Enable = true;
        _hallScroll.Enabled = true;
    }
    /// <summary>
    /// Runs when the first-black-card tutorial ends: it unsubscribes itself, removes the tutorial
    /// and enables the menu again.
    /// </summary>
    void HandleTutorial_OnTutorial_GetFirstBlackCard()
    {
        _tutorial.GetComponent<ANIMAL_Tutorial>().OnTutorialFinished -= HandleTutorial_OnTutorial_GetFirstBlackCard;
        GameObject.Destroy(_tutorial);
        Enable();
    }
    /// <summary>
    /// Posts the player id to the black-card counter reset URL. Errors go to the animal-card error
    /// callback, and a success response is only logged. __getBlackCard starts it without waiting,
    /// so the card window opens while this request is still in flight.
    /// </summary>
    IEnumerator __resetBlackCounter()
    {
        string url = ANIMAL_Urls.kBlackCardCounterReset;
        yield return new WaitForEndOfFrame();
        WWWForm form = new WWWForm();
        // Passes the id to AddField as an int, while the other requests pass it as a string.
        form.AddField("user_id", ANIMAL_GameData.Instance.Player.GetID());
        form.AddField("version", ANIMAL_GameVersion.Version.ToString());
        Debug.Log("*** WWW:__resetBlackCounter");
        WWW www = new WWW(url, form);
        float _tmpTime = Time.time;
        yield return www;
        if (!string.IsNullOrEmpty(www.error))
        {
            DebugConsole.LogError(www.error);
            ANIMAL_ServerCallback.CallGameGetAnimalCardError(www.error);
            yield break;
        }
        Debug.Log(www.text);
    }

    /// <summary>
    /// Resets the server counter, shows the black card window and yields until that window raises
    /// its finished event. The event handler either shows the first-time tutorial, leaving the menu
    /// disabled until the tutorial ends, or re-enables the menu. It then sets the local flag that
    /// ends the wait.
    /// </summary>
    public IEnumerator __getBlackCard()
    {
        bool _finished = false;

        StartCoroutine(__resetBlackCounter());
        // A new UnityEvent replaces any earlier one, so listeners added for a previous award do
        // not fire again.
        _blackCardsWin.GetComponent<ANIMAL_WinBlackCard>()._finishedEvent = new UnityEvent();
        _blackCardsWin.GetComponent<ANIMAL_WinBlackCard>()._finishedEvent.AddListener(delegate
        {
            // Used as a one-time flag: a stored 0, or no key at all, means the first award, which
            // shows the tutorial and stores 1. Later awards take the Enable branch.
            int _i = PlayerPrefs.GetInt("__tutorialGetFirstBlackCard", 0);
            if (_i == 0)
            {
                PlayerPrefs.SetInt("__tutorialGetFirstBlackCard", 1);
                PlayerPrefs.Save();
                _tutorial = GameObject.Instantiate(_prefabsTutorialLeft) as GameObject;
                _tutorial.SetActive(true);
                _tutorial.GetComponent<ANIMAL_Tutorial>().AddTexts(new int[] { 3141, 3142 });
                _tutorial.GetComponent<ANIMAL_Tutorial>().OnTutorialFinished += HandleTutorial_OnTutorial_GetFirstBlackCard;
                // Parents the tutorial next to its prefab and zeroes its position. The
                // world-position assignment comes last, so it is the one that holds.
                _tutorial.transform.parent = _prefabsTutorialLeft.transform.parent;
                _tutorial.transform.localPosition = Vector3.zero;
                _tutorial.transform.position = Vector3.zero;
                Disable();
            }
            else
            {
                Enable();
            }

            // The delegate captures the local _finished, so setting it here ends the wait loop
            // below at the next frame end.
            _finished = true;
        });
        _blackCardsWin.SetActive(true);
        while (!_finished)
        {
            yield return new WaitForEndOfFrame();
        }
        yield return null;
    }
    /// <summary>
    /// Waits until no message box is open and the counter bar reports it is shown. It then plays
    /// the award sound and drains the bar value from 1 to 0 over about a second. Once the black
    /// card flow completes, it hides the bar and calls HandleMessageBox_TheAreIncompatibleCard.
    /// </summary>
    IEnumerator __presentBlackCard()
    {
        yield return new WaitForEndOfFrame();
        // Unity's object truth test makes a destroyed message box count as closed.
        while (_messageBox)
        {
            yield return new WaitForEndOfFrame();
        }
        _prefabsBlackCardsCounter.SetActive(true);
        while (!_prefabsBlackCardsCounter.GetComponent<ANIMAL_CardBlackProgressBar>().IsShowed())
        {
            yield return new WaitForEndOfFrame();
        }
        float _timer = 1.0f;
        Util_AudioManager.Play("CartaNeraGuadagnata");
        // At 60 fps, deltaTime is about 0.0167, so this takes about 60 passes. A final remainder
        // such as -0.01 is clamped so the bar is set to exactly 0 before the loop ends.
        while (_timer > 0.0f)
        {
            yield return new WaitForEndOfFrame();
            _timer -= Time.deltaTime;
            if (_timer < 0.0f)
            {
                _timer = 0.0f;
            }
            _prefabsBlackCardsCounter.GetComponent<ANIMAL_CardBlackProgressBar>().Value = _timer;
        }
        // Yielding the enumerator nests it, so this coroutine resumes only after __getBlackCard
        // has finished.
        yield return __getBlackCard();

        _prefabsBlackCardsCounter.GetComponent<ANIMAL_CardBlackProgressBar>().HideBar();

        HandleMessageBox_TheAreIncompatibleCard();
    }
    /// <summary>
    /// Rebuilds the hall. It destroys the current avatars and polls the card-count URL until it
    /// reports at least five cards. It then fetches up to 10 hall avatars and spawns them half a
    /// second apart. Finally it removes the wait overlay and either starts the black card
    /// presentation, if the counter bar is full, or enables the hall. The title and news are shown
    /// once no message box is open.
    /// </summary>
    IEnumerator CreateAvatars()
    {
        if (_attendere == null)
        {
            _attendere = Instantiate(_prefabsAttendere);
        }
        foreach (GameObject o in _avatars)
        {
            Destroy(o);
        }
        _avatars.Clear();
        if (_avatars.Count <= 0)
        {
            //------------------                
            //----- CARTE    -----
            //------------------
            bool _checkCardsCount = true;
            string url = string.Empty;
            WWWForm form = null;
            WWW www = null;
            // Repeats until count is at least 5. An id of 0 or -1 skips the request, so polling
            // continues every 0.01 s until a valid id exists. Network errors, a missing cards node
            // (count stays 0) and counts below 5 all retry.
            while (_checkCardsCount)
            {
                url = ANIMAL_Urls.kGetCountCards;
                yield return new WaitForEndOfFrame();
                if (ANIMAL_GameData.Instance.Player.GetID() != 0 && ANIMAL_GameData.Instance.Player.GetID() != -1)
                {
                    form = new WWWForm();
                    form.AddField("user_id", ANIMAL_GameData.Instance.Player.GetID().ToString());
                    Debug.Log("**** WWW:CreateAvatars");
                    www = new WWW(url, form);
                    float _tmpTime = Time.time;
                    yield return www;
                    Debug.LogWarning("*** query time: " + (Time.time - _tmpTime).ToString() + "sec");
                    if (!string.IsNullOrEmpty(www.error))
                    {
                        DebugConsole.LogError(www.error);
                    }
                    else
                    {
                        Debug.Log(www.text);
                        XDocument xml = XDocument.Parse(www.text);        
                        int count = 0;
                        // Expects a root result element with a cards child whose value attribute
                        // holds the count. A value of "4" keeps polling; "5" ends it.
                        XElement nodesResult = xml.Element("result");
                        if (nodesResult != null) 
                        {
                            XElement nodeResult = nodesResult;
                            if (nodeResult != null)
                            {
                                XElement cardsNode = nodeResult.Element("cards");
                                if (cardsNode != null)
                                {
                                    count = int.Parse(cardsNode.Attribute("value").Value);
                                }
                            }
                        }
                        if (count >= 5)
                        {
                            _checkCardsCount = false;
                        }
                    }
                }
                yield return new WaitForSeconds(0.01f);
            }
            //------------------                
            //----- AVATARS  -----
            //------------------
            Disable();

            url = ANIMAL_Urls.kHall;
            yield return new WaitForEndOfFrame();
            form = new WWWForm();
            form.AddField("user_id", ANIMAL_GameData.Instance.Player.GetID().ToString());
            form.AddField("count", "10");
            form.AddField("version", ANIMAL_GameVersion.Version.ToString());
            Debug.Log("*** WWW: Hall.php");
            www = new WWW(url, form);
            float _tmpTimeHall = Time.time;
            yield return www;
            Debug.LogWarning("*** query time: " + (Time.time - _tmpTimeHall).ToString() + "sec");
            if (!string.IsNullOrEmpty(www.error))
            {
                DebugConsole.LogError(www.error);
                ANIMAL_ServerCallback.CallLoginError(www.error);
            }
            else
            {
                Debug.Log(www.text);
                ANIMAL_ServerProtocol.RESULT result = ANIMAL_ServerProtocol.Parse_CommandAvatars(www.text);
                if (result != null)
                {
                    if (result._hallAvatars != null)
                    {
                        // Each avatar gets its own CreateAvatar coroutine, and this loop does not
                        // wait for it to finish. The 0.5 s wait staggers their appearance, and
                        // Disable is repeated on every pass.
                        foreach (ANIMAL_ServerProtocol.AVATAR avatar in result._hallAvatars._avatars)
                        {
                            Disable();
                            StartCoroutine(CreateAvatar(avatar));
                            yield return new WaitForSeconds(0.5f);
                        }
                    }
                    else
                    {
                        // The reply parsed but held no avatars. If the parser captured error
                        // details in _xml, they are shown in a message box.
                        DebugConsole.LogError("Missing HALL AVATARS");
                        if (result._xml != null)
                        {
                            ShowMessageBox(result._xml._file, result._xml._error);
                        }
                    }
                }
                else
                {
                    // A reply that cannot be parsed shows a message box with two fixed text ids.
                    ShowMessageBox(Util_Texts.getText(20014), Util_Texts.getText(20034));
                }
            }
        }
        // Nulling the field after Destroy lets checks such as the one in
        // HandleAvatar_OnAvatarPressed see that no wait is in progress.
        Destroy(_attendere);
        _attendere = null;
        // A full bar waits 1 s, then for any message box to close, before the presentation starts.
        // __presentBlackCard is not awaited, so the title and news steps below can run while it
        // plays.
        if (_prefabsBlackCardsCounter.GetComponent<ANIMAL_CardBlackProgressBar>().IsFull)
        {
            yield return new WaitForSeconds(1);
            while (_messageBox)
            {
                yield return new WaitForEndOfFrame();
            }
            _prefabsBlackCardsCounter.GetComponent<ANIMAL_CardBlackProgressBar>().ShowBar();
            Disable();
            StartCoroutine(__presentBlackCard());
        }
        else
        {
            _buttonsScripts.Enable = true;
            _hallScroll.Enabled = true;
        }
        while (_messageBox)
        {
            yield return new WaitForEndOfFrame();
        }
        // Clearing the reference after activating it means only the first call shows the title.
        if (_prefabsTitleGame != null)
        {
            _prefabsTitleGame.SetActive(true);
            _prefabsTitleGame = null;
        }

        _newsObject.SetActive(true);
    }
    /// <summary>
    /// Spawns one hall avatar inactive and parents it to a random empty locator under
    /// _avatarsLocators, zeroing its position. It is flipped when the locator sits left of world x
    /// = 0 and activated after 0.5 s. It joins _avatars only at the end, so a rebuild destroys only
    /// avatars that finished this sequence.
    /// </summary>
    IEnumerator CreateAvatar(ANIMAL_ServerProtocol.AVATAR data)
    {
        GameObject avatarObject = GameObject.Instantiate(_prefabsAvatar) as GameObject;
        avatarObject.SetActive(false);
        avatarObject.GetComponent<ANIMAL_Avatar>().SetData(data);

        Transform _locator = _avatarsLocators.transform.GetChild(UnityEngine.Random.Range(0, _avatarsLocators.transform.childCount));
        // A locator counts as taken once it has any child. New random picks are made once per
        // frame until one with no children comes up.
        while (_locator.childCount != 0)
        {
            _locator = _avatarsLocators.transform.GetChild(UnityEngine.Random.Range(0, _avatarsLocators.transform.childCount));
            yield return new WaitForEndOfFrame();
        }

        avatarObject.transform.parent = _locator;
        avatarObject.transform.position = Vector3.zero;
        avatarObject.transform.localPosition = Vector3.zero;
        if (_locator.position.x < 0.0f)
        {
            avatarObject.GetComponent<ANIMAL_AvatarSkins>().Flip();
        }

        yield return new WaitForSeconds(0.5f);
        avatarObject.SetActive(true);
        yield return new WaitForEndOfFrame();
        // After one frame active, it calls RemoveCallback on the setup component of the child
        // named "avatar".
        avatarObject.transform.FindChild("avatar").GetComponent<ANIMAL_AvatarCharacterSetup>().RemoveCallback();

        _avatars.Add(avatarObject);
    }
    void HandleAvatar_OnAvatarBaloonShowed()
    {
        _avatarBaloonShow = false;
    }
    /// <summary>
    /// Opens the enemy profile for a tapped hall avatar. It returns early if the avatar has no data
    /// or the tap ray hits a menu button. It also returns early if the hall scroll is disabled or
    /// if the overlay, message box, tutorial, more, credits, register-card, profile or info form is
    /// open, so one profile opens at a time.
    /// </summary>
    void HandleAvatar_OnAvatarPressed(ANIMAL_Avatar avatar)
    {
        if (avatar.Data == null)
        {
            return;
        }
        if (Input.touchCount > 0)
        {
            // Uses the first touch when one exists and the mouse position otherwise, casting up to
            // 100 units from the first camera.
            Ray _ray    = Camera.allCameras[0].ScreenPointToRay(Input.GetTouch(0).position);
            RaycastHit[] _hits = Physics.RaycastAll(_ray, 100.0f);        
            foreach (RaycastHit _hit in _hits)
            {
                if (_buttons.GetComponent<ANIMAL_MainMenuButtons>().IsAButton(_hit.collider.gameObject))
                {
                    return;
                }
            }
        }
		else
		{
			Ray _ray = Camera.allCameras[0].ScreenPointToRay(Input.mousePosition);
			RaycastHit[] _hits = Physics.RaycastAll(_ray, 100.0f);        
			foreach (RaycastHit _hit in _hits)
			{
				if (_buttons.GetComponent<ANIMAL_MainMenuButtons>().IsAButton(_hit.collider.gameObject))
				{
					return;
				}
			}
		}
        if (!_hallScroll.Enabled)
        {
            return;
        }
        if (_attendere != null)
        {
            return;
        }
        if (_messageBox != null)
        {
            return;
        }
        if (_tutorial != null)
        {
            return;
        }
        if (_more != null)
        {
            return;
        }
        if (_credits != null)
        {
            return;
        }
        if (_registerCard != null)
        {
            return;
        }
        if (_avatarProfile != null)
        {
            return;
        }
        if (_infoCharacter != null)
        {
            return;
        }
        // The overlay stays until the profile raises OnLoaded or the user exits.
        if (_attendere == null)
        {
            _attendere = Instantiate(_prefabsAttendere);
        }
        Disable();
        // Disables the menu and resets the hall scroll before the profile appears.
        _hallScroll.Reset();
        _infoCharacter = GameObject.Instantiate(_prefabsInfoCharacter) as GameObject;
        _infoCharacter.GetComponent<ANIMAL_AvatarEnemyProfile>().SetData(avatar.Data);
        _infoCharacter.SetActive(true);
        // Subscribes three handlers. The exit path removes all three; the challenge path removes
        // OnChallenge and OnExit only.
        _infoCharacter.GetComponent<ANIMAL_AvatarEnemyProfile>().OnChallenge += HandleAvatarBaloon_OnPressedChallenge;
        _infoCharacter.GetComponent<ANIMAL_AvatarEnemyProfile>().OnExit += HandleAvatarBaloon_OnPressedExit;
        _infoCharacter.GetComponent<ANIMAL_AvatarEnemyProfile>().OnLoaded += HandleAvatarBaloon_OnLoaded;
    }
    void HandleAvatarBaloon_OnLoaded()
    {
        Destroy(_attendere);
        _attendere = null;
    }
    /// <summary>
    /// Closes the profile: removes the overlay if loading never finished and stops the profile's
    /// coroutines. It then unsubscribes all three handlers, destroys the profile and re-enables the
    /// menu through __enableWithDelay.
    /// </summary>
    void HandleAvatarBaloon_OnPressedExit()
    {
        if (_attendere != null)
        {
            DestroyObject(_attendere);
            _attendere = null;
        }        
        _infoCharacter.GetComponent<ANIMAL_AvatarEnemyProfile>().StopAllCoroutines();
        _infoCharacter.GetComponent<ANIMAL_AvatarEnemyProfile>().Disable();
        _infoCharacter.GetComponent<ANIMAL_AvatarEnemyProfile>().OnChallenge -= HandleAvatarBaloon_OnPressedChallenge;
        _infoCharacter.GetComponent<ANIMAL_AvatarEnemyProfile>().OnExit -= HandleAvatarBaloon_OnPressedExit;
        _infoCharacter.GetComponent<ANIMAL_AvatarEnemyProfile>().OnLoaded -= HandleAvatarBaloon_OnLoaded;
        Destroy(_infoCharacter);
        _infoCharacter = null;
        StartCoroutine(__enableWithDelay());
    }
    /// <summary>
    /// For human opponents the client version goes to CheckVersion first, and a true result cancels
    /// the challenge. Bots skip that check. The profile is detached but not destroyed here, so
    /// _infoCharacter stays non-null.
    /// </summary>
    void HandleAvatarBaloon_OnPressedChallenge(ANIMAL_ServerProtocol.AVATAR data)
    {
        if (!data._isBot)
        {
            if (CheckVersion(data._version))
            {
                return;
            }
        }
        if (_infoCharacter != null)
        {
            _infoCharacter.GetComponent<ANIMAL_AvatarEnemyProfile>().Disable();
            _infoCharacter.GetComponent<ANIMAL_AvatarEnemyProfile>().OnChallenge -= HandleAvatarBaloon_OnPressedChallenge;
            _infoCharacter.GetComponent<ANIMAL_AvatarEnemyProfile>().OnExit -= HandleAvatarBaloon_OnPressedExit;
        }
        // MatchId is reset to -1 before the chosen opponent's id is stored, then the
        // loading-to-deck object is activated.
        ANIMAL_GameData.Instance.MatchId = -1;
        ANIMAL_GameData.Instance.IdPlayerRemote = data._id;
        _loadingToDeckGame.SetActive(true);
        Disable();
    }
    /// <summary>
    /// Works like DestroyFavoriteForm, but it enables hall buttons and scrolling even when no form
    /// exists.
    /// </summary>
    void DestroyClassificaForm()
    { 
        if(_classificaForm != null)
        {
            _classificaForm.GetComponent<ANIMAL_Classifica>().OnLoadClassifica -= HandleClassifica_OnLoadClassifica;
            _classificaForm.GetComponent<ANIMAL_Classifica>().OnExit -= HandleClassifica_OnExit;
            Destroy(_classificaForm);
            _classificaForm = null;
        }
        _buttonsScripts.Enable = true;
        _hallScroll.Enabled = true;
    }
    void HandleClassifica_OnExit()
    {
        DestroyClassificaForm();
    }
    /// <summary>
    /// Creates and shows the ranking form, subscribing the two handlers that DestroyClassificaForm
    /// removes. The menu is disabled while the form is open.
    /// </summary>
    void CreateClassificaForm()
    {
        _classificaForm = GameObject.Instantiate(_prefabsClassifica) as GameObject;
        _classificaForm.GetComponent<ANIMAL_Classifica>().OnLoadClassifica += HandleClassifica_OnLoadClassifica;
        _classificaForm.GetComponent<ANIMAL_Classifica>().OnExit += HandleClassifica_OnExit;
        _classificaForm.SetActive(true);        
        Disable();
    }
    /// <summary>
    /// Loads the ranking: it waits on _busy and requests 100 entries, numbering the rows 1, 2, 3 in
    /// the order received. It then appends the player's own row in yellow, with a rank label and no
    /// buttons.
    /// </summary>
    IEnumerator __queryClassifica(GameObject content)
    {
        string url = ANIMAL_Urls.kClassificaFilter;
        yield return new WaitForEndOfFrame();

        while (_busy)
        {
            yield return new WaitForEndOfFrame();
        }
        _busy = true;
        int _countPerSet = 100;
        WWWForm form = new WWWForm();
        form.AddField("user_id", ANIMAL_GameData.Instance.Player.GetID().ToString());
        form.AddField("version", ANIMAL_GameVersion.Version.ToString());
        form.AddField("count", _countPerSet.ToString());
        Debug.Log("*** WWW:__queryClassifica");
        WWW www = new WWW(url, form);
        float _tmpTime = Time.time;
        yield return www;
        // If the form was closed during the request, it releases _busy and stops, because the rows
        // would have no list to go into.
        if (_classificaForm == null)
        {
            _busy = false;
            yield break;
        }
        Debug.LogWarning("*** query time: " + (Time.time - _tmpTime).ToString() + "sec");
        if (!string.IsNullOrEmpty(www.error))
        {
            DebugConsole.LogError(www.error);
            ANIMAL_ServerCallback.CallCreateMatchError(www.error);
        }
        else
        {
            Debug.Log(www.text);
            // The parser also receives the requested set size of 100.
            ANIMAL_ServerProtocol.RESULT result = ANIMAL_ServerProtocol.Parse_CommandFilterClassifica(www.text, _countPerSet);
            if (result != null)
            {
                if (result._hallAvatars != null)
                {
                    List<ANIMAL_ServerProtocol.AVATAR> avatars = result._hallAvatars._avatars;                
                    // Post-increment numbers the rows 1, 2, … up to 100 for a full set.
                    int _index = 1;
                    ANIMAL_FilterButtonClassificaAvatar _last = null;
                    foreach (ANIMAL_ServerProtocol.AVATAR avatar in avatars)
                    {
                        GameObject o = GameObject.Instantiate(_prefabsClassificaAvatars) as GameObject;
                        _classificaForm.GetComponent<ANIMAL_Classifica>().AddElement(o);
                        _last = o.GetComponent<ANIMAL_FilterButtonClassificaAvatar>();
                        _last.Data = avatar;                    
                        _last.SetPosition(_index++);
                    }
                    // The code uses _userAvatar._id as the shown rank: a value of 237 displays
                    // text 20132 followed by " 237" and sets position 237.
                    if (result._hallAvatars._userAvatar != null)
                    {
                        GameObject o = GameObject.Instantiate(_prefabsClassificaAvatars) as GameObject;

                        // Writes the same text to the label and its shadow so the two stay
                        // matched.
                        _classificaForm.GetComponent<ANIMAL_Classifica>()._rank.text = Util_Texts.getText(20132) + " " + result._hallAvatars._userAvatar._id.ToString();
                        _classificaForm.GetComponent<ANIMAL_Classifica>()._rankShadow.text = Util_Texts.getText(20132) + " " + result._hallAvatars._userAvatar._id.ToString();

                        _classificaForm.GetComponent<ANIMAL_Classifica>().AddElement(o);
                        o.GetComponent<ANIMAL_FilterButtonClassificaAvatar>().Data = result._hallAvatars._userAvatar;
                        o.GetComponent<ANIMAL_FilterButtonClassificaAvatar>().SetPosition(result._hallAvatars._userAvatar._id, Color.yellow);
                        o.GetComponent<ANIMAL_FilterButtonClassificaAvatar>().RemoveButtons();
                    }
                }
            }
        }
        // Refreshes and hides the wait indicator on both paths. Unlike the favourites query, it
        // re-enables no buttons.
        _classificaForm.GetComponent<ANIMAL_Classifica>().UpdateContent();
        _classificaForm.GetComponent<ANIMAL_Classifica>().HideAttendere();
        yield return null;
        _busy = false;
    }
    /// <summary>
    /// Removes the previous first entry under the title container, then starts the ranking query.
    /// </summary>
    void HandleClassifica_OnLoadClassifica(GameObject content)
    {
        Transform _title = content.transform.GetChild(0);
        GameObject _buttonContainer = _title.gameObject;
        if (_buttonContainer != null)
        {
            if (_buttonContainer.transform.childCount > 0)
            {
                GameObject.Destroy(content.transform.GetChild(0).GetChild(0).gameObject);
            }
        }

        StartCoroutine(__queryClassifica(content));
    }


}
