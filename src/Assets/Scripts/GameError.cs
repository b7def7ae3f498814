using UnityEngine;
using UnityEngine.UI;

public class ANIMAL_GameError : MonoBehaviour {
    public static ANIMAL_GameError _instance;

    public Text _textError;
    public Image _background;

    public static ANIMAL_GameError Instance { get { return _instance; } }

    /// <summary>
    /// Shows the error panel with the message. Nothing here hides it again.
    /// </summary>
    public void Text(string text)
    {
        _background.gameObject.SetActive(true);
        _textError.text = text;
    }

    // Use this for initialization
	void Start () {
        // Instance stays null until Start runs, so callers from an earlier Awake get null.
        _instance = this;
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
