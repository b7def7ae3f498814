/*
 * Shows an avatar's experience and name and passes the stored AVATAR data to OnPressedChallenge
 * subscribers when OnPressed runs; Disable switches off the button component.
 */
using UnityEngine;

public class ANIMAL_AvatarBaloon : MonoBehaviour {

	public delegate void DelegatePressedChallenge(ANIMAL_ServerProtocol.AVATAR data);
	public event DelegatePressedChallenge OnPressedChallenge;

	public tk2dTextMesh _exp;
	public tk2dTextMesh _name;
	public tk2dUIItem _button;

	private ANIMAL_ServerProtocol.AVATAR _data;
	
	public void SetData(ANIMAL_ServerProtocol.AVATAR data){
		_data = data;
		_exp.text = data._exp.ToString();
		_name.text = data._name;
	}
	
	public void Disable(){
		_button.enabled = false;
	}
	
	private void OnPressed(){
		if(OnPressedChallenge != null){
			OnPressedChallenge(_data);
		}
	}
	
}
