using UnityEngine;

public class ANIMAL_LittleParticleManager : MonoBehaviour 
{
	public	GameObject		_template;
	
	public	float			_toNext	= 0;
	
	
	// Use this for initialization
	void Start () 
	{
	
	}
	
	// Update is called once per frame
	void Update () 
	{
		_toNext -= Time.deltaTime;
		// Spawns one clone every 0.1–0.2 s, about 5 to 10 per second, as a child of this object.
		if(_toNext < 0)
		{
			_toNext = Random.Range(0.1f, 0.2f);
			GameObject g = (GameObject)Instantiate(_template);
			g.SetActive(true);
			g.transform.parent = this.transform;
		}
	}
}
