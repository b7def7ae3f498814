/*
 * Checks the registration form and, when every check passes, locks its buttons, shows a waiting
 * overlay and raises the static OnRegister event with user, password, question index and secret
 * answer. A failed check instead spawns an error message box, disables the inputs and hides the
 * answer field until HandleMessageBox_OnOK restores them. Server-side failures arrive through
 * ANIMAL_ServerCallback.OnRegisterError, which is subscribed only while the component is enabled,
 * and are shown the same way. The _messageBox field acts as a lock: Register does nothing while a
 * box exists.
 */
using UnityEngine;
using System.Text.RegularExpressions;

public class ANIMAL_FormRegister : MonoBehaviour {

	// Prefabs
	public GameObject _prefabsMessageBox;
	public GameObject _prefabsAttendere;

	// Delegates
	public delegate void DelegateRegister(string user, string password, int indexquestion, string rispostasegreta);
	/// <summary>
	/// Static, so handlers are shared by every form instance and stay attached until they are
	/// removed.
	/// </summary>
	public static event DelegateRegister OnRegister;
	public delegate void DelegateExit();
	public static event DelegateExit OnExit;

	// Elements
	public tk2dUITextInput		_username;
	public tk2dUITextInput		_password;
	public tk2dUIDropDownMenu	_secretQuestion;
	public tk2dUITextInput		_rispostaSegreta;
	public tk2dUIItem 			_buttonRegiter;
	public tk2dUIItem 			_buttonCancel;
	
	// Private fields
	private GameObject _messageBox;
	/// <summary>
	/// Waiting overlay shown between sending a registration and its outcome. It is destroyed when
	/// an error box is acknowledged or when the form is disabled.
	/// </summary>
	private GameObject _attendere;

	// Sample
	public static string[] _sercretQuestion = {
		"Nome del tuo animale domestico",
		"Nome della tua prima scuola",
		"Nome del tuo migliore amico/a"
	};

	//----------------------------
	// Internal
	//----------------------------

	public void Register ()
	{
		if(ANIMAL_VirtualKeyboard.Instance.visibile == true)
			return;
		// Unity's overloaded equality makes a destroyed box compare equal to null, so a new
		// attempt is allowed once the box is gone.
		if(_messageBox != null)
			return;

		string user = _username.Text;
		string pass = _password.Text;
		int indexQuestion = _secretQuestion.Index;
		string rispostaSegreta = _rispostaSegreta.Text;

		
		DebugConsole.Log("User: " + user);
		DebugConsole.Log("Index question: " + indexQuestion);



		// Accepts letters, digits, underscore, braces and the pipe character. The star also
		// matches an empty string, which is why emptiness is tested separately before these
		// results are used.
		string strRegex 	= @"^[a-zA-Z0-9|{|}|_]*$";
		Regex re 			= new Regex(strRegex);
		bool username = re.IsMatch(user);
		bool password = re.IsMatch(pass);
		
		// Same set plus the space, so an answer such as "my dog" passes here, though the same text
		// as a password fails above.
		strRegex 			= @"^[a-zA-Z0-9|{|}|_ ]*$";
		re 					= new Regex(strRegex);
		bool risposta 		= re.IsMatch(rispostaSegreta);

		// Checks run in this order: empty fields, username characters, password characters, answer
		// characters, disallowed words. Only the first failure is reported.
		if(user.Length == 0 || pass.Length == 0 || rispostaSegreta.Length == 0) {
			_messageBox = Instantiate(_prefabsMessageBox) as GameObject;
			_messageBox.SetActive(true);
			_messageBox.GetComponent<ANIMAL_FormMessageBox>().OnOK += HandleMessageBox_OnOK;
			_messageBox.GetComponent<ANIMAL_FormMessageBox>().setCaption("Errore");
			_messageBox.GetComponent<ANIMAL_FormMessageBox>().setText("Completare tutti i campi!");
			_username.enabled 						= false;
			_password.enabled 							= false;
			_secretQuestion.enabled 					= false;
			_rispostaSegreta.gameObject.SetActive(false);
			return;
		}

		if(username == false) {
			// Messaggio
			_messageBox = Instantiate(_prefabsMessageBox) as GameObject;
			_messageBox.SetActive(true);
			_messageBox.GetComponent<ANIMAL_FormMessageBox>().OnOK += HandleMessageBox_OnOK;
			_messageBox.GetComponent<ANIMAL_FormMessageBox>().setCaption("Errore");
			_messageBox.GetComponent<ANIMAL_FormMessageBox>().setText("Caratteri non validi dentro lo user!");
			// Disabilit tk2dUIItem
			_username.enabled = false;
			_password.enabled = false;
			_secretQuestion.enabled = false;
			_rispostaSegreta.gameObject.SetActive(false);
			return;
		}
		// Password
		if(password == false) {
			// Messaggio
			_messageBox = Instantiate(_prefabsMessageBox) as GameObject;
			_messageBox.SetActive(true);
			_messageBox.GetComponent<ANIMAL_FormMessageBox>().OnOK += HandleMessageBox_OnOK;
			_messageBox.GetComponent<ANIMAL_FormMessageBox>().setCaption("Errore");
			_messageBox.GetComponent<ANIMAL_FormMessageBox>().setText("Caratteri non validi dentro la password!");
			// Disabilit tk2dUIItem
			_username.enabled = false;
			_password.enabled = false;
			_secretQuestion.enabled = false;
			_rispostaSegreta.gameObject.SetActive(false);
			return;
		}

		if(risposta == false) {
			// Messaggio
			_messageBox = Instantiate(_prefabsMessageBox) as GameObject;
			_messageBox.SetActive(true);
			_messageBox.GetComponent<ANIMAL_FormMessageBox>().OnOK += HandleMessageBox_OnOK;
			_messageBox.GetComponent<ANIMAL_FormMessageBox>().setCaption("Errore");
			_messageBox.GetComponent<ANIMAL_FormMessageBox>().setText("Caratteri non validi dentro la risposta segreta!");
			// Disabilit tk2dUIItem
			_username.enabled = false;
			_password.enabled = false;
			_secretQuestion.enabled = false;
			_rispostaSegreta.gameObject.SetActive(false);
			return;
		}

		// Controllo sulla presenza o meno di parolacce nello username
		if(ANIMAL_BadWords.Validate(_username.Text) == false) {
			// Messaggio
			_messageBox = Instantiate(_prefabsMessageBox) as GameObject;
			_messageBox.SetActive(true);
			_messageBox.GetComponent<ANIMAL_FormMessageBox>().OnOK += HandleMessageBox_OnOK;
			_messageBox.GetComponent<ANIMAL_FormMessageBox>().setCaption("Errore");
			_messageBox.GetComponent<ANIMAL_FormMessageBox>().setText("Parole non consentite dentro username!");
			// Disabilit tk2dUIItem
			_username.enabled = false;
			_password.enabled = false;
			_secretQuestion.enabled = false;
			_rispostaSegreta.gameObject.SetActive(false);
			return;
		}

		// Both buttons stay disabled until an error box is acknowledged or OnEnable runs again.
		_buttonRegiter.enabled = false;
		_buttonCancel.enabled = false;

		_attendere = Instantiate (_prefabsAttendere) as GameObject;
		_attendere.SetActive (true);

		// Invio un evento per registrarmi
		if(OnRegister != null) {
			// With no handler attached, the overlay stays up and the buttons stay disabled.
			OnRegister(user, pass, indexQuestion, rispostaSegreta);
		}
	}

	/// <summary>
	/// Handles the message box OK.
	/// </summary>

	private void HandleMessageBox_OnOK ()
	{
		// Keyboard attiva, non faccio nulla
		if(ANIMAL_VirtualKeyboard.Instance.visibile == true)
			return;
		
		// Restores everything that the error paths and Register disabled, then removes the box and
		// the waiting overlay.
		_username.enabled = true;
		_password.enabled = true;
		_secretQuestion.enabled = true;
		_rispostaSegreta.gameObject.SetActive(true);
		_buttonRegiter.enabled = true;
		_buttonCancel.enabled = true;
		Destroy(_messageBox);
		Destroy(_attendere);
	}

	private void HandleOnRegisterError (string error)
	{
		// Removes the waiting overlay, then follows the same error-box flow as the validation
		// failures, with Priority(1) raising the box's sorting order.
		Destroy (_attendere);
		_messageBox = Instantiate(_prefabsMessageBox) as GameObject;
		_messageBox.SetActive(true);
		_messageBox.GetComponent<ANIMAL_FormMessageBox>().Priority(1);
		_messageBox.GetComponent<ANIMAL_FormMessageBox>().OnOK += HandleMessageBox_OnOK;
		_messageBox.GetComponent<ANIMAL_FormMessageBox>().setCaption("Errore");
		_messageBox.GetComponent<ANIMAL_FormMessageBox>().setText(error);
		// Disabilit tk2dUIItem
		_username.enabled = false;
		_password.enabled = false;
		_secretQuestion.enabled = false;
		_rispostaSegreta.gameObject.SetActive(false);
	}

	public void Exit ()
	{
		// Keyboard attiva, non faccio nulla
		if(ANIMAL_VirtualKeyboard.Instance.visibile == true)
			return;
		// Invio un evento per uscire
		if(OnExit != null) {
			OnExit();
		}
	}

	public void OnEnable()
	{
		// Subscribing here and unsubscribing in OnDisable keeps a disabled form from reacting to
		// server errors.
		ANIMAL_ServerCallback.OnRegisterError += HandleOnRegisterError;
		_buttonRegiter.enabled = true;
		_buttonCancel.enabled = true;
	}

	public void OnDisable()
	{
		// Removes any overlay still showing if the form is hidden while a registration is pending.
		Destroy (_attendere);
		ANIMAL_ServerCallback.OnRegisterError -= HandleOnRegisterError;
	}

}
