/*
 * Invokes the _finished event once, _time milliseconds after Start, by waiting on a coroutine.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;
using UnityEngine.UI;

public class Util_Delay : MonoBehaviour
{
	[Header("Finished")]
	[Tooltip("Cosa accade quando scade il tempo")]
	public UnityEngine.Events.UnityEvent _finished;

	[Header("Timer ms")]
	[Range(0, 10000)]
	public float _time 	= 1000f;
	private float _timer;

	IEnumerator __update()
	{
		yield return new WaitForSeconds(_timer);
		
		if(_finished != null)
			_finished.Invoke();
	}

	void Start () 
	{
		// Converts milliseconds to the seconds WaitForSeconds expects: 1500 becomes 1.5.
		_timer 	= _time / 1000f;
		StartCoroutine(__update());
	}
	
	// Update is called once per frame
	void Update () 
	{
	}
}
