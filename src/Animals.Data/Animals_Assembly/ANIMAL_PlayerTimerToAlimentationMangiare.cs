/*
 * Works like the drink timer but under its own PlayerPrefs key: the static count grows with frame
 * time, is clamped at 10 seconds, and its 0..1 ratio is exposed statically.
 */
using UnityEngine;

public class ANIMAL_PlayerTimerToAlimentationMangiare : MonoBehaviour
{
    public static float _timerToAlimentation;
    private static float _counterToAlimentation;
    private static float _maxTimerToAlimentation = 10;    
    public static float _rapTimerToAlimentation;

    public bool isEnableAlimentation
    {
        // True only once the clamped count has reached the 10-second limit; ResetTimers empties it
        // again.
        get { return _counterToAlimentation >= _maxTimerToAlimentation; }
    }

    public static void ResetTimers()
    {
        _counterToAlimentation = 0f;
    }

    public void Start()
    {
        // GetFloat returns 0 when the key was never stored, so a first run starts empty.
        _counterToAlimentation = PlayerPrefs.GetFloat("_counterToAlimentation_mangiare");
    }

    void OnEnable()
    {
        InvokeRepeating("Save", 0.5f, 0.5f);
    }

    void OnDisable()
    {
        CancelInvoke();
    }

    void Save()
    {
        PlayerPrefs.SetFloat("_counterToAlimentation_mangiare", _counterToAlimentation);
        PlayerPrefs.Save();
    }

    void Update()
    {
        _counterToAlimentation += Time.deltaTime;
        if (_counterToAlimentation > _maxTimerToAlimentation)
            _counterToAlimentation = _maxTimerToAlimentation;
        _rapTimerToAlimentation = _counterToAlimentation / _maxTimerToAlimentation;        
    }
}
