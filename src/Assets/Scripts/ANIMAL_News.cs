using UnityEngine;
using System.Collections;
using System.Xml.Linq;

/// <summary>
/// Finestra delle novita': scarica news.xml (&lt;news&gt;&lt;new text="..."/&gt;...&lt;/news&gt;),
/// ne mostra i testi; il tasto di uscita chiude con OnClose.
/// </summary>
public class ANIMAL_News : MonoBehaviour {

	public delegate void DelegateClose();
	public static event DelegateClose OnClose;

	public tk2dTextMesh _text;

	void Start () {
		_text.text = Util_Texts.getText(20000);
		StartCoroutine(__download());
	}

	IEnumerator __download() {
		Debug.Log("*** WWW:__news");
		WWW www = new WWW(ANIMAL_Urls.kNewsUrl);

		yield return www;

		if (!string.IsNullOrEmpty(www.error)) {
			DebugConsole.LogError(www.error);
			_text.text = string.Empty;
			yield break;
		}

		Debug.Log(www.text);

		string news = string.Empty;
		XDocument xml = XDocument.Parse(www.text);
		foreach (XElement node in xml.Root.Elements("new")) {
			news += node.Attribute("text").Value + "\n";
		}
		_text.text = news;
	}

	void OnExit() {
		if (OnClose != null)
			OnClose();
	}
}
