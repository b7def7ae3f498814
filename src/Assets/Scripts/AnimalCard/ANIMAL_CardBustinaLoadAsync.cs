/*
 * Builds a card's visual parts by spawning seven prefabs as named children of this object, one
 * every 1/30 s, through a coroutine that Load starts, then raises _loaded once the last part is
 * placed. IsLoaded reports whether all seven parts exist. OnDisable stops any running load,
 * destroys the spawned parts and clears the references, so a later enable plus Load rebuilds the
 * card. Update holds a second, frame-by-frame spawn chain driven by _state, which does nothing
 * while _state is idle.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.Events;

public class ANIMAL_CardBustinaLoadAsync : MonoBehaviour {
	/// <summary>
	/// Raised by __load right after the last part (utilizzata) has been spawned and positioned, so
	/// listeners see IsLoaded true at that moment.
	/// </summary>
	public UnityEvent			_loaded;
	public GameObject			_pref_counter;
	public GameObject			_pref_cover;
	public GameObject			_pref_destroy;
	public GameObject			_pref_info;
	public GameObject			_pref_power;
	public GameObject			_pref_shadow;
	public GameObject			_pref_title;
	public GameObject			_pref_utilizzata;

	/// <summary>
	/// Steps of the spawn chain in Update; idle (-1) sits outside the chain and makes Update do
	/// nothing.
	/// </summary>
	private enum State
	{
		idle = -1,
		counter = 0,
		cover,
		destroy,
		info,
		power,
		shadow,
		title,
		utilizzata,
	}
	GameObject		_counter;
	GameObject		_cover;
	GameObject		_destroy;
	GameObject		_icon;
	GameObject		_info;
	GameObject		_power;
	GameObject		_shadow;
	GameObject		_title;
	GameObject		_utilizzata;

	private State	_state = State.idle;


	/// <summary>
	/// True only when all seven spawned parts exist; _info is not checked because neither spawn
	/// path creates it. Unity's overloaded null test also treats a destroyed part as missing.
	/// </summary>
	public bool							IsLoaded		{
		get{ return _cover != null 
			&& _destroy != null
			&& _power != null
			&& _shadow != null
			&& _title != null
			&& _utilizzata != null
			&& _counter != null;
		}
	}

	void	OnEnable () { 
		
	}

	/// <summary>
	/// Spawns the parts in a fixed order, waiting 1/30 s before each so the instantiation cost is
	/// spread over several frames. Each part is parented to this transform before its scale and
	/// position are set, so those values are local to the card. If the object is disabled midway,
	/// OnDisable stops this routine and destroys only the parts spawned so far.
	/// </summary>
	private IEnumerator	__load() {
		yield return new WaitForSeconds(1/30f);
		_counter = Instantiate(_pref_counter);
		_counter.transform.parent = transform;
		_counter.transform.localScale = Vector3.one;
		_counter.name = "counter";
		_counter.transform.localPosition = new Vector3(1.85f , -3.2f, 0f);
		yield return new WaitForSeconds(1/30f);
		_cover = Instantiate(_pref_cover);
		_cover.transform.parent = transform;
		_cover.transform.localScale = Vector3.one;
		_cover.name = "cover";
		_cover.transform.localPosition = Vector3.zero;
		yield return new WaitForSeconds(1/30f);
		_destroy = Instantiate(_pref_destroy);
		_destroy.transform.parent = transform;
		_destroy.transform.localScale = new Vector3(1.3f,1.3f,1f);
		_destroy.name = "destroy";
		_destroy.transform.localPosition = new Vector3(2f , 3.97f, 0);
		yield return new WaitForSeconds(1/30f);
		_power = Instantiate(_pref_power);
		_power.transform.parent = transform;
		_power.transform.localScale = Vector3.one;
		_power.name = "power";
		_power.transform.localPosition = new Vector3(0f , 0f, 0);
		yield return new WaitForSeconds(1/30f);
		_shadow = Instantiate(_pref_shadow);
		_shadow.transform.parent = transform;
		_shadow.transform.localScale = Vector3.one;
		_shadow.name = "shadow";
		_shadow.transform.localPosition = new Vector3(0f , 0f, 0);
		yield return new WaitForSeconds(1/30f);
		_title = Instantiate(_pref_title);
		_title.transform.parent = transform;
		_title.transform.localScale = Vector3.one;
		_title.name = "title";
		_title.transform.localPosition = new Vector3(0f , 3.16f, 0);
		yield return new WaitForSeconds(1/30f);
		_utilizzata = Instantiate(_pref_utilizzata);
		_utilizzata.transform.parent = transform;
		_utilizzata.transform.localScale = Vector3.one;
		_utilizzata.name = "utilizzata";
		_utilizzata.transform.localPosition = new Vector3(0.42f , -3.2f, 0);
		if(_loaded != null) {
			_loaded.Invoke();
		}
	}

	/// <summary>
	/// Stopping coroutines first means no part is spawned after the teardown below. Nulling the
	/// fields makes IsLoaded false again, and resetting _state keeps Update from spawning anything
	/// once re-enabled.
	/// </summary>
	void							OnDisable() {
		StopAllCoroutines();
		DestroyObject(_counter);
		DestroyObject(_cover);
		DestroyObject(_destroy);
		DestroyObject(_info);
		DestroyObject(_power);
		DestroyObject(_shadow);
		DestroyObject(_title);
		DestroyObject(_utilizzata);
		_counter = null;
		_cover = null;
		_destroy = null;
		_info = null;
		_power = null;
		_shadow = null;
		_title = null;
		_utilizzata = null;
		_state = State.idle;
	}

	/// <summary>
	/// Nothing is spawned until this is called; OnEnable leaves loading to the caller.
	/// </summary>
	public void		Load() {
		StartCoroutine(__load());
	}

	// Use this for initialization
	void			Start () {

	}

	// Update is called once per frame
	void			Update () {
		// Each frame spawns at most one part and advances _state: counter, cover, destroy, power,
		// shadow, title, then back to idle. The info and utilizzata cases are not reached from
		// this chain.
		switch(_state) {
			case State.counter :
				_counter = Instantiate(_pref_counter);
				_counter.transform.parent = transform;
				_counter.transform.localScale = Vector3.one;
				_counter.name = "counter";
				_counter.transform.localPosition = new Vector3(1.85f , -3.2f, 0f);
				_state = State.cover;
				break;

			case State.cover : 
				_cover = Instantiate(_pref_cover);
				_cover.transform.parent = transform;
				_cover.transform.localScale = Vector3.one;
				_cover.name = "cover";
				_cover.transform.localPosition = new Vector3(0, 0, 0);
				_state = State.destroy;
				break;
			case State.destroy :
				_destroy = Instantiate(_pref_destroy);
				_destroy.transform.parent = transform;
				_destroy.transform.localScale = Vector3.one;
				_destroy.name = "destroy";
				_destroy.transform.localPosition = new Vector3(2.11f , 2.8f, 0);
				_state = State.power;
				break;
			case State.info :
				break;
			case State.power :
				_power = Instantiate(_pref_power);
				_power.transform.parent = transform;
				_power.transform.localScale = Vector3.one;
				_power.name = "power";
				_power.transform.localPosition = new Vector3(0f , 0f, 0);
				_state = State.shadow;
				break;
			case State.shadow :
				_shadow = Instantiate(_pref_shadow);
				_shadow.transform.parent = transform;
				_shadow.transform.localScale = Vector3.one;
				_shadow.name = "shadow";
				_shadow.transform.localPosition = new Vector3(0f , 0f, 0);
				_state = State.title;
				break;
			case State.title:
				_title = Instantiate(_pref_title);
				_title.transform.parent = transform;
				_title.transform.localScale = Vector3.one;
				_title.name = "title";
				_title.transform.localPosition = new Vector3(0f , 3.16f, 0);
				_state = State.idle;
				break;
			case State.utilizzata:
				_utilizzata = Instantiate(_pref_utilizzata);
				_utilizzata.transform.parent = transform;
				_utilizzata.transform.localScale = Vector3.one;
				_utilizzata.name = "utilizzata";
				_utilizzata.transform.localPosition = new Vector3(0.42f , -3.2f, 0);
				break;
		}
	}
}
