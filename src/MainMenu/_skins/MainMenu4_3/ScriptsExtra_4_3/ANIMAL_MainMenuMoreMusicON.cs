/*
 * Shows this object's first two child renderers and its box collider only while music is off, and
 * hides them while music is on. It reads the current setting from Util_AudioManager on enable,
 * then follows the ANIMAL_MainMenuMore music events until disabled.
 */
using UnityEngine;

public class ANIMAL_MainMenuMoreMusicON : MonoBehaviour {

    void OnEnable()
    {
        // Subscribing here and unsubscribing in OnDisable stops the static events from calling
        // handlers on an inactive object.
        ANIMAL_MainMenuMore.OnMainMenuMoreMusicON += HandleOnMainMenuMoreMusicON;
        ANIMAL_MainMenuMore.OnMainMenuMoreMusicOFF += HandleOnMainMenuMoreMusicOFF;

        if (Util_AudioManager.IsEnableMusic())
            Disable();
        else
            Enable();
    }

    private void Disable()
    {
        // Expects at least two children, each with a Renderer, plus a BoxCollider here.
        transform.GetChild(0).GetComponent<Renderer>().enabled = false;
        transform.GetChild(1).GetComponent<Renderer>().enabled = false;

        GetComponent<BoxCollider>().enabled = false;
    }

    private void Enable()
    {
        transform.GetChild(0).GetComponent<Renderer>().enabled = true;
        transform.GetChild(1).GetComponent<Renderer>().enabled = true;

        GetComponent<BoxCollider>().enabled = true;
    }

    private void HandleOnMainMenuMoreMusicON()
    {
        Disable();
    }

    private void HandleOnMainMenuMoreMusicOFF()
    {
        Enable();
    }

    void OnDisable()
    {
        ANIMAL_MainMenuMore.OnMainMenuMoreMusicON -= HandleOnMainMenuMoreMusicON;
        ANIMAL_MainMenuMore.OnMainMenuMoreMusicOFF -= HandleOnMainMenuMoreMusicOFF;
    }

    // Use this for initialization
    void Start()
    {
    }
    
    // Update is called once per frame
    void Update()
    {
    }
}
