/*
 * Opens the doors: Enable activates the object and starts a coroutine that slides the doors apart
 * from where they stand. Once _timeToOpen has passed it invokes _finishedEvent and deactivates
 * itself.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Porte chiuse all'ingresso della scena: Enable() le apre (scorrono ai lati), poi lancia _finishedEvent.
/// </summary>
public class ANIMAL_LoadingClosing : MonoBehaviour {

	public GameObject _doorLeft;
	public GameObject _doorRight;

	[Header ("Apertura")]
	public float _distance = 10.0f;
	public float _timeToOpen = 1.0f;

	public UnityEvent _finishedEvent;

	/// <summary>
	/// The object must be active before StartCoroutine, because Unity cannot start a coroutine on
	/// an inactive object.
	/// </summary>
	public void Enable() {
		gameObject.SetActive (true);
		StartCoroutine (__open());
	}

	private IEnumerator __open() {
		Vector3 left = _doorLeft.transform.localPosition;
		Vector3 right = _doorRight.transform.localPosition;
		float counter = 0.0f;

		while (counter < _timeToOpen) {
			counter += Time.deltaTime;
			// With _distance 10 and _timeToOpen 1, after 0.5 s d is 5, so the left door sits 5
			// units left of where it started. Clamp01 keeps the last frame from overshooting.
			float d = _distance * Mathf.Clamp01 (counter / _timeToOpen);
			_doorLeft.transform.localPosition = new Vector3 (left.x - d, left.y, left.z);
			_doorRight.transform.localPosition = new Vector3 (right.x + d, right.y, right.z);
			yield return null;
		}

		if (_finishedEvent != null)
			_finishedEvent.Invoke ();
		gameObject.SetActive (false);
	}
}
