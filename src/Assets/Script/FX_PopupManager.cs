/*
 * Queues popup objects and releases them one at a time. AddPopup instantiates the _popup prefab,
 * fills in its FX_Popup, deactivates it and appends it; Update activates the oldest queued popup
 * every 0.1 seconds. An inactive popup does not update, so its fade starts only on release: five
 * popups added in one frame appear over about half a second.
 */
using UnityEngine;
using System.Collections.Generic;

public class FX_PopupManager : MonoBehaviour {

    public GameObject _popup;
    float _timeToNextPopup = 0.1f;

    private static FX_PopupManager _instance;
    public static FX_PopupManager getInstance()
    {
        return _instance;
    }

    List<GameObject> _queuePopups = new List<GameObject>();

    public void AddPopup(string text, Vector3 position, Color color)
    {
        GameObject go = (GameObject)Instantiate(_popup);
        // x is jittered by up to ±0.4 world units. Parenting keeps the world position, and the
        // scale of 32 is then applied in the parent's space.
        go.transform.position = new Vector3(position.x + Random.Range(-0.400f, 0.400f), position.y, position.z);
        go.transform.parent = this.transform;
        go.transform.localScale = new Vector3(32, 32, 32);

        go.GetComponent<FX_Popup>().Text = text;
        go.GetComponent<FX_Popup>().TextColor = color;
        go.SetActive(false);

        _queuePopups.Add(go);
    }

    public void AddPopup(string text, Vector3 position)
    {
        GameObject go = (GameObject)Instantiate(_popup);
        go.transform.position = new Vector3(position.x + Random.Range(-0.400f, 0.400f), position.y, position.z);
        go.transform.parent = this.transform;
        go.transform.localScale = new Vector3(32, 32, 32);
        
        go.GetComponent<FX_Popup>().Text = text;
        go.SetActive(false);

        _queuePopups.Add(go);
    }

    // Use this for initialization
    void Awake () {
        if (_instance != null && _instance != this)
        {
            GameObject.Destroy(this.gameObject);
        }
        else
        {
            _instance = this;
        }

    }

    void Start()
    {
	}
	
	// Update is called once per frame
	void Update () {

        _timeToNextPopup -= Time.deltaTime;
        if(_timeToNextPopup < 0.0f)
        {
            // The timer resets even when the queue is empty, so a newly added popup can wait up to
            // 0.1 s.
            _timeToNextPopup = 0.1f;
            if (_queuePopups.Count > 0)
            {
                GameObject go = _queuePopups[0];
                go.SetActive(true);
                _queuePopups.Remove(go);
            }
        }
    }
}
