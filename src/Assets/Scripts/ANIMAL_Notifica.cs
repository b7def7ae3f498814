using UnityEngine;
using System.Collections;

/// <summary>
/// Avviso delle novita' nella hall: scarica notifynews.txt e, se e' diverso dall'ultimo
/// letto, accende il tasto delle news. Save() lo segna come letto (PlayerPrefs "_notifica").
/// </summary>
public class ANIMAL_Notifica : MonoBehaviour {

	public GameObject _buttonNotice;

	private string _current = string.Empty;

	void OnEnable () {
		StartCoroutine(__check());
	}

	IEnumerator __check() {
		Debug.Log("*** WWW:__notifica");
		WWW www = new WWW(ANIMAL_Urls.kNotificaUrlNews);

		yield return www;

		if (!string.IsNullOrEmpty(www.error)) {
			DebugConsole.LogError(www.error);
			yield break;
		}

		_current = www.text.Trim();

		if (_current != string.Empty && _current != PlayerPrefs.GetString("_notifica", string.Empty)) {
			_buttonNotice.SetActive(true);
		}
	}

	public void Save() {
		PlayerPrefs.SetString("_notifica", _current);
		PlayerPrefs.Save();
	}
}
