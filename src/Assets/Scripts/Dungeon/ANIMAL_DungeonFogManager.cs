/*
 * Spawns fog prefabs on a countdown: each frame subtracts the frame time, and once the countdown
 * drops below zero a copy is placed at a random X and Y around the origin and a new interval is
 * drawn between _minTime and _maxTime.
 */
using UnityEngine;

public class ANIMAL_DungeonFogManager : MonoBehaviour {

	// -----------------------------------------------------
	// Prefabs
	// -----------------------------------------------------
	public GameObject _prefabsFog;

	// -----------------------------------------------------
	// Tempo
	// -----------------------------------------------------
	public float _timeToNewParticle;

	// -----------------------------------------------------
	// Minimo tempo
	// -----------------------------------------------------
	[Range(0.0f , 10.0f)]
	public float _minTime = 2.5f;

	[Range(0.0f , 10.0f)]
	public float _maxTime = 2.5f;

	void CreateTime ()
	{
		_timeToNewParticle = RandomFromDistribution.RandomRangeNormalDistribution( _minTime , _maxTime , RandomFromDistribution.ConfidenceLevel_e._60 );
	}

	void Start () {
	
	}

	void Update () {
		// Start draws no interval, so until the first spawn the countdown runs from the inspector
		// value of _timeToNewParticle.
		_timeToNewParticle -= Time.deltaTime;
		if ( _timeToNewParticle < 0.0f ) {
			GameObject o = GameObject.Instantiate(_prefabsFog) as GameObject;
			float rndX = RandomFromDistribution.RandomRangeNormalDistribution( -4.0f , 4.0f , RandomFromDistribution.ConfidenceLevel_e._60 );
			float rndY = RandomFromDistribution.RandomRangeNormalDistribution( -4.0f , 4.0f , RandomFromDistribution.ConfidenceLevel_e._60 );
			o.SetActive(true);
			// The copy has no parent, so this local position is also its world position.
			o.transform.localPosition = new Vector3( rndX , rndY , 0 );
			CreateTime ();
		}
	}
}
