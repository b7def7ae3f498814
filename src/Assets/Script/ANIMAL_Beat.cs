/*
 * Plays a one-shot entrance for an animal sprite. Show copies a sprite from another renderer,
 * slides this object along x from _moveFrom to _moveTo with a GoKit tween, adds a self-destroying
 * scale pulse and fades the sprite in. Hide fades whatever alpha is current down to zero.
 * IsStarted reads true from Show until the slide tween completes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ANIMAL_Beat : MonoBehaviour {
    public float _moveFrom;
    public float _moveTo;
    /// <summary>
    /// Duration given to the scale pulse node; the 3-second slide does not use it.
    /// </summary>
    [Range(0.0f, 1.0f)]
    public float _timeTo = 0.5f;

    private bool _flip = false;
    private bool _start = false;
    public bool IsStarted
    {
        get
        {
            return _start;
        }
    }

    GoTween _tween;

	public void Flip() {
        transform.localScale = new Vector3(-transform.localScale.x, transform.localScale.y, transform.localScale.z);
    }

    public void Show(SpriteRenderer o, bool flip)
    {
        if (GetComponent<SpriteRenderer>() != null)
        {
            // Builds a new sprite from the source's texture and rect with a centered pivot, so the
            // source's own pivot is not carried over.
            GetComponent<SpriteRenderer>().sprite = Sprite.Create(
                o.sprite.texture,
                o.sprite.textureRect,
                new Vector2(0.5f, 0.5f));

            GetComponent<SpriteRenderer>().enabled = true;
        }

        _flip = flip;
        transform.position = new Vector3(_moveFrom, transform.position.y, transform.position.z);
        // The start x is applied before the tween, so the slide always begins at _moveFrom. The
        // target keeps the current y but forces z to 0.
        _tween = Go.to(transform, 3.0f, new GoTweenConfig()
            .setEaseType(GoEaseType.SineOut)
            .position( new Vector3(_moveTo, transform.position.y, 0.0f), false));
        _tween.setOnCompleteHandler(
            (AbstractGoTween obj) => { _start = false; });

        Util_iTweenScale _scalingTween = gameObject.AddComponent<Util_iTweenScale>();
        _scalingTween._autoDestroyScript = true;

        Util_iTweenScale.Node _node;
        _node = new Util_iTweenScale.Node();
        // With flip the pulse runs on a negative x scale, from (-1,1,1) to (-1.5,1.5,1), so the
        // sprite stays mirrored while it grows.
        if(_flip)
        {
            _node._start = new Vector3(-1.0f, 1.0f, 1.0f);
            _node._end = new Vector3(-1.50f, 1.50f, 1.0f);
        }
        else
        {
            _node._start = new Vector3(1.0f, 1.0f, 1.0f);
            _node._end = new Vector3(1.5f, 1.5f, 1.0f);
        }
        _node._timeTo = _timeTo;

        List<Util_iTweenScale.Node> _nodes = new List<Util_iTweenScale.Node>();
        _nodes.Add(_node);

        _scalingTween.Play(_nodes);

        // Set after the tween is created; the completion handler clears it about 3 seconds later.
        _start = true;

        StartCoroutine(__show());
    }

    IEnumerator __show()
    {
        SpriteRenderer sprite = GetComponent<SpriteRenderer>();
        Color color = sprite.color;

        float t = 0.0f;
        while (t < 1.0f)
        {
            // Alpha follows elapsed seconds clamped to 1, so the fade lasts about one second;
            // after 0.5 s alpha is Lerp(0,0.7,0.5)=0.35. Nothing changes until one frame has
            // passed.
            yield return new WaitForEndOfFrame();
            t += Time.deltaTime;
            if (t > 1.0f)
            {
                t = 1.0f;
            }

            color.a = Mathf.Lerp(0.0f, 0.7f, t);
            sprite.color = color;
        }
    }

    IEnumerator __hide()
    {
        SpriteRenderer sprite = GetComponent<SpriteRenderer>();
        Color color = sprite.color;
        // Starting from the current alpha lets Hide work whether or not the fade-in finished.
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

    // Use this for initialization
    void Start () {
	}

    // Update is called once per frame
    void Update () {
	}
}
