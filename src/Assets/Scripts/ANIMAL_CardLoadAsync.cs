/*
 * Builds a card out of thirteen prefab pieces, each created as a child of this object, named,
 * scaled and placed at a fixed local offset. Load starts a coroutine that creates them in a fixed
 * order with a short pause between each, then raises _loaded. Update holds a second,
 * frame-by-frame path that creates one piece per frame while _state is not idle. OnDisable stops
 * any running load, destroys the pieces and clears every reference, so IsLoaded reads false until
 * the next Load finishes.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

public class ANIMAL_CardLoadAsync : MonoBehaviour
{
	/// <summary>
	/// Steps of the per-frame path in Update, in the order the pieces are created. With idle at -1,
	/// attack takes 0 and each later entry counts up from there.
	/// </summary>
	private enum State
	{
		idle = -1,
		attack,
		cover,
		defence,
		destroy,
		exp,
		f,
		failed,
		feeding,
		m,
		name,
		power,
		shadow,
		successed
	}

	/// <summary>
	/// Raised once, by the coroutine, after the last piece is created. A load cut off by OnDisable
	/// never raises it.
	/// </summary>
	public UnityEvent _loaded;

	/// <summary>
	/// Templates copied by Instantiate. Each one read during a load must be set, or Instantiate
	/// fails at that step.
	/// </summary>
	public GameObject _pref_animal;

	public GameObject _pref_attack;

	public GameObject _pref_background;

	public GameObject _pref_cover;

	public GameObject _pref_defence;

	public GameObject _pref_destroy;

	public GameObject _pref_exp;

	public GameObject _pref_f;

	public GameObject _pref_failed;

	public GameObject _pref_feeding;

	public GameObject _pref_m;

	public GameObject _pref_name;

	public GameObject _pref_power;

	public GameObject _pref_shadow;

	public GameObject _pref_successed;

	/// <summary>
	/// Live copies parented under this object. They are set during a load and cleared in OnDisable.
	/// </summary>
	private GameObject _animal;

	private GameObject _attack;

	private GameObject _background;

	private GameObject _cover;

	private GameObject _defence;

	private GameObject _destroy;

	private GameObject _exp;

	private GameObject _f;

	private GameObject _failed;

	private GameObject _feeding;

	private GameObject _m;

	private GameObject _name;

	private GameObject _power;

	private GameObject _shadow;

	private GameObject _successed;

	/// <summary>
	/// Starts idle, and OnDisable returns it to idle, so Update does nothing until this holds
	/// another step.
	/// </summary>
	private State _state = State.idle;

	/// <summary>
	/// True only once the last piece of a load exists and the eleven checked before it do too. A
	/// partial load or a disable in between gives false.
	/// </summary>
	public bool IsLoaded
	{
		get
		{
			// _attack, _animal and _background are not part of this check.
			if (_cover != null && _defence != null && _destroy != null && _exp != null && _f != null && _failed != null && _feeding != null && _m != null && _name != null && _power != null && _shadow != null)
			{
				return _successed != null;
			}
			return false;
		}
	}

	/// <summary>
	/// Creates the pieces one per step, in the same order as State. Each assignment replaces the
	/// field, so a second run overwrites the references from the first.
	/// </summary>
	private IEnumerator __load()
	{
		// Pause between pieces. Thirteen pieces need twelve waits, so a full load takes at least
		// 12 × 1/15 = 0.8 seconds plus the first end-of-frame wait.
		float t = 1f / 15f;
		// Waits for the end of the current frame, so the first piece appears only after the frame
		// that called Load has rendered.
		yield return new WaitForEndOfFrame();
		_attack = UnityEngine.Object.Instantiate(_pref_attack);
		// Setting parent keeps the world transform. The local scale and position set next then
		// override it, so the offsets are measured from this card.
		_attack.transform.parent = base.transform;
		_attack.transform.localScale = Vector3.one;
		_attack.name = "attack";
		_attack.transform.localPosition = new Vector3(1.74f, -2.6f, 0f);
		yield return new WaitForSeconds(t);
		_cover = UnityEngine.Object.Instantiate(_pref_cover);
		_cover.transform.parent = base.transform;
		_cover.transform.localScale = Vector3.one;
		_cover.name = "cover";
		_cover.transform.localPosition = Vector3.zero;
		yield return new WaitForSeconds(t);
		_defence = UnityEngine.Object.Instantiate(_pref_defence);
		_defence.transform.parent = base.transform;
		_defence.transform.localScale = Vector3.one;
		_defence.name = "defence";
		_defence.transform.localPosition = new Vector3(-1.78f, -2.6f, 0f);
		yield return new WaitForSeconds(t);
		_destroy = UnityEngine.Object.Instantiate(_pref_destroy);
		_destroy.transform.parent = base.transform;
		// This piece is larger than the others, at 1.3 in x and y. Update's path uses scale one
		// and a different position instead.
		_destroy.transform.localScale = new Vector3(1.3f, 1.3f, 1f);
		_destroy.name = "destroy";
		_destroy.transform.localPosition = new Vector3(2f, 3.97f, 0f);
		// Created hidden. It is the only piece in this coroutine left inactive, so other code must
		// enable it to show it.
		_destroy.SetActive(value: false);
		yield return new WaitForSeconds(t);
		_exp = UnityEngine.Object.Instantiate(_pref_exp);
		_exp.transform.parent = base.transform;
		_exp.transform.localScale = Vector3.one;
		_exp.name = "exp";
		_exp.transform.localPosition = new Vector3(-1.61f, 2.57f, 0f);
		yield return new WaitForSeconds(t);
		_f = UnityEngine.Object.Instantiate(_pref_f);
		_f.transform.parent = base.transform;
		_f.transform.localScale = Vector3.one;
		_f.name = "F";
		_f.transform.localPosition = new Vector3(-2.07f, 3.3f, 0f);
		yield return new WaitForSeconds(t);
		_failed = UnityEngine.Object.Instantiate(_pref_failed);
		_failed.transform.parent = base.transform;
		_failed.transform.localScale = Vector3.one;
		_failed.name = "Failed";
		_failed.transform.localPosition = new Vector3(0.04f, 0.43f, 0f);
		yield return new WaitForSeconds(t);
		_feeding = UnityEngine.Object.Instantiate(_pref_feeding);
		_feeding.transform.parent = base.transform;
		_feeding.transform.localScale = Vector3.one;
		_feeding.name = "Feeding";
		_feeding.transform.localPosition = new Vector3(0f, 0f, 0f);
		yield return new WaitForSeconds(t);
		_m = UnityEngine.Object.Instantiate(_pref_m);
		_m.transform.parent = base.transform;
		_m.transform.localScale = Vector3.one;
		_m.name = "M";
		_m.transform.localPosition = new Vector3(-2.07f, 3.3f, 0f);
		yield return new WaitForSeconds(t);
		_name = UnityEngine.Object.Instantiate(_pref_name);
		_name.transform.parent = base.transform;
		_name.transform.localScale = Vector3.one;
		_name.name = "name";
		_name.transform.localPosition = new Vector3(2.26f, 3.18f, 0f);
		yield return new WaitForSeconds(t);
		_power = UnityEngine.Object.Instantiate(_pref_power);
		_power.transform.parent = base.transform;
		_power.transform.localScale = Vector3.one;
		_power.name = "power";
		_power.transform.localPosition = new Vector3(0f, -2.27f, 0f);
		yield return new WaitForSeconds(t);
		_shadow = UnityEngine.Object.Instantiate(_pref_shadow);
		_shadow.transform.parent = base.transform;
		_shadow.transform.localScale = Vector3.one;
		_shadow.name = "shadow";
		_shadow.transform.localPosition = new Vector3(0f, 0f, 0f);
		yield return new WaitForSeconds(t);
		_successed = UnityEngine.Object.Instantiate(_pref_successed);
		_successed.transform.parent = base.transform;
		_successed.transform.localScale = Vector3.one;
		_successed.name = "Successed";
		_successed.transform.localPosition = new Vector3(0.04f, 0.43f, 0f);
		// Checks for null first, because the event field can be left unassigned.
		if (_loaded != null)
		{
			_loaded.Invoke();
		}
	}

	private void OnEnable()
	{
	}

	/// <summary>
	/// Each call starts another run of __load. An earlier run is not stopped here; only OnDisable
	/// stops runs.
	/// </summary>
	public void Load()
	{
		StartCoroutine(__load());
	}

	/// <summary>
	/// Undoes a load, whether it finished or not.
	/// </summary>
	private void OnDisable()
	{
		// Stops the load first, so a paused coroutine cannot add pieces after they have been
		// destroyed below.
		StopAllCoroutines();
		UnityEngine.Object.DestroyObject(_attack);
		UnityEngine.Object.DestroyObject(_cover);
		UnityEngine.Object.DestroyObject(_defence);
		UnityEngine.Object.DestroyObject(_destroy);
		UnityEngine.Object.DestroyObject(_exp);
		UnityEngine.Object.DestroyObject(_f);
		UnityEngine.Object.DestroyObject(_failed);
		UnityEngine.Object.DestroyObject(_feeding);
		UnityEngine.Object.DestroyObject(_m);
		UnityEngine.Object.DestroyObject(_name);
		UnityEngine.Object.DestroyObject(_power);
		UnityEngine.Object.DestroyObject(_shadow);
		UnityEngine.Object.DestroyObject(_successed);
		// Clears the references so IsLoaded is false right away. Unity destroys the objects
		// themselves at the end of the frame.
		_animal = null;
		_attack = null;
		_background = null;
		_cover = null;
		_defence = null;
		_destroy = null;
		_exp = null;
		_f = null;
		_failed = null;
		_feeding = null;
		_m = null;
		_name = null;
		_power = null;
		_shadow = null;
		_successed = null;
		// Stops the per-frame path if it was partway through.
		_state = State.idle;
	}

	private void Start()
	{
	}

	/// <summary>
	/// Runs one step of the per-frame path each frame. Each case creates its piece and moves _state
	/// to the next step, so a run from attack to successed spans thirteen frames and then returns
	/// to idle.
	/// </summary>
	private void Update()
	{
		switch (_state)
		{
		// The resting state. Nothing is created.
		case State.idle:
			break;
		case State.attack:
			_attack = UnityEngine.Object.Instantiate(_pref_attack);
			_attack.transform.parent = base.transform;
			_attack.transform.localScale = Vector3.one;
			_attack.name = "attack";
			_attack.transform.localPosition = new Vector3(1.74f, -2.6f, 0f);
			// Each case sets the next state itself, so skipping one assignment would leave the
			// switch repeating the same piece every frame.
			_state = State.cover;
			break;
		case State.cover:
			_cover = UnityEngine.Object.Instantiate(_pref_cover);
			_cover.transform.parent = base.transform;
			_cover.transform.localScale = Vector3.one;
			_cover.name = "cover";
			_cover.transform.localPosition = Vector3.zero;
			_state = State.defence;
			break;
		case State.defence:
			_defence = UnityEngine.Object.Instantiate(_pref_defence);
			_defence.transform.parent = base.transform;
			_defence.transform.localScale = Vector3.one;
			_defence.name = "defence";
			_defence.transform.localPosition = new Vector3(-1.78f, -2.6f, 0f);
			_state = State.destroy;
			break;
		// Unlike the coroutine, this path keeps the piece visible, at scale one and at a different
		// position.
		case State.destroy:
			_destroy = UnityEngine.Object.Instantiate(_pref_destroy);
			_destroy.transform.parent = base.transform;
			_destroy.transform.localScale = Vector3.one;
			_destroy.name = "destroy";
			_destroy.transform.localPosition = new Vector3(1.99f, 2.62f, 0f);
			_state = State.exp;
			break;
		case State.exp:
			_exp = UnityEngine.Object.Instantiate(_pref_exp);
			_exp.transform.parent = base.transform;
			_exp.transform.localScale = Vector3.one;
			_exp.name = "exp";
			_exp.transform.localPosition = new Vector3(-1.61f, 2.57f, 0f);
			_state = State.f;
			break;
		case State.f:
			_f = UnityEngine.Object.Instantiate(_pref_f);
			_f.transform.parent = base.transform;
			_f.transform.localScale = Vector3.one;
			_f.name = "F";
			_f.transform.localPosition = new Vector3(-2.07f, 3.3f, 0f);
			_state = State.failed;
			break;
		case State.failed:
			_failed = UnityEngine.Object.Instantiate(_pref_failed);
			_failed.transform.parent = base.transform;
			_failed.transform.localScale = Vector3.one;
			_failed.name = "Failed";
			_failed.transform.localPosition = new Vector3(0.04f, 0.43f, 0f);
			_state = State.feeding;
			break;
		case State.feeding:
			_feeding = UnityEngine.Object.Instantiate(_pref_feeding);
			_feeding.transform.parent = base.transform;
			_feeding.transform.localScale = Vector3.one;
			_feeding.name = "Feeding";
			_feeding.transform.localPosition = new Vector3(0f, 0f, 0f);
			_state = State.m;
			break;
		case State.m:
			_m = UnityEngine.Object.Instantiate(_pref_m);
			_m.transform.parent = base.transform;
			_m.transform.localScale = Vector3.one;
			_m.name = "M";
			_m.transform.localPosition = new Vector3(-2.07f, 3.3f, 0f);
			_state = State.name;
			break;
		case State.name:
			_name = UnityEngine.Object.Instantiate(_pref_name);
			_name.transform.parent = base.transform;
			_name.transform.localScale = Vector3.one;
			_name.name = "name";
			_name.transform.localPosition = new Vector3(2.26f, 3.18f, 0f);
			_state = State.power;
			break;
		case State.power:
			_power = UnityEngine.Object.Instantiate(_pref_power);
			_power.transform.parent = base.transform;
			_power.transform.localScale = Vector3.one;
			_power.name = "power";
			_power.transform.localPosition = new Vector3(0f, -2.27f, 0f);
			_state = State.shadow;
			break;
		case State.shadow:
			_shadow = UnityEngine.Object.Instantiate(_pref_shadow);
			_shadow.transform.parent = base.transform;
			_shadow.transform.localScale = Vector3.one;
			_shadow.name = "shadow";
			_shadow.transform.localPosition = new Vector3(0f, 0f, 0f);
			_state = State.successed;
			break;
		case State.successed:
			_successed = UnityEngine.Object.Instantiate(_pref_successed);
			_successed.transform.parent = base.transform;
			_successed.transform.localScale = Vector3.one;
			_successed.name = "Successed";
			_successed.transform.localPosition = new Vector3(0.04f, 0.43f, 0f);
			// Back to idle, so the last piece is created only once. This path does not raise
			// _loaded.
			_state = State.idle;
			break;
		}
	}
}
