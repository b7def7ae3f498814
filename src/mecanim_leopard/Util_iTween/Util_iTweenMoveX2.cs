/*
 * Moves only the local X coordinate through a list of segments, each with a start, an end, a
 * duration and a delay. _update counts down a node's delay, lerps X over _timeTo and steps on when
 * the counter passes it. After the last node it invokes _onFinished, applies the optional destroys
 * and sets _done. Start and Play stop all coroutines before restarting from node zero. OnEnable
 * starts a run without stopping, and Unity calls it before Start, so Start's stop and restart
 * leaves one coroutine on first activation.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections;
using System.Collections.Generic;

public class Util_iTweenMoveX2 : MonoBehaviour {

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
	
	public List<Node> _nodes;
	private List<Node> _nodesCloned;
	public bool _autodestroy;
	public bool _removeScriptWhenFinished = false;
	public UnityEvent _onFinished;

	void Start()
	{
		StopAllCoroutines();
		_counter = 0.0f;
		if(_nodes.Count > 0)
		{
			_currentNodeIndex = 0;
			_currentNode = _nodes[_currentNodeIndex];
			StartCoroutine(_update());
		}
		
		_done = false;
	}

	void Awake()
	{
		_nodesCloned = new List<Node>(_nodes);
	}
	
	void OnEnable()
	{
		// _nodes must be set here; OnEnable runs before Start, on the inspector-serialized list.
		if(_nodes.Count > 0)
		{
			_currentNodeIndex = 0;
			_currentNode = _nodes[_currentNodeIndex];
			StartCoroutine(_update());
		}
		
		_counter = 0.0f;
		
		_done = false;
	}
	
	void OnDisable()
	{
		_currentNodeIndex = 0;
		// Indexes the first node without a check, so _nodes must hold at least one entry whenever
		// the component is disabled.
		_currentNode = _nodes[_currentNodeIndex];
		StopAllCoroutines();
	}

	public void Play(List<Node> list)
	{
		_nodes = new List<Node>(list);
		// The stop comes before the empty check, so an empty list also halts a running tween.
		StopAllCoroutines();
		
		if(_nodes.Count > 0)
		{
			_currentNodeIndex = 0;
			_currentNode = _nodes[_currentNodeIndex];
			Vector3 p = gameObject.transform.localPosition;
			p.x = _currentNode._start;
			gameObject.transform.localPosition = p;
			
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
				// With _delay 0.5 and 0.25 s steps, the first step only counts the delay down to
				// 0.25. The second reaches 0 and already adds 0.25 to the counter, so the lerp
				// starts in that same step.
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
						// Invoked in the final step, one frame before the loop exits and _done is
						// set.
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
