/*
 * Shows and changes whether one avatar is among the current player's favourites, using two star
 * objects: _starOn when it is a favourite and _starOff when it is not. Check stores the avatar id
 * and asks the server for its status, while AddToFavourite and the delete paths post to their own
 * endpoints and set the stars from the reply. RemoveFromFavourite raises OnFavoriteBeforeDelete
 * and opens a yes/no box. Either answer closes the box and raises OnFavoriteAfterDelete, but only
 * OK sends the delete. Every reply is read as XML with a result root, and negative error ids are
 * logged.
 */
using UnityEngine;
using System.Collections;
using System.Xml.Linq;

public class ANIMAL_FavoriteStar : MonoBehaviour {
	
	public delegate void DelegateBeforeDelete();
	/// <summary>
	/// Static, so listeners subscribe on the class and hear it from any star; raised just before
	/// the confirmation box is created.
	/// </summary>
	public static event DelegateBeforeDelete OnFavoriteBeforeDelete;

	public delegate void DelegateAfterDelete();
	/// <summary>
	/// Raised after the removal prompt is answered either way, and also on removal without a
	/// prompt.
	/// </summary>
	public static event DelegateAfterDelete OnFavoriteAfterDelete;

	public GameObject _prefabsQuestions;
	public GameObject _starOn;
	public GameObject _starOff;
	/// <summary>
	/// Avatar shown by this star. Check sets it, and the add and remove calls reuse it, so it must
	/// be set before they are used.
	/// </summary>
	public int _idAvatar;
	
	private GameObject _question;

	/// <summary>
	/// Posts the player id, the avatar id and the game version. The stars start off and light only
	/// when the reply's players node has a count above zero.
	/// </summary>
	IEnumerator __getStatus(int avatarID){

		yield return new WaitForEndOfFrame();

		
		string url = ANIMAL_Urls.kAvatarFavoriteGETbyID;
		// Fallback id, used when there is no game data instance or the player's id is negative.
		int user_id = 77940;
		if (ANIMAL_GameData.Instance != null){
			user_id = ANIMAL_GameData.Instance.Player.GetID ();
			if (user_id<0)
				user_id = 77940;
		}
		
		WWWForm form = new WWWForm();
		form.AddField("user_id", user_id.ToString ());
		form.AddField("avatar_id", avatarID.ToString ());
		form.AddField("version", ANIMAL_GameVersion.Version.ToString ());
		
		WWW www = new WWW(url, form);
		
		// Adds up frame time while polling. Past 2 seconds the error is logged and registered, and
		// the coroutine ends with the stars unchanged.
		float timeout = 0;
		
		while (!www.isDone){
			yield return new WaitForEndOfFrame();
			timeout+=Time.deltaTime;
			if (timeout > 2){
				Debug.LogWarning("*** timeout: "+url);DebugConsole.LogError(www.error);
				ANIMAL_ServerCallback.CallRegisterError(www.error);
				yield break;
			}
		}
		
		if (!string.IsNullOrEmpty(www.error)){
			DebugConsole.LogError(www.error);
			ANIMAL_ServerCallback.CallRegisterError(www.error);
			
		}
		else{
			Debug.Log (www.text);
			// Errors raised here, such as malformed XML or a missing id or count attribute, are
			// caught and only logged.
			try{
				XDocument xml = XDocument.Parse(www.text);
				
				if (xml!=null){
					XElement nodeResult = xml.Element("result");
					if (nodeResult!=null){
						XElement errorNode = nodeResult.Element ("error");
						if (errorNode!=null){
							int id = int.Parse(errorNode.Attribute("id").Value);
							
							if (id<0){
								DebugConsole.LogError(ANIMAL_ServerProtocol.ReturnStringError(id));
							}
						}

						// Example: <result><players count="2"/></result> lights the star, while
						// count 0 or no players node leaves it off.
						_starOn.SetActive(false);
						_starOff.SetActive(true);

						XElement avatarsNode = nodeResult.Element ("players");
						if (avatarsNode!=null){
							int count = int.Parse (avatarsNode.Attribute("count").Value);
							if (count>0){
								_starOn.SetActive(true);
								_starOff.SetActive(false);
							}
						}
					}
				}
				else{
					Debug.LogWarning("*** ERRORE query "+url);
				}
			}
			catch (System.Exception e) {
				Debug.LogWarning(e.Message);
			}
		}
	}
	
	
	
	
	
	
	/// <summary>
	/// Reads the player id straight from ANIMAL_GameData.Instance, with no fallback, and waits on
	/// the request with no time limit. Whenever a result root comes back, the star lights, even if
	/// an error node is present.
	/// </summary>
	IEnumerator __addToFavorite(int avatarID){
		
		string url = ANIMAL_Urls.kAvatarFavoriteSET;
		
		yield return new WaitForEndOfFrame();
		
		WWWForm form = new WWWForm();
		form.AddField("user_id", ANIMAL_GameData.Instance.Player.GetID().ToString ());
		form.AddField("id_favourite", avatarID.ToString ());
		form.AddField("version", ANIMAL_GameVersion.Version.ToString ());
		
		
		Debug.Log ("*** WWW:__addToFavorite");
		
		WWW www = new WWW(url, form);
		
		float t = Time.time;
		
		yield return www;
		Debug.LogWarning("*** query time: "+(Time.time-t).ToString()+"sec");
		
		if (!string.IsNullOrEmpty(www.error)){
			DebugConsole.LogError (www.error);
			ANIMAL_ServerCallback.CallRegisterError(www.error);
			
		}
		else{
			Debug.Log (www.text);
			XDocument xml = XDocument.Parse(www.text);
			
			if (xml!=null){
				XElement nodeResult = xml.Element("result");
				if (nodeResult!=null){
					XElement messageNode = nodeResult.Element ("message");
					if (messageNode!=null){
						DebugConsole.Log(nodeResult.ToString());
						Debug.LogWarning(nodeResult.ToString());
					}
					XElement errorNode = nodeResult.Element ("error");
					if (errorNode!=null){
						int id = int.Parse(errorNode.Attribute("id").Value);
						
						if (id<0){
							DebugConsole.LogError(ANIMAL_ServerProtocol.ReturnStringError(id));
						}
					}

					_starOn.SetActive(true);
					_starOff.SetActive(false);

				}
			}
			else{
				Debug.LogWarning("*** ERRORE query "+url);
			}
			
		}
	}
	
	
	
	
	
	
	/// <summary>
	/// Same flow as __addToFavorite but against the delete endpoint. It sends no version field and
	/// switches to the unlit star on any result root.
	/// </summary>
	IEnumerator __deleteToFavorite(int avatarID){
		
		string url = ANIMAL_Urls.kAvatarFavoriteDELETE;
		
		yield return new WaitForEndOfFrame();
		
		WWWForm form = new WWWForm();
		form.AddField("user_id", ANIMAL_GameData.Instance.Player.GetID().ToString ());
		form.AddField("id_favourite", avatarID.ToString ());
		
		
		Debug.Log ("*** WWW:__addToFavorite");
		
		WWW www = new WWW(url, form);
		
		float t = Time.time;
		
		yield return www;
		Debug.LogWarning("*** query time: "+(Time.time-t).ToString()+"sec");
		
		if (!string.IsNullOrEmpty(www.error)){
			DebugConsole.LogError (www.error);
			ANIMAL_ServerCallback.CallRegisterError(www.error);
			
		}
		else{
			Debug.Log (www.text);
			XDocument xml = XDocument.Parse(www.text);
			
			if (xml!=null){
				XElement nodeResult = xml.Element("result");
				if (nodeResult!=null){
					XElement messageNode = nodeResult.Element ("message");
					if (messageNode!=null){
						DebugConsole.Log(nodeResult.ToString());
						Debug.LogWarning(nodeResult.ToString());
					}
					XElement errorNode = nodeResult.Element ("error");
					if (errorNode!=null){
						int id = int.Parse(errorNode.Attribute("id").Value);
						
						if (id<0){
							DebugConsole.LogError(ANIMAL_ServerProtocol.ReturnStringError(id));
						}
					}

					_starOn.SetActive(false);
					_starOff.SetActive(true);

				}
			}
			else{
				Debug.LogWarning("*** ERRORE query "+url);
			}
			
		}
	}


	/// <summary>
	/// Selects the avatar and fetches its status; the add and remove methods act on the id stored
	/// here.
	/// </summary>
	public void Check(int avatarID){
		_idAvatar = avatarID;
		StartCoroutine (__getStatus (_idAvatar));
	}

	public void AddToFavourite(){
		StartCoroutine (__addToFavorite (_idAvatar));
	}

	/// <summary>
	/// Disables the lit star's tk2dUIItem while the box is open; HandleOnOK and HandleOnNO enable
	/// it again.
	/// </summary>
	public void RemoveFromFavourite(){
		if (OnFavoriteBeforeDelete!=null)
			OnFavoriteBeforeDelete();
		 
		_question = Instantiate(_prefabsQuestions) as GameObject;
		_question.GetComponent<ANIMAL_FormMessageBox>().OnNO += HandleOnNO;
		_question.GetComponent<ANIMAL_FormMessageBox>().OnOK += HandleOnOK;
		
		_question.GetComponent<ANIMAL_FormMessageBox>().setCaption(string.Empty);
		_question.GetComponent<ANIMAL_FormMessageBox>().setText(Util_Texts.getText (23));
		
		_question.GetComponent<ANIMAL_FormMessageBox>().DisableBackground();
		_question.GetComponent<ANIMAL_FormMessageBox>().DisableAvatar();
		
		_question.SetActive (true);
		_starOn.GetComponent<tk2dUIItem>().enabled = false;

	}

	/// <summary>
	/// Skips both the prompt and OnFavoriteBeforeDelete, but still raises OnFavoriteAfterDelete
	/// before sending the delete.
	/// </summary>
	public void RemoveFromFavouriteWithOutAlert(){
		_starOn.GetComponent<tk2dUIItem>().enabled = true;
		
		if (OnFavoriteAfterDelete!=null)
			OnFavoriteAfterDelete();

		StartCoroutine (__deleteToFavorite (_idAvatar));
	}
	
	/// <summary>
	/// Removes both handlers before destroying the box, then continues exactly like the no-alert
	/// removal.
	/// </summary>
	private void HandleOnOK ()
	{
		_question.GetComponent<ANIMAL_FormMessageBox>().OnNO -= HandleOnNO;
		_question.GetComponent<ANIMAL_FormMessageBox>().OnOK -= HandleOnOK;
		
		Destroy(_question);
		
		_starOn.GetComponent<tk2dUIItem>().enabled = true;

		if (OnFavoriteAfterDelete!=null)
			OnFavoriteAfterDelete();

		StartCoroutine (__deleteToFavorite (_idAvatar));
	}
	
	/// <summary>
	/// Cancels without deleting, but still raises OnFavoriteAfterDelete, so each
	/// OnFavoriteBeforeDelete is followed by a closing call.
	/// </summary>
	private void HandleOnNO ()
	{
		_question.GetComponent<ANIMAL_FormMessageBox>().OnNO -= HandleOnNO;
		_question.GetComponent<ANIMAL_FormMessageBox>().OnOK -= HandleOnOK;
		
		Destroy(_question);
		
		_starOn.GetComponent<tk2dUIItem>().enabled = true;

		if (OnFavoriteAfterDelete!=null)
			OnFavoriteAfterDelete();
	}

	void Start () {
		
		_starOn.gameObject.SetActive(false);
		_starOff.gameObject.SetActive(true);
	}
	
	// Update is called once per frame
	void Update () {

	}
}
