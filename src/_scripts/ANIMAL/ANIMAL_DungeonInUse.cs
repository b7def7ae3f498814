using UnityEngine;

/// <summary>
/// Adds no behaviour: Start and Update are both empty.
/// </summary>
public class ANIMAL_DungeonInUse : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
