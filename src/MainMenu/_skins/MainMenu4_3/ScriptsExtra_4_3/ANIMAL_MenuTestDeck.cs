using UnityEngine;

public class ANIMAL_MenuTestDeck : MonoBehaviour {

    public GameObject _contentDeckContainer;
    public GameObject _itemTemplateContainer;

	// Use this for initialization
	void Start () {
	
        // Fills the container with 100 active copies of the template at start.
        for(int i = 0; i < 100; i++)
        {
            GameObject go = Instantiate(_itemTemplateContainer) as GameObject;
            go.SetActive(true);

            // Assigning transform.parent keeps each copy's world position.
            go.transform.parent = _contentDeckContainer.transform;
        }

	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
