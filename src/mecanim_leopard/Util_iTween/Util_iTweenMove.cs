/*
 * Moves this object's local position through a list of segments, one step per frame. Each Node
 * gives a start point, an end point, a duration and a delay. _update counts the delay down, lerps
 * between the two points by elapsed time over the duration, and moves to the next node once the
 * counter passes it. Start runs the inspector list. Play and PlayAsync copy a given list, snap to
 * its first start point and restart the coroutine, and PlayAsync can be yielded on until IsDone.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Util_iTweenMove : MonoBehaviour {

	[System.Serializable]
	public struct Node
	{
		public Vector3 _start;
		public Vector3 _end;
		public float _timeTo;
		public float _delay;
	}

	public bool IsDone
	{
		get { return _done; }
	}

	public List<Node> _nodes;
	public bool _autodestroy;
	public bool _removeScriptWhenFinished = false;

	void Start()
	{
		_counter = 0.0f;
		if(_nodes.Count > 0)
		{
			_currentNodeIndex = 0;
			// _currentNode is a struct copy, so the delay counted down in _update never changes
			// the entries stored in _nodes.
			_currentNode = _nodes[_currentNodeIndex];
			if(_routine != null)
			{
				StopCoroutine(_routine);
			}
			_routine = StartCoroutine(_update());
		}
	}

	public void Play(List<Node> list)
	{
		_nodes = new List<Node>(list);

		if(_nodes.Count > 0)
		{
			_currentNodeIndex = 0;
			_currentNode = _nodes[_currentNodeIndex];
			Vector3 p = gameObject.transform.localPosition;

			p = _currentNode._start;
			gameObject.transform.localPosition = p;

			if(_routine != null)
			{
				StopCoroutine(_routine);
			}
			_routine = StartCoroutine(_update());
		}

		// With an empty list no coroutine starts, yet _done is still cleared.
		_done = false;
		_counter = 0.0f;
	}

	public IEnumerator PlayAsync(List<Node> list)
	{
		_nodes = new List<Node>(list);

		if(_nodes.Count > 0)
		{
			_currentNodeIndex = 0;
			_currentNode = _nodes[_currentNodeIndex];
			Vector3 p = gameObject.transform.localPosition;

			p = _currentNode._start;
			gameObject.transform.localPosition = p;

			StartCoroutine(_update());
		}

		_done = false;
		_counter = 0.0f;

		// Polls every frame until _update sets _done, so a caller can yield on this method to wait
		// for the whole sequence.
		while(_done == false)
		{
			yield return new WaitForEndOfFrame();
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
				// A zero _timeTo ends a segment in one step, because any positive counter exceeds
				// it and t is then forced to 1.
				float t = _counter / _currentNode._timeTo;

				float ts = _currentNode._timeTo;
				Vector3 s = _currentNode._start;
				Vector3 e = _currentNode._end;

				// With _timeTo 2 and 0.5 s steps, t runs 0.25, 0.5, 0.75 and 1. On the fifth step
				// the counter is 2.5, which is over 2, so t is set to 1, the point is placed on
				// _end again and the next node loads. Any time beyond the duration is dropped.
				if(_counter > ts)
				{
					_counter = 0.0f;
					_currentNodeIndex++;
					t = 1.0f;
					if(_currentNodeIndex < _nodes.Count)
					{
						_currentNode = _nodes[_currentNodeIndex];
					}
				}

				gameObject.transform.localPosition = Vector3.Lerp(s, e, t);

				yield return new WaitForEndOfFrame();
			}
		}

		_done = true;

		if(_autodestroy)
		{
			Destroy(gameObject);
		}

		if(_removeScriptWhenFinished == true)
		{
			Destroy(this);
		}
	}

	private bool _done;
	private Coroutine _routine;

	void Update()
	{
	}

	private int _currentNodeIndex;
	private Node _currentNode;
	private float _counter;
}
