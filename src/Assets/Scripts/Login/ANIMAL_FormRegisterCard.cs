/*
 * Passes the typed card code out through OnRegisterCard and an exit request through OnClose. Each
 * event is raised only when a handler is attached.
 */
using UnityEngine;

public class ANIMAL_FormRegisterCard : MonoBehaviour {

	public	tk2dUITextInput	_code;

	void	OnRegister() {
		if(OnRegisterCard != null) {
			OnRegisterCard(_code.Text);
		}
	}

	void	OnExit() {
		if(OnClose != null) {
			OnClose();
		}
	}

	void	Start() {

	}

	void	Update() {

	}

	public delegate void DelegateRegisterCard(string code);
	public event DelegateRegisterCard OnRegisterCard;

	public delegate void DelegateClose();
	public event DelegateClose OnClose;
}
