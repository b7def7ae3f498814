using UnityEngine;

public class ANIMAL_MessagePartitaCreata : MonoBehaviour {

    public delegate void DelegatePressedOk();
    public event DelegatePressedOk OnOK;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    /// <summary>
    /// Only raises OnOK, and this object stays in place.
    /// </summary>
    void OnPressedOn()
    {
        if (OnOK != null)
            OnOK();

    }
}
