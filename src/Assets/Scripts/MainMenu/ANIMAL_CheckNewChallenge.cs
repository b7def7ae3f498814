using UnityEngine;
using System.Collections;

/// <summary>
/// Controlla sul server se ci sono sfide di altri giocatori da accettare (partite in attesa
/// non create dal giocatore) e lo dice con OnPlayerHaveChallenge / OnPlayerNoChallenge.
/// </summary>
public class ANIMAL_CheckNewChallenge : MonoBehaviour
{
	public delegate void DelegatePlayerHaveChallenge();
	public static event DelegatePlayerHaveChallenge OnPlayerHaveChallenge;

	public delegate void DelegatePlayerNoChallenge();
	public static event DelegatePlayerNoChallenge OnPlayerNoChallenge;

	public void Check()
	{
		StartCoroutine(__check());
	}

	IEnumerator __check()
	{
		yield return new WaitForEndOfFrame();

		WWWForm form = new WWWForm();
		form.AddField("user_id", ANIMAL_GameData.Instance.Player.GetID().ToString());
		form.AddField("filter", ((int)ANIMAL_ServerCommands.MathFilter.kInAttesa).ToString());
		form.AddField("count", "50");
		form.AddField("version", ANIMAL_GameVersion.Version.ToString());

		Debug.Log("*** WWW:__checkNewChallenge");
		WWW www = new WWW(ANIMAL_Urls.kMatchFilter, form);

		yield return www;

		bool challenge = false;

		if (!string.IsNullOrEmpty(www.error))
		{
			DebugConsole.LogError(www.error);
		}
		else
		{
			Debug.Log(www.text);
			ANIMAL_ServerProtocol.RESULT result = ANIMAL_ServerProtocol.Parse_CommandFilterMatch(www.text);
			if (result != null && result._filterMatch != null)
			{
				foreach (ANIMAL_ServerProtocol.FILTER_MATCH.Data match in result._filterMatch._matches)
				{
					// la sfida l'ha creata un altro giocatore
					if (match._user1_id != ANIMAL_GameData.Instance.Player.GetID())
					{
						challenge = true;
						break;
					}
				}
			}
		}

		if (challenge)
		{
			if (OnPlayerHaveChallenge != null)
				OnPlayerHaveChallenge();
		}
		else
		{
			if (OnPlayerNoChallenge != null)
				OnPlayerNoChallenge();
		}
	}
}
