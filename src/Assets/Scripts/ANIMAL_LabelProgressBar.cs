using UnityEngine;

public class ANIMAL_LabelProgressBar : MonoBehaviour {

	public tk2dUIProgressBar 	_bar;
	
	private tk2dTextMesh		_text;

	// Use this for initialization
	void Start () {
		_text = GetComponent<tk2dTextMesh>();
	}
	
	// Update is called once per frame
	void Update () {
		// The bar value is scaled to thousandths and truncated. For example, 0.4567 shows as
		// "456/1000".
		int value = (int)(_bar.Value*1000.0f);
		_text.text = value.ToString()+"/1000";
	}

}
