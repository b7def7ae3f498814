/*
 * Turns this object's Renderer off while the colour alpha of its SpriteRenderer, tk2dSprite or
 * tk2dTextMesh is exactly zero, and back on otherwise, checking every frame.
 */
using UnityEngine;

public class Util_DontRenderWithAlphaZero : MonoBehaviour 
{
	SpriteRenderer _sprite;
	tk2dSprite _spritetk2d;
	tk2dTextMesh _textMesh;
	
	Renderer _scriptRenderer;

	// Use this for initialization
	void Start () 
	{
		_sprite = GetComponent<SpriteRenderer>();
		_spritetk2d = GetComponent<tk2dSprite>();
		_textMesh = GetComponent<tk2dTextMesh>();	
		
		_scriptRenderer = GetComponent<Renderer>();	
	}
	
	// Update is called once per frame
	void Update () 
	{
		// Only the first of these components found, in this order, is consulted, and an alpha of
		// 0.001 still renders.
		if(_sprite != null)
			{
				if(_sprite.color.a == 0f) _scriptRenderer.enabled = false;
				else _scriptRenderer.enabled = true;
			}
			else 
			if(_spritetk2d != null)
			{
				if(_spritetk2d.color.a == 0f) _scriptRenderer.enabled = false;
				else _scriptRenderer.enabled = true;
			}
			else 
			if(_textMesh != null)
			{
				if(_textMesh.color.a == 0f) _scriptRenderer.enabled = false;
				else _scriptRenderer.enabled = true;
			}
			
	}
}
