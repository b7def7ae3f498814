using UnityEngine;

public class ANIMAL_AvatarButtonFemmina : MonoBehaviour {

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	private void OnToggle(){
		
	}
}
