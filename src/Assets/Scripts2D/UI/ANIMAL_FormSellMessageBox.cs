/*
 * Confirms a sale in two steps. OK hides this form and spawns a second message box from a prefab.
 * The second box's OK and NO are relayed to this form's OnOK and OnNO. After relaying, the
 * handlers are unsubscribed and that box is destroyed. NO raises OnNO straight away and leaves the
 * form visible.
 */
using UnityEngine;

public class ANIMAL_FormSellMessageBox : MonoBehaviour
{
	public tk2dSprite _skin;
	public tk2dSprite _buttonYes;
	public tk2dSprite _buttonNo;
	public tk2dTextMesh _buttonYesText;
	public tk2dTextMesh _buttonNoText;
	public tk2dTextMesh _caption;
	public tk2dTextMesh _text;
	public tk2dTextMesh _value;
	public tk2dSprite _avatar;
	
	public tk2dSprite _icon;
	
	public GameObject _prefabsMessageBox;
	GameObject _messageBox;
	
	GameObject _background;	
	
    public delegate void DelegateButtonOK();
    public event DelegateButtonOK OnOK; 
    public delegate void DelegateButtonNO();
    public event DelegateButtonNO OnNO;		
	
	
	/// <summary>
	/// Stacks every part above base p: skin at p, caption p+1, text, value, icon and buttons p+2,
	/// button labels p+3, avatar p+4 on top; for example p=10 puts the avatar at 14.
	/// </summary>
	public void Priority (int p)
	{
		_skin.SortingOrder = p;
		
		_caption.SortingOrder = p + 1;
		_text.SortingOrder = p + 2;
		_value.SortingOrder = p + 2;
		_icon.SortingOrder = p + 2;
	
		_buttonYes.SortingOrder = p + 2;
		_buttonNo.SortingOrder = p + 2;
		_buttonYesText.SortingOrder = p + 3;
		_buttonNoText.SortingOrder = p + 3;
		
		
		_avatar.SortingOrder = p + 4;
	}//Priority
	
	
	public void setValue (string arg0)
	{
		// If _value is unassigned, Unity's object check is false and the text is not written.
		if (_value)
		{
			_value.text = arg0;
		}
	}//setValue
	
	
	void OK ()
	{
		// The form is hidden before the second box appears, and nothing here reactivates it after
		// either answer.
		gameObject.SetActive (false);	
		
		_messageBox = (GameObject) Instantiate (_prefabsMessageBox);
		_messageBox.SetActive (true);
		_messageBox.GetComponent<ANIMAL_FormMessageBox>().setCaption (Util_Texts.getText(20));
		_messageBox.GetComponent<ANIMAL_FormMessageBox>().setText (Util_Texts.getText(19));
		_messageBox.GetComponent<ANIMAL_FormMessageBox>().OnOK += HandleMessageBox_OnOK;
		_messageBox.GetComponent<ANIMAL_FormMessageBox>().OnNO += HandleMessageBox_OnNO;
	}//OK	
	
	
	void NO ()
	{
		if (this.OnNO != null)
		{
			this.OnNO ();
		}
		Debug.Log ("ANIMAL_FormDoubleMessageBox: NO");
	}//NO
	
	
	public void DisableBackground ()
	{	
		_background = this.transform.FindChild("Background").gameObject;
		_background.SetActive (false);
	}//DisableBackground
	
	
	public void DisableAvatar ()
	{
		_avatar.gameObject.SetActive (false);
	}//DisableAvatar
	
	void HandleMessageBox_OnNO ()
	{
		if (this.OnNO != null)
		{
			this.OnNO ();
		}
		// _messageBox is null unless OK has run; unsubscribing first keeps the destroyed box from
		// holding this form's handlers.
		if (_messageBox != null)
		{
			_messageBox.GetComponent<ANIMAL_FormMessageBox>().OnOK -= HandleMessageBox_OnOK;
			_messageBox.GetComponent<ANIMAL_FormMessageBox>().OnNO -= HandleMessageBox_OnNO;
			
			DestroyObject(_messageBox);
		}
		Debug.Log ("ANIMAL_FormDoubleMessageBox: NO");	
	}//HandleMessageBox_OnNO

	void HandleMessageBox_OnOK ()
	{
		if (this.OnOK != null)
		{
			this.OnOK ();
		}

		if (_messageBox != null)
		{
			_messageBox.GetComponent<ANIMAL_FormMessageBox>().OnOK -= HandleMessageBox_OnOK;
			_messageBox.GetComponent<ANIMAL_FormMessageBox>().OnNO -= HandleMessageBox_OnNO;
			
			DestroyObject(_messageBox);
		}
		Debug.Log ("ANIMAL_FormDoubleMessageBox: OK");	
		
	}//HandleMessageBox_OnOK
	
	void Awake ()
	{
        // Cached at startup; DisableBackground looks the child up again by the same name.
        _background = this.transform.FindChild("Background").gameObject;
	}//Awake
	
}//ANIMAL_FormSellMessageBox
