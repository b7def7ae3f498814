/*
 * Gives this object a fresh child instance of the skin prefab, named "skin", each time it is
 * enabled, and destroys that instance when disabled.
 */
using UnityEngine;

public class ANIMAL_CardCreateSkin : MonoBehaviour {
	public GameObject		_prefabsSkin;

	private GameObject		_skin;
	private Transform		_prevParent;

	void		OnEnable () {
		_skin = Instantiate(_prefabsSkin);
		// Unity's implicit bool conversion: true when the instantiated object exists.
		if(_skin == true) {
			_prevParent = _skin.transform.parent;
			_skin.transform.parent = transform;
			_skin.transform.localPosition = Vector3.zero;
			_skin.transform.position = transform.position;
			_skin.transform.localScale = Vector3.one;
			_skin.name = "skin";
			_skin.SetActive(true);
		}
	}
	
	void		OnDisable () {
		if(_skin != null) {
			DestroyObject(_skin);
			_skin = null;
		}
	}

	// Use this for initialization
	void		Start () {
	
	}
	
	// Update is called once per frame
	void		Update () {
	
	}
}
