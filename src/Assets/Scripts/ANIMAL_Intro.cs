using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;

public class ANIMAL_Intro : MonoBehaviour
{
	
	public GameObject	_loading		= null;
	
	bool				_canSkip		= false;
	bool				_enable 		= true;
	
	/// <summary>
	/// Ignored once a tap or click has skipped. The first completion stores "_canskip".
	/// </summary>
	public void OnFinished()
	{
		if(_enable == true)
		{	
			StartCoroutine(__finished());
			PlayerPrefs.SetInt("_canskip", 1);
			PlayerPrefs.Save();
		}
	}
	
	/// <summary>
	/// Waits 3 s before showing the loading object.
	/// </summary>
	IEnumerator __finished()
	{
		// aggiungo un piccolo delay per farlo vedere
		yield return new WaitForSeconds(3);
		
		//si visualizza il caricamento....	
		
		_loading.SetActive(true);
		
	}
	
	public void OnToMainMenu()
	{
		if(ANIMAL_ITALIAN.IsItalian)
			SceneManager.LoadScene("FakeMainMenu.IT");
		else
			SceneManager.LoadScene("FakeMainMenu");
	}

	// Use this for initialization
	void Start ()
	{
		_canSkip = true;
	}
	
	// Update is called once per frame
	void Update ()
	{
		
		// salta all'intro video	
		if(_canSkip && _enable)
		{
			// Touch release and mouse release are checked separately. Either one clears _enable,
			// so OnFinished then does nothing.
			if(Input.touchCount > 0 && Input.touches[0].phase == TouchPhase.Ended)
			{
				_loading.SetActive(true);
				_enable = false;
				Util_AudioManager.StopSfxs();
			}
			if(Input.GetMouseButtonUp(0))
			{
				_loading.SetActive(true);
				_enable = false;
				Util_AudioManager.StopSfxs();
			}
			
				
		}
	}
}
