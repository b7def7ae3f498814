/*
 * Builds a card's six child parts (cover, destroy, info, power, shadow, title) from assigned
 * prefabs and tears them down again. Load starts a coroutine that instantiates one part after each
 * short wait and fires _loaded after the last one. IsLoaded is true only while all six references
 * are non-null. OnDisable stops that coroutine, destroys the parts and clears the references, so a
 * later Load builds them again. Update holds a second path, driven by _state, that creates one
 * part per frame and places destroy and info differently.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Events;

public class ANIMAL_CardSpecialLoadAsync : MonoBehaviour {

	/// <summary>
	/// Orders the parts for Update's path: each case sets the next value, and idle (-1) matches no
	/// case, so the switch does nothing.
	/// </summary>
	private enum State {
		idle=-1,
		cover,
		destroy,
		info,
		power,
		shadow,
		title
	}

	public UnityEvent _loaded;
	public GameObject _pref_cover;
	public GameObject _pref_destroy;
	public GameObject _pref_info;
	public GameObject _pref_power;
	public GameObject _pref_shadow;
	public GameObject _pref_title;

	private GameObject _cover;
	private GameObject _destroy;
	private GameObject _info;
	private GameObject _power;
	private GameObject _shadow;
	private GameObject _title;

	private State _state = State.idle;

	public bool IsLoaded {
		get {
			return _cover != null
				&& _destroy	 != null
				&& _info != null
				&& _power != null
				&& _shadow != null
				&& _title != null;
		}
	}

	IEnumerator __load() {
		// Waiting 1/30 s before each part spreads the six Instantiate calls over separate frames,
		// taking at least 6/30 = 0.2 s in total.
		yield return new WaitForSeconds(1.0f/30.0f);
		_cover = Instantiate(_pref_cover) as GameObject;
		// The parent is set first, then localScale and localPosition, so the part is placed
		// relative to the card; assigning a parent keeps the world transform and would alter local
		// values written earlier.
		_cover.transform.parent = transform;
		_cover.transform.localScale = Vector3.one; 
		_cover.name = "cover";
		_cover.transform.localPosition = Vector3.zero;
		
		yield return new WaitForSeconds(1.0f/30.0f);
		_destroy = Instantiate(_pref_destroy) as GameObject;
		_destroy.transform.parent = transform;
		// Destroy and info are scaled by 1.3 in x and y only, with z left at 1, and sit at x =
		// +2.0 and x = -2.0 at the same height of 3.97, mirrored about the card's centre.
		_destroy.transform.localScale = new Vector3(1.3f,1.3f,1);
		_destroy.name = "destroy";
		_destroy.transform.localPosition = new Vector3(2.0f, 3.97f, 0);

		yield return new WaitForSeconds(1.0f/30.0f);
		_info = Instantiate(_pref_info) as GameObject;
		_info.transform.parent = transform;
		_info.transform.localScale = new Vector3(1.3f,1.3f,1); 
		_info.name = "info";
		_info.transform.localPosition = new Vector3(-2.0f, 3.97f, 0);

		yield return new WaitForSeconds(1.0f/30.0f);
		_power = Instantiate(_pref_power) as GameObject;
		_power.transform.parent = transform;
		_power.transform.localScale = Vector3.one;
		_power.name = "power";
		_power.transform.localPosition = new Vector3(0, 0, 0);

		yield return new WaitForSeconds(1.0f/30.0f);
		_shadow = Instantiate(_pref_shadow) as GameObject;
		_shadow.transform.parent = transform;
		_shadow.transform.localScale = Vector3.one;
		_shadow.name = "shadow";
		_shadow.transform.localPosition = new Vector3(0, 0, 0);

		yield return new WaitForSeconds(1.0f/30.0f);
		_title = Instantiate(_pref_title) as GameObject;
		_title.transform.parent = transform;
		_title.transform.localScale = Vector3.one;
		_title.name = "title";
		_title.transform.localPosition = new Vector3(0, 3.16f, 0);

		// Fires only after title is assigned, so listeners find IsLoaded true.
		if(_loaded != null)
			_loaded.Invoke();
	}

	void OnEnable() {
	}

	public void Load() {
		StartCoroutine(__load());
	}

	void OnDisable() {
		// Stopping first keeps a running __load from creating further parts after the parts are
		// destroyed here.
		StopAllCoroutines();
		DestroyObject(_cover);
		DestroyObject (_destroy);
		DestroyObject (_info);
		DestroyObject (_power);
		DestroyObject (_shadow);
		DestroyObject (_title);
		// Nulling the fields makes IsLoaded false, and resetting _state stops Update's path
		// partway through.
		_cover = null;
		_destroy = null;
		_info = null;
		_power = null;
		_shadow = null;
		_title = null;
		_state = State.idle;
	}

	// Use this for initialization
	void Start () {

	}
	
	// Update is called once per frame
	void Update () {
		// Each case creates one part and advances _state, so starting from cover the six parts
		// appear on six consecutive frames and title returns the state to idle.
		switch (_state) {
		case State.cover:
			_cover = Instantiate(_pref_cover) as GameObject;
			_cover.transform.parent = transform;
			_cover.transform.localScale = Vector3.one; 
			_cover.name = "cover";
			_cover.transform.localPosition = Vector3.zero;
			_state = State.destroy;
			break;
		case State.destroy:
			_destroy = Instantiate(_pref_destroy) as GameObject;
			_destroy.transform.parent = transform;
			_destroy.transform.localScale = Vector3.one;
			_destroy.name = "destroy";
			// This path uses unit scale and places destroy at (2.11, 2.8) and info at (-2.15,
			// 3.756), not the positions __load uses.
			_destroy.transform.localPosition = new Vector3(2.11f, 2.8f, 0);
			_state = State.info;
			break;
		case State.info:
			_info = Instantiate(_pref_info) as GameObject;
			_info.transform.parent = transform;
			_info.transform.localScale = Vector3.one; 
			_info.name = "info";
			_info.transform.localPosition = new Vector3(-2.15f, 3.756f, 0);
			_state = State.power;
			break;
		case State.power:

			_power = Instantiate(_pref_power) as GameObject;
			_power.transform.parent = transform;
			_power.transform.localScale = Vector3.one;
			_power.name = "power";
			_power.transform.localPosition = new Vector3(0, 0, 0);
			_state = State.shadow;
			break;
		case State.shadow:

			_shadow = Instantiate(_pref_shadow) as GameObject;
			_shadow.transform.parent = transform;
			_shadow.transform.localScale = Vector3.one;
			_shadow.name = "shadow";
			_shadow.transform.localPosition = new Vector3(0, 0, 0);
			_state = State.title;
			break;
		case State.title:
			_title = Instantiate(_pref_title) as GameObject;
			_title.transform.parent = transform;
			_title.transform.localScale = Vector3.one;
			_title.name = "title";
			_title.transform.localPosition = new Vector3(0, 3.16f, 0);
			_state = State.idle;
			break;
		}
	}
}
