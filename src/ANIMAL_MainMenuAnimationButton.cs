/*
 * Pulses the object now and then. It waits a random 3 to 6 seconds, then adds a scale tween that
 * removes itself when done. The tween grows the object by 5% over 0.5 s and shrinks it back over
 * 0.2 s. The next wait starts only after the tween component is gone.
 */
using UnityEngine;

public class ANIMAL_MainMenuAnimationButton : MonoBehaviour 
{
    private float _timeToAnimation = 0.0f;

	// Use this for initialization
	void Start () 
    {
        _timeToAnimation = Random.Range(3.0f, 6.0f);
	}
	
	// Update is called once per frame
	void Update () 
    {
        // A negative timer means a pulse is running; the countdown restarts only once the
        // self-destroying tween component has been removed.
        if (_timeToAnimation < 0.0f)
        {
            if (GetComponent<Util_iTweenScale>() == null)
                _timeToAnimation = Random.Range(3.0f, 6.0f);
           
            return;
        }

        // Once the timer crosses zero, the pulse below starts in that same frame.
        _timeToAnimation -= Time.deltaTime;


        if (_timeToAnimation < 0.0f)
        {

            Util_iTweenScale tween = gameObject.AddComponent<Util_iTweenScale>();
            tween._autoDestroyScript = true;
            
            System.Collections.Generic.List<Util_iTweenScale.Node> nodeList = new System.Collections.Generic.List<Util_iTweenScale.Node>();
            
            Vector3 scale = transform.localScale;

            Util_iTweenScale.Node node1 = new Util_iTweenScale.Node();

            node1._start = scale;
            // Example: a scale of (2, 2, 1) grows to (2.1, 2.1, 1); z is always set to 1 rather
            // than scaled.
            node1._end = new Vector3(scale.x * 1.05f, scale.y * 1.05f, 1.0f );
            node1._timeTo = 0.5f; 
            
            nodeList.Add(node1);

            Util_iTweenScale.Node node2 = new Util_iTweenScale.Node();
            node2._start = new Vector3(scale.x * 1.05f, scale.y * 1.05f, 1.0f );
            node2._end = scale;
            node2._timeTo = 0.2f; 
            
            nodeList.Add(node2);
            
            tween.Play(nodeList);
        }
	}
}
