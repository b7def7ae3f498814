/*
 * Moves only the local X coordinate through a list of timed segments and keeps Y and Z as they
 * are. _update waits out each node's delay, lerps X from start to end over _timeTo, and advances
 * once the counter passes it. When the last node completes it invokes _onFinished, then runs the
 * optional destroys and sets _done. With a non-empty list, Start, OnEnable and Play each stop
 * running coroutines and restart from node zero. OnDisable rewinds and stops.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections;
using System.Collections.Generic;

public class Util_iTweenMoveX : MonoBehaviour {

	[System.Serializable]
	public struct Node
	{
		public float _start;
		public float _end;
		public float _timeTo;
		public float _delay;
	}

	public bool IsDone
	{
		get { return _done; }
	}
	
	public List<Node> _nodes = new List<Node>();
	private List<Node> _nodesCloned = new List<Node>();
	public UnityEvent _onFinished;
	public bool _autodestroy;
	public bool _removeScriptWhenFinished = false;
	
	void Start()
	{
		_counter = 0.0f;
		if(_nodes.Count > 0)
		{
			_currentNodeIndex = 0;
			_currentNode = _nodes[_currentNodeIndex];
			StopAllCoroutines();
			StartCoroutine(_update());
		}
		
		_done = false;
	}

	void Awake()
	{
		_nodesCloned = new List<Node>(_nodes);
	}

	/// <summary>
	/// Unity calls this before Start on first activation, so Start restarts the same run; on a
	/// later re-enable, this call alone restarts it from the first node.
	/// </summary>
	void OnEnable()
	{
		if(_nodes != null && _nodes.Count > 0)
		{
			_currentNodeIndex = 0;
			_currentNode = _nodes[_currentNodeIndex];
			StopAllCoroutines();
			StartCoroutine(_update());
		}
		_counter = 0.0f;
		_done = false;
	}

	/// <summary>
	/// Rewinds to the first node and stops the coroutine, so re-enabling begins the sequence again.
	/// </summary>
	void OnDisable()
	{
		if(_nodes != null && _nodes.Count > 0)
		{
			_currentNodeIndex = 0;
			_currentNode = _nodes[_currentNodeIndex];
			StopAllCoroutines();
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
			p.x = _currentNode._start;
			gameObject.transform.localPosition = p;

			StopAllCoroutines();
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
				_counter += Time.deltaTime;
				// With _start 0, _end 10, _timeTo 1 and 0.25 s steps, X goes 2.5, 5, 7.5 and 10.
				// The fifth step sees 1.25 > 1 and writes 10 again with t forced to 1.
				float t = _counter / _currentNode._timeTo;

				float ts = _currentNode._timeTo;
				float s = _currentNode._start;
				float e = _currentNode._end;

				if(_counter > ts)
				{
					_counter = 0.0f;
					_currentNodeIndex++;
					t = 1.0f;

					if(_currentNodeIndex < _nodes.Count)
					{
						_currentNode = _nodes[_currentNodeIndex];
					}
					else
					{
						// Fires inside the last segment's final step, before that step's position
						// is written and one frame before _done becomes true.
						if(_onFinished != null)
						{
							_onFinished.Invoke();
						}
					}
				}

				Vector3 p = gameObject.transform.localPosition;
				p.x = Mathf.Lerp(s, e, t);

				gameObject.transform.localPosition = p;

				yield return new WaitForEndOfFrame();
			}
		}
		
		if(_autodestroy)
		{
			Destroy(gameObject);
		}
		
		if(_removeScriptWhenFinished == true)
		{
			Destroy(this);
		}
		
		// Destroy is deferred to the end of the frame, so this line still runs after the destroy
		// calls above.
		_done = true;
	}
	
	private bool _done;
	
	void Update()
	{
	}
	
	private int _currentNodeIndex;
	private Node _currentNode;
	private float _counter;
}
