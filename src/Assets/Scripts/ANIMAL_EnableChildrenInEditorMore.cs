using UnityEngine;


/// <summary>
/// Contains no logic of its own.
/// </summary>
public class ANIMAL_EnableChildrenInEditorMore : MonoBehaviour {


	// Use this for initialization
	void Start () 
	{
	
	}
	
	// Update is called once per frame
	void Update () 
	{
	
	}
}
