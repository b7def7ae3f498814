using UnityEngine;

public class ANIMAL_DungeonLoadBackground : MonoBehaviour {

	public string _fileName;

	// Use this for initialization
	void Start () {
		
		// Loaded once at start; a path with no matching sprite leaves it null.
		GetComponent<SpriteRenderer>().sprite = (Sprite)Resources.Load<Sprite>(_fileName);


	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
