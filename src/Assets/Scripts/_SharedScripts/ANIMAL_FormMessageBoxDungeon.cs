/*
 * Yes/no message box. Callers set its texts and sorting order, and hideNO removes the No button.
 * OK and NO raise their event before the box destroys itself.
 */
using UnityEngine;

public class ANIMAL_FormMessageBoxDungeon : MonoBehaviour {

	// Te item
	public tk2dSprite _skin;
	public tk2dSprite _buttonYES;
	public tk2dSprite _buttonNO;
	public tk2dTextMesh _buttonText;
	public tk2dTextMesh _caption;
	public tk2dTextMesh _text;
	public tk2dSprite _avatar;

	public void	Priority(int p) {
		// With p = 3 the skin sorts at 3, caption at 4, text and both buttons at 5, the button
		// label at 6 and the avatar at 7.
		_skin.SortingOrder = p;
		_caption.SortingOrder = p + 1;
		_text.SortingOrder = p + 2;
		_buttonYES.SortingOrder = p + 2;
		_buttonNO.SortingOrder = p + 2;
		_buttonText.SortingOrder = p + 3;
		_avatar.SortingOrder = p + 4;
	}

	public void	hideNO() {
		_buttonNO.gameObject.SetActive(false);
		// Takes the Yes button's own local position with x set to zero and applies it to that
		// button's parent.
		Vector3 nuovaPos = _buttonYES.gameObject.transform.localPosition;
		nuovaPos.x = 0;
		_buttonYES.gameObject.transform.parent.localPosition = nuovaPos;
	}

	// Delegati
	public delegate void DelegateButtonOK();
	public event DelegateButtonOK OnOK; 

	public delegate void DelegateButtonNO();
	public event DelegateButtonNO OnNO; 

	public void setCaption(string arg0) {
		if(_caption) {
			_caption.text = arg0;
		}
	}

	public void setText(string arg0) {
		if(_text) {
			_text.text = arg0;
		}
	}

	public void	setTextButtonYes(string arg0) {
		if(_buttonText) {
			_buttonText.text = arg0;
		}
	}

	void	OK() {
		if(OnOK != null) {
			OnOK();
		}
		// The destroy comes after the handlers return, so they run while the box is still alive.
		DestroyObject(gameObject);
	}

	void	NO() {
		if(OnNO != null) {
			OnNO();
		}
		DestroyObject(gameObject);
	}

	public void	DisableBackground() {
		transform.FindChild("Background").gameObject.SetActive(false);
	}

	public void	DisableAvatar() {
		_avatar.gameObject.SetActive(false);
	}

	// Use this for initialization
	void Start () {
		if(OnNO == null) {
		}


	}
}
