using UnityEngine;

public class ANIMAL_AutoDestroyParticle : MonoBehaviour 
{
	private ParticleSystem _particle	=	null;
	// Use this for initialization
	void Start () 
	{
		_particle = this.GetComponent<ParticleSystem>();
	}
	
	// Update is called once per frame
	void Update () 
	{
		// Destroys the object on the first frame the particle system is not playing.
		if(_particle.isPlaying)
			return ;
		GameObject.Destroy(gameObject);
	}
}
