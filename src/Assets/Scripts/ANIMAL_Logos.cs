using UnityEngine;
using UnityEngine.SceneManagement;

public class ANIMAL_Logos : MonoBehaviour 
{
	public	GameObject	_loadingToMainMenu	= null;
	// Use this for initialization
	void Start () 
	{
		ANIMAL_MusicManager.Intro();
	}
	
	// Update is called once per frame
	void Update () 
	{
	
	}
	
	public void ToMainMenu()
	{
		SceneManager.LoadScene("FakeMainMenu");
	}
	/// <summary>
	/// Italian builds load the intro scene. Other builds only show the loading object.
	/// </summary>
	public void ToGame()
	{
		if(ANIMAL_ITALIAN.IsItalian)
			SceneManager.LoadScene("Intro.IT");
		else
			_loadingToMainMenu.SetActive(true);
	}
}
