using UnityEngine;

public class ANIMAL_DungeonCustomAvatar : MonoBehaviour
{
	// Use this for initialization
	void Start ()
	{
		// Mirrors the avatar by negating x scale when the draw exceeds 50.
		if (RandomFromDistribution.RandomRangeNormalDistribution(0, 100, RandomFromDistribution.ConfidenceLevel_e._60) > 50)
		{
			this.transform.localScale = new Vector3(-transform.localScale.x, transform.localScale.y, transform.localScale.z);
		}
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}
}
