/*
 * Shakes the camera sideways. Vibration builds pairs of random offsets, +f then -f. The coroutine
 * applies one offset per frame around the rest position saved in Awake, then puts the camera back.
 * A new shake stops the running one and restores the position before starting.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Vibrazione della camera quando il giocatore perde un round (sulla camera della battaglia).
/// </summary>
public class ANIMAL_VibrationCamera : MonoBehaviour
{
	private static ANIMAL_VibrationCamera _instance;

	private Vector3 _position;
	private List<float> _steps = new List<float>();

	IEnumerator __run()
	{
		while (_steps.Count > 0)
		{
			yield return new WaitForEndOfFrame();
			float rX = _steps[0];
			transform.localPosition = new Vector3(_position.x + rX, _position.y, _position.z);
			_steps.RemoveAt(0);
		}
		transform.localPosition = _position;
	}

	private void Run(int count)
	{
		StopAllCoroutines();
		transform.localPosition = _position;
		_steps.Clear();

		for (int i = 0; i < count; i++)
		{
			// Draws the offset from a normal distribution centred on 0. Adding its negation next
			// makes each pair swing to one side and then the other.
			float f = RandomFromDistribution.RandomRangeNormalDistribution(0.0f, 0.1f, RandomFromDistribution.ConfidenceLevel_e._60);
			_steps.Add(f);
			_steps.Add(-(f));
		}
		StartCoroutine(__run());
	}

	public static void Vibration()
	{
		if (_instance != null)
			_instance.Run(Random.Range(10, 20));
	}

	void Awake()
	{
		_instance = this;
		_position = transform.localPosition;
	}

	void OnDestroy()
	{
		if (_instance == this)
			_instance = null;
	}
}
