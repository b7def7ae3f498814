/*
 * Keeps this object's tk2dTextMesh text equal to its parent's by copying it once in Start and
 * again every frame in Update.
 */
using UnityEngine;

public class Util_CopyTextFromParent : MonoBehaviour
{
	tk2dTextMesh _parentText;
	tk2dTextMesh _text;
	
	void Start () 
	{
		_parentText = transform.parent.GetComponent<tk2dTextMesh>();
		_text = GetComponent<tk2dTextMesh>();
		
		if(_parentText && _text) _text.text = _parentText.text;
		
	}
	
	void Update () 
	{
		if(_parentText && _text) _text.text = _parentText.text;
	}
}
