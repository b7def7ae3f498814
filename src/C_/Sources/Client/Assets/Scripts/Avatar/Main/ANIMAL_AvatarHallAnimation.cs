using UnityEngine;
using Random = UnityEngine.Random;

public class ANIMAL_AvatarHallAnimation : MonoBehaviour 
{
    private float _speedAnimation;

	// Use this for initialization    

	void Start () 
    {
        // Each instance gets its own speed in [1, 1.5], so copies of one clip drift out of step.
        this._speedAnimation = UnityEngine.Random.Range(1.0f, 1.5f);
        GetComponent<Animator>().speed = _speedAnimation;
	}
	
	// Update is called once per frame
	void Update () 
    {
	}

}
