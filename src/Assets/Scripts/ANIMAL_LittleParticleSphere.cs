/*
 * Animates one floating particle. On Start it picks a lifetime of 2 to 5 seconds, adds an alpha
 * tween that fades in to half opacity over the first half of the lifetime and out over the second,
 * and moves itself to a random local position. Each frame it grows from 0.2 to full scale, rises
 * at its own speed and sways sideways, and it destroys itself once its lifetime has passed.
 */
using UnityEngine;
using System.Collections.Generic;


public class ANIMAL_LittleParticleSphere : MonoBehaviour 
{
	public	List<Sprite>	_sprites		= null;
	public	float			life			= 0;
	public	float			lifeMax			= 0;
	public	float			speed			= 0;
	public	float			sin				= 0;
	
	// Use this for initialization
	void Start () 
	{
		lifeMax = Random.Range(2f, 5f);	
		life	= 0;	
		sin = Random.Range(0f, 360f);
		speed = Random.Range(0.1f, 0.5f);
		
		transform.localScale = new Vector3(0.2f, 0.2f, 1);
		Util_iTweenAlpha tween = this.gameObject.AddComponent<Util_iTweenAlpha>();
		tween._autoDestroy = true;
		List<Util_iTweenAlpha.Node> nodes = new List<Util_iTweenAlpha.Node>();
		//------------------------------------------
		Util_iTweenAlpha.Node node = new Util_iTweenAlpha.Node();
		node._start		= 0;
		node._end		= 0.5f;
		node._timeTo	= lifeMax / 2;
		nodes.Add(node);
		//------------------------------------------
		node			= new Util_iTweenAlpha.Node();
		node._start		= 0.5f;
		node._end		= 0f;
		node._timeTo	= lifeMax / 2;
		nodes.Add(node);
		tween.Play(nodes);
		
		Vector3 pos = this.gameObject.transform.position;
		pos.x = Random.Range(-0.5f, 0.5f);
		pos.y = Random.Range(-0.2f, 0.2f);
		this.gameObject.transform.localPosition = pos;
	}
	
	
	// Update is called once per frame
	void Update () 
	{
		float lerpValue = 0;
		life += Time.deltaTime;
		if(life > lifeMax)
		{
			Destroy(this.gameObject);
			
		}
		else
		{
			// lerpValue runs from 0 to 1 over the lifetime; with lifeMax 4 and life 1, the scale
			// is Lerp(0.2, 1, 0.25) = 0.4.
			lerpValue = life / lifeMax;	
			
			float s = Mathf.Lerp(0.2f, 1, lerpValue);
			transform.localScale = new Vector3(s, s, 1);
			
			Vector3 pos = this.gameObject.transform.position;
			sin += Time.deltaTime * speed;
			// Cos takes sin as radians, advanced by speed per second, so the sideways step each
			// frame swings between -1/400 and 1/400.
			pos.x += Mathf.Cos(sin) / 400;
			pos.y += Time.deltaTime * speed;
			this.gameObject.transform.position = pos;
		}
		
		
	}
}
