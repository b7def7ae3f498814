/*
 * Turns the object about its local Y axis through a list of segments, each lerping an angle in
 * degrees from start to end over _timeTo after a delay. _update advances when the counter passes
 * the duration and wraps to the first node when _loop is set. Without _loop, the coroutine stops
 * after the last node, and the component destroys itself in that final step if
 * _removeScriptWhenFinished is set. Each step replaces the whole local rotation, so rotation about
 * X or Z is not kept.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Util_iTweenRotationY : MonoBehaviour {

	[System.Serializable]
	public struct Node
	{
		public float _start;
		public float _end;
		public float _timeTo;
		public float _delay;
	}
	
	public List<Node> _nodes;
	public bool _loop;
	public bool _removeScriptWhenFinished = false;

	void Start()
	{
		_counter = 0.0f;
		if(_nodes.Count > 0)
		{
			_currentNodeIndex = 0;
			_currentNode = _nodes[_currentNodeIndex];
			StartCoroutine(_update());
		}
	}
	
	IEnumerator _update()
	{
		while(_currentNodeIndex < _nodes.Count)
		{
			_currentNode._delay -= Time.deltaTime;
			
			if(_currentNode._delay > 0.0f)
			{
				yield return new WaitForEndOfFrame();
			}
			else
			{
				_counter += Time.deltaTime;
				float t = _counter / _currentNode._timeTo;
				
				float ts = _currentNode._timeTo;
				float s = _currentNode._start;
				float e = _currentNode._end;

				if(_counter > ts)
				{
					_currentNodeIndex++;
					
					if(_currentNodeIndex >= _nodes.Count && _loop)
					{
						_currentNodeIndex = 0;
					}
					
					t = 1.0f;
					if(_currentNodeIndex < _nodes.Count)
					{
						_currentNode = _nodes[_currentNodeIndex];
						_counter = 0.0f;
					}
					else if(_removeScriptWhenFinished)
					{
						// Destroy is deferred to the end of the frame, so the final angle below is
						// still written in this step.
						Destroy(this);
					}
				}
				
				float r = Mathf.Lerp(s, e, t);

				// With _start 0, _end 180 and _timeTo 2, one second in gives t 0.5 and a 90 degree
				// turn about Y.
				gameObject.transform.localRotation = Quaternion.AngleAxis(r, new Vector3(0.0f, 1.0f, 0.0f));
				
				yield return new WaitForEndOfFrame();
			}
		}
	}
	
	void Update()
	{
	}
	
	private int _currentNodeIndex;
	private Node _currentNode;
	private float _counter;
}
