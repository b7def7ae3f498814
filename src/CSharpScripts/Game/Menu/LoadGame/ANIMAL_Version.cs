/*
 * Copies the assigned text asset into this object's tk2dTextMesh once, at Start.
 */
using UnityEngine;

public class ANIMAL_Version : MonoBehaviour
{
	public TextAsset _text;
	void Start ()
	{
		GetComponent<tk2dTextMesh>().text=_text.text;
	}

	void Update ()
	{
		
	}
}
