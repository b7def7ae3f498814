using UnityEngine;

public class TestArabo : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	/// <summary>
	/// Draws a fixed Arabic string in a 100x100 text area to check how it renders.
	/// </summary>
	void OnGUI() {
		GUI.TextArea(new Rect(10,10,100,100),"أهْلاً وَسَهْلاً");
	}
}
