using UnityEngine;

/// <summary>
/// Two-step confirmation. OK hides this form and opens a second box; that box's OK or NO is
/// forwarded as this form's events.
/// </summary>
public class ANIMAL_FormDoubleMessageBox : MonoBehaviour {
	/// <summary>
	/// Raises the OK event.
	/// </summary>
	public delegate void DelegateButtonOK();
	/// <summary>
	/// Raised only after the second box's OK, never by the first OK.
	/// </summary>
	public event DelegateButtonOK OnOK;
	
	/// <summary>
	/// Raises the NO event.
	/// </summary>
	public delegate void DelegateButtonNO();
	public event DelegateButtonNO OnNO;

	/// <summary>
	/// The skin.
	/// </summary>
	public tk2dSprite      _skin;
	
	/// <summary>
	/// The button yes.
	/// </summary>
	public tk2dSprite      _buttonYes;

	/// <summary>
	/// The text of yesbutton.
	/// </summary>
	public tk2dTextMesh    _buttonYesText;
	
	/// <summary>
	/// The button no.
	/// </summary>
	public tk2dSprite      _buttonNo;

	/// <summary>
	/// The text of nobutton.
	/// </summary>
	public tk2dTextMesh    _buttonNoText;
	
	/// <summary>
	/// The caption.
	/// </summary>
	public tk2dTextMesh    _caption;
	
	/// <summary>
	/// The message.
	/// </summary>
	public tk2dTextMesh    _text;
	
	/// <summary>
	/// The avatar.
	/// </summary>
	public tk2dSprite		_avatar;
	
	/// <summary>
	/// The messageBox.
	/// </summary>
	public GameObject      _prefabsMessageBox;

	private GameObject	   _messageBox;

	private GameObject _background;
	
	// Questa è la funzione da chiamare per impostare le priorità dei layer
	// del form.
	public void Priority(int p) {
		_skin.SortingOrder = p + 0;
		_caption.SortingOrder = p + 1;
		_text.SortingOrder = p + 2;
		_buttonYes.SortingOrder = p + 2;
		_buttonNo.SortingOrder = p + 2;
		_buttonYesText.SortingOrder = p + 3;
		_buttonNoText.SortingOrder = p + 3;
		_avatar.SortingOrder = p + 4;
	}
	
	/// <summary>
	/// Sets the caption form.
	/// </summary>
	/// <param name="arg0">Argument 0.</param>
	public void setCaption(string arg0) {
		if (_caption) {
			_caption.text = arg0;
		}
	}
	
	/// <summary>
	/// Settext.
	/// </summary>
	/// <param name="arg0">Argument 0.</param>
	public void setText(string arg0) {
		if (_text) {
			_text.text = arg0;
		}
	}

	/// <summary>
	/// This form is deactivated, not destroyed. The second box shows texts 20 and 19.
	/// </summary>
	private void OK() {
		this.gameObject.SetActive(false);
		// show box
		_messageBox = (GameObject)Instantiate(_prefabsMessageBox);
		_messageBox.SetActive(true);
		_messageBox.GetComponent<ANIMAL_FormMessageBox> ().setCaption (Util_Texts.getText (20));
		_messageBox.GetComponent<ANIMAL_FormMessageBox> ().setText (Util_Texts.getText (19));

		_messageBox.GetComponent<ANIMAL_FormMessageBox> ().OnOK += HandleMessageBox_OnOK;
		_messageBox.GetComponent<ANIMAL_FormMessageBox> ().OnNO += HandleMessageBox_OnNO;

	}
	
	/// <summary>
	/// NO is raised at once, without a second box.
	/// </summary>
	private void NO() {
		if (OnNO!=null) OnNO();
		Debug.Log("ANIMAL_FormDoubleMessageBox: NO");
	}

	/// <summary>
	/// This method is used to disable the background of the dialog box (for example from a subscription from the editor)
	/// </summary>
	public void DisableBackground(){
		_background = transform.FindChild ("Background").gameObject;
		_background.SetActive (false);
	}
	
	public void DisableAvatar(){
		_avatar.gameObject.SetActive (false);
	}

	/// <summary>
	/// Both handlers are removed before the second box is destroyed. This form stays inactive.
	/// </summary>
	void HandleMessageBox_OnNO ()
	{

		if (OnNO!=null) OnNO();
		if (_messageBox!=null) {
			_messageBox.GetComponent<ANIMAL_FormMessageBox> ().OnOK -= HandleMessageBox_OnOK;
			_messageBox.GetComponent<ANIMAL_FormMessageBox> ().OnNO -= HandleMessageBox_OnNO;
			DestroyObject (_messageBox);
		}
		Debug.Log("ANIMAL_FormDoubleMessageBox: NO");
	}

	void HandleMessageBox_OnOK ()
	{
		if (OnOK!=null) OnOK();
		if (_messageBox!=null) {
			_messageBox.GetComponent<ANIMAL_FormMessageBox> ().OnOK -= HandleMessageBox_OnOK;
			_messageBox.GetComponent<ANIMAL_FormMessageBox> ().OnNO -= HandleMessageBox_OnNO;
			DestroyObject (_messageBox);
		}
		Debug.Log("ANIMAL_FormDoubleMessageBox: OK");
	}
	
	/// <summary>
	/// Requires a child named "Background"; if it is missing, FindChild returns null and
	/// .gameObject throws.
	/// </summary>
	private void Awake () {
		_background = transform.FindChild ("Background").gameObject;
	}
}
