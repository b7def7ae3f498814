/*
 * Runs the extra section of the main menu. Its private handlers raise events, switch sound and
 * music through Util_AudioManager, open URLs, and move between the main buttons and the Altro and
 * FAQ panels. Moving between them turns BoxColliders on and off, so only the open panel's buttons
 * take input. Start replays the saved audio settings through the same handlers, so the static
 * listeners show the matching toggles. Quitting goes through a question box, and answering NO
 * gives input back to the main buttons.
 */
using UnityEngine;
using System.Collections.Generic;

public class ANIMAL_MainMenuMore : MonoBehaviour
{
    public delegate void DelegateMainMenuMoreExit();
    public delegate void DelegateMainMenuMoreCredits();
    public delegate void DelegateMainMenuMoreSoundOFF();
    public delegate void DelegateMainMenuMoreSoundON();
    public delegate void DelegateMainMenuMoreMusicOFF();
    public delegate void DelegateMainMenuMoreMusicON();
    public delegate void DelegateMainMenuSito();

    /// <summary>
    /// Exit and Credits are per-instance events. The audio and Sito events are static, so toggle
    /// buttons can subscribe without a reference to this component. Each event is null when it has
    /// no subscriber, hence the checks before raising it.
    /// </summary>
    public event DelegateMainMenuMoreExit OnMainMenuMoreExit;
    public event DelegateMainMenuMoreCredits OnMainMenuMoreCredits;
    public static event DelegateMainMenuMoreSoundOFF OnMainMenuMoreSoundOFF;
    public static event DelegateMainMenuMoreSoundOFF OnMainMenuMoreSoundON;
    public static event DelegateMainMenuMoreMusicOFF OnMainMenuMoreMusicOFF;
    public static event DelegateMainMenuMoreMusicOFF OnMainMenuMoreMusicON;
    public static event DelegateMainMenuSito OnMainMenuSito;


    /// <summary>
    /// Wraps a collider list so Unity can serialize it in the inspector; every handler iterates
    /// these lists without a null check.
    /// </summary>
    [System.Serializable]
    public struct Buttons
    {
        public List<BoxCollider> _buttons;
    };


    public Buttons _mainButtons;

    public Buttons _altroButtons;
    public Buttons _altroNoFacebookButtons;
    public Buttons _faqButtons;

    public GameObject _skinAltro;
    public GameObject _skinAltroNoFacebook;
    public GameObject _skinFAQ;

    public GameObject _messageBoxQuestion;

    /// <summary>
    /// Holds the open question box from ShowMessageExitGame until the NO handler destroys it.
    /// </summary>
    private GameObject _messageBox;

    private void ShowMessageExitGame(string caption, string text, int priority = 0)
    {
        // A fresh copy of the prefab is made on each call, with OK wired to quit and NO wired to
        // close the box and restore the main buttons.
        _messageBox = Instantiate(_messageBoxQuestion) as GameObject;

        _messageBox.GetComponent<ANIMAL_FormMessageBox>().Priority(priority);
        _messageBox.GetComponent<ANIMAL_FormMessageBox>().setText(text);
        _messageBox.GetComponent<ANIMAL_FormMessageBox>().setCaption(caption);
        _messageBox.GetComponent<ANIMAL_FormMessageBox>().OnOK += HandleMessageQuestion_OnOK;
        _messageBox.GetComponent<ANIMAL_FormMessageBox>().OnNO += HandleMessageQuestion_OnNO;
        _messageBox.SetActive(true);
    }

    void HandleMessageQuestion_OnOK()
    {
        // Application.Quit has no effect in the editor, so there the box stays open and the main
        // buttons stay disabled.
        Application.Quit();
    }

    void HandleMessageQuestion_OnNO()
    {
        Destroy(_messageBox);
        _messageBox = null;

        foreach (BoxCollider collider in _mainButtons._buttons)
            collider.enabled = true;

        
    }

    void OnExit()
    {
        if (OnMainMenuMoreExit != null)
            OnMainMenuMoreExit();
    }

    void OnCredits()
    {
        if (OnMainMenuMoreCredits != null)
            OnMainMenuMoreCredits();
    }

    void OnSfxOFF()
    {
        if (OnMainMenuMoreSoundOFF != null)
            OnMainMenuMoreSoundOFF();

        Util_AudioManager.DisableSfx();
    }

    void OnSfxON()
    {
        if (OnMainMenuMoreSoundON != null)
            OnMainMenuMoreSoundON();

        Util_AudioManager.EnableSfx();
    }

    void OnMusicOFF()
    {
        if (OnMainMenuMoreMusicOFF != null)
            OnMainMenuMoreMusicOFF();

        Util_AudioManager.DisableMusic();
    }

    void OnMusicON()
    {
        if (OnMainMenuMoreMusicON != null)
            OnMainMenuMoreMusicON();

        Util_AudioManager.EnableMusic();
    }

    void OnExitToWindows()
    {
        // The main buttons are disabled first so they cannot be pressed behind the box; the
        // caption is empty and priority 100 is passed on to the box.
        foreach (BoxCollider collider in _mainButtons._buttons)
            collider.enabled = false;

        ShowMessageExitGame(string.Empty, Util_Texts.getText(20041), 100);
    }

    void OnFAQ()
    {
        // Opening the FAQ panel gives input to its buttons and takes it from the main ones;
        // OnFaqExit undoes each step.
        _skinFAQ.SetActive(true);

        foreach (BoxCollider collider in _mainButtons._buttons)
            collider.enabled = false;

        foreach (BoxCollider collider in _faqButtons._buttons)
            collider.enabled = true;
    }

    void OnSito()
    {
        if (OnMainMenuSito != null)
            OnMainMenuSito();
    }

    void OnAltro()
    {
        _skinAltro.SetActive(true);

        foreach (BoxCollider collider in _mainButtons._buttons)
            collider.enabled = false;

        // Both Altro lists get their colliders enabled, though only _skinAltro is shown;
        // OnAltroExit disables both lists again.
        foreach (BoxCollider collider in _altroNoFacebookButtons._buttons)
            collider.enabled = true;

        foreach (BoxCollider collider in _altroButtons._buttons)
            collider.enabled = true;

    }

    void OnMoreGames()
    {
        Application.OpenURL(ANIMAL_Urls.kMoreGames);
    }

    void OnDeveloper()
    {
        Application.OpenURL(ANIMAL_Urls.kMirolio);
    }

    void OnAltroExit()
    {
        _skinAltro.SetActive(false);

        foreach (BoxCollider collider in _mainButtons._buttons)
            collider.enabled = true;

        foreach (BoxCollider collider in _altroButtons._buttons)
            collider.enabled = false;

         foreach (BoxCollider collider in _altroNoFacebookButtons._buttons)
            collider.enabled = false;

    }

    void OnFaqAssistenza()
    {
        Application.OpenURL(ANIMAL_Urls.kFAQ);
    }

    void OnFaqSitoUfficiale()
    {
        Application.OpenURL(ANIMAL_Urls.kSitoUfficiale);
    }

    void OnFaqExit()
    {
        _skinFAQ.SetActive(false);

        foreach (BoxCollider collider in _mainButtons._buttons)
            collider.enabled = true;

        foreach (BoxCollider collider in _faqButtons._buttons)
            collider.enabled = false;
    }

    void OnGruppoFacebook()
    {
        Application.OpenURL(ANIMAL_Urls.kFacebookGroup);
    }


    // Use this for initialization
    void Start()
    {
        // Each branch raises the matching static event and applies the same state to
        // Util_AudioManager again. Unity runs OnEnable on objects active at scene load before any
        // Start, so toggles enabled then are already subscribed.
        if (Util_AudioManager.IsEnableMusic()) 
            OnMusicON();
        else
            OnMusicOFF();

        if (Util_AudioManager.IsEnableSfx()) 
            OnSfxON();
        else
            OnSfxOFF();
    }
}
