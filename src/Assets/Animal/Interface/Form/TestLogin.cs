/*
 * Puts a login dialog on the canvas. When the dialog raises a missing-user or missing-password
 * error, it opens a message box over the dialog and disables the dialog until the box's OK button
 * re-enables it.
 */
using UnityEngine;
using UnityEngine.UI;

public class TestLogin : MonoBehaviour {

	public Canvas _canvas;
	public GameObject _prefabsDialogLogin;
	public GameObject _prefabsDialogMessageBox;

	private GameObject _dialogLogin;

	// Use this for initialization
	void Start () {
		_dialogLogin = Instantiate(_prefabsDialogLogin);
		_dialogLogin.SetActive(true);
		_dialogLogin.transform.parent = _canvas.transform;
		_dialogLogin.GetComponent<RectTransform>().localPosition = new Vector3(0,0,0);

		// These events are static on UI_DialogLogin, so they are reached through the type name
		// rather than through the instantiated dialog.
		UI_DialogLogin.OnDelegateErrorLoginMissingPassword += HandleOnDelegateErrorLoginMissingPassword;
		UI_DialogLogin.OnDelegateErrorLoginMissingUser += HandleOnDelegateErrorLoginMissingUser;
	}

	void HandleOnDelegateErrorLoginMissingUser ()
	{
		// The message box is parented to the dialog and centred at its local origin. The dialog
		// stays disabled until HandleOnOK runs.
		GameObject temp = (GameObject)Instantiate(_prefabsDialogMessageBox);
		temp.GetComponent<UI_MessageBox>().setText("Missing User name");
		temp.GetComponent<UI_MessageBox>().setCaption("Login error");
		temp.GetComponent<UI_MessageBox>().OnOK += HandleOnOK;
		temp.SetActive(true);
		temp.transform.parent = _dialogLogin.transform;
		temp.GetComponent<RectTransform>().localPosition = new Vector3(0,0,0);
		_dialogLogin.GetComponent<UI_DialogLogin>().Disable();
	}

	void HandleOnDelegateErrorLoginMissingPassword ()
	{
		GameObject temp = (GameObject)Instantiate(_prefabsDialogMessageBox);
		temp.GetComponent<UI_MessageBox>().setText("Missing password");
		temp.GetComponent<UI_MessageBox>().setCaption("Login error");
		temp.GetComponent<UI_MessageBox>().OnOK += HandleOnOK;
		temp.SetActive(true);
		temp.transform.parent = _dialogLogin.transform;
		temp.GetComponent<RectTransform>().localPosition = new Vector3(0,0,0);
		_dialogLogin.GetComponent<UI_DialogLogin>().Disable();
	}
	
	/// <summary>
	/// Shared by both error boxes; it re-enables the dialog.
	/// </summary>
	void HandleOnOK ()
	{
		_dialogLogin.GetComponent<UI_DialogLogin>().Enable();
	}

	// Update is called once per frame
	void Update () {
	
	}
}
