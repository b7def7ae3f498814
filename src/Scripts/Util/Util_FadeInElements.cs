/*
 * Fades the listed tk2d texts and sprites in by raising their alpha from near zero up to at least
 * 1, after first waiting _delay seconds. When the fade ends it sends the _function message to
 * _target if one is set.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Util_FadeInElements : MonoBehaviour 
{
	public List<tk2dTextMesh>	_texts;
	public List<tk2dSprite>		_sprites;
	public GameObject			_target;
	public string				_function;
	public float				_delay;
	public float				_speed = 1.0f;
	
	void Start () 
	{
		StartCoroutine(_show());
	}
	
	void alpha(float a)
	{
		foreach (tk2dTextMesh item in _texts) 
		{
			Color c = item.color;
			c.a = a;
			item.color = c;
		}
		foreach (tk2dSprite item in _sprites) 
		{
			Color c = item.color;
			c.a = a;
			item.color = c;
		}
	}
	
	IEnumerator _show()
	{
		float n = 0.0f;
		// _delay is counted down in place, so it reads zero or below after the wait.
		while (_delay > 0.0f) { _delay -= Time.deltaTime; yield return new WaitForEndOfFrame(); }
		while (n < 1.0f)
		{
			// At _speed 2 the ramp lasts about half a second, and the last step can push alpha
			// slightly past 1.
			n += Time.deltaTime*_speed;
			alpha(n);
			yield return new WaitForEndOfFrame();
		}
		alpha(n);
		if(_target != null)
		{
			_target.SendMessage(_function, SendMessageOptions.DontRequireReceiver);
		}
	}

	void Update () 
	{
	}
}
