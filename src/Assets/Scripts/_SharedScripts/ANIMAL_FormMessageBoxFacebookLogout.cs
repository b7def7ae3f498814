/*
 * Confirmation box that ANIMAL_FormMore opens on disconnect. OK and NO each raise their event,
 * which that menu uses to log out or to cancel, and then destroy the box.
 */
using UnityEngine;

public class ANIMAL_FormMessageBoxFacebookLogout : MonoBehaviour {

	// Te item
	public tk2dSprite _skin;
	public tk2dSprite _button;
	public tk2dTextMesh _buttonText;
	public tk2dTextMesh _caption;
	public tk2dTextMesh _text;
	public tk2dSprite _avatar;

	public void	Priority(int p) {
		// Missing elements are skipped. With p = 2 the layers run skin 2, caption 3, text and
		// button 4, label 5, avatar 6.
		if(_skin) {
			_skin.SortingOrder = p;
		}
		if(_caption) {
			_caption.SortingOrder = p + 1;
		}
		if(_text) {
			_text.SortingOrder = p + 2;
		}
		if(_button) {
			_button.SortingOrder = p + 2;
		}
		if(_buttonText) {
			_buttonText.SortingOrder = p + 3;
		}
		if(_avatar) {
			_avatar.SortingOrder = p + 4;
		}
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

	void	OK() {
		if(OnOK != null) {
			OnOK();
		}
		DestroyObject(gameObject);
	}

	void	NO() {
		if(OnNO != null) {
			OnNO();
		}
		// The box is destroyed here after the handlers, whatever they do with it.
		DestroyObject(gameObject);
	}

	public void	DisableBackground() {
		transform.FindChild("Background").gameObject.SetActive(false);
	}

	public void	DisableAvatar() {
		_avatar.gameObject.SetActive(false);
	}
}
