/*
 * Pops the object in once. The uniform scale grows from _scaleMin at _speed units per second to
 * 10% past _scaleMax, then shrinks back to _scaleMax, and the coroutine ends. _state starts at
 * kOut, its default zero value.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Util_iTweenScaleBounce : MonoBehaviour {

	private enum State
	{
		kOut = 0,
		kIn,
		kDone
	};

	public float _scaleMin = 0.0f;
	public float _scaleMax = 1.0f;
	public float _speed = 1.0f;

	private State _state;
	private float _scale;

	void Start()
	{
		_scale = _scaleMin;
		StartCoroutine(UpdateBounce());
	}

	IEnumerator UpdateBounce()
	{
		bool _loop = true;
		while(_loop)
		{
			float dt = Time.deltaTime;

			switch(_state)
			{
			case State.kOut:
				_scale += dt * _speed;
				// With _scaleMin 0, _scaleMax 1 and _speed 1, the scale overshoots to 1.1 after
				// about 1.1 s, then returns to 1 in roughly 0.1 s.
				if(_scale > _scaleMax * 1.1f)
				{
					_state = State.kIn;
					// The overshoot is clamped to exactly 1.1 times _scaleMax, so the shrink
					// always starts from the same peak whatever the frame time.
					_scale = _scaleMax*1.1f;
				}
			break;
			case State.kIn:
				_scale -= dt * _speed;
				if(_scale < _scaleMax)
				{
					_state = State.kDone;
					_scale = _scaleMax;
					_loop = false;
				}
			break;
			}
			
			gameObject.transform.localScale = new Vector3(_scale, _scale, _scale);

			yield return new WaitForEndOfFrame();
		}
	}

}
