using UnityEngine;

public class ANIMAL_DungeonLoadAvatar : MonoBehaviour {

	public string _fileName;

	void OnEnable(){
		// Runs before Start; reloads on each enable, since disabling clears the sprite.
		GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>(_fileName);
	}

	void OnDisable(){
		GetComponent<SpriteRenderer>().sprite = null;

	}

	// Use this for initialization
	void Start () {
		GetComponent<SpriteRenderer>().sprite = (Sprite)Resources.Load<Sprite>(_fileName);

	}

	// Update is called once per frame
	void Update () {
	
	}
}
