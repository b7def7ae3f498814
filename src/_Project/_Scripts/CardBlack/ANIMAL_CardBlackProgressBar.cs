/*
 * Drives a black-card progress bar. Start waits until ANIMAL_ServerPingWWW reports a connection,
 * finds the flame and particle children by name, posts the player ID to a counter URL and turns
 * the returned count into a 0 to 1 bar value. That value picks one of four tiers; each tier shows
 * one icon and one particle child, and both flames emit only in the top tier. Update reapplies the
 * tier from the bar's current value and refreshes the count label every frame, while the Value
 * setter keeps the count in step with the bar. ShowBar, HideBar and ShowHideBar slide the bar in
 * and out and report progress through IsShowing and IsShowed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ANIMAL_CardBlackProgressBar : MonoBehaviour {
	public tk2dClippedSprite _progressBarSprite = null;
	private tk2dUIProgressBar _progressBar = null;
	private tk2dTextMesh _text = null;
	private string _value;
	
	private ParticleSystem _emitter0 = null;
	private ParticleSystem _emitter025 = null;
	private ParticleSystem _emitter05 = null;
	private ParticleSystem _emitter075 = null;
	private ParticleSystem _emitter1 = null;
	private ParticleSystem _flameLeft = null;
	private ParticleSystem _flameRight = null;
	
	private GameObject _icon01 = null;
	private GameObject _icon02 = null;
	private GameObject _icon03 = null;
	private GameObject _icon04 = null;
	
	/// <summary>
	/// Count of progress toward the next black card, kept as a float so Value can derive it from a
	/// bar fraction.
	/// </summary>
	private float _counter = 0f;
	
	/// <summary>
	/// _showing is set when a slide-in starts and _showed when it ends; a slide-out clears both at
	/// its end.
	/// </summary>
	private bool _showing = false;
	private bool _showed = false;

	/// <summary>
	/// Pulses o forever between its starting scale and 1.05 times that, each half taking t seconds,
	/// so with t = 1 a full pulse lasts about 2 seconds. The base scale is read after one frame's
	/// wait.
	/// </summary>
	private IEnumerator __scaling(GameObject o, float t) {
		
		yield return new WaitForEndOfFrame();
		Vector3 _s1 = o.transform.localScale;
		Vector3 _s2 = o.transform.localScale*1.05f;
		float timer = 0f;
		while(true) {
		yield return new WaitForEndOfFrame();
			timer = 0f;
			while(timer < t) {
				yield return new WaitForEndOfFrame();
				timer += Time.deltaTime;
				// Clamping makes the last frame of each half land exactly on the end scale, so the
				// pulse does not drift.
				if(timer > t) timer = t;
				float r = timer/t;
				Vector3 s = Vector3.Lerp(_s1, _s2, r);
				o.transform.localScale = s;
			}
			timer = 0f;
			while(timer < t) {
				yield return new WaitForEndOfFrame();
				timer += Time.deltaTime;
				if(timer > t) timer = t;
				float r = timer/t;
				Vector3 s = Vector3.Lerp(_s2, _s1, r);
				o.transform.localScale = s;
			}
		}
		
	}
	
	IEnumerator Start() {
		// Polls once per frame until connected; nothing below runs before then, and all looked-up
		// fields stay null.
		while (!ANIMAL_ServerPingWWW.IsConnect) {
			yield return new WaitForEndOfFrame();
		}
		
		if (ANIMAL_GameData.Instance != null) {
			// Only direct children are scanned; a name that matches none of these leaves the
			// related field null.
			for (int i = 0; i < transform.childCount; i++) {
				if (transform.GetChild(i).name == "FlameRight") {
					_flameRight = transform.GetChild(i).GetComponent<ParticleSystem>();
				}
				
				if (transform.GetChild(i).name == "FlameLeft") {
					_flameLeft = transform.GetChild(i).GetComponent<ParticleSystem>();
				}
				
				if (transform.GetChild(i).name == "Particle System0") {
					_emitter0 = transform.GetChild(i).GetComponent<ParticleSystem>();
				}
				
				if (transform.GetChild(i).name == "Particle System0.25") {
					_emitter025 = transform.GetChild(i).GetComponent<ParticleSystem>();
				}
				
				if (transform.GetChild(i).name == "Particle System0.5") {
					_emitter05 = transform.GetChild(i).GetComponent<ParticleSystem>();
				}
				
				if (transform.GetChild(i).name == "Particle System0.75") {
					_emitter075 = transform.GetChild(i).GetComponent<ParticleSystem>();
				}
				
				if (transform.GetChild(i).name == "Particle System1") {
					_emitter1 = transform.GetChild(i).GetComponent<ParticleSystem>();
				}
			}
			
			_progressBar = this.GetComponent<tk2dUIProgressBar>();
			_progressBar.Value = 0f;
			int playerID = -1;
			if (ANIMAL_GameData.Instance != null) {
				// A negative player ID is replaced by a fixed fallback ID.
				if (ANIMAL_GameData.Instance.Player.GetID() >= 0) {
					playerID = ANIMAL_GameData.Instance.Player.GetID();
				} else {
					playerID = 77940;
				}
			} else {
				playerID = 77940;	
			}
			
			WWWForm form = new WWWForm();
			form.AddField("user_id", playerID.ToString());
			Debug.Log("*** WWW:ANIMAL_CardBlackProgressBar");
			
			WWW www = new WWW(ANIMAL_Urls.kBlackCardCounterGet, form);
			yield return www;
			// On a request error the bar stays at 0, and the label, icons and tier are never set
			// up.
			if (www.error != null && www.error != "") {
				DebugConsole.LogError(www.error);
			} else {
				
				Debug.Log(www.text);
				
				int counter = 0;
				// Any non-integer response, including an empty one, counts as 0.
				if (int.TryParse(www.text, out counter)) {
					counter = int.Parse(www.text);
				} else {
					counter = 0;
				}
				
				_counter = counter;
				
				// This is float division because _counter is a float. For example, a count of 3
				// with _BLACK_CARD_EVERY at 10 gives 0.3, which lands in the second tier below and
				// shows the label 3/10.
				float v = _counter / ANIMAL_GameProperties.Instance._BLACK_CARD_EVERY;
				_progressBar.Value = v;
				
				_text = transform.FindChild("Label").GetComponent<tk2dTextMesh>();
				_value = ((int)_counter)+"/"+ANIMAL_GameProperties.Instance._BLACK_CARD_EVERY;
				_icon01 = transform.FindChild("Icon01").gameObject;
				_icon02 = transform.FindChild("Icon02").gameObject;
				_icon03 = transform.FindChild("Icon03").gameObject;
				_icon04 = transform.FindChild("Icon04").gameObject;
				
				// Tiers here use inclusive upper bounds of 0.25, 0.5, 0.75 and 1. Higher tiers
				// pulse their icon faster, with half-pulses of 1, 0.75 and 0.5 seconds, and the
				// top tier's icon is not pulsed. A value above 1 matches no tier.
				if (v <= 0.25f) {
					_flameLeft.enableEmission = false;
					_flameRight.enableEmission = false;
					_icon01.SetActive(true);
					_icon02.SetActive(false);
					_icon03.SetActive(false);
					_icon04.SetActive(false);
					
					StartCoroutine(__scaling(_icon01, 1f));
					
					if(_emitter0 != null) _emitter0.gameObject.SetActive(true);
					if(_emitter025 != null) _emitter025.gameObject.SetActive(false);
					if(_emitter05 != null) _emitter05.gameObject.SetActive(false);
					if(_emitter075 != null) _emitter075.gameObject.SetActive(false);
					
				} else if (v <= 0.5f) {
					_flameLeft.enableEmission = false;
					_flameRight.enableEmission = false;
					_icon01.SetActive(false);
					_icon02.SetActive(true);
					_icon03.SetActive(false);
					_icon04.SetActive(false);
					StartCoroutine(__scaling(_icon02, 0.75f));

					if(_emitter0 != null) _emitter0.gameObject.SetActive(false);
					if(_emitter025 != null) _emitter025.gameObject.SetActive(true);
					if(_emitter05 != null) _emitter05.gameObject.SetActive(false);
					if(_emitter075 != null) _emitter075.gameObject.SetActive(false);
					
				} else if (v <= 0.75f) {
					_flameLeft.enableEmission = false;
					_flameRight.enableEmission = false;
					_icon01.SetActive(false);
					_icon02.SetActive(false);
					_icon03.SetActive(true);
					_icon04.SetActive(false);
					StartCoroutine(__scaling(_icon03, 0.5f));

					if(_emitter0 != null) _emitter0.gameObject.SetActive(false);
					if(_emitter025 != null) _emitter025.gameObject.SetActive(false);
					if(_emitter05 != null) _emitter05.gameObject.SetActive(true);
					if(_emitter075 != null) _emitter075.gameObject.SetActive(false);
					
				} else if (v <= 1f) {
					_flameLeft.enableEmission = true;
					_flameRight.enableEmission = true;
					_icon01.SetActive(false);
					_icon02.SetActive(false);
					_icon03.SetActive(false);
					_icon04.SetActive(true);
					
					if(_emitter0 != null) _emitter0.gameObject.SetActive(false);
					if(_emitter025 != null) _emitter025.gameObject.SetActive(false);
					if(_emitter05 != null) _emitter05.gameObject.SetActive(false);
					if(_emitter075 != null) _emitter075.gameObject.SetActive(true);
				}
			}
		}
	}
	
	/// <summary>
	/// Sets the bar fraction and derives the count from it; for example, 0.5 with _BLACK_CARD_EVERY
	/// at 10 gives 5, which Update shows as 5/10.
	/// </summary>
	public float Value {
		set {
			_progressBar.Value = value;
			_counter = value * ANIMAL_GameProperties.Instance._BLACK_CARD_EVERY;
		}
	}
	
	public bool IsFull {
		// Full at a fraction of 1 or more, meaning the count has reached _BLACK_CARD_EVERY.
		get { return _progressBar.Value >= 1f; }
	}
	
	public bool IsDone {
		// True once no Util_iTweenMoveX component is attached to this object, using Unity's
		// implicit conversion of a component to bool.
		get { return !GetComponent<Util_iTweenMoveX>(); }
	}
	
	/// <summary>
	/// Slides the bar in local x from 1 to -1.87 over one second of frame time; t is clamped so the
	/// final frame lands exactly at -1.87.
	/// </summary>
	private IEnumerator __showbar() {
		
		_showing = true;
		
		Vector3 pos1 = new Vector3(1, 0, 0);
		Vector3 pos2 = new Vector3(-1.87f, 0, 0);
		
		float t = 0f;
		while (t < 1f) {
			t += Time.deltaTime;
			if (t > 1f) t = 1f;
			
			Vector3 pos = Vector3.Lerp(pos1, pos2, t);
			transform.localPosition = pos;
			
			yield return new WaitForEndOfFrame();
		}
		
		_showed = true;
	}
	
	/// <summary>
	/// Mirror of __showbar, sliding from -1.87 back to 1; the flags are cleared only after the
	/// slide ends, so IsShowing stays true while the bar hides.
	/// </summary>
	private IEnumerator __hidebar() {
		
		Vector3 pos1 = new Vector3(1, 0, 0);
		Vector3 pos2 = new Vector3(-1.87f, 0, 0);
		
		float t = 0f;
		while (t < 1f) {
			t += Time.deltaTime;
			if (t > 1f) t = 1f;
			
			Vector3 pos = Vector3.Lerp(pos2, pos1, t);
			transform.localPosition = pos;
			
			yield return new WaitForEndOfFrame();
		}
		
		_showing = false;
		_showed = false;
	}
	
	/// <summary>
	/// Runs the two slides in sequence with a 3-second hold between them, about 5 seconds in all.
	/// </summary>
	private IEnumerator __showHideBar() {
		
		yield return __showbar();
		
		yield return new WaitForSeconds(3f);
		
		yield return __hidebar();
	}
	
	public bool IsShowed() {
		return _showed;
	}
	
	public bool IsShowing() {
		return _showing;
	}
	
	/// <summary>
	/// Each of these calls starts a new coroutine without stopping earlier ones.
	/// </summary>
	public void ShowBar() {
		StartCoroutine(__showbar());
	}
	
	public void HideBar() {
		StartCoroutine(__hidebar());
	}
	
	public void ShowHideBar() {
		StartCoroutine(__showHideBar());
	}
	
	void Update() {
		Vector2 v = _progressBarSprite.clipTopRight;
		if (_text != null) {
			_text.text = _value;
		}
		
		// Reapplies the tier each frame from the bar's live value, so a change made through Value
		// shows at once. Here the middle bounds are exclusive, so a fraction of exactly 0.5 shows
		// the third tier, while Start puts it in the second.
		if (_progressBar != null && _progressBar.Value <= 0.25f) {
			_flameLeft.enableEmission = false;
			_flameRight.enableEmission = false;
			if (_icon01 != null) _icon01.SetActive(true);
			if (_icon02 != null) _icon02.SetActive(false);
			if (_icon03 != null) _icon03.SetActive(false);
			if (_icon04 != null) _icon04.SetActive(false);
			
			_emitter0.gameObject.SetActive(true);
			_emitter025.gameObject.SetActive(false);
			_emitter05.gameObject.SetActive(false);
			_emitter075.gameObject.SetActive(false);
		} else if (_progressBar != null && _progressBar.Value < 0.5f) {
			_flameLeft.enableEmission = false;
			_flameRight.enableEmission = false;
			if (_icon01 != null) _icon01.SetActive(false);
			if (_icon02 != null) _icon02.SetActive(true);
			if (_icon03 != null) _icon03.SetActive(false);
			if (_icon04 != null) _icon04.SetActive(false);
			
			_emitter0.gameObject.SetActive(false);
			_emitter025.gameObject.SetActive(true);
			_emitter05.gameObject.SetActive(false);
			_emitter075.gameObject.SetActive(false);
		} else if (_progressBar != null && _progressBar.Value < 0.75f) {
			_flameLeft.enableEmission = false;
			_flameRight.enableEmission = false;
			if (_icon01 != null) _icon01.SetActive(false);
			if (_icon02 != null) _icon02.SetActive(false);
			if (_icon03 != null) _icon03.SetActive(true);
			if (_icon04 != null) _icon04.SetActive(false);
			
			_emitter0.gameObject.SetActive(false);
			_emitter025.gameObject.SetActive(false);
			_emitter05.gameObject.SetActive(true);
			_emitter075.gameObject.SetActive(false);
		} else if (_progressBar != null && _progressBar.Value <= 1f) {
			_flameLeft.enableEmission = true;
			_flameRight.enableEmission = true;
			if (_icon01 != null) _icon01.SetActive(false);
			if (_icon02 != null) _icon02.SetActive(false);
			if (_icon03 != null) _icon03.SetActive(false);
			if (_icon04 != null) _icon04.SetActive(true);
			
			_emitter0.gameObject.SetActive(false);
			_emitter025.gameObject.SetActive(false);
			_emitter05.gameObject.SetActive(false);
			_emitter075.gameObject.SetActive(true);
		}
		
		// Rebuilds the label text from the count each frame; the text itself is pushed to _text at
		// the top of the next Update.
		if (_progressBar != null && ANIMAL_GameProperties.Instance != null) {
			_value = ((int)_counter)+"/"+ANIMAL_GameProperties.Instance._BLACK_CARD_EVERY;
		}
	}
}
