/*
 * Makes the object bob gently forever: at start it adds a looping Util_iTweenMoveY that raises it
 * 0.05 units over 3 seconds, then lowers it back over 3 seconds.
 */
using UnityEngine;
using System.Collections.Generic;

public class ANIMAL_DungeonMapNodeIconUsed : MonoBehaviour 
{
	void Start () 
	{
        // PULSANTE LOCKED E USED =======================================================================================
        // dondolio del lucchetto
        Util_iTweenMoveY cMoveY = gameObject.AddComponent<Util_iTweenMoveY>();
        List<Util_iTweenMoveY.Node> _nodes = new List<Util_iTweenMoveY.Node>();
        // Both heights come from the local position when Start runs, so the bob is centred on
        // wherever the object sits at that moment.
        Vector3 _vec = this.transform.localPosition;
        Vector3 _to = _vec;
        _to.y += 0.05f;
        Util_iTweenMoveY.Node _node1 = new Util_iTweenMoveY.Node();
        _node1._start = _vec.y; _node1._end = _to.y; _node1._timeTo = 3.0f;
        Util_iTweenMoveY.Node _node2 = new Util_iTweenMoveY.Node();
        _node2._start = _to.y; _node2._end = _vec.y; _node2._timeTo = 3.0f;
        cMoveY._loop = true;
        _nodes.Add(_node1);
        _nodes.Add(_node2);
        cMoveY.Play(_nodes);
    }
	
	void Update () 
	{
	
	}
}
