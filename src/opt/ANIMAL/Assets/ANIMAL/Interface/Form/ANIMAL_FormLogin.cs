/*
 * Runs a login form. On enable it restores remembered credentials from PlayerPrefs, and its button
 * methods check the fields and report outcomes through static events. Login, Register,
 * RecoverPassword and Exit each return at once while the virtual keyboard is visible. Login raises
 * a missing-user or missing-password event on empty input; otherwise it stores or clears the
 * credentials according to the remember toggle, then raises OnLogin. Disable and Enable switch the
 * input components reached through _controllers.
 */
using UnityEngine;

/// <summary>
/// a_n_i_m_a_l_ form login.
/// </summary>
public class ANIMAL_FormLogin : MonoBehaviour {

	/// <summary>
	/// The controllers.
	/// </summary>
	[System.Serializable]
	public struct Controllers {
		/// <summary>
		/// These GameObjects are only used by Disable and Enable to reach the components they
		/// switch. Values are read through the separate _username, _password and _ricordami fields.
		/// </summary>
		public GameObject _username;
		public GameObject _password;
		public GameObject _ricordami;
		public GameObject _buttonRegistrati;
		public GameObject _buttonLogin;
	}
	
	/// <summary>
	/// The controllers.
	/// </summary>
	public Controllers _controllers;

	/// <summary>
	/// The username.
	/// </summary>
	public tk2dUITextInput _username;
	
	/// <summary>
	/// The password.
	/// </summary>
	public tk2dUITextInput _password;
	
	/// <summary>
	/// The ricordami.
	/// </summary>
	public tk2dUIToggleControl   _ricordami;

	public delegate void DelegateButtonLogin(string user,string password);
	public delegate void DelegateButtonRecoverPassword(string user);
	public delegate void DelegateButtonRegister();
	public delegate void DelegateErrorLoginMissingUser();
	public delegate void DelegateErrorLoginMissingPassword();
	public delegate void DelegateExit();

	/// <summary>
	/// Raises the delegate button login event.
	/// </summary>
	public static event DelegateButtonLogin OnLogin;
	public static event DelegateButtonRegister OnRegister;
	public static event DelegateButtonRecoverPassword OnRecoverPassword;
	public static event DelegateErrorLoginMissingUser OnErrorLoginMissingUser;
	public static event DelegateErrorLoginMissingPassword OnErrorLoginMissingPassword;
	public static event DelegateExit OnExit;
	
	/// <summary>
	/// The text user.
	/// </summary>
	private string _textUser;
	
	/// <summary>
	/// The text password.
	/// </summary>
	private string _textPassword;
	
	/// <summary>
	/// The identifier player prefs.
	/// </summary>
	public string _identifierPlayerPrefs = string.Empty;
	
	/// <summary>
	/// The remensber me.
	/// </summary>
	private int _rememberMe = 1;

	void OnEnable () {
		// _rememberme defaults to 1, so when no preference is stored the saved user and password
		// keys are read.
		_rememberMe = PlayerPrefs.GetInt("_rememberme", 1);
		if (_rememberMe>0) {
			_textUser = PlayerPrefs.GetString("_user");
			_textPassword = PlayerPrefs.GetString("_pass");
			
			// GetString returns an empty string for a missing key, so absent credentials leave the
			// fields unchanged.
			if (_textUser.Length > 0) {
				_username.Text = _textUser;
				_username.emptyDisplayText = _textUser;
			}

			if (_textPassword.Length > 0) {
				_password.Text = _textPassword;
				// The placeholder shows asterisks instead of the stored password.
				_password.emptyDisplayText = "*********";
			}
		}


	}

	/// <summary>
	/// Disable input fields
	/// </summary>
	public void Disable(){
		_controllers._username.GetComponent<tk2dUITextInput>().enabled = false;
		_controllers._password.GetComponent<tk2dUITextInput>().enabled = false;
		_controllers._ricordami.GetComponent<tk2dUIToggleControl>().enabled = false;
		_controllers._buttonRegistrati.GetComponent<tk2dUIItem>().enabled = false;
		_controllers._buttonLogin.GetComponent<tk2dUIItem>().enabled = false;
	}
	
	/// <summary>
	/// Enable input fields
	/// </summary>
	public void Enable(){
		_controllers._username.GetComponent<tk2dUITextInput>().enabled = true;
		_controllers._password.GetComponent<tk2dUITextInput>().enabled = true;
		_controllers._ricordami.GetComponent<tk2dUIToggleControl>().enabled = true;
		_controllers._buttonRegistrati.GetComponent<tk2dUIItem>().enabled = true;
		_controllers._buttonLogin.GetComponent<tk2dUIItem>().enabled = true;
	}

	public void Login() {
		if (ANIMAL_VirtualKeyboard.Instance.visibile) return;
		// Controllo se l'username e la password siano stati inseriti
		_textUser = _username.Text;
		_textPassword = _password.Text;
		// _ricordami.IsOn il checkbox ritorna tre 1 o 0
		_rememberMe = (_ricordami.IsOn) ? 1 : 0;
		DebugConsole.Log("User: "+_username.Text);
		DebugConsole.Log("Pass: ***");
		DebugConsole.Log("REM: "+_ricordami.IsOn.ToString());
		// User is checked before password, so with both fields empty only the missing-user event
		// fires.
		if (_textUser.Length==0 && OnErrorLoginMissingUser!=null) {
			OnErrorLoginMissingUser();
			return;
		}
		if (_textPassword.Length==0 && OnErrorLoginMissingPassword!=null) {
			OnErrorLoginMissingPassword();
			return;
		}

		// Saved before OnLogin fires. Unticking remember deletes any previously saved user and
		// password.
		PlayerPrefs.SetInt("_rememberme",_rememberMe);
		if (_rememberMe>0) {
			PlayerPrefs.SetString("_user", _textUser);
			PlayerPrefs.SetString("_pass", _textPassword);
		} else {
			PlayerPrefs.DeleteKey("_user");
			PlayerPrefs.DeleteKey("_pass");
		}
		PlayerPrefs.Save();
		
		// Handlers receive the field text exactly as typed.
		if (OnLogin!=null) OnLogin(_textUser,_textPassword);
	}

	public void Register(){
		if (ANIMAL_VirtualKeyboard.Instance.visibile) return;
		if (OnRegister!=null) OnRegister();
	}

	public void RecoverPassword(){
		if (ANIMAL_VirtualKeyboard.Instance.visibile) return;
		// Recovery needs only a user name; the password field is not read.
		if (_username.Text.Length==0 && OnErrorLoginMissingUser!=null) {
			OnErrorLoginMissingUser();
			return;
		}

		if (OnRecoverPassword!=null) OnRecoverPassword(_username.Text);
	}

	public void Exit(){
		if (ANIMAL_VirtualKeyboard.Instance.visibile) return;
		if (OnExit!=null) OnExit();
	}
}
