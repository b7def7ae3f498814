using UnityEngine;
using System.Text.RegularExpressions;

public class TestRegExp : MonoBehaviour {

	private Regex objAlphaPattern = null;

	public string username = "pippo";
	/// <summary>
	/// Accepts only ASCII letters and digits; because of *, an empty string also matches.
	/// </summary>
	public string regular = "^[a-zA-Z0-9]*$";

	// Use this for initialization
	void Start () {
	 	objAlphaPattern = new Regex(regular);
	}
	
	// Update is called once per frame
	void Update () {
		// Runs and logs every frame.
		bool  isMatch = objAlphaPattern.IsMatch(username);
		Debug.Log(isMatch);
	}
}
