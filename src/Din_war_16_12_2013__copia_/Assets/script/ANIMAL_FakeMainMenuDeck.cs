/*
 * Waits one second, frees unused assets and garbage-collects with 0.1-second pauses, then loads
 * _toScene, or "MainMenuDeck" when _toScene is null or empty.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;

using System;

public class ANIMAL_FakeMainMenuDeck : MonoBehaviour {
	
	[Header("Scene da caricare:")]
	public string _toScene;
	
	// Use this for initialization
	void Start () {
		StartCoroutine (__loading());
	}
	
	IEnumerator __loading(){		
		
		yield return new WaitForSeconds (1f);
		
		Resources.UnloadUnusedAssets ();
		yield return new WaitForSeconds (0.1f);
		GC.Collect();
		yield return new WaitForSeconds (0.1f);
		
		if (string.IsNullOrEmpty(_toScene)){
			SceneManager.LoadScene ("MainMenuDeck");
		}
		else{
			SceneManager.LoadScene (_toScene);
		}		
	}	
	
}
