/*
 * Drifts the object in a straight line in the XY plane at a random 1 to 2 units per second, while
 * spinning it about z at a random 20 to 40 degrees per second.
 */
using UnityEngine;

public class ANIMAL_LittleParticle : MonoBehaviour {

	private Vector3 	_direction;
	private float		_speed;
	private float		_autorotation;
	private float		_speedRotation = 1.0f;

	// Use this for initialization
	void Start () {
		// The components are drawn from a square and then normalized, so the directions are not
		// spread evenly over angles.
		_direction = new Vector3(Random.Range(-1.0f,1.0f),Random.Range(-1.0f,1.0f),0);
		_direction = _direction.normalized;
		_speed = Random.Range (1.0f, 2.0f);
		_speedRotation = Random.Range (20.0f, 40.0f);
	}
	
	// Update is called once per frame
	void Update () {

		Vector3 pos = transform.position;
		pos += _direction * _speed * Time.deltaTime;
		transform.position = pos;

		_autorotation += _speedRotation * Time.deltaTime;
		transform.localRotation = Quaternion.AngleAxis(_autorotation, new Vector3(0,0,1));


	}
}
