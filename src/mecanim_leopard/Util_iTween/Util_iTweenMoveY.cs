/*
 * Tweens the Y coordinate through a list of segments, in local space when _relativePosition is set
 * and in world space otherwise. X and Z are kept from the current position. A node marked
 * _randomDelay gets a new delay from 0.1 to 1 second each time it becomes current. _update waits
 * that delay, lerps Y over _timeTo and advances; with _loop it wraps to the first node and never
 * ends. _startEvent fires on the first step past a delay, and _finishedEvent fires after the last
 * node, before the optional self-removal.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Events;

public class Util_iTweenMoveY : MonoBehaviour {

	[System.Serializable]
	public struct Node
	{
		public float _start;
		public float _end;
		public float _timeTo;
		public float _delay;
		public bool _randomDelay;
	}

	public bool IsDone
	{
		get { return _done; }
	}
	
	public bool _relativePosition = true;
	public List<Node> _nodes;
	public bool _loop;
	public bool _removeWhenFinished;
	public UnityEvent _startEvent;
	public UnityEvent _finishedEvent;

	void Start()
	{
		_counter = 0.0f;
		if(_nodes.Count > 0)
		{
			_currentNodeIndex = 0;
			_currentNode = _nodes[_currentNodeIndex];

			if(_currentNode._randomDelay)
			{
				// The random value goes only into the copy in _currentNode, so the stored node
				// keeps its original delay.
				_currentNode._delay = Random.Range(0.1f, 1.0f);
			}

			_done = false;
			StartCoroutine(_update());
		}
	}

	public void Play(List<Node> list)
	{
		_nodes = new List<Node>(list);
		
		if(_nodes.Count > 0)
		{
			_currentNodeIndex = 0;
			_currentNode = _nodes[_currentNodeIndex];

			if(_currentNode._randomDelay)
			{
				_currentNode._delay = Random.Range(0.1f, 1.0f);
			}

			StartCoroutine(_update());
		}
		
		_done = false;
		_counter = 0.0f;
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
				if(_startEvent != null)
				{
					_startEvent.Invoke();
					// Nulling the field makes the start event fire once per component lifetime;
					// later Play calls and loop passes find it null.
					_startEvent = null;
				}
			
				_counter += Time.deltaTime;
				float t = _counter / _currentNode._timeTo;

				float ts = _currentNode._timeTo;
				float s = _currentNode._start;
				float e = _currentNode._end;

				if(_counter > ts)
				{
					_counter = 0.0f;
					_currentNodeIndex++;
					
					// Wrapping keeps the while condition true, so with _loop set, _finishedEvent
					// and removal are never reached.
					if(_currentNodeIndex >= _nodes.Count && _loop)
					{
						_currentNodeIndex = 0;
					}
					
					// s and e were read before the node was replaced, so forcing t to 1 lands this
					// step exactly on the finished segment's end.
					t = 1.0f;
					if(_currentNodeIndex < _nodes.Count)
					{
						_currentNode = _nodes[_currentNodeIndex];

						if(_currentNode._randomDelay)
						{
							_currentNode._delay = Random.Range(0.1f, 1.0f);
						}

						_counter = 0.0f;
					}
				}

				// The whole position is read and written back in the same space, so only Y
				// changes.
				Vector3 p = Vector3.zero;

				if(_relativePosition)
				{
					p = gameObject.transform.localPosition;
				}
				else
				{
					p = gameObject.transform.position;
				}

				p.y = Mathf.Lerp(s, e, t);

				if(_relativePosition)
				{
					gameObject.transform.localPosition = p;
				}
				else
				{
					gameObject.transform.position = p;
				}

				yield return new WaitForEndOfFrame();
			}
		}

		_done = true;

		if(_finishedEvent != null)
		{
			_finishedEvent.Invoke();
		}

		if(_removeWhenFinished)
		{
			Destroy(this);
		}
	}

	private bool _done;
	
	void Update()
	{
	}
	
	private int _currentNodeIndex;
	private Node _currentNode;
	private float _counter;
}
