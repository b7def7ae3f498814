/*
 * Keeps the _on and _off objects in step with the connection state, with exactly one of them
 * active at a time. Start sets them from ANIMAL_ServerPingWWW.IsConnect, and the ping done and
 * ping error events switch them after that.
 */
using UnityEngine;

public class ANIMAL_MenuUpdateWifi : MonoBehaviour {

    public GameObject _on;
    public GameObject _off;

    void OnEnable()
    {
        ANIMAL_ServerPingWWW.OnPingError += HandleOnInternetOffLine;
        ANIMAL_ServerPingWWW.OnPingDone += HandleOnInternetOnLine;

    }

    /// <summary>
    /// Unsubscribing keeps the static ping events from reaching a disabled indicator.
    /// </summary>
    void OnDisable()
    {
        ANIMAL_ServerPingWWW.OnPingError -= HandleOnInternetOffLine;
        ANIMAL_ServerPingWWW.OnPingDone -= HandleOnInternetOnLine;
    }

    // Use this for initialization
    void Start()
    {

        if (!ANIMAL_ServerPingWWW.IsConnect)
        {
            _on.SetActive(false);
            _off.SetActive(true);
        }
        else
        {
            _on.SetActive(true);
            _off.SetActive(false);
        }
    }

    void HandleOnInternetOnLine()
    {
        _on.SetActive(true);
        _off.SetActive(false);
    }

    void HandleOnInternetOffLine()
    {
        _on.SetActive(false);
        _off.SetActive(true);
    }
}
