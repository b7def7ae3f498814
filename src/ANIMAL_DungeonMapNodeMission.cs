/*
 * Drives one mission node on the dungeon map. A press is forwarded to the _pressed UnityEvent with
 * the node itself as argument. The Used setter shows or hides the Used marker under the Sprite
 * child. VerticalBounce starts a looping rise and fall on Sprite. Text writes into the
 * Sprite/Label text mesh cached in OnEnable. _label is null until OnEnable has run, so Text can
 * only be set after the node has been enabled.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable()]
public class ANIMAL_DungeonMapNodeMission : MonoBehaviour 
{
    // CLASSI =============================================================================
    [System.Serializable()]
    public class OnPressedButton : UnityEngine.Events.UnityEvent<ANIMAL_DungeonMapNodeMission> { };

    // DATI INSERITI A MANO ============================================================
    [Header("Messaggio quando viene premuto il tasto")]
    public OnPressedButton _pressed;

    [Header("Tipo di nodo"), Space(10)]
    public DungeonMissionType _type;

    [HideInInspector()]
    [Header("Modalità gioco"), Space(10)]
    public DungeonMissionMode _mode;

    // REFERENCES ========
    tk2dTextMesh _label;
    GameObject _used;

    // PROPERTY ===============
    public bool Used
    {
        set
        {
            // Only direct children named Sprite are searched, and then only their direct children
            // named Used. The first Used found is toggled and the search stops; if none exists,
            // nothing changes.
            for (int i = 0; i < this.transform.childCount; i++)
            {
                Transform _child = this.transform.GetChild(i);
                if (_child.name == "Sprite")
                {
                    for (int e = 0; e < _child.childCount; e++)
                    {
                        GameObject _item = _child.GetChild(e).gameObject;
                        if (_item.name == "Used")
                        {
                            _item.SetActive(value);
                            return;
                        }
                    }
                }
            }
        }
    }
   
    // METODI =========================================================================
    public void VerticalBounce()
    {
        // Lo sprite fa un potente bounce
        Util_iTweenMoveY _bounce = this.transform.FindChild("Sprite").gameObject.AddComponent<Util_iTweenMoveY>();
        _bounce._loop = true;

        // _used is assigned only when Sprite has a Used child; otherwise it keeps its earlier
        // value.
        if (this.transform.FindChild("Sprite").FindChild("Used") != null)
        {
            _used = this.transform.FindChild("Sprite").FindChild("Used").gameObject;
        }
        
        List<Util_iTweenMoveY.Node> _nodes = new List<Util_iTweenMoveY.Node>();
        Vector3 _vec = this.transform.FindChild("Sprite").localPosition;

        // Example: with Sprite at y = 0 it rises to 0.1 in 1.6 s and falls back in 3.2 s, so one
        // loop lasts 4.8 s.
        Util_iTweenMoveY.Node _node1 = new Util_iTweenMoveY.Node();
        _node1._start = _vec.y; _node1._end = _vec.y + 0.1f; _node1._timeTo = 1.6f;
        Util_iTweenMoveY.Node _node2 = new Util_iTweenMoveY.Node();
        _node2._start = _vec.y + 0.1f; _node2._end = _vec.y; _node2._timeTo = 3.2f;

        _nodes.Add(_node1);
        _nodes.Add(_node2);

         _bounce.Play(_nodes);
    }
    public void OnPressed()
    {
        // Listeners receive this node, so one handler can tell nodes apart by reading their _type
        // or _mode.
        if (_pressed != null)
        {
            _pressed.Invoke(this);
        }
    }
   
    void OnEnable()
    {
        // Expects the hierarchy Sprite/Label with a tk2dTextMesh on Label.
        _label = this.transform.FindChild("Sprite")
            .FindChild("Label").GetComponent<tk2dTextMesh>();
    }

    public string Text
    {
        set
        {
            _label.text = value;
        }
    }
}
