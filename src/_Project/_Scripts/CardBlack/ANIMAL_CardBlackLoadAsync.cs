/*
 * Builds a card face out of nine prefab pieces, each instantiated as a child of this object with a
 * fixed name, local scale and local offset. Load starts a coroutine that creates one piece every
 * 1/30 second and fires the _loaded event after the ninth. IsLoaded turns true only once all nine
 * fields are set. OnDisable stops that coroutine, destroys the pieces and clears the fields, so
 * after re-enabling, Load must be called again. Update holds a frame-by-frame variant driven by
 * _state, which starts at idle and is reset to it.
 */
using UnityEngine;
using System.Collections;

public class ANIMAL_CardBlackLoadAsync : MonoBehaviour {
	/// <summary>
	/// Invoked at the end of each completed __load run, after the last piece is placed; a run
	/// stopped by OnDisable never raises it.
	/// </summary>
	public UnityEngine.Events.UnityEvent _loaded;

	public GameObject _pref_counter;
	public GameObject _pref_cover;
	public GameObject _pref_destroy;
	public GameObject _pref_icon;
	public GameObject _pref_info;
	public GameObject _pref_power;
	public GameObject _pref_shadow;
	public GameObject _pref_title;
	public GameObject _pref_utilizzata;

	private GameObject _counter;
	private GameObject _cover;
	private GameObject _destroy;
	private GameObject _icon;
	private GameObject _info;
	private GameObject _power;
	private GameObject _shadow;
	private GameObject _title;
	private GameObject _utilizzata;

	/// <summary>
	/// Checks every piece field, so it stays false while __load is midway and becomes false again
	/// after OnDisable clears the fields.
	/// </summary>
	public bool IsLoaded {
		get {
			return 
				_cover != null &&
				_destroy != null &&
				_info != null &&
				_power != null &&
				_shadow != null &&
				_title != null &&
				_utilizzata != null &&
				_icon != null &&
				_counter != null;
		}
	}

	/// <summary>
	/// idle is -1 so that the first real step, counter, takes the value 0; Update does nothing
	/// while in idle.
	/// </summary>
	enum State {
		idle = -1,

		counter,
		cover,
		destroy,
		icon,
		info,
		power,
		shadow,
		title,
		utilizzata
	}

	State _state = State.idle;

	/// <summary>
	/// Each step waits 1/30 second before instantiating, which spreads the nine Instantiate calls
	/// over about 0.3 seconds instead of one frame. The order of the steps fixes the creation order
	/// of the children, from counter to utilizzata.
	/// </summary>
	IEnumerator __load() {
		
		yield return new WaitForSeconds(1f/30f);
		_counter = (GameObject)Instantiate(_pref_counter);
		// Parenting comes before the scale and position writes, so the values below are relative
		// to this card.
		_counter.transform.parent = this.transform;
		_counter.transform.localScale = Vector3.one;
		_counter.name = "counter";
		_counter.transform.localPosition =  new Vector3(1.85f, -3.2f, 0f);
		
		
		yield return new WaitForSeconds(1f/30f);
		_cover = (GameObject)Instantiate(_pref_cover);
		_cover.transform.parent = this.transform;
		_cover.transform.localScale = Vector3.one;
		_cover.name = "cover";
		_cover.transform.localPosition = Vector3.zero;
		
		yield return new WaitForSeconds(1f/30f);
		_destroy = (GameObject)Instantiate(_pref_destroy);
		_destroy.transform.parent = this.transform;
		// destroy and info are enlarged to 1.3 on x and y only, keeping z at 1, and sit mirrored
		// at x = 2 and x = -2 at the same height.
		_destroy.transform.localScale = new Vector3(1.3f, 1.3f, 1f);
		_destroy.name = "destroy";
		_destroy.transform.localPosition =  new Vector3(2f, 3.97f, 0f);
		
		yield return new WaitForSeconds(1f/30f);
		_icon = (GameObject)Instantiate(_pref_icon);
		_icon.transform.parent = this.transform;
		_icon.transform.localScale = Vector3.one;
		_icon.name = "icon";
		_icon.transform.localPosition = Vector3.zero;
		
		yield return new WaitForSeconds(1f/30f);
		_info = (GameObject)Instantiate(_pref_info);
		_info.transform.parent = this.transform;
		_info.transform.localScale = new Vector3(1.3f, 1.3f, 1f);
		_info.name = "info";
		_info.transform.localPosition =  new Vector3(-2f, 3.97f, 0f);
		
		yield return new WaitForSeconds(1f/30f);
		_power = (GameObject)Instantiate(_pref_power);
		_power.transform.parent = this.transform;
		
		_power.transform.localPosition = new Vector3(0, 0, 0);
		
		_power.transform.localScale = Vector3.one;
		_power.name = "power";
		
		yield return new WaitForSeconds(1f/30f);
		_shadow = (GameObject)Instantiate(_pref_shadow);
		_shadow.transform.parent = this.transform;
		_shadow.transform.localScale = Vector3.one;
		_shadow.name = "shadow";
		_shadow.transform.localPosition = new Vector3(0, 0, 0);
		
		yield return new WaitForSeconds(1f/30f);
		_title = (GameObject)Instantiate(_pref_title);
		_title.transform.parent = this.transform;
		_title.transform.localScale = Vector3.one;
		_title.name = "title";
		_title.transform.localPosition =  new Vector3(0f, 3.16f, 0f);
		
		yield return new WaitForSeconds(1f/30f);
		_utilizzata = (GameObject)Instantiate(_pref_utilizzata);
		_utilizzata.transform.parent = this.transform;
		_utilizzata.transform.localScale = Vector3.one;
		_utilizzata.name = "utilizzata";
		_utilizzata.transform.localPosition = new Vector3(0.42f, -3.2f, 0f);
		
		// Only reached when all nine waits have finished, so listeners can rely on IsLoaded being
		// true.
		if (_loaded != null) {
			_loaded.Invoke();
		}
	}

	void OnEnable() {
		
	}

	/// <summary>
	/// Each call starts another run; a second call before OnDisable replaces the stored references
	/// with fresh instances.
	/// </summary>
	public void Load() {
		StartCoroutine(__load());
	}

	void OnDisable() {
		// Stopping the coroutine first keeps a half-finished __load from creating pieces after
		// they are cleaned up.
		StopAllCoroutines();
		
		DestroyObject(_counter);
		DestroyObject(_cover);
		DestroyObject(_destroy);
		DestroyObject(_icon);
		DestroyObject(_info);
		DestroyObject(_power);
		DestroyObject(_shadow);
		DestroyObject(_title);
		DestroyObject(_utilizzata);
		
		// Clearing the references makes IsLoaded false until the next Load.
		_counter = null;
		_cover = null;
		_destroy = null;
		_icon = null;
		_info = null;
		_power = null;
		_shadow = null;
		_title = null;
		_utilizzata = null;
		_state = State.idle;
	}

	void Start() {
		
	}

	#region Update()
	
	/// <summary>
	/// Each step of the cover-to-title chain instantiates one piece per frame and moves _state on:
	/// cover, destroy, info, power, shadow, title, then back to idle.
	/// </summary>
	void Update() {
		switch (_state) {
		case State.counter:
			_counter = (GameObject)Instantiate(_pref_counter);
			_counter.transform.parent = this.transform;
			_counter.transform.localScale = Vector3.one;
			_counter.name = "counter";
			_counter.transform.localPosition =  new Vector3(1.85f, -3.2f, 0f);
			break;
			
		case State.cover:
			_cover = (GameObject)Instantiate(_pref_cover);
			_cover.transform.parent = this.transform;
			_cover.transform.localScale = Vector3.one;
			_cover.name = "cover";
			_cover.transform.localPosition = Vector3.zero;
			_state = State.destroy;
			break;
			
		case State.destroy:
			_destroy = (GameObject)Instantiate(_pref_destroy);
			_destroy.transform.parent = this.transform;
			_destroy.transform.localScale = Vector3.one;
			_destroy.name = "destroy";
			_destroy.transform.localPosition =  new Vector3(2.11f, 2.8f, 0f);
			_state = State.info;
			break;
			
		case State.icon:
			_icon = (GameObject)Instantiate(_pref_icon);
			_icon.transform.parent = this.transform;
			_icon.transform.localScale = Vector3.one;
			_icon.name = "icon";
			_icon.transform.localPosition = Vector3.zero;
			break;
			
		case State.info:
			_info = (GameObject)Instantiate(_pref_info);
			_info.transform.parent = this.transform;
			_info.transform.localScale = Vector3.one;
			_info.name = "info";
			_info.transform.localPosition =  new Vector3(-2.15f, 3.756f, 0f);
			_state = State.power;
			break;
			
		case State.power:
			_power = (GameObject)Instantiate(_pref_power);
			_power.transform.parent = this.transform;
			
			_power.transform.localPosition = new Vector3(0, 0, 0);
			
			_power.transform.localScale = Vector3.one;
			_power.name = "power";
			_state = State.shadow;
			break;
			
		case State.shadow:
			_shadow = (GameObject)Instantiate(_pref_shadow);
			_shadow.transform.parent = this.transform;
			_shadow.transform.localScale = Vector3.one;
			_shadow.name = "shadow";
			_shadow.transform.localPosition =  new Vector3(0, 0, 0);
			_state = State.title;
			break;

		case State.title:
			_title = (GameObject)Instantiate(_pref_title);
			_title.transform.parent = this.transform;
			_title.transform.localScale = Vector3.one;
			_title.name = "title";
			_title.transform.localPosition =  new Vector3(0f, 3.16f, 0f);
			_state = State.idle;
			break;
			
		case State.utilizzata:
			_utilizzata = (GameObject)Instantiate(_pref_utilizzata);
			_utilizzata.transform.parent = this.transform;
			_utilizzata.transform.localScale = Vector3.one;
			_utilizzata.name = "utilizzata";
			_utilizzata.transform.localPosition =  new Vector3(0.42f, -3.2f, 0f);
			break;
		}
		
	}
	
	#endregion	
}
