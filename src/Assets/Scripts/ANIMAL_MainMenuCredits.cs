/*
 * Plays the credits music and spawns credit text lines from a template under a camera anchor,
 * taking each line's text, colour and scale from consecutive text codes. Update spawns a line per
 * interval and destroys lines that rise above local y 7. OnFinished fires when the last line is
 * removed, or when a tap or click skips the credits, which also destroys all lines and stops
 * updates.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class ANIMAL_MainMenuCredits : MonoBehaviour
{
	#region INSPECTOR -----------
    public tk2dCameraAnchor _anchor;
    public GameObject _templateTextCredits;
	private float _timeToNext = 0;
	public float _timeToNextElement = 0.5f;
	/// <summary>
	/// Code of the next line; goes up by one per line spawned.
	/// </summary>
	private int _codeCredits = 10000;
	private List<GameObject> _objects = new List<GameObject> ();
	public delegate void DelegateFinished();
	public event DelegateFinished OnFinished;
	bool _enable = true;
	#endregion -----------
	
	#region FUNCTIONS -----------
	private void Start ()
	{
        ANIMAL_MusicManager.Credits();

		_timeToNext = 0;
		_codeCredits = 10000;
		
		if (_anchor == null && GameObject.Find("Anchor (LowerCenter)") != null)
		{
		    _anchor = GameObject.Find("Anchor (LowerCenter)").GetComponent<tk2dCameraAnchor>();
		}
	}
	#endregion ------------------
	
	#region METHODS -----------
	
	/// <summary>
	/// Returns false without spawning when no text exists for the current code, so that code is
	/// retried at the next interval.
	/// </summary>
	bool AddString()
	{
        Color color;
        float scale;
        string text = Util_Texts.getText(_codeCredits, out color, out scale);
        if (text.Contains("No text n."))
            return false;
        
        GameObject t = (GameObject)GameObject.Instantiate(_templateTextCredits);
		t.SetActive(true);
		t.GetComponent<tk2dTextMesh>().text = text;
        // Scales x and y by the per-line factor and keeps z.
        t.GetComponent<tk2dTextMesh>().scale = new Vector3(t.GetComponent<tk2dTextMesh>().scale.x * scale, 
                                                           t.GetComponent<tk2dTextMesh>().scale.y * scale,
                                                           t.GetComponent<tk2dTextMesh>().scale.z);
        t.GetComponent<tk2dTextMesh>().color = color;
		t.transform.parent = _anchor.transform;
		t.transform.position = Vector3.zero;
		t.transform.localPosition = new Vector3(0, -0.5f, 0);
		_codeCredits ++;
		_objects.Add(t);
        return true;
	}
	private void Update ()
	{
		if (!_enable)
			return;

		_timeToNext += Time.deltaTime;
		if (_timeToNext > _timeToNextElement)
		{
			_timeToNext = 0;
			AddString();
		}
		
		if (_objects.Count > 0)
		{
			// Walks backwards so removing an entry doesn't skip the next one.
			for (int i = _objects.Count -1; i >= 0; i--)
			{
				GameObject t = _objects[i];
				
				if (t.transform.localPosition.y > 7)
				{
					_objects.Remove(t);
					Destroy(t);
				}
			}

            // This check runs only when lines existed at the start of the block, so OnFinished
            // fires in the frame the last line goes.
            if (_objects.Count == 0)
            {
                if (OnFinished != null)
                    OnFinished();
            }

			if (Input.touchCount > 0)
			{
				Touch g = Input.touches[0];
				if(g.phase == TouchPhase.Ended)
				{
                    if (OnFinished != null)
                        OnFinished();

                    _enable = false;
					for (int i = 0; i < _objects.Count; i++) 
					{
						Destroy(_objects[i]);
					}
					_objects.Clear();
				}
			}

			// The _enable check stops a touch and a click in the same frame from firing OnFinished
			// twice.
			if (_enable && Input.GetMouseButtonUp(0))
			{
                if (OnFinished != null)
                    OnFinished();
                
                _enable = false;
				for (int i = 0; i < _objects.Count; i++) 
				{
					Destroy(_objects[i]);
				}
				_objects.Clear();
			}
		}
	}

	#endregion ---------
}
