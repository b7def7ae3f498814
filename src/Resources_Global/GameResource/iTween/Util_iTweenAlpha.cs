/*
 * Fades the alpha of this object's 2D renderer, and optionally of its child renderers, through an
 * ordered list of start-to-end segments, then runs finish actions. Start or Play caches the
 * SpriteRenderer, tk2dSprite and tk2dTextMesh found on this GameObject, writes the first segment's
 * start alpha and launches the _update coroutine, which moves one step per frame through the
 * current segment. Each step goes through a SetAlpha overload, which also reports the value
 * through _alphaProgress. When the last segment ends, unless _loop restarts it, the listed scripts
 * are destroyed, _finishedEvent fires, the optional self-destruction happens and IsDone turns
 * true.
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

public class Util_iTweenAlpha : MonoBehaviour 
{
	[Serializable]
	public class OnValueChanged : UnityEvent <float>
	{}

	/// <summary>
	/// One fade segment: alpha goes from _start to _end over _timeTo seconds, after a wait when
	/// _delay is above zero; with _delayRandom that wait is a random 0.1 to 0.5 seconds instead of
	/// _delay.
	/// </summary>
	[Serializable]
	public struct Node
	{
		public float _start;
		public float _end;
		public float _timeTo;
		public float _delay;
		public bool _delayRandom;
	}

	[Space(5)]
	[Header("Knot for alpha progress")]
	public List<Node> _nodes;

	[Space(5)]
	[Header("Auto destroy GameObject")]
	public bool _autoDestroy;

	[Header("Auto destroy Script (Util_iTweenAlpha)")]
	[Space(10)]
	public bool _autoDestroyScript;

	[Space(5)]
	[Header("Events when Util_iTweenAlpha starts")]
	public UnityEvent _startEvent;
	
	[Space(5)]
	[Header("Events when Util_iTweenAlpha has finished")]
	public UnityEvent _finishedEvent;

	[Space(5)]
	[Header("Events for alpha progress of the object linket at Util_iTweenAlpha")]
	public OnValueChanged _alphaProgress;

	[Space(10)]
	[Header("Distruggi questi scripts quando hai finito l'alpha")]
	public List<MonoBehaviour> _destroyElementsAtFinished;

	[Space(10)]
	[Header("Apply o the children?")]
	[Tooltip("Applica l'alpha a tutti i figli dell'oggetto")]
	public bool _children = false;

	int _currentNodeIndex;
	Node _currentNode;
	float _counter;

	public bool _loop;

	bool _done;
	SpriteRenderer _uSprite;
	tk2dSprite _tk2dSprite;
	tk2dTextMesh _tk2dTextMesh;

	/// <summary>
	/// Replaces only the alpha of the component's color and fires _alphaProgress. With _children it
	/// recurses depth-first into every descendant, so three sprites in a hierarchy fire the event
	/// three times per step, and a child carrying two supported components has its own children
	/// visited once per component.
	/// </summary>
	private void SetAlpha( tk2dSprite o , float a )
	{
		if( o == null ) { return; }

		var c = o.color;
		c.a = a;
		o.color = c;

		if( _alphaProgress != null )
		{
			_alphaProgress.Invoke( a );
		}
		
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
				
				var uSprie = o.transform.GetChild( k ).GetComponent<UnityEngine.SpriteRenderer>();
				if( uSprie != null )
				{
					SetAlpha( uSprie , a );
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

		if( _alphaProgress != null )
		{
			_alphaProgress.Invoke( a );
		}
		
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

		if( _alphaProgress != null )
		{
			_alphaProgress.Invoke( a );
		}
		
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
	/// Sets alpha on the supported components of this script's own transform, fires _alphaProgress
	/// once, then with _children hands each direct child to the component overloads, which recurse
	/// further.
	/// </summary>
	private void SetAlpha( GameObject o , float a )
	{
		var sprite = transform.GetComponent<tk2dSprite>();
		if( sprite != null )
		{
			var c = sprite.color;
			c.a = a;
			sprite.color = c;
		}
		
		var text = transform.GetComponent<tk2dTextMesh>();
		if( text != null )
		{
			var c = text.color;
			c.a = a;
			text.color = c;
		}
		
		var uSprite = transform.GetComponent<SpriteRenderer>();
		if( uSprite != null )
		{
			var c = uSprite.material.color;
			c.a = a;
			uSprite.material.color = c;
		}

		if( _alphaProgress != null )
		{
			_alphaProgress.Invoke( a );
		}
		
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
		if( _nodes == null )
		{
			return;
		}
		
		if( _nodes != null && _nodes.Count > 0 )
		{
			_currentNodeIndex = 0;
			_currentNode = _nodes[_currentNodeIndex];
			StopAllCoroutines();
			// StartCoroutine runs _update up to its first yield right away, before the component
			// fields below are filled, so unless _children is set or the first segment has a
			// delay, that first step writes no alpha; the start alpha is applied afterwards.
			StartCoroutine( _update() );
		}

		_uSprite = GetComponent<SpriteRenderer>();
		_tk2dSprite = GetComponent<tk2dSprite>();
		_tk2dTextMesh = GetComponent<tk2dTextMesh>();

		if( _nodes.Count == 0 ) 
		{
			return;
		}

		// _children takes precedence; otherwise only the first of SpriteRenderer, tk2dSprite,
		// tk2dTextMesh found on this object is faded.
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
	/// Restarts with a copy of list, so later edits to the caller's list have no effect. It does
	/// not fire _startEvent, and for an empty list no coroutine runs while IsDone is still reset to
	/// false.
	/// </summary>
	public void Play( List<Node> list )
	{
		_uSprite = GetComponent<SpriteRenderer>();
		_tk2dSprite = GetComponent<tk2dSprite>();
		_tk2dTextMesh = GetComponent<tk2dTextMesh>();

		StopAllCoroutines();
		_counter = 0;
		_nodes = new List<Node>( list );
		if( _nodes.Count > 0 )
		{
			_currentNodeIndex = 0;
			_currentNode = _nodes[_currentNodeIndex];

			var alpha = _currentNode._start;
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

	/// <summary>
	/// Each pass adds the frame's deltaTime and lerps by elapsed/_timeTo; Mathf.Lerp clamps t, so
	/// for start 1, end 0, _timeTo 2 and 0.5 s elapsed the alpha is 0.75.
	/// </summary>
	IEnumerator _update()
	{
		while( _currentNodeIndex < _nodes.Count )
		{
			if( _currentNode._delay > 0 )
			{
				if( _currentNode._delayRandom == true )
				{
					yield return new WaitForSeconds( UnityEngine.Random.Range( .1f , .5f ) );
				}
				else
				{
					yield return new WaitForSeconds( _currentNode._delay );
				}
				
				// Only the copy in _currentNode changes, so the list entry keeps its delay and a
				// looped segment waits again.
				_currentNode._delay = -1;
			}

			_counter += Time.deltaTime;
			float t = _counter / _currentNode._timeTo;
			float timeTo = _currentNode._timeTo;

			float start = _currentNode._start;
			float end = _currentNode._end;

			// Leftover time is dropped, the index advances and t is forced to 1, so this frame
			// still writes the finished segment's end alpha from start and end read before the
			// switch.
			if( _counter > timeTo )
			{
				_counter = 0;
				_currentNodeIndex++;
				t = 1;

				if( _currentNodeIndex < _nodes.Count )
				{
					_currentNode = _nodes[_currentNodeIndex];
				}
				else if( _loop == true )
				{
					// With _loop the while condition never fails, so the finish actions below
					// never run and IsDone stays false.
					_currentNodeIndex = 0;
					_counter = 0;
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

		// Unity defers Destroy to the end of the frame, so the code after these calls, including
		// setting _done, still runs.
		if( _destroyElementsAtFinished != null )
		{
			foreach( var item in _destroyElementsAtFinished )
			{
				Destroy( item );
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

		_done = true;
	}

	// Update is called once per frame
	void Update () 
	{
	
	}
}
