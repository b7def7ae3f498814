/*
 * Keeps one persistent instance that, while enabled, repeatedly posts the game version to a ping
 * URL and publishes the outcome through static state and events. Each round waits the configured
 * interval, then sets IsConnect and raises OnPingDone on a non-empty reply, or OnPingError once
 * per run of failures.
 */
using UnityEngine;
using System.Collections;

public class ANIMAL_ServerPingWWW : MonoBehaviour
{
    public delegate void PingDone();

    public delegate void PingError();

    private const string IPServer = "https://www.google.it";
    private static ANIMAL_ServerPingWWW _instance = null;
    bool _checkError;

    public static event PingDone OnPingDone;

    public static event PingError OnPingError;

    public static bool IsConnect;

    private bool _busy = false;

    public float _constTimeToNextPing = 2.0f;

    void Awake()
    {
        DebugConsole.Log("ANIMAL_ServerPingWWW: Awake");
        // Only the first instance survives scene loads; later copies destroy their own GameObject.
        if (_instance == null)
        {
            DontDestroyOnLoad(gameObject);
            _instance = this;
        }
        else if (_instance != this)
        {
            Destroy(gameObject);
        }
    }

    void OnEnable()
    {
        DebugConsole.Log("ANIMAL_ServerPingWWW: OnEnable");
        StartCoroutine(__check());
    }

    void OnDisable()
    {
        DebugConsole.Log("ANIMAL_ServerPingWWW: OnDisable");
        // Stops the polling loop; re-enabling starts a fresh one.
        StopAllCoroutines();
    }

    IEnumerator __check()
    {
        while (true)
        {
            yield return new WaitForSeconds(_constTimeToNextPing);
            DebugConsole.Log("ANIMAL_ServerPingWWW: __check");
            WWWForm form = new WWWForm();
            form.AddField("version", ANIMAL_GameVersion.Version.ToString());
            var www = new WWW(ANIMAL_Urls.kServerPing, form);
            yield return www;
            // An empty body counts as failure even without a transport error.
            if (!string.IsNullOrEmpty(www.error) || string.IsNullOrEmpty(www.text))
            {
                DebugConsole.Log("ANIMAL_ServerPingWWW: 3");
                Debug.LogWarning(www.error);
                DebugConsole.Log(www.error);
                IsConnect = false;
                // _checkError suppresses repeat error events until a success clears it, so
                // listeners hear about an outage once.
                if (OnPingError != null && !_checkError)
                {
                    DebugConsole.Log("*** Internet Error");
                    Debug.LogWarning("*** Internet Error");
                    _checkError = true;
                    OnPingError();
                }
            }
            else
            {
                DebugConsole.Log("*** Internet done!");
                _checkError = false;
                IsConnect = true;

                // Unlike errors, success is raised on every successful round.
                if (OnPingDone != null)
                {
                    OnPingDone();
                }
            }
        }
    }

    void CheckInternetConnection()
    {
    }
}
