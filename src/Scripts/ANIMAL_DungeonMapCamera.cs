/*
 * Fakes a camera zoom by scaling another object. Enabling the component sets that object's scale
 * to _cameraZoom, and after Enable each Update lerps it toward 1 by the blur progress. For
 * example, zoom 2 at progress 0.5 gives 1.5, and the lerp stops once progress reaches 1.
 */
using UnityEngine;

public class ANIMAL_DungeonMapCamera : MonoBehaviour {
	[Header("Oggetto da scalere per simulare lo zoom")]
	public GameObject _objectToScale;

	[Header("tk2d Camera")]	
	[Space(10f)]
	public tk2dCamera _camera;

	bool _enable;


	[Space (10f)]
	[Range (1f, 2f)]
	[Header("Camera zoom")]
	public float _cameraZoom = 2f;

	public void Enable()
	{
	    _enable = true;
	}

    void OnEnable()
    {
		_objectToScale.transform.localScale = new Vector3(_cameraZoom, _cameraZoom, 1f);
	}

	void Start () {
	
	}

	void Update()
	{
		if(_enable)
		{
			float p = Util_CameraBlur.getInstance().Progress;
			if(p >= 1f)
			{
				_enable = false;			
			}
		
			float s = Mathf.Lerp(_cameraZoom, 1f, p);
			_objectToScale.transform.localScale = new Vector3(s, s, 1f);
		}
	}
}
