/*
 * Fades the alpha of the tk2dSprite on this GameObject toward a fixed target over one second: Show
 * starts a coroutine that lerps toward 0.8 and Hide one that lerps toward 0. Each coroutine takes
 * the sprite's alpha at the moment it starts as its starting value, so a fade begun partway
 * through continues from wherever the alpha currently is.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ANIMAL_GameBlackBackground : MonoBehaviour {

    IEnumerator __show()
    {
        tk2dSprite sprite = GetComponent<tk2dSprite>();
        Color color = sprite.color;
        float startA = color.a;
        float currentTime = 0f;
        while (currentTime<1f)
        {
            yield return new WaitForEndOfFrame();
            currentTime += Time.deltaTime;
            // Clamping to 1 makes the last frame land exactly on the target alpha, e.g. 0.98 plus
            // a 0.033 frame becomes 1 rather than 1.013, and it also ends the loop.
            if (currentTime > 1f)
                currentTime = 1f;

            color.a = Mathf.Lerp(startA, 0.8f, currentTime);
            sprite.color = color;
        }
    }

    IEnumerator __hide()
    {
        tk2dSprite sprite = GetComponent<tk2dSprite>();
        Color color = sprite.color;
        float startA = color.a;
        float currentTime = 0f;
        while (currentTime < 1f)
        {
            yield return new WaitForEndOfFrame();
            currentTime += Time.deltaTime;
            if (currentTime > 1f)
                currentTime = 1f;

            color.a = Mathf.Lerp(startA, 0.0f, currentTime);
            sprite.color = color;
        }
    }

    public void Show()
    {
        StartCoroutine(__show());
    }

    public void Hide()
    {
        StartCoroutine(__hide());
    }

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
