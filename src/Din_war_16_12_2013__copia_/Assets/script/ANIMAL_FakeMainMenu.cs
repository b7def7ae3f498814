/*
 * Can show a full-screen Chartboost interstitial before moving on, then frees unused assets,
 * garbage-collects and loads the configured scene, or "MainMenu" when none is set. Start launches
 * the __loading coroutine, which registers the Chartboost handlers before it asks for the ad. The
 * fail, dismiss, close and click handlers clear _showedInterstitial, and that is what lets the
 * coroutine continue. OnDisable removes the same handlers that SetupDelegates added.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;

using ChartboostSDK;

using System;

public class ANIMAL_FakeMainMenu : MonoBehaviour {

	[Header("Scene da caricare:")]
	public string _toScene;

	/// <summary>
	/// When true, __loading shows an interstitial and holds back the scene load until a Chartboost
	/// callback clears _showedInterstitial.
	/// </summary>
	public bool _waitingChartboost;
	/// <summary>
	/// Set true right after the ad is requested; the wait loop in __loading checks it once per
	/// frame.
	/// </summary>
	private bool _showedInterstitial = false;
	
	
	// Use this for initialization
	void Start () {
		
		StartCoroutine (__loading());
	}
	
	IEnumerator __loading(){
		
		SetupDelegates ();

		if (_waitingChartboost) {
			
			Chartboost.showInterstitial(CBLocation.Default);
			_showedInterstitial = true;
			
			// Waits frame by frame until a fail, dismiss, close or click callback sets the flag
			// false; this wait has no time limit.
			while (_showedInterstitial) {
				yield return new WaitForEndOfFrame ();
			}			
		} 
		
	    Resources.UnloadUnusedAssets ();
		yield return new WaitForSeconds (0.1f);
		 GC.Collect();
		yield return new WaitForSeconds (0.1f);

		// A null or empty _toScene falls back to the "MainMenu" scene.
		if (string.IsNullOrEmpty(_toScene)){
			SceneManager.LoadScene ("MainMenu");
		}
		else{
			SceneManager.LoadScene (_toScene);
		}		
	}


	private void SetupDelegates()
	{
		// Listen to all impression-related events
		Chartboost.didInitialize += didInitialize;
		Chartboost.didFailToLoadInterstitial += didFailToLoadInterstitial;
		Chartboost.didDismissInterstitial += didDismissInterstitial;
		Chartboost.didCloseInterstitial += didCloseInterstitial;
		Chartboost.didClickInterstitial += didClickInterstitial;
		Chartboost.didCacheInterstitial += didCacheInterstitial;
		Chartboost.shouldDisplayInterstitial += shouldDisplayInterstitial;
		Chartboost.didDisplayInterstitial += didDisplayInterstitial;
	}

	private void OnDisable()
	{
		// Remove event handlers
		Chartboost.didInitialize -= didInitialize;
		Chartboost.didFailToLoadInterstitial -= didFailToLoadInterstitial;
		Chartboost.didDismissInterstitial -= didDismissInterstitial;
		Chartboost.didCloseInterstitial -= didCloseInterstitial;
		Chartboost.didClickInterstitial -= didClickInterstitial;
		Chartboost.didCacheInterstitial -= didCacheInterstitial;
		Chartboost.shouldDisplayInterstitial -= shouldDisplayInterstitial;
		Chartboost.didDisplayInterstitial -= didDisplayInterstitial;
	}

	
	private void AddLog(string text)
		{
		Debug.Log (text);
	}

	
	private void didInitialize(bool status)
	{
		AddLog(string.Format("didInitialize: {0}", status));
	}
	
	private void didFailToLoadInterstitial(CBLocation location, CBImpressionError error)
	{
		AddLog (string.Format ("didFailToLoadInterstitial: {0} at location {1}", error, location));
		this._showedInterstitial = false;
	}
	
	private void didDismissInterstitial(CBLocation location)
	{
		AddLog("didDismissInterstitial: " + location);
		this._showedInterstitial = false;
	}
	
	private void didCloseInterstitial(CBLocation location)
	{
		AddLog("didCloseInterstitial: " + location);
		this._showedInterstitial = false;
	}
	
	private void didClickInterstitial(CBLocation location)
	{
		AddLog("didClickInterstitial: " + location);
		this._showedInterstitial = false;
	}
	
	private void didCacheInterstitial(CBLocation location)
	{
		AddLog("didCacheInterstitial: " + location);
	}
	
	/// <summary>
	/// Returns true, so every interstitial Chartboost asks about is allowed to display.
	/// </summary>
	private bool shouldDisplayInterstitial(CBLocation location)
	{
		return true;
	}
	
	private void didDisplayInterstitial(CBLocation location)
	{
		AddLog("didDisplayInterstitial: " + location);
	}
}
