/*
 * Shakes the object sideways when enabled. Random x offsets are queued in +f/-f pairs and applied
 * one per frame around the saved rest position, then the object snaps back and disables itself.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ANIMAL_CardVibration : MonoBehaviour {

	private Vector3 _position;
	private List<float> _steps = new List<float>();

	IEnumerator __run() {

		while(_steps.Count>0) {
			yield return new WaitForEndOfFrame();
			float rX = _steps[0];
			transform.localPosition = new Vector3(_position.x + rX, _position.y, _position.z);
			_steps.RemoveAt(0);
		}
		transform.localPosition = _position;
		enabled = false;
	}

	public void Run(int count) {
		for(int i=0; i<count; i++) {
			float f = RandomFromDistribution.RandomRangeNormalDistribution(0.0f, 0.1f, RandomFromDistribution.ConfidenceLevel_e._60);
			_steps.Add (f);
			_steps.Add(-(f));
		}
		StartCoroutine (__run());
	}

	void OnEnable () {
		_position = transform.localPosition;
		// The integer Random.Range excludes its maximum, so this queues 10 to 19 pairs, which take
		// 20 to 38 frames.
		Run (Random.Range (10, 20));
	}

}
