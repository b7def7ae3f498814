/*
 * Shows this object's first two child renderers and its box collider only while sound effects are
 * off, and hides them while they are on. It reads the current sfx setting from Util_AudioManager
 * on enable, then tracks the ANIMAL_MainMenuMore sound events until disabled.
 */
using UnityEngine;

public class ANIMAL_MainMenuMoreSoundON : MonoBehaviour {

    void OnEnable()
    {
        // These static subscriptions are paired with removals in OnDisable, so a disabled object
        // receives no events.
        ANIMAL_MainMenuMore.OnMainMenuMoreSoundON += HandleOnMainMenuMoreSoundON;
        ANIMAL_MainMenuMore.OnMainMenuMoreSoundOFF += HandleOnMainMenuMoreSoundOFF;

        if (Util_AudioManager.IsEnableSfx())
            Disable();
        else
            Enable();
    }

    private void Disable()
    {
        // Expects at least two children with Renderers, plus a BoxCollider here.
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

    private void HandleOnMainMenuMoreSoundON()
    {
        Disable();
    }

    private void HandleOnMainMenuMoreSoundOFF()
    {
        Enable();
    }

    void OnDisable()
    {
        ANIMAL_MainMenuMore.OnMainMenuMoreSoundON -= HandleOnMainMenuMoreSoundON;
        ANIMAL_MainMenuMore.OnMainMenuMoreSoundOFF -= HandleOnMainMenuMoreSoundOFF;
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
