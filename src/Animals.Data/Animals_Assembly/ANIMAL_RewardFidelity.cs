/*
 * Runs a daily loyalty streak each time the object is enabled. It fetches the last claimed date
 * and step count from the server, compares that date with today, and lights the rocks and progress
 * bar for steps already earned. It then animates the new step and posts the new count back. The
 * server calls are coroutines that report through callbacks, and the date they send is kept in a
 * shared field filled during the enable sequence.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.Events;
using System;

public class ANIMAL_RewardFidelity : MonoBehaviour
{
    [Serializable]
    public class OnRewardEarned : UnityEvent<int> { }

    public GameObject[] _rocks;
    public UnityEvent _onError;
    public UnityEvent _onFinished;
    public tk2dUIProgressBar _progressBar;
    public bool _test = false;
    public GameObject _noRewardMessage;
    public string _test_giorno = "18";
    private string _currentDate = string.Empty;

    public void Finished()
    {
        if (_onFinished != null)
        {
            _onFinished.Invoke();
        }
    }

    /// <summary>
    /// Posts the user id and stored date and reports the parsed reply minus one, or -1 on a network
    /// error or a non-numeric reply.
    /// </summary>
    private IEnumerator __fidelity_counter_get(int userid, Action<int> result)
    {
        yield return new WaitForEndOfFrame();

        WWWForm form = new WWWForm();
        form.AddField("user_id", userid);
        form.AddField("date", _currentDate);

        Debug.Log("*** WWW:__fidelity_counter_get");
        WWW www = new WWW(ANIMAL_Urls.kFidelityGet, form);
        yield return www;

        if (!string.IsNullOrEmpty(www.error))
        {
            DebugConsole.LogError(www.error);
            result(-1);
            yield break;
        }

        Debug.Log(www.text);

        int retValue = -1;
        if (int.TryParse(www.text, out retValue))
        {
            result(retValue - 1);
            yield break;
        }

        result(-1);
    }

    /// <summary>
    /// Same request shape as the counter query but to the reward address; errors and unparsable
    /// replies report -2, and a numeric reply is reported minus one.
    /// </summary>
    private IEnumerator __reward_fidelity(int userid, Action<int> result)
    {
        yield return new WaitForEndOfFrame();

        WWWForm form = new WWWForm();
        form.AddField("user_id", userid);
        form.AddField("date", _currentDate);

        Debug.Log("*** WWW:__reward_fidelity");
        WWW www = new WWW(ANIMAL_Urls.kFidelityReward, form);
        yield return www;

        if (!string.IsNullOrEmpty(www.error))
        {
            DebugConsole.LogError(www.error);
            result(-2);
            yield break;
        }

        Debug.Log(www.text);
        int retValue = -2;
        if (int.TryParse(www.text, out retValue))
        {
            result(retValue - 1);
            yield break;
        }

        result(-2);
    }

    /// <summary>
    /// Posts the date and step count; nothing is returned, and a failed or empty reply is only
    /// logged.
    /// </summary>
    private IEnumerator __daily_set(int userid, string date, int count)
    {
        yield return new WaitForEndOfFrame();

        WWWForm form = new WWWForm();
        form.AddField("user_id", userid);
        form.AddField("date", date);
        form.AddField("counter", count);

        Debug.Log("*** WWW:__reward_fidelity");
        WWW www = new WWW(ANIMAL_Urls.kDailySet, form);
        yield return www;

        if (!string.IsNullOrEmpty(www.error) || string.IsNullOrEmpty(www.text))
        {
            DebugConsole.LogError(www.error);
            yield break;
        }
    }

    /// <summary>
    /// Reply of the daily query: the stored date text, the step count, and whether the streak must
    /// start over.
    /// </summary>
    private struct DailyData
    {
        public string _data;
        public int _count;
        public bool _reset;
    }
    private IEnumerator __daily_get(int userid, Action<DailyData> result)
    {
        yield return new WaitForEndOfFrame();

        WWWForm form = new WWWForm();
        form.AddField("user_id", userid);
        form.AddField("date", _currentDate);

        Debug.Log("*** WWW:__reward_fidelity");
        WWW www = new WWW(ANIMAL_Urls.kDailyGet, form);
        yield return www;

        // With no usable reply the result is the current time, count -1 and a reset, so the enable
        // sequence treats it as a fresh streak.
        if (!string.IsNullOrEmpty(www.error) || string.IsNullOrEmpty(www.text))
        {
            DebugConsole.LogError(www.error);
            DailyData data = new DailyData();
            data._data = DateTime.Now.ToString();
            data._count = -1;
            data._reset = true;
            result(data);
            yield break;
        }
        Debug.Log(www.text);

        char[] splitters = { ';' };
        {
            // The reply is read as "date;count". A negative count becomes a reset, while a count
            // that fails to parse falls through to the current time with count -1 and no reset,
            // which the enable sequence sees as zero days passed.
            string[] data = www.text.Split(splitters);
            string _data = data[0];
            int _counter = 1;
            if (int.TryParse(data[1], out _counter))
            {
                DailyData d = new DailyData();
                if (_counter >= 0)
                {
                    d._data = _data;
                    d._count = _counter;
                }
                else
                {
                    d._data = DateTime.Now.ToString();
                    d._count = -1;
                    d._reset = true;
                }
                result(d);
                yield break;
            }
        }

        DailyData dataRet = new DailyData();
        dataRet._data = DateTime.Now.ToString();
        dataRet._count = -1;
        result(dataRet);
    }

    /// <summary>
    /// Shows the second child of each rock with index up to counter and sets the bar to counter/4,
    /// so counter 2 lights rocks 0 to 2 and fills half the bar, and counter -1 lights none.
    /// </summary>
    private IEnumerator __syncGFX(int counter)
    {
        for (int i = 0; i < _rocks.Length; ++i)
        {
            if (i <= counter)
            {
                _rocks[i].transform.GetChild(1).gameObject.SetActive(true);
            }
        }
        float currentProgressBar = (float)counter / 4;
        _progressBar.Value = currentProgressBar;
        transform.GetChild(0).gameObject.SetActive(true);
        yield return new WaitForEndOfFrame();
    }

    public void DeatroyAll()
    {
        gameObject.SetActive(false);
        Finished();
    }

    void OnEnable()
    {
        StartCoroutine(__onEnable());
    }

    private IEnumerator __onEnable()
    {
        int userid = 77940;
        if (ANIMAL_GameData.Instance != null)
            userid = ANIMAL_GameData.Instance.Player.GetID();

        DailyData dataServer = new DailyData();
        yield return __daily_get(userid, result => { dataServer = result; });

        Debug.Log(DateTime.Now);
        int m = DateTime.Now.Month;
        int d = DateTime.Now.Day;
        int y = DateTime.Now.Year;
        string data = DateTime.Now.ToString();

        Util_AudioManager.Play("VinciCartaSpeciale");

        // The fallback values come from DateTime.Now.ToString, so they parse here with the same
        // culture.
        DateTime serverData = DateTime.Parse(dataServer._data); 
        int counter = dataServer._count;

        string giorno = string.Empty;
        string mese = string.Empty;
        // Month and day are zero-padded, so month 3 and day 7 become "03" and "07"; hour, minute
        // and second are not padded.
        if (m < 10)
        {
            mese += "0" + m.ToString();
        }
        else
        {
            mese += m.ToString();
        }

        if (d < 10)
        {
            giorno += "0" + d.ToString();
        }
        else
        {
            giorno += d.ToString();
        }

        //test
        if (_test)
        {
            giorno = _test_giorno;
        }

        _currentDate = string.Format("{0}/{1}/{2} {3}:{4}:{5}",
            y.ToString(), mese, giorno, DateTime.Now.Hour.ToString(), DateTime.Now.Minute.ToString(), DateTime.Now.Second.ToString());

        // Only calendar dates are compared: a claim stored yesterday gives 1, the same day gives
        // 0, and anything older gives 2 or more.
        TimeSpan diff = DateTime.Parse(_currentDate).Date - serverData.Date;
        int day = diff.Days;
        Debug.Log(_currentDate);

        if (dataServer._reset)
        {
            day = 1;
            counter = -1;
        }

        // Already claimed today: show the current streak, then the no-reward message, and post
        // nothing.
        if (day == 0)
        {
            yield return __syncGFX(counter);
            yield return new WaitForSeconds(1f);
            _noRewardMessage.SetActive(true);
            yield break;
        }

        //reward
        if (day == 1)
        {
            // After the fifth step the streak wraps: a stored count of 4 becomes -1, so this claim
            // is step 0 again.
            if (counter + 1 > 4) counter = -1;
            yield return __syncGFX(counter);
        }
        //reset
        else
        {
            counter = -1;
            yield return __syncGFX(counter);
        }

        yield return new WaitForSeconds(1f);

        //progress bar
        float maxDay = 4;
        float currentValue = 0;
        float currentProgressBar = 0f;
        // Example: a count of 2 claimed yesterday gives currentValue 3, so the bar moves from 0.5
        // to 0.75 at one unit per second of frame time, rock 3 shows its first child and 3 is
        // posted. Step 0 has no animation.
        currentValue = counter + 1;

        if (currentValue > 0f)
        {
            float start = (currentValue - 1) / maxDay;
            float end = (currentValue / maxDay);
            float t = start;
            while (t < end)
            {
                t += Time.deltaTime;
                if (t > end) t = end;
                _progressBar.Value = t;
                yield return new WaitForEndOfFrame();
            }
        }
        // _rocks must hold at least currentValue + 1 entries, which is five for a full streak.
        _rocks[(int)currentValue].transform.GetChild(0).gameObject.SetActive(true);

        //set daily
        yield return __daily_set(userid, _currentDate, (int) currentValue);
    }

    // Update is called once per frame
    void Update()
    {
    }
}
