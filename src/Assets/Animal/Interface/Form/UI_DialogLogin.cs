using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Dialogo di login in uGUI (versione di prova di ANIMAL_FormLogin, usata da TestLogin).
/// </summary>
public class UI_DialogLogin : MonoBehaviour {

	/// <summary>
	/// Testo scritto nei campi utente e password.
	/// </summary>
	public Text _username;
	public Text _password;

	/// <summary>
	/// Campi e pulsanti del dialogo.
	/// </summary>
	public Behaviour[] _controllers;

	public delegate void DelegateErrorLoginMissingUser();
	public delegate void DelegateErrorLoginMissingPassword();

	public static event DelegateErrorLoginMissingUser OnDelegateErrorLoginMissingUser;
	public static event DelegateErrorLoginMissingPassword OnDelegateErrorLoginMissingPassword;

	/// <summary>
	/// Disable input fields
	/// </summary>
	public void Disable() {
		foreach (Behaviour c in _controllers)
			c.enabled = false;
	}

	/// <summary>
	/// Enable input fields
	/// </summary>
	public void Enable() {
		foreach (Behaviour c in _controllers)
			c.enabled = true;
	}

	public void Login() {
		if (_username.text.Length == 0 && OnDelegateErrorLoginMissingUser != null) {
			OnDelegateErrorLoginMissingUser();
			return;
		}
		if (_password.text.Length == 0 && OnDelegateErrorLoginMissingPassword != null) {
			OnDelegateErrorLoginMissingPassword();
			return;
		}
	}
}
