/*
 * Drives a loading screen. Callers set a step count and advance it, and Update turns the ratio of
 * steps into the progress bar value. While the object is enabled, a coroutine animates trailing
 * dots after a localized caption. Hide starts an exit in which the two background halves slide
 * apart and the bar, skin and text fade. Once the bar's alpha drops below zero, the screen clears
 * the static instance, fires _finishedEvent and destroys its GameObject.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ANIMAL_GameLoading : MonoBehaviour {
	private static ANIMAL_GameLoading _instance;

	public tk2dUIProgressBar _progressBar;
    public tk2dClippedSprite _bar;
    public tk2dSprite _barSkin;
	public tk2dSprite _backgroundLeft;
	public tk2dSprite _backgroundRight;
	public tk2dSprite _background;
	public tk2dTextMesh _text;
    public UnityEngine.Events.UnityEvent _finishedEvent;

	int _maxSteps = 10;
	int _currentSteps;

    bool _hide;

	public static ANIMAL_GameLoading Instance
	{
		get { return _instance; }
	}

	public void SetMaxSteps(int steps)
	{
		_maxSteps = steps;
	}

	public void NextSteps()
	{
		// Capped at _maxSteps, so extra calls keep the bar full; e.g. with 10 steps an eleventh
		// call still leaves 10.
		++_currentSteps;
		if(_currentSteps>_maxSteps)
		{
			_currentSteps = _maxSteps;
		}
	}

    public void Hide()
    {
        _hide = true;

        Util_AudioManager.Play("Porta_Apre");
    }

	void Awake()
	{
		_instance = this;
	}
	
	void Start()
	{
	}

    void OnEnable()
    {
        StartCoroutine(__loading());
    }

    void OnDisable()
    {
        StopAllCoroutines();
    }

    IEnumerator __loading()
    {
        
        string text = Util_Texts.getText(20000);
        while(true)
        {
            _text.text = text + ".";
            yield return new WaitForSeconds(0.1f);
            _text.text = text + "..";
            yield return new WaitForSeconds(0.1f);
            _text.text = text + "...";
            yield return new WaitForSeconds(0.1f);
            _text.text = text;
        }
    }

	void Update()
	{
        float prog = (float)_currentSteps / (float)_maxSteps;
        if (prog > 1.0f)
            prog = 1.0f;
		_progressBar.Value = prog;

        if (_hide)
        {
            Vector3 scaleL = _backgroundLeft.gameObject.transform.localPosition;
            Vector3 scaleR = _backgroundRight.gameObject.transform.localPosition;

            // Each half moves 10 local units per second, the left one toward negative x and the
            // right one toward positive x.
            scaleL.x -= Time.deltaTime * 10;
            scaleR.x += Time.deltaTime * 10;

            _backgroundLeft.gameObject.transform.localPosition = scaleL;
            _backgroundRight.gameObject.transform.localPosition = scaleR;

            Color color = _bar.color;
            // The bar fades at 0.5 alpha per second, so from full alpha the exit lasts about two
            // seconds, while the skin and text fade twice as fast.
            color.a -= Time.deltaTime *0.5f;
            if(color.a<0)
            {
                _instance = null;

                if (_finishedEvent != null)
                    _finishedEvent.Invoke();

                GameObject.Destroy(gameObject);
            }

            _bar.color = color;
            //  background
            _background.color = new Color(0,0,0, color.a);


            Color br = _barSkin.color;
            br.a -= Time.deltaTime;
            _barSkin.color = br;

            Color tr = _text.color;
            tr.a -= Time.deltaTime;
            _text.color = tr;
        }
	}
}
