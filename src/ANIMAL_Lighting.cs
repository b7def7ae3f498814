/*
 * Makes a sprite flicker without end by replaying its alpha tween each time it finishes. Every
 * replay keeps the original start and end alpha values but draws a new duration for each step.
 */
using UnityEngine;

public class ANIMAL_Lighting : MonoBehaviour 
{

	// Use this for initialization
	void Start () 
    {
        _alphaTween = GetComponent<Util_iTweenAlpha>();

        // The listener replays the tween with freshly built nodes each time, which is what keeps
        // the cycle running.
        _alphaTween._finishedEvent.AddListener(() =>
        {
            var nodes = new System.Collections.Generic.List<Util_iTweenAlpha.Node>();

            for(int i = 0; i < _alphaTween._nodes.Count; i++)
            {
                Util_iTweenAlpha.Node customNode = new Util_iTweenAlpha.Node();

                customNode._start = _alphaTween._nodes[i]._start;
                customNode._end = _alphaTween._nodes[i]._end;
                // Each step gets a fresh random duration between 1 and 3 seconds, so no two cycles
                // share the same timing.
                customNode._timeTo = Random.Range(1.0f, 3.0f);

                nodes.Add(customNode);
            }
            
            _alphaTween.Play(nodes);
        });
	}
    
	// Update is called once per frame
	void Update () 
    {
	
	}

    private SpriteRenderer  _sprite;
    private Util_iTweenAlpha _alphaTween;
}
