/*
 * Spawns an active root-level copy of its first child on the first Update, then every 1 to 3
 * seconds at random.
 */
using UnityEngine;

public class ANIMAL_DungeonMapFogManager : MonoBehaviour {

	GameObject _prefabs;
	float _time;

	void Start () {
		_prefabs = transform.GetChild(0).gameObject;
		_time = 0f;
	}
	
	// Update is called once per frame
	void Update () {
	    _time -= Time.deltaTime;
	    if (_time < 0f)
	    {
		    _time = Random.Range(1f, 3f);

		    GameObject g = GameObject.Instantiate(_prefabs) as GameObject;
		    g.SetActive(true);
	    }
	}
}
