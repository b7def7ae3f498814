/*
 * Flickers a sprite by blending it each second from its current colour toward a random grey of
 * brightness 0.2 to 1, picking a new target every time the blend completes.
 */
using UnityEngine;

public class ANIMAL_AnimationFlame : MonoBehaviour 
{
	float count = 0;
	Color	c1 = Color.white;
	Color	c2 = Color.white;
	
	private void Reset()
	{
		c1 = this.GetComponent<SpriteRenderer>().color;
		float value = Random.Range(0.2f, 1);
		c2 = new Color(value, value, value, 1);
	}
	
	void Start () 
	{
		Reset();
	}
	
	// Update is called once per frame
	void Update () 
	{
		count += Time.deltaTime;
		if(count > 1)
		{
			count = 0;
			Reset();
		}
		Color c	=  Color.Lerp(c1, c2, count);
		this.GetComponent<SpriteRenderer>().color = c;
	}
}
