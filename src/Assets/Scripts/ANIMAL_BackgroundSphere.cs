/*
 * Waits a random 0 to 2 seconds, then shows the sprite and plays a single alpha tween on it. The
 * tween fades in over 1 to 5 seconds and, after a short delay, fades out over another 1 to 5
 * seconds.
 */
using UnityEngine;
using System.Collections.Generic;

public class ANIMAL_BackgroundSphere : MonoBehaviour 
{
	float _timeToAnimation;
	
	void Awake()
	{
	}
	
	void Enable()
	{
		
	}
	void Start () 
	{
		Restart();
	}
	
	public void Restart()
	{
		_timeToAnimation = Random.Range(0f, 2f);
	}
	
	
	// Update is called once per frame
	void Update () 
	{
		if(_timeToAnimation > 0)
		{
			_timeToAnimation -= Time.deltaTime;
			// This fires once per countdown: after the value drops below zero the outer check
			// fails until Restart sets a new delay.
			if(_timeToAnimation < 0)
			{
				//anima una volta
				this.GetComponent<SpriteRenderer>().enabled = true;
				Util_iTweenAlpha tween = this.GetComponent<Util_iTweenAlpha>();
				List<Util_iTweenAlpha.Node> nodes = new List<Util_iTweenAlpha.Node>();
				//------------------------------------------
				Util_iTweenAlpha.Node node = new Util_iTweenAlpha.Node();
				node._start		= 0;
				node._end		= 1;
				node._timeTo	= Random.Range(1f, 5f);
				nodes.Add(node);
				//------------------------------------------
				node			= new Util_iTweenAlpha.Node();
				node._start		= 1;
				node._end		= 0;
				node._delay		= Random.Range(0.5f, 1);
				node._timeTo	= Random.Range(1f, 5f);
				nodes.Add(node);
				
				tween.Play(nodes);
			}
		}
	}
}
