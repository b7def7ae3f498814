using UnityEngine;

public class ANIMAL_BazarDeckItemTemplate : MonoBehaviour {

	/// <summary>
	/// Definition of the bazaar item this entry stands for; nothing in this class reads it.
	/// </summary>
	public ANIMAL_BazarController.ItemDef _properties;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
