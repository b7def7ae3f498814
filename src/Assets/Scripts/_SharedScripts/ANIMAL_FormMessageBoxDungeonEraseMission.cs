/*
 * Confirmation box with OK, No and erase actions. OK and NO raise their event and destroy the box,
 * while ERASE only raises OnERASE and leaves the box open. DisableOK swaps OK and No for the exit
 * button.
 */
using UnityEngine;

public class ANIMAL_FormMessageBoxDungeonEraseMission : MonoBehaviour {

	public GameObject _buttonEsci;

	// Te item
	public tk2dSprite _skin;
	public tk2dSprite _button;
	public tk2dSprite _buttonNo;
	public tk2dTextMesh _buttonText;
	public tk2dTextMesh _caption;
	public tk2dTextMesh _text;
	public tk2dSprite _avatar;

	public void	ChangeAvatar(string frame) {
		_avatar.SetSprite(frame);
	}

	public void	Priority(int p) {
		// Only the main button and its label get layers here. With p = 2 the skin is 2, caption 3,
		// text and button 4, label 5, avatar 6; _buttonNo keeps its own order.
		_skin.SortingOrder = p;
		_caption.SortingOrder = p + 1;
		_text.SortingOrder = p + 2;
		_button.SortingOrder = p + 2;
		_buttonText.SortingOrder = p + 3;
		_avatar.SortingOrder = p + 4;
	}

	// Delegati
	public delegate void DelegateButtonOK();
	public event DelegateButtonOK OnOK; 

	public delegate void DelegateButtonNO();
	public event DelegateButtonNO OnNO; 

	public delegate void DelegateButtonERASE();
	public event DelegateButtonNO OnERASE; 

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

	public void	DisableOK() {
		_button.gameObject.SetActive(false);
		_buttonNo.gameObject.SetActive(false);
		_buttonEsci.SetActive(true);
	}

	void	OK() {
		if(OnOK != null) {
			OnOK();
		}
		DestroyObject(gameObject);
	}

	void	ERASE() {
		// There is no destroy here, so the handler decides when the box closes.
		if(OnERASE != null) {
			OnERASE();
		}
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


}
