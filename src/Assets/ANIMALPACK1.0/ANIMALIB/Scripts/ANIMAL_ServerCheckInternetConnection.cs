/*
 * Polls for internet access and reports changes through static events. Start runs a coroutine that
 * calls IsConnected on a thread-pool thread and waits frame by frame for it to finish. It compares
 * the result with _state, raising OnInternetOffLine or OnInternetOnLine and updating _state and
 * _connect. Then it sleeps pool_check_internet_connection seconds.
 */
using System;
using System.Collections;
using System.IO;
using System.Net;
using UnityEngine;

//=======================================================

public class ANIMAL_ServerCheckInternetConnection : MonoBehaviour
{
	//===================================================================
	//CHECK CONNECTION
	[Serializable]
	public enum StateConnection
	{
		kUnkown = -1,
		kOffLine = 0,
		kOnLine
	}

	//===================================================================
	public StateConnection _state = StateConnection.kUnkown;
	public bool _connect = false;

	//===================================================================
	public float pool_check_internet_connection = 1.5f;

	//===================================================================
	public delegate void DelegateInternetOffLine();
	public static event DelegateInternetOffLine OnInternetOffLine;

	public delegate void DelegateInternetOnLine();
	public static event DelegateInternetOnLine OnInternetOnLine;

	//===================================================================
	//CHECK INTERNET CONNECTION
	private static string GetHtmlFromUri(string resource)
	{
		string html = string.Empty;
		HttpWebRequest req = (HttpWebRequest)WebRequest.Create(resource);

		req.Timeout = (int)5000;
		req.ReadWriteTimeout = (int)5000;
		try {
			using (HttpWebResponse resp = (HttpWebResponse)req.GetResponse()) {
				// Only status codes 200 through 298 count as success; any other result leaves html
				// empty, which IsConnected reads as offline.
				bool isSuccess = (int)resp.StatusCode < 299 && (int)resp.StatusCode >= 200;
				if (isSuccess) {
					using (StreamReader reader = new StreamReader(resp.GetResponseStream())) {
						char[] data = new char[80];
						// Reads at most 80 chars; unread slots stay '\0' and are still appended,
						// so any accepted response yields an 80-char string even from an empty
						// body.
						reader.Read(data, 0, data.Length);
						foreach (char c in data) {
							html += c;
						}
					}
				}
			}
		} catch {
			return string.Empty;
		}
		return html;
	}

	//=====================================
	// the setting ANIMAL_SERVER points the check at that server, as it does ANIMAL_Urls
	static string kHostedURL = string.IsNullOrEmpty(System.Environment.GetEnvironmentVariable("ANIMAL_SERVER")) ? "http://www.google.com" : ANIMAL_Urls.kServerPing;

	public static bool IsConnected(string hostedURL  = null)
	{
		if (hostedURL == null) hostedURL = kHostedURL;
		try {
			string HtmlText = GetHtmlFromUri(hostedURL);
			if (HtmlText == string.Empty) {
				return false;
			}
			return true;
		} catch (IOException e) {
			DebugConsole.LogError(e.ToString());
			return false;
		}
	}

	//INTERNET CONNECTION POOLING
	IEnumerator __checkInternetConnection()
	{
		while (true) {
			bool connected = false;
			bool checkDone = false;
			// The blocking request runs off the main thread so frames keep rendering during the up
			// to 5-second timeouts.
			System.Threading.ThreadPool.QueueUserWorkItem(_ => { connected = IsConnected(); checkDone = true; });
			while (!checkDone) {
				yield return null;
			}

			if ((connected && _state == StateConnection.kOffLine)
			     || (!connected && _state == StateConnection.kOnLine) || _state == StateConnection.kUnkown) {
				if (!connected) {
					_state = StateConnection.kOffLine;
					//call event
					if (OnInternetOffLine != null) {
						// Handlers run before _connect is updated, so reading _connect inside them
						// gives the previous value.
						OnInternetOffLine();
					}
					_connect = false;
				} else {
					_state = StateConnection.kOnLine;
					//call event
					if (OnInternetOnLine != null) {
						OnInternetOnLine();
					}
					_connect = true;
				}
			}

			yield return new WaitForSeconds(pool_check_internet_connection);
		}
	}		

	//=====================================

	void Start()
	{
		//pooling
		StartCoroutine(__checkInternetConnection());
	}
}
