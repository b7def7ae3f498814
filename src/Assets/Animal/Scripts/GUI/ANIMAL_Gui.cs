/*
 * AddCoins starts a coroutine that posts the user id and the amount to ANIMAL_Urls.kCoinsAdd.
 * Update copies the static ANIMAL_BazarUserMonay._coins into the text mesh every frame, so the
 * label follows any change to that counter. Instance holds the most recently awakened component
 * and is cleared only when that same component is destroyed.
 */
using UnityEngine;
using System;
using System.Collections;

/// <summary>
/// Monete del giocatore nella GUI: AddCoins le accredita sul server (add_coins.php) e aggiorna il contatore.
/// </summary>
public class ANIMAL_Gui : MonoBehaviour
{
	[Header("Testo monete")]
	public tk2dTextMesh _text;

	private static ANIMAL_Gui _instance;

	public static ANIMAL_Gui Instance
	{
		get { return _instance; }
	}

	private IEnumerator __addCoins(int coins)
	{
		WWWForm form = new WWWForm();
		if (ANIMAL_GameData.Instance != null && ANIMAL_GameData.Instance.Player.GetID() >= 0)
		{
			form.AddField("user_id", ANIMAL_GameData.Instance.Player.GetID().ToString());
		}
		else
		{
			form.AddField("user_id", "77940");
		}
		form.AddField("coins", coins.ToString());

		Debug.Log("*** WWW:ANIMAL_Gui add coins by user id");
		WWW www = new WWW(ANIMAL_Urls.kCoinsAdd, form);
		yield return www;

		// The shared counter grows only after a reply with no error; a failed request is only
		// logged, and the coins are not added locally.
		if (!string.IsNullOrEmpty(www.error))
		{
			DebugConsole.LogError(www.error);
		}
		else
		{
			Debug.Log(www.text);
			ANIMAL_BazarUserMonay._coins += coins;
		}
	}

	public void AddCoins(int coins)
	{
		StartCoroutine(__addCoins(coins));
	}

	void Awake()
	{
		_instance = this;
	}

	void OnDestroy()
	{
		if (_instance == this)
			_instance = null;
	}

	void Update()
	{
		if (_text != null)
			_text.text = ANIMAL_BazarUserMonay._coins.ToString();
	}
}
