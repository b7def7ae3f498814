using UnityEngine;

/// <summary>
/// Input unico per tocco e mouse, e il tasto back (Escape su Android).
/// </summary>
public class Util_Controller : MonoBehaviour
{
	public delegate void DelegateButtonBack(Util_Controller instance);
	public event DelegateButtonBack OnButtonBack;

	static Util_Controller _instance = null;

	public static Util_Controller Instance
	{
		get { return _instance; }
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
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			if (OnButtonBack != null)
				OnButtonBack(this);
		}
	}

	/// <summary>
	/// Tocco (o click) iniziato in questo frame
	/// </summary>
	public bool TouchOn()
	{
		if (Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Began)
			return true;

		return Input.GetMouseButtonDown(0);
	}

	/// <summary>
	/// Tocco (o click) finito in questo frame
	/// </summary>
	public bool TouchOff()
	{
		if (Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Ended)
			return true;

		return Input.GetMouseButtonUp(0);
	}

	/// <summary>
	/// Posizione del tocco (o del mouse) sullo schermo
	/// </summary>
	public Vector3 TouchPosition()
	{
		if (Input.touchCount > 0)
			return Input.GetTouch(0).position;

		return Input.mousePosition;
	}
}
