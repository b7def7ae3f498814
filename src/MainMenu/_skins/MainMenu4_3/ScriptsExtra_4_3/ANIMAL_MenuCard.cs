using UnityEngine;

public class ANIMAL_MenuCard : MonoBehaviour {

    private ANIMAL_CardProperties _properties;

	// Use this for initialization
	void Start () {
	
	}

    /// <summary>
    /// Empty and virtual here, and the properties are not stored.
    /// </summary>
    public virtual void Create(ANIMAL_CardProperties properties)
    {
        
    }
	
	// Update is called once per frame
	void Update () {
	
	}
}
