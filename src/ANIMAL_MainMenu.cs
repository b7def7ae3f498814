/*
 * Sets up Chartboost ads when the menu starts and exposes login, register and exit events on this
 * instance. The events are raised through private call methods.
 */
using UnityEngine;
using ChartboostSDK;

public class ANIMAL_MainMenu : MonoBehaviour 
{
    public delegate void DelegateLogin();
    public event DelegateLogin OnLogin;

    public delegate void DelegateRegister();
    public event DelegateRegister OnRegister;

    public delegate void DelegateExit();
    public event DelegateExit OnExit;



	void Start ()
    {
        // If the SDK is not initialised yet, all setup is skipped and not retried later.
        if (Chartboost.isInitialized())
        {
            Chartboost.setShouldPauseClickForConfirmation(false);
            Chartboost.setAutoCacheAds(true);
            // Preloads an interstitial for the default location so it is ready when it is later
            // shown.
            Chartboost.cacheInterstitial(CBLocation.Default);
        }

	}

    private void CallOnLogin()
    {
        if (OnLogin != null)
            OnLogin();
    }

    private void CallOnRegister()
    {
        if (OnRegister != null)
            OnRegister();
    }

    private void CallOnExit()
    {
        if (OnExit != null)
            OnExit();
    }
}
