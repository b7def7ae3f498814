/*
 * Wraps Unity's Social API in a singleton kept across scene loads. A second instance destroys its
 * own object. Authentication and score results are only logged, and ReportScore quietly does
 * nothing unless the user is authenticated.
 */
using UnityEngine;

/// <summary>
/// Game Center (Social di Unity): accesso del giocatore e punteggi in classifica.
/// </summary>
public class GameCenter : MonoBehaviour
{
	static GameCenter _instance = null;

	public static GameCenter Instance
	{
		get { return _instance; }
	}

	void Awake()
	{
		if (_instance != null && _instance != this)
		{
			Destroy(gameObject);
			return;
		}

		_instance = this;
		DontDestroyOnLoad(gameObject);
	}

	public bool IsAuthenticated()
	{
		return Social.localUser.authenticated;
	}

	public void Authenticate()
	{
		Social.localUser.Authenticate(delegate(bool success)
		{
			Debug.Log("*** GameCenter authenticate: " + success.ToString());
		});
	}

	public void ReportScore(string leaderboardID, int score)
	{
		if (!IsAuthenticated())
			return;

		Social.ReportScore(score, leaderboardID, delegate(bool success)
		{
			Debug.Log("*** GameCenter report score " + leaderboardID + " " + score.ToString() + ": " + success.ToString());
		});
	}
}
