/*
 * Tweens the full color of the SpriteRenderer, tk2dSprite or tk2dTextMesh on this GameObject
 * through a list of start-to-end color segments. Play copies the list, caches the components,
 * writes the first start color and starts _update, keeping its handle in _routine so a later Play
 * stops only this coroutine. Start plays the inspector list unless Play already ran.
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
 * default <color>component:
 *-> tk2dSprite
 *-> SpriteRenderer
 *-> tk2dTextMesh
 * 
 * *********************************************/

public class Util_iTweenColor : MonoBehaviour
{
	[Serializable]
	public struct Node
	{
		public Color _start;
		public Color _end;
		public float _timeTo;
		public float _delay;
	}
		
	public List<Node> _nodes;
	Coroutine _routine;
	int _currentNodeIndex;
	Node _currentNode;
	float _counter;
	SpriteRenderer _uSprite;
	tk2dSprite _tk2dSprite;
	tk2dTextMesh _tk2dTextMesh;
	
	[Space(5)]
	[Header("Auto destroy GameObject")]
	public bool _autoDestroy;

	[Header("Auto destroy Script (Util_iTweenAlpha)")]
	[Space(10)]
	public bool _autoDestroyScript;

	[Header("Events when Util_iTweenAlpha starts")]
	[Space(5)]
	public UnityEvent _startEvent;

	[Space(5)]
	[Header("Events when Util_iTweenAlpha has finished")]
	public UnityEvent _finishedEvent;
	
	// Use this for initialization
	void Start () 
	{
		if( _routine == null )
		{
			Play( _nodes );
		}
	}
	
	
	/// <summary>
	/// list must be non-null, since the List copy constructor throws on null; an empty list leaves
	/// the tween stopped and fires no start event.
	/// </summary>
	public void Play( List<Node> list )
	{
		if( _routine != null )
		{
			StopCoroutine( _routine );
			_routine = null;
		}

		_uSprite = GetComponent<SpriteRenderer>();
		_tk2dSprite = GetComponent<tk2dSprite>();
		_tk2dTextMesh = GetComponent<tk2dTextMesh>();

		_counter = 0;
		_nodes = new List<Node>( list );
		if( _nodes.Count > 0 )
		{
			_currentNodeIndex = 0;
			_currentNode = _nodes[_currentNodeIndex];

			var c = _currentNode._start;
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

			_routine = StartCoroutine( _update() );

			if( _startEvent != null )
			{
				_startEvent.Invoke();
			}
		}
	}
	
	IEnumerator _update()
	{
		while( _currentNodeIndex < _nodes.Count )
		{
			// The delay counts down by frame time on the node copy; while it stays above zero
			// nothing is written, and each node loaded from the list brings its own delay.
			_currentNode._delay -= Time.deltaTime;
			if( _currentNode._delay > 0 )
			{
				yield return new WaitForEndOfFrame();
			}
			else
			{
				_counter += Time.deltaTime;
				float t = _counter / _currentNode._timeTo;
				float timeTo = _currentNode._timeTo;
				
				Color start = _currentNode._start;
				Color end = _currentNode._end;
				
				// Overrun time is dropped and t = 1 writes the exact end color; mid-segment,
				// Color.Lerp from red to blue at t 0.5 gives (0.5, 0, 0.5, 1).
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
				
				Color alpha = Color.Lerp( start , end , t );
				if( _uSprite )
				{
					_uSprite.material.color = alpha;
				}
				else if( _tk2dSprite )
				{
					_tk2dSprite.color = alpha;
				}
				else if( _tk2dTextMesh )
				{
					_tk2dTextMesh.color = alpha;
				}
				
				yield return new WaitForEndOfFrame();
			}
		}
		
		if( _finishedEvent != null )
		{
			_finishedEvent.Invoke();
		}
		
		if( _autoDestroy )
		{
			Destroy( gameObject );
		}

		if( _autoDestroyScript )
		{
			Destroy( this );
		}
	}
	
	void Update () 
	{
	
	}
}
