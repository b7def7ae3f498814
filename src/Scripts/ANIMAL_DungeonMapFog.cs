/*
 * Sends one fog sprite across the view once, from a random side to the other at a random height,
 * with the added tween's auto-destroy flag set.
 */
using UnityEngine;
using System.Collections.Generic;

public class ANIMAL_DungeonMapFog : MonoBehaviour {
    public tk2dCamera _camera;

    Vector3 pt1;
    Vector3 pt2;

	void Start () {

	    if( Random.Range (0, 100) > 50 )
	    {
		    // Both endpoints lie half a sprite width beyond the screen edge, so the fog enters and
		    // leaves fully off screen.
		    pt1 = new Vector3((_camera.ScreenExtents.xMax + GetComponent<SpriteRenderer>().bounds.size.x * 0.5f) , (float)Random.Range(-4, 4), 0f);
	    }	
	    else
	    {
		    pt1 = new Vector3(-(_camera.ScreenExtents.xMax + GetComponent<SpriteRenderer>().bounds.size.x * 0.5f), (float)Random.Range(-4, 4), 0f);	
	    }

	    if(pt1.x < 0f)
	    {
		    pt2 = new Vector3((_camera.ScreenExtents.xMax + GetComponent<SpriteRenderer>().bounds.size.x * 0.5f), pt1.y, 0f);		
	    }
	    else
	    {
		    pt2 = new Vector3(-(_camera.ScreenExtents.xMax + GetComponent<SpriteRenderer>().bounds.size.x * 0.5f), pt1.y, 0f);
	    }

	    transform.localPosition = pt1;

        Util_iTweenMove o = gameObject.AddComponent<Util_iTweenMove>();
        List<Util_iTweenMove.Node> move = new List<Util_iTweenMove.Node>();

        Util_iTweenMove.Node n1;
        n1 = new Util_iTweenMove.Node();

        // Integer Random.Range gives y from -4 to 3, so vt runs from 0 to 0.875, and higher fog
        // moves slower, shrinks and fades. At y 0, vt is 0.5, giving 3 extra seconds, scale 0.7
        // and alpha 0.425.
        float ht = (pt1.y + 4f);
        float vt = ht / 8f;

        n1._start = pt1;
        n1._end = pt2;
        n1._timeTo = (Random.Range(10f, 15f)) + (6f * vt);

        move.Add(n1);

        o._autodestroy = true;
        o.Play(move);
     
	    float s = Mathf.Lerp(1f, 0.4f, vt);
	    transform.localScale = new Vector3(s,s,1f);

	    float alpha = Mathf.Lerp(0.5f, 0.35f, vt);
	    GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f, alpha);
	}
	
	void Update () {      
	}
}
