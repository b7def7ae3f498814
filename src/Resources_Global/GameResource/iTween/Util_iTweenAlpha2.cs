/*
 * Fades the alpha of the SpriteRenderer, tk2dSprite or tk2dTextMesh on this GameObject through a
 * list of start-to-end segments, without child handling or looping. Start caches the components,
 * applies the first start alpha and launches _update; Play only replaces the list and restarts the
 * coroutine, so it relies on the components Start cached. At the end _finishedEvent fires, the
 * GameObject may be destroyed and IsDone turns true.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Events;

public class Util_iTweenAlpha2 : MonoBehaviour
{
	[Serializable]
	public struct Node
	{
		public float _start;
		public float _end;
		public float _timeTo;
		public float _delay;
	}

	public List<Node> _nodes;

	public bool _autoDestroy;

	public UnityEvent _startEvent;
	public UnityEvent _finishedEvent;

	int _currentNodeIndex;
	Node _currentNode;
	float _counter;

	bool _done;
	SpriteRenderer _uSprite;
	tk2dSprite _tk2dSprite;
	tk2dTextMesh _tk2dTextMesh;

	// Use this for initialization
	void Start () 
	{
		_counter = 0;
		// _nodes must be non-null here; an empty list starts nothing and skips both the start
		// alpha and the start event.
		if( _nodes.Count > 0 )
		{
			_currentNodeIndex = 0;
			_currentNode = _nodes[_currentNodeIndex];
			StopAllCoroutines();
			StartCoroutine( _update() );
		}
		
		_uSprite = GetComponent<SpriteRenderer>();
		_tk2dSprite = GetComponent<tk2dSprite>();
		_tk2dTextMesh = GetComponent<tk2dTextMesh>();

		if( _nodes.Count == 0 ) 
		{
			return;
		}

		// Only the alpha changes: the current color of the first supported component is read and
		// written back; with none, the white fallback is built but never written.
		var alpha = _nodes[0]._start;
		Color c = new Color();

		if( _uSprite )
		{
			c = _uSprite.material.color;
		}
		else if( _tk2dSprite )
		{
			c = _tk2dSprite.color;
		}
		else if( _tk2dTextMesh )
		{
			c = _tk2dTextMesh.color;
		}
		else
		{
			c = Color.white;
		}

		c.a = alpha;

		if( _uSprite )
		{
			_uSprite.material.color = c;
		}
		else if( _tk2dSprite )
		{
			_tk2dSprite.color = c;
		}
		else if( _tk2dTextMesh )
		{
			_tk2dTextMesh.color = c;
		}
		
		_done = false;
		if( _startEvent != null )
		{
			_startEvent.Invoke();
		}
	}

	public void Play( List<Node> list )
	{
		_nodes = new List<Node>( list );
		if( _nodes.Count > 0 )
		{
			_counter = 0;
			_currentNodeIndex = 0;
			_currentNode = _nodes[_currentNodeIndex];
			StopAllCoroutines();
			StartCoroutine( _update() );
		}

		_done = false;
	}

	public bool IsDone
	{
		get 
		{
			return _done;
		}
	}

	IEnumerator _update()
	{
		while( _currentNodeIndex < _nodes.Count )
		{
			if( _currentNode._delay > 0 )
			{
				yield return new WaitForSeconds( _currentNode._delay );
				// Only the copied node loses its delay; the next segment is reloaded from the list
				// with its own.
				_currentNode._delay = -1;
			}

			_counter += Time.deltaTime;
			float t = _counter / _currentNode._timeTo;
			float timeTo = _currentNode._timeTo;

			float start = _currentNode._start;
			float end = _currentNode._end;

			// Leftover time past _timeTo is dropped and t is set to 1, so the ending segment's end
			// alpha is written this frame.
			if( _counter > timeTo )
			{
				_counter = 0;
				_currentNodeIndex++;
				t = 1;

				if( _currentNodeIndex < _nodes.Count )
				{
					_currentNode = _nodes[_currentNodeIndex];
				}
			}

			float alpha = Mathf.Lerp( start , end , t );
			var c = new Color();

			if( _uSprite )
			{
				c = _uSprite.material.color;
			}
			else if( _tk2dSprite )
			{
				c = _tk2dSprite.color;
			}
			else if( _tk2dTextMesh )
			{
				c = _tk2dTextMesh.color;
			}
			else
			{
				c = Color.white;
			}
			
			c.a = alpha;
			
			if( _uSprite )
			{
				_uSprite.material.color = c;
			}
			else if( _tk2dSprite )
			{
				_tk2dSprite.color = c;
			}
			else if( _tk2dTextMesh )
			{
				_tk2dTextMesh.color = c;
			}

			yield return new WaitForEndOfFrame();
		}

		if( _finishedEvent != null )
		{
			_finishedEvent.Invoke();
		}

		if( _autoDestroy )
		{
			Destroy( gameObject );
		}

		_done = true;
	}

	// Update is called once per frame
	void Update () 
	{
	
	}
}
