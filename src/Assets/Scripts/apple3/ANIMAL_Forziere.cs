/*
 * Drives a chest through three states: closed, opened and used. Each state shows exactly one of
 * the _closed, _opened and _used children. OpenWithAnimation shows the chest closed, waits
 * _timeToOpen seconds, spawns the open effect, switches to opened and raises the per-instance
 * OnAnimationFinished. A click does nothing on a used chest; otherwise it raises the static
 * OnEventPressed or OnEventClosedPressed with the chest's map node. Because those events are
 * static, every listener hears every chest and can tell them apart only by the node.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// Scrigno (forziere) di una stanza del dungeon o dell'arena: chiuso, aperto o gia' svuotato.
/// Premuto aperto lancia OnEventPressed, premuto chiuso OnEventClosedPressed (il nodo e' null nell'arena).
/// </summary>
[RequireComponent (typeof(BoxCollider))]
public class ANIMAL_Forziere : MonoBehaviour {

	public delegate void DelegateEventPressed(ANIMAL_DungeonMapNode mapNode);
	public static event DelegateEventPressed OnEventPressed;
	public static event DelegateEventPressed OnEventClosedPressed;

	public delegate void DelegateAnimationFinished();
	public event DelegateAnimationFinished OnAnimationFinished;

	[Header ("Scrigno chiuso")]
	public GameObject _closed;

	[Header ("Scrigno aperto")]
	public GameObject _opened;

	[Header ("Scrigno svuotato")]
	public GameObject _used;

	[Header ("Open FX")]
	public GameObject _openFX;

	[Header ("Durata apertura")]
	public float _timeToOpen = 1.0f;

	/// <summary>
	/// Stays null until SetMapNode is called, and clicks pass that null on to listeners.
	/// </summary>
	private ANIMAL_DungeonMapNode _mapNode;
	private bool _isOpened = false;
	private bool _isUsed = false;

	public void SetMapNode(ANIMAL_DungeonMapNode node) {
		_mapNode = node;
	}

	public void OpenNow() {
		_isOpened = true;
		_isUsed = false;
		_closed.SetActive (false);
		_opened.SetActive (true);
		_used.SetActive (false);
	}

	public void CloseNow() {
		_isOpened = false;
		_isUsed = false;
		_closed.SetActive (true);
		_opened.SetActive (false);
		_used.SetActive (false);
	}

	public void Used() {
		_isOpened = true;
		_isUsed = true;
		_closed.SetActive (false);
		_opened.SetActive (false);
		_used.SetActive (true);
	}

	private IEnumerator __openWithAnimation() {
		yield return new WaitForSeconds (_timeToOpen);

		// The effect is parented to the chest and zeroed locally, so it appears at the chest's
		// centre. It is spawned before the opened state is shown.
		GameObject o = (GameObject) Instantiate (_openFX);
		o.SetActive (true);
		o.transform.parent = transform;
		o.transform.localPosition = Vector3.zero;

		OpenNow ();

		if (OnAnimationFinished != null) OnAnimationFinished ();
	}

	/// <summary>
	/// Forces the closed look first, so the chest shows closed during the wait whatever state it
	/// was in.
	/// </summary>
	public void OpenWithAnimation() {
		CloseNow ();
		StartCoroutine (__openWithAnimation ());
	}

	/// <summary>
	/// Unity calls this only when the press and the release both hit this object's collider, which
	/// is why a BoxCollider is required.
	/// </summary>
	void OnMouseUpAsButton() {
		if (_isUsed) {
			return;
		}

		if (_isOpened) {
			if (OnEventPressed != null) OnEventPressed (_mapNode);
		} else {
			if (OnEventClosedPressed != null) OnEventClosedPressed (_mapNode);
		}
	}
}
