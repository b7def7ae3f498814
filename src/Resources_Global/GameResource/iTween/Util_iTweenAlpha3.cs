/*
 * Fades alpha through a list of start-to-end segments, with an option to apply it to child
 * renderers and to destroy the GameObject or just this script at the end. Start caches components,
 * writes the first start alpha and launches _update; Play replaces the list and restarts the
 * coroutine but reuses the components cached by Start. Each coroutine step picks one SetAlpha
 * overload, and when the last segment ends _finishedEvent fires, the optional destruction happens
 * and IsDone turns true.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Events;

/**********************************************
 * simple script to fadeOut an obect
 * 
 * ver. Util_iTweenAlpha 01
 * 
 * default for <color>component:
 *-> tk2dSprite
 *-> SpriteRenderer
 * 
 * *********************************************/

public class Util_iTweenAlpha3 : MonoBehaviour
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
	public bool _autoDestroyScript;

	public UnityEvent _startEvent;
	public UnityEvent _finishedEvent;

	public bool _children = false;

	int _currentNodeIndex;
	Node _currentNode;
	float _counter;

	bool _done;
	SpriteRenderer _uSprite;
	tk2dSprite _tk2dSprite;
	tk2dTextMesh _tk2dTextMesh;

	/// <summary>
	/// Replaces only the alpha of the component's color; with _children the call recurses
	/// depth-first through all descendants that carry a supported component.
	/// </summary>
	private void SetAlpha( tk2dSprite o , float a )
	{
		if( o == null ) { return; }

		var c = o.color;
		c.a = a;
		o.color = c;
		
		if( _children )
		{
			for( int k = 0; k < o.transform.childCount; k++ )
			{
				var sprite = o.transform.GetChild( k ).GetComponent<tk2dSprite>();
				if( sprite != null )
				{
					SetAlpha( sprite , a );
				}
				
				var text = o.transform.GetChild( k ).GetComponent<tk2dTextMesh>();
				if( text != null )
				{
					SetAlpha( text , a );
				}
				
				var uSprite = o.transform.GetChild( k ).GetComponent<UnityEngine.SpriteRenderer>();
				if( uSprite != null )
				{
					SetAlpha( uSprite , a );
				}
			}
		}
	}
	
	private void SetAlpha( tk2dTextMesh o , float a )
	{
		if( o == null ) { return; }

		var c = o.color;
		c.a = a;
		o.color = c;
		
		if( _children )
		{
			for( int k = 0; k < o.transform.childCount; k++ )
			{
				var sprite = o.transform.GetChild( k ).GetComponent<tk2dSprite>();
				if( sprite != null )
				{
					SetAlpha( sprite , a );
				}
				
				var text = o.transform.GetChild( k ).GetComponent<tk2dTextMesh>();
				if( text != null )
				{
					SetAlpha( text , a );
				}
				
				var uSprite = o.transform.GetChild( k ).GetComponent<UnityEngine.SpriteRenderer>();
				if( uSprite != null )
				{
					SetAlpha( uSprite , a );
				}
			}
		}
	}
	
	private void SetAlpha( SpriteRenderer o , float a )
	{
		if( o == null ) { return; }
		
		var c = o.material.color;
		c.a = a;
		o.material.color = c;
		
		if( _children )
		{
			for( int k = 0; k < o.transform.childCount; k++ )
			{
				var sprite = o.transform.GetChild( k ).GetComponent<tk2dSprite>();
				if( sprite != null )
				{
					SetAlpha( sprite , a );
				}
				
				var text = o.transform.GetChild( k ).GetComponent<tk2dTextMesh>();
				if( text != null )
				{
					SetAlpha( text , a );
				}
				
				var uSprite = o.transform.GetChild( k ).GetComponent<UnityEngine.SpriteRenderer>();
				if( uSprite != null )
				{
					SetAlpha( uSprite , a );
				}
			}
		}
	}
	
	/// <summary>
	/// Only children are touched: with _children unset this does nothing, and even with it the
	/// root's own components keep their alpha, because Start and _update choose this overload ahead
	/// of the root-component branches.
	/// </summary>
	private void SetAlpha( GameObject o , float a )
	{
		if( _children )
		{
			for( int k = 0; k < transform.childCount; k++ )
			{
				var s = transform.GetChild( k ).GetComponent<tk2dSprite>();
				if( s != null )
				{
					SetAlpha( s , a );
				}
				
				var t = transform.GetChild( k ).GetComponent<tk2dTextMesh>();
				if( t != null )
				{
					SetAlpha( t , a );
				}
				
				var sS = transform.GetChild( k ).GetComponent<UnityEngine.SpriteRenderer>();
				if( sS != null )
				{
					SetAlpha( sS , a );
				}
			}
		}
	}
	
	// Use this for initialization
	void Start () 
	{
		_counter = 0;
		if( _nodes.Count > 0 )
		{
			_currentNodeIndex = 0;
			_currentNode = _nodes[_currentNodeIndex];
			StopAllCoroutines();
			// The coroutine's first step runs inside StartCoroutine, before the component fields
			// below are cached, so unless _children is set or a delay yields first, that step
			// writes nothing.
			StartCoroutine( _update() );
		}
		
		_uSprite = GetComponent<SpriteRenderer>();
		_tk2dSprite = GetComponent<tk2dSprite>();
		_tk2dTextMesh = GetComponent<tk2dTextMesh>();
		
		if( _nodes.Count == 0 ) 
		{
			return;
		}
		
		var alpha = _nodes[0]._start;
		if( _children )
		{
			SetAlpha( gameObject , alpha );
		}
		else if( _uSprite )
		{
			SetAlpha( _uSprite , alpha );
		}
		else if( _tk2dSprite )
		{
			SetAlpha( _tk2dSprite , alpha );
		}
		else if( _tk2dTextMesh )
		{
			SetAlpha( _tk2dTextMesh , alpha );
		}
		
		_done = false;
		if( _startEvent != null )
		{
			_startEvent.Invoke();
		}
	}
	
	/// <summary>
	/// The list is copied; for an empty list nothing is stopped or started, yet IsDone is reset to
	/// false.
	/// </summary>
	public void Play( List<Node> list )
	{
		_nodes = new List<Node>( list );
		if( _nodes.Count > 0 )
		{
			StopAllCoroutines();
			_counter = 0;
			_currentNodeIndex = 0;
			_currentNode = _nodes[_currentNodeIndex];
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
				// Clears the delay on the copy only, so each segment's delay applies once per run
				// through the list.
				_currentNode._delay = -1;
			}
			
			_counter += Time.deltaTime;
			// For _timeTo 0.5 and 0.25 s elapsed, t is 0.5 and the alpha lies halfway between
			// start and end; Mathf.Lerp clamps t to 0..1.
			float t = _counter / _currentNode._timeTo;
			float timeTo = _currentNode._timeTo;
			
			float start = _currentNode._start;
			float end = _currentNode._end;
			
			// Overrun time is discarded, and t = 1 writes this segment's end alpha before the next
			// one starts.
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
			if( _children )
			{
				SetAlpha( gameObject , alpha );
			}
			else if( _uSprite )
			{
				SetAlpha( _uSprite , alpha );
			}
			else if( _tk2dSprite )
			{
				SetAlpha( _tk2dSprite , alpha );
			}
			else if( _tk2dTextMesh )
			{
				SetAlpha( _tk2dTextMesh , alpha );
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

		// Destruction is deferred to the end of the frame, so _done is still set.
		if( _autoDestroyScript )
		{
			Destroy( this );
		}
		
		_done = true;
	}
	
	// Update is called once per frame
	void Update () 
	{
		
	}
}
