using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Message box in uGUI (versione di prova di ANIMAL_FormMessageBox, usata da TestLogin).
/// </summary>
public class UI_MessageBox : MonoBehaviour {

	public Text _caption;
	public Text _text;

	public delegate void DelegateButtonOK();
	public event DelegateButtonOK OnOK;

	public void setCaption(string arg0) {
		_caption.text = arg0;
	}

	public void setText(string arg0) {
		_text.text = arg0;
	}

	void OK() {
		if (OnOK != null) {
			OnOK();
		}
		Destroy(gameObject);
	}
}
