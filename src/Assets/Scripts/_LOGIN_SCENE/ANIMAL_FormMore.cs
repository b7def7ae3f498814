/*
 * Keeps the Facebook on and off indicators in step with the login state by polling it every frame,
 * and handles connect and disconnect requests. Connecting calls straight into ANIMAL_Facebook.
 * Disconnecting first asks for confirmation through a logout message box and disables the menu's
 * buttons while that box is open. Both answers unsubscribe, destroy the box and re-enable the
 * buttons, and only OK logs out.
 */
using UnityEngine;

public class ANIMAL_FormMore : MonoBehaviour {

	public GameObject _facebookOn;
	public GameObject _facebookOff;

	public GameObject _prefabsMessageBox;

	private GameObject _messageBox;

	//------------------------
	// Internal methods
	//------------------------

	/// <summary>
	/// Enables the menu items
	/// </summary>
	private void Enable()
	{
		// Only direct children are visited, so buttons nested deeper keep their state.
		for (int i = 0; i < transform.childCount; i++) {
			GameObject btn = transform.GetChild (i).gameObject;
			if (btn.GetComponent<tk2dUIItem> () != null) {
				btn.GetComponent<tk2dUIItem>().enabled = true;
			}
		}
	}


	private void Disable()
	{
		for (int i = 0; i < transform.childCount; i++) {
			GameObject btn = transform.GetChild (i).gameObject;
			if (btn.GetComponent<tk2dUIItem> () != null) {
				btn.GetComponent<tk2dUIItem>().enabled = false;
			}
		}
	}
	/// <summary>
	/// on connect user
	/// </summary>
	private void OnConnect() {
		ANIMAL_Facebook.getInstance ().Login ();
	}
	
	/// <summary>
	/// on disconnect user
	/// </summary>
	private void OnDisconnect() {
		// The buttons are disabled before the box appears, so clicks on the menu are ignored while
		// it is open.
		Disable ();
		_messageBox = Instantiate (_prefabsMessageBox) as GameObject;
		_messageBox.GetComponent<ANIMAL_FormMessageBoxFacebookLogout> ().OnOK += HandleMessageBoxFacebookLogout_OnOK;
		_messageBox.GetComponent<ANIMAL_FormMessageBoxFacebookLogout> ().OnNO += HandleMessageBoxFacebookLogout_OnNO;
		_messageBox.SetActive (true);
	}

	/// <summary>
	/// Handles the message box facebook logout on OK event
	/// </summary>
	private void HandleMessageBoxFacebookLogout_OnOK ()
	{
		// Handlers are removed before the box is destroyed, so this component holds no
		// subscriptions on it. The field is then nulled for the next disconnect.
		_messageBox.GetComponent<ANIMAL_FormMessageBoxFacebookLogout> ().OnOK -= HandleMessageBoxFacebookLogout_OnOK;
		_messageBox.GetComponent<ANIMAL_FormMessageBoxFacebookLogout> ().OnNO -= HandleMessageBoxFacebookLogout_OnNO;
		Destroy (_messageBox);
		_messageBox = null;
		// logout
		ANIMAL_Facebook.getInstance ().Logout ();
		Enable ();
	}

	/// <summary>
	/// Handles the message box facebook logout event NO
	/// </summary>
	private void HandleMessageBoxFacebookLogout_OnNO ()
	{
		_messageBox.GetComponent<ANIMAL_FormMessageBoxFacebookLogout> ().OnOK -= HandleMessageBoxFacebookLogout_OnOK;
		_messageBox.GetComponent<ANIMAL_FormMessageBoxFacebookLogout> ().OnNO -= HandleMessageBoxFacebookLogout_OnNO;
		Destroy (_messageBox);
		_messageBox = null;
		Enable ();
	}

	//------------------------
	// Event methods
	//------------------------

	void Update()
	{
		// check login
		if (Facebook.Unity.FB.IsLoggedIn) {
			// Because this runs every frame, the indicators follow a login or logout without
			// needing a callback.
			_facebookOn.SetActive (true);
			_facebookOff.SetActive (false);
		} else {
			_facebookOff.SetActive (true);
			_facebookOn.SetActive (false);
		}
	}
}
