/*
 * Fills a label from the shared text table once that table is ready. It waits for the Util_Texts
 * instance to exist and finish loading, then looks up _textCode for a tk2d text mesh and for a UI
 * Text on the same object. Each one found is scaled by the returned size and, if _useColor is set,
 * tinted with the returned colour.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class Util_Label : MonoBehaviour {
	
	public int			_textCode		= -1;
	public bool			_useColor		= false;
	
	tk2dTextMesh		_textMesh		= null;
	Text				_textUI			= null;

	// Use this for initialization
	IEnumerator Start () {

		while(Util_Texts.getInstance() == null) {
			yield return new WaitForEndOfFrame();
		}

		yield return Util_Texts.getInstance().WaitingForCompletition();
		
		_textMesh = this.GetComponent<tk2dTextMesh>();
		if (_textMesh != null)
		{	
			float alfa = _textMesh.color.a;
			
			Color color;
			float size;
			_textMesh.text = Util_Texts.getText(_textCode, out color, out size);

			_textMesh.scale = new Vector3(_textMesh.scale.x * size, _textMesh.scale.y * size, _textMesh.scale.z);
			// The label's own alpha is kept so only the hue comes from the table; an opaque red
			// entry on a half-transparent label stays half-transparent.
			color.a = alfa;
			if (_useColor)
				_textMesh.color = color;		
		}
		
		_textUI = GetComponent<Text>();
		if (_textUI != null)
		{	
			float alfa = _textUI.color.a;
			
			Color color;
			float size;
			_textUI.text = Util_Texts.getText(_textCode, out color, out size);
			
			Vector3 scale = _textUI.transform.localScale;
			_textUI.transform.localScale = new Vector3(scale.x * size, scale.y * size, scale.z);
			color.a = alfa;
			if (_useColor)
				_textUI.color = color;		
		}

		
	}
	
	// Update is called once per frame
	void Update () {
	}
}
