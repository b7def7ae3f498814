/*
 * While active, spawns a copy of the star particle prefab roughly every 0.1 s as a child at this
 * object's origin, drawn one sorting order below this sprite. Hide adds an alpha tween with one
 * node from 1 to 0 over a _timeTo of 0.5.
 */
using UnityEngine;
using System.Collections.Generic;

public class ANIMAL_StarChangeAnimal : MonoBehaviour {

	public GameObject 				_particleStar;
	private float			_timer;
	private int		_priority = 1;
	
	public void SetPriority(int priority) {
		GetComponent<SpriteRenderer>().sortingOrder = priority;
		_priority = priority;
	}
	
	// Use this for initialization
	void Start () {
	}

	public void Hide () {
		Util_iTweenAlpha tw =gameObject.AddComponent<Util_iTweenAlpha>();
		Util_iTweenAlpha.Node n;
		n = new Util_iTweenAlpha.Node();
		n._start = 1;
		n._end = 0;
		n._timeTo = 0.5f;
		tw._autoDestroy = true;
		List<Util_iTweenAlpha.Node> list = new List<Util_iTweenAlpha.Node>();
		list.Add(n);
		tw.Play(list);
	}

	// Update is called once per frame
	void Update () {

		_timer += Time.deltaTime;

		if(_timer > 1.0f/10.0f) {
		
			GameObject obj = Instantiate (_particleStar) as GameObject;
			obj.SetActive (true);
			obj.transform.parent = transform;
			// The localPosition write that follows overrides this world position, leaving each
			// particle at the parent's origin.
			obj.transform.position = Vector3.zero; 
			obj.transform.localPosition = Vector3.zero;

			obj.GetComponent<SpriteRenderer>().sortingOrder = _priority-1;
			// Resetting the timer to zero discards any overshoot, so at most one particle spawns
			// per frame and the gap between spawns is never under 0.1 s.
			_timer = 0.0f;
		}

	}
}
