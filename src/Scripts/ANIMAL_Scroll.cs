using UnityEngine;

/// <summary>
/// Scroll della camera trascinando con il dito (o il mouse): la hall con gli avatar, le stanze del dungeon.
/// </summary>
public class ANIMAL_Scroll : MonoBehaviour {

	[Header("Limiti della camera")]
	public float _minX = -10f;
	public float _maxX = 10f;
	public float _minY = 0f;
	public float _maxY = 0f;

	[Header("Unita' per pixel trascinato")]
	[Space(10f)]
	public float _speed = 0.01f;

	bool	_enabled = true;
	bool	_touch = false;
	Vector3	_lastPosition;
	Vector3	_startPosition;

	public bool Enabled
	{
		get { return _enabled; }
		set
		{
			_enabled = value;
			_touch = false;
		}
	}

	void Awake()
	{
		_startPosition = transform.position;
	}

	/// <summary>
	/// Riporta la camera alla posizione di partenza
	/// </summary>
	public void Reset()
	{
		_touch = false;
		transform.position = _startPosition;
	}

	public void ForseCameraToThisPosition(float x, float y)
	{
		transform.position = new Vector3(x, y, transform.position.z);
	}

	void Update()
	{
		if (!_enabled)
			return;

		if (Input.GetMouseButtonDown(0))
		{
			_touch = true;
			_lastPosition = Input.mousePosition;
		}
		else if (_touch && Input.GetMouseButton(0))
		{
			Vector3 delta = Input.mousePosition - _lastPosition;
			_lastPosition = Input.mousePosition;

			float x = Mathf.Clamp(transform.position.x - delta.x * _speed, _minX, _maxX);
			float y = Mathf.Clamp(transform.position.y - delta.y * _speed, _minY, _maxY);
			transform.position = new Vector3(x, y, transform.position.z);
		}

		if (Input.GetMouseButtonUp(0))
			_touch = false;
	}
}
