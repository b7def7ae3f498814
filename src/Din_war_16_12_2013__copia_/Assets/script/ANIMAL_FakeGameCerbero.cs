/*
 * Frees unused assets, forces a garbage collection with 0.1-second pauses around it, then loads
 * the "GameCerbero" scene on start.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;
using System;

public class ANIMAL_FakeGameCerbero : MonoBehaviour {

	
	void Start () {
		
		StartCoroutine (__loading());
	}
	
	IEnumerator __loading(){
		
	    Resources.UnloadUnusedAssets ();
		yield return new WaitForSeconds (0.1f);
		 GC.Collect();
		yield return new WaitForSeconds (0.1f);
		SceneManager.LoadScene ("GameCerbero");
	}

}
