/*
 * Drives a flickering effect sprite. Update toggles the renderer on and off at random intervals of
 * up to 0.2 seconds, while Show and Hide fade its alpha to 1 or to 0 over about one second in
 * coroutines. Flicker and fade run independently, so a fade keeps going while the renderer is
 * switched off.
 */
using UnityEngine;
using System.Collections;

public class ANIMAL_BeatFX : MonoBehaviour {

    private float _timeTo;
	
    IEnumerator __hide()
    {
        SpriteRenderer sprite = GetComponent<SpriteRenderer>();
        Color color = sprite.color;
        float a = color.a;

        float t = 0.0f;
        while (t < 1.0f)
        {
            yield return new WaitForEndOfFrame();
            t += Time.deltaTime;
            if (t > 1.0f)
            {
                t = 1.0f;
            }

            color.a = Mathf.Lerp(a, 0.0f, t);
            sprite.color = color;
        }
    }

    public void Hide()
    {
        StartCoroutine(__hide());
    }

    IEnumerator __show()
    {
        SpriteRenderer sprite = GetComponent<SpriteRenderer>();
        Color color = sprite.color;

        float t = 0.0f;
        while (t < 1.0f)
        {
            yield return new WaitForEndOfFrame();
            t += Time.deltaTime;
            if (t > 1.0f)
            {
                t = 1.0f;
            }

            color.a = Mathf.Lerp(0.0f, 1.0f, t);
            sprite.color = color;
        }
    }

    public void Show()
    {
        StartCoroutine(__show());
    }

    // Use this for initialization
    void Start () {
        _timeTo = Random.Range(0.0f, 0.2f);
	}
	
	// Update is called once per frame
	void Update () {
        _timeTo -= Time.deltaTime;
	    if(_timeTo < 0.0f)
        {
            // A new random interval is drawn at each toggle, so the flicker has no fixed rhythm.
            _timeTo = Random.Range(0.0f, 0.2f);
            GetComponent<Renderer>().enabled = !GetComponent<Renderer>().enabled;
        }
    }
}
