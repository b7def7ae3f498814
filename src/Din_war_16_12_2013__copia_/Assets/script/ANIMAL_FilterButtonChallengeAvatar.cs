/*
 * Fills one avatar row in a challenge list and reports presses on it. Setting Data finds the Name
 * and Info text meshes under the Skin child, copies the record, and writes the name and a results
 * summary. For a non-bot avatar on a different game version, it hides Button and shows the first
 * child named ButtonDisable. OnPressed raises the static OnPressButton event with the stored copy.
 */
using UnityEngine;

public class ANIMAL_FilterButtonChallengeAvatar : MonoBehaviour {

	public delegate void DelegatePressButton (ANIMAL_ServerProtocol.AVATAR Data);
	public static event DelegatePressButton OnPressButton;
	
	private ANIMAL_ServerProtocol.AVATAR _data;
	private tk2dTextMesh _user;
	private tk2dTextMesh _info;

	public ANIMAL_ServerProtocol.AVATAR Data {
		set {
			Transform _skin = transform.FindChild("Skin");
			_user = _skin.FindChild("Name").GetComponent<tk2dTextMesh>();
			_info = _skin.FindChild("Info").GetComponent<tk2dTextMesh>();
		
			// Copied field by field into a new record, which is what OnPressButton later sends.
			_data = new ANIMAL_ServerProtocol.AVATAR();
			_data._name = value._name;
			_data._id = value._id;
			_data._exp = value._exp;
			_data._grender = value._grender;
			_data._index_head = value._index_head;
			_data._index_body = value._index_body;
			_data._index_legs = value._index_legs;
			_data._index_hair = value._index_hair;
			_data._index_gadget = value._index_gadget;
			_data._index_color = value._index_color;
			_data._challenge_win = value._challenge_win;
			_data._challenge_lose = value._challenge_lose;
			_data._challenge_draw = value._challenge_draw;
			_data._online = value._online;
			_data._gold = value._gold;
			_data._version = value._version;
			_data._isBot = value._isBot;
			
			_user.text = _data._name;
			// Example: 5 wins, 2 draws and 3 losses give "V5 - P2 - S3 - G10", where the last
			// number is their sum.
			_info.text = "V" + value._challenge_win.ToString() + " - P" + value._challenge_draw.ToString() + " - S" + value._challenge_lose.ToString() + " - G" + ( value._challenge_win + value._challenge_lose + value._challenge_draw).ToString();
			if (value._version != ANIMAL_GameVersion.Version && !value._isBot){
				_skin.FindChild("Button").gameObject.SetActive(false);
				for (int i = 0;i<_skin.childCount;i++){
					GameObject child = _skin.GetChild(i).gameObject;
					if (child.name == "ButtonDisable"){
						child.SetActive(true);
						break;
					}
				}
				
				
				
			}
		}
	}

	private void OnPressed(){
		if (OnPressButton != null){
			OnPressButton(_data);
		}
	}
}
