using UnityEngine;
using System.Collections;

public class ANIMAL_TestBadWords : MonoBehaviour
{
	public string _text = "merda";

	/// <summary>
	/// Re-checks _text every second, indefinitely, and logs whether ANIMAL_BadWords.Validate
	/// accepts it.
	/// </summary>
	IEnumerator __update()
	{
		while(true)
		{
			yield return new WaitForSeconds(1.0f);
			if(false == ANIMAL_BadWords.Validate(_text))
			{
				Debug.LogWarning(" parola non valida ");
			}
			else
			{
				Debug.Log(" parola valida ");
			}
		}
	}

	// Use this for initialization
	void Start ()
	{
		StartCoroutine(__update());
	}
	
	// Update is called once per frame
	void Update ()
	{
		
	}
}
