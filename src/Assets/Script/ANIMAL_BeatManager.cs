/*
 * Groups one beat effect: Show and Hide forward to the two ANIMAL_Beat objects and the
 * ANIMAL_BeatFX lines object, which must carry those components. Each animal gets its own sprite
 * source and flip flag.
 */
using UnityEngine;

public class ANIMAL_BeatManager : MonoBehaviour {
    
    public GameObject _localAnimal;
    public GameObject _remoteAnimal;
    public GameObject _lines;

	public void Show ( SpriteRenderer locate, SpriteRenderer remote, bool flipLocate, bool flipRemove )
    {
        _localAnimal.GetComponent<ANIMAL_Beat>().Show(locate, flipLocate);
        _remoteAnimal.GetComponent<ANIMAL_Beat>().Show(remote, flipRemove);
        _lines.GetComponent<ANIMAL_BeatFX>().Show();
    }

    public void Hide()
    {
        _localAnimal.GetComponent<ANIMAL_Beat>().Hide();
        _remoteAnimal.GetComponent<ANIMAL_Beat>().Hide();
        _lines.GetComponent<ANIMAL_BeatFX>().Hide();
    }

    // Use this for initialization
    void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}
}
