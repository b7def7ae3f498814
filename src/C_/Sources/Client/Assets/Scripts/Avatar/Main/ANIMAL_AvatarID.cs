using UnityEngine;

public class ANIMAL_AvatarID : MonoBehaviour 
{
	private tk2dTextMesh _text;

	// Use this for initialization
	void Start () 
    {
        _text = GetComponent<tk2dTextMesh>();

        // Shows the local player's ID. With no game data instance it shows a fixed "32".
        if (ANIMAL_GameData.Instance != null)
            _text.text = ANIMAL_GameData.Instance.Player.GetID().ToString();
        else
            _text.text = "32";
	}
	
	// Update is called once per frame
	void Update () 
    {
	
	}
}
