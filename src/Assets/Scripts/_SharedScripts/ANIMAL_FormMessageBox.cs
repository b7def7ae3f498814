/*
 * General message box. Setters fill the caption, text and button label, Priority stacks its
 * sprites and texts in sorting order, and the Disable methods hide parts of it. OK, NO and CHIUDI
 * each raise their event and then destroy the box, so handlers run while it still exists. OpenLink
 * only opens _link.
 */
using UnityEngine;

public class ANIMAL_FormMessageBox : MonoBehaviour {

	// Te item
	public tk2dSprite _skin;
	public tk2dSprite _button;
	public tk2dSprite _buttonNo;
	public tk2dSprite _buttonLink;
	public tk2dSprite _buttonEsciGfx;
	public GameObject _buttonEsci;
	public tk2dTextMesh _buttonText;
	public tk2dTextMesh _buttonNoText;
	public tk2dTextMesh _buttonLinkText;
	public tk2dTextMesh _buttonEsciText;
	public GameObject _buttonChiudi;
	public tk2dTextMesh _caption;
	public tk2dTextMesh _text;
	public tk2dSprite _avatar;

	public string _link;

	public void ChangeAvatar(string frame, float scale = 1.0f)
	{
		_avatar.SetSprite(frame);
		// The z scale stays at 1; only x and y follow scale.
		_avatar.transform.localScale = new Vector3(scale, scale, 1);
	}

	public void Priority(int p)
	{
		// Layers are set relative to p. With p = 1 the skin is 1, caption 2, text and buttons 3,
		// button labels 4, avatar 5. Optional buttons are skipped when unassigned.
		_skin.SortingOrder = p;
		_caption.SortingOrder = p + 1;
		_text.SortingOrder = p + 2;
		_button.SortingOrder = p + 2;
		_buttonText.SortingOrder = p + 3;
		_avatar.SortingOrder = p + 4;
		if(_buttonEsciGfx)
		_buttonEsciGfx.SortingOrder = p + 2;
		if(_buttonEsciText)
		_buttonEsciText.SortingOrder = p + 3;
		if(_buttonNo)
		_buttonNo.SortingOrder = p + 2;
		if(_buttonNoText)
		_buttonNoText.SortingOrder = p + 3;
		if(_buttonLink)
		_buttonLink.SortingOrder = p + 2;
		if(_buttonLinkText)
		_buttonLinkText.SortingOrder = p + 3;
	}

	// Delegati
	public delegate void DelegateButtonOK();
	public event DelegateButtonOK OnOK; 

	public delegate void DelegateButtonNO();
	public event DelegateButtonNO OnNO; 

	public delegate void DelegateButtonCHIUDI();
	public event DelegateButtonCHIUDI OnCHIUDI;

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

	public void SetTextButton(string text) {
		_buttonText.text = text;
	}

	void	OK() {
		if(OnOK != null) {
			OnOK();
		}
		DestroyObject(gameObject);
	}

	void	CHIUDI() {
		if(OnCHIUDI != null) {
			OnCHIUDI();
		}
		DestroyObject(gameObject);
	}

	void	OpenLink() {
		Application.OpenURL(_link);
	}

	void	NO() {
		if(OnNO != null) {
			OnNO();
		}
		DestroyObject(gameObject);
	}

	/// <summary>
	/// Swaps the OK and No buttons for the exit button; _buttonEsci must be assigned.
	/// </summary>
	public void	DisableOK() {
		_button.gameObject.SetActive(false);
		_buttonNo.gameObject.SetActive(false);
		_buttonEsci.SetActive(true);
	}

	public void	DisableBackground() {
		// FindChild looks only at direct children, and this throws if no child named "Background"
		// exists.
		transform.FindChild("Background").gameObject.SetActive(false);
	}

	public void	DisableAvatar() {
		_avatar.gameObject.SetActive(false);
	}
}
