/*
 * Animates this object's local scale through a list of nodes, easing linearly from each node's
 * start to its end over its time after its delay. Start or Play copy the list, apply the first
 * node's start scale and restart the single coroutine, which shares the current node, index and
 * elapsed counter. At the list's end it either reloads the copy and repeats after a one-second
 * pause, or raises the finished event, optionally destroys the object or this component, and marks
 * IsDone.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections;
using System.Collections.Generic;

public class Util_iTweenScale : MonoBehaviour {

	[System.Serializable]
	public struct Node
	{
		public Vector3 _start;
		public Vector3 _end;
		public float _timeTo;
		public float _delay;
	}
		
	[Space(5)]
	[Header("Knot for alpha progress")]
	public List<Node> _nodes;
	public List<Node> _nodesCloned;

	[Space(5)]
	[Header("Auto destroy GameObject")]
	public bool _autoDestroy;

	[Header("Auto destroy Script (Util_iTweenScale)")]
	[Space(10)]
	public bool _autoDestroyScript;

	[Space(10)]
	[Header("Loop scaling")]
	public bool _loop;
	
	[Header("Apply o the children?")]
	[Tooltip("Applica l'alpha a tutti i figli dell'oggetto")]
	[Space(10)]
	public bool _children;

	[Header("Events when Util_iTweenScale starts")]
	[Space(5)]
	public UnityEvent _startEvent;

	[Header("Events when Util_iTweenScale has finished")]
	[Space(5)]
	public UnityEvent _finishedEvent;

	private bool _startEventDone;

	/// <summary>
	/// Only the given object gets the scale; with _children set, every descendant is recursively
	/// reset to a scale of one.
	/// </summary>
	void SetScale(GameObject o, Vector3 scale)
	{
		o.transform.localScale = scale;

		if(_children)
		{
			for(int i=0; i<o.transform.childCount; i++)
			{
				SetScale(o.transform.GetChild(i).gameObject, Vector3.one);
			}
		}
	}
	
	void Start()
	{
		_done = false;
		_counter = 0.0f;

		if(_nodes.Count > 0)
		{
			// The copy is what a loop reloads from.
			_nodesCloned = new List<Node>(_nodes);
			_currentNodeIndex = 0;
			_currentNode = _nodes[_currentNodeIndex];

			SetScale(gameObject, _currentNode._start);

			StopAllCoroutines();
			StartCoroutine(_update());
		}
	}
	
	
	public void Play(List<Node> list)
	{
		_nodes = new List<Node>(list);
		_nodesCloned = new List<Node>(list);

		if(_nodes.Count > 0)
		{
			_currentNodeIndex = 0;
			_currentNode = _nodes[_currentNodeIndex];

			SetScale(gameObject, _currentNode._start);

			StopAllCoroutines();
			StartCoroutine(_update());
		}

		_done = false;
		_counter = 0.0f;
	}

	public bool IsDone
	{
		get { return _done; }
	}
	
	IEnumerator _update()
	{
		while(true)
		{
			while(_currentNodeIndex < _nodes.Count)
			{			
				if(_currentNode._delay > 0.0f)
				{
					yield return new WaitForSeconds(_currentNode._delay);
					// This clears the delay on the struct copy held in _currentNode only, so later
					// frames of this node skip the wait while the list entry keeps its delay.
					_currentNode._delay = 0;
				}
				
				// The flag is never cleared, so the start event fires once per component, not on
				// loops or later Play calls.
				if(!_startEventDone)
				{
					_startEventDone = true;
					if(_startEvent != null)
					{
						_startEvent.Invoke();
					}
				}
				
				_counter += Time.deltaTime;
				
				float ts = _currentNode._timeTo;
				Vector3 s = _currentNode._start;
				Vector3 e = _currentNode._end;

				float t = _counter / ts;

				// The overshoot is dropped: with a time of 0.5 and the counter at 0.52, t becomes
				// 1 and the next node starts from zero.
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

				SetScale(gameObject, Vector3.Lerp(s, e, t));
				
				yield return new WaitForEndOfFrame();
			}

			if(_loop)
			{
				_nodes = new List<Node>(_nodesCloned);
				_currentNodeIndex = 0;
				_currentNode = _nodes[0];
				yield return new WaitForSeconds(1.0f);
				continue;
			}
		
			if(_finishedEvent != null)
			{
				_finishedEvent.Invoke();
			}

			if(_autoDestroy)
			{
				Destroy(gameObject);
			}

			if(_autoDestroyScript)
			{
				Destroy(this);
			}

			_done = true;
			break;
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
