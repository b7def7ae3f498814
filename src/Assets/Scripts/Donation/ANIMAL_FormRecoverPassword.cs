/*
 * Holds a secret question with its expected answer and a password, and shows the question. On
 * confirmation it compares the typed answer with the stored one, ignoring case. A match raises
 * OnOK with the stored password; anything else raises OnError.
 */
using UnityEngine;

public class ANIMAL_FormRecoverPassword : MonoBehaviour {

	public	tk2dUITextInput	_risposta;
	public	tk2dTextMesh	_domanda;

	private string _domandaText;
	private string _rispostaText;
	private string _password;

	public string Domanda {
		get { 
			return _domandaText;
		}
	}
	public string Risposta {
		get { 
			return _rispostaText;
		}
	}

	public void	SetQuestion(string question, string resp, string password) {
		_domandaText 	= question;
		_rispostaText 	= resp;
		_domanda.text 	= question;
		_password 		= password;
	}

	void	ButtonOnOK() {
		// Keyboard attiva, non faccio nulla
		if(ANIMAL_VirtualKeyboard.Instance.visibile == true)
			return;
		
		// Both sides are lowercased, so "Fido" matches "fido". SetQuestion must run first, because
		// a null expected answer throws here.
		if(_risposta.Text.ToLower() == _rispostaText.ToLower()) {
			
			if(OnOK != null) {
				OnOK(_password);
			}
		}
		else {
			if(OnError != null) {
				OnError();
			}
		}
	}

	void	Start() {
		
	}

	void	Update() {
		
	}

	// delegate to ON OK
	public delegate void DelegateOnOK(string pass);
	public event DelegateOnOK OnOK;

	public delegate void DelegateOnError();
	public event DelegateOnError OnError;
}
