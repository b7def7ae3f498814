using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// a_n_i_m_a_l_ tutorial.
/// </summary>
public class ANIMAL_Tutorial : MonoBehaviour {

	public delegate void DelegateTutorialFinished();

	/// <summary>
	/// Raises the tutorial finished event.
	/// </summary>
	public event DelegateTutorialFinished OnTutorialFinished;

	/// <summary>
	/// The skin.
	/// </summary>
	private GameObject _skin;
	
	/// <summary>
	/// The hand.
	/// </summary>
	private GameObject _hand;
	
	/// <summary>
	/// The text.
	/// </summary>
	private tk2dTextMesh _text;
	
	/// <summary>
	/// The strings.
	/// </summary>
	private List<string> _strings;
	
	/// <summary>
	/// The click mouse or return for not keep presssed the mouse or return (only one)
	/// </summary>
	private bool _clickMouse;
	
	/// <summary>
	/// The touch screen for only one
	/// </summary>
	private bool _touchScreen;

	/// <summary>
	/// The name of the current sfx.
	/// </summary>
	private string _currentSfx = string.Empty;

	/// <summary>
	/// Shows the texts.
	/// </summary>
	/// <returns>The texts.</returns>
	/// <param name="codes">Codes.</param>
	IEnumerator __showTexts(string[] list,string[] codes) {
		// list and codes are parallel arrays; codes[index] is the sfx name. Music is lowered only
		// when Italian and the volume is above 0, and it is restored the same way.
		int index = 0;

		float currentMusicVolume = Util_AudioManager.CurrentVolumeMusic;
		// only for italian
		if (ANIMAL_ITALIAN.IsItalian) {
			if (currentMusicVolume > 0.0f) {
				Util_AudioManager.VolumeMusic(ANIMAL_MusicManager.kVolumeTutorial);
			}
		}

		while (index < list.Length) {

			int count = 0;
			
			string currentString = list[index];
			
			_currentSfx = codes[index];
			
			// For Italian : HARDCODE
			if (ANIMAL_ITALIAN.IsItalian) {
				Util_AudioManager.Play(_currentSfx, 0);
			}
			
			// The loop runs up to Length inclusive, so the last Substring shows the whole string.
			while (count<=currentString.Length) {
				
				_text.text = currentString.Substring(0, count++);
				
				yield return new WaitForSeconds(0.05f);
				
				yield return new WaitForEndOfFrame();
				
				// The flags are cleared so that the tap which completes the text does not also
				// dismiss the page.
				if (_touchScreen || _clickMouse) {
					_touchScreen = false;
					_clickMouse = false;
					_text.text = currentString;
					count = currentString.Length;
					Util_AudioManager.StopSfxs();
				}
				
			}
			
			// The hand stays visible while waiting for the tap that moves to the next string.
			_hand.GetComponent<Renderer>().enabled = true;
			
			while (true) {
				
				yield return new WaitForEndOfFrame();
				
				if (_clickMouse || _touchScreen) {
					_touchScreen = false;
					_clickMouse = false;
					Util_AudioManager.StopSfxs();
					break;
				}
			}
			
			index++;
			_hand.GetComponent<Renderer>().enabled = false;
			
			yield return new WaitForEndOfFrame();
		}

		if (OnTutorialFinished!=null) OnTutorialFinished(); 

		// only for italian
		if (ANIMAL_ITALIAN.IsItalian) {
			if (currentMusicVolume > 0.0f) {
				Util_AudioManager.VolumeMusic(currentMusicVolume);
			}
		}

		DestroyObject(this.gameObject);
		
		yield return null;
	}
	
	/// <summary>
	/// May run before Start, so it looks up the skin and text itself. An empty list starts nothing,
	/// so OnTutorialFinished never fires and the object stays.
	/// </summary>
	public void AddTexts(params int[] list) {
		_skin = this.transform.GetChild(0).gameObject;
		if (_text == null) {
			_text = _skin.transform.FindChild("Text").GetComponent<tk2dTextMesh> ();
			_text.text = string.Empty;
		}

		string[] strings = new string[list.Length];
		string[] codes = new string[list.Length];
		for (int i=0;i<list.Length;i++) {
			strings[i] = Util_Texts.getText(list[i]);
			// The text id as a string also serves as the sfx name.
			codes[i] = list[i].ToString();
		}
		if (list.Length > 0) {
			StartCoroutine(__showTexts(strings,codes));
		}
	}

	// Use this for initialization
	void Start () {

		_skin = this.transform.GetChild(0).gameObject;
		if (_text!=null) {
			_text = _skin.transform.FindChild ("Text").GetComponent<tk2dTextMesh> ();
			_text.text = string.Empty;
		}
		
		_hand = _skin.transform.FindChild("Hand").gameObject;
		_hand.GetComponent<Renderer>().enabled = false;
	}
	
	// Update is called once per frame
	void Update () {

		// Only sets flags, and only the first touch is checked; __showTexts consumes the flags and
		// clears them.
		if (Input.touches.Length>0 && Input.touches[0].phase==TouchPhase.Ended) {
			_touchScreen = true;
		}

		if (Input.GetMouseButtonUp(0)) {
			_clickMouse = true;
		}

	}
}
