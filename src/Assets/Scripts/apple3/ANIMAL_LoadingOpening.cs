using System.Collections;
using UnityEngine;

/// <summary>
/// Porte che si chiudono quando si lascia la scena: attivato, chiude le porte e alla fine
/// chiama per nome _function su _target (es. ANIMAL_DungeonMain.OnOpenCloseToNextRoom, OnLoadMenuDungeon, OnLoadGame).
/// </summary>
public class ANIMAL_LoadingOpening : MonoBehaviour {

	public GameObject _doorLeft;
	public GameObject _doorRight;

	[Header ("Chiusura")]
	public float _distance = 10.0f;
	public float _timeToClose = 1.0f;

	[Header ("Chiamato alla fine")]
	public GameObject _target;
	public string _function;

	void OnEnable() {
		StartCoroutine (__close());
	}

	private IEnumerator __close() {
		Vector3 left = _doorLeft.transform.localPosition;
		Vector3 right = _doorRight.transform.localPosition;
		float counter = 0.0f;

		while (counter < _timeToClose) {
			counter += Time.deltaTime;
			float d = _distance * Mathf.Clamp01 (counter / _timeToClose);
			_doorLeft.transform.localPosition = new Vector3 (left.x + d, left.y, left.z);
			_doorRight.transform.localPosition = new Vector3 (right.x - d, right.y, right.z);
			yield return null;
		}

		if (_target != null)
			_target.SendMessage (_function, SendMessageOptions.DontRequireReceiver);
	}
}
