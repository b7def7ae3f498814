/*
 * Handles clicks on one arena slot, where this object's own collider is the ghost and its second
 * child is the master. On a left click while the master is shown and input is enabled, it casts a
 * 2D ray at the pointer and invokes _OnPressed if the master's collider was hit. A ghost-only hit
 * is just logged.
 */
using UnityEngine;

public class ANIMAL_DungeonArenaMaster : MonoBehaviour
{
    public UnityEngine.Events.UnityEvent _OnPressed;
    private GameObject _master;

    private enum State
    {
        kIdle,
        kWaitClick
    }

    private State _status;

    void Start()
    {
        _status = State.kWaitClick;
        // The master must be the child at index 1.
        _master = transform.GetChild(1).gameObject;
    }

    void Update()
    {
        switch (_status)
        {
            case State.kIdle: break;
            case State.kWaitClick:
                if (Input.GetMouseButtonDown(0) && _master.activeSelf && _enable)
                {
                    Vector2 mousePosition = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
                    Vector3 dir = transform.TransformDirection(Vector3.forward);
                    // Converts the pointer through the first camera in Camera.allCameras and casts
                    // 10 units along this object's forward direction, cut to 2D.
                    RaycastHit2D[] hit = Physics2D.RaycastAll((Vector2)Camera.allCameras[0].ScreenToWorldPoint(mousePosition), (Vector2)dir, 10f);
                    if (hit.Length == 0)
                        return;
                    bool clickedGhost = false;
                    bool clickedMaster = false;
                    foreach (RaycastHit2D h in hit)
                    {
                        if (h.collider.gameObject == gameObject)
                            clickedGhost = true;
                        if (h.collider.gameObject == _master)
                            clickedMaster = true;
                    }
                    if (clickedGhost && !clickedMaster)
                    {
                        Debug.Log("Trovato ghost");
                    }
                    else if (clickedMaster && clickedMaster)
                    {
                        Debug.Log("Trovato Master");
                        if (_OnPressed != null)
                            _OnPressed.Invoke();
                    }
                }

                break;
        }
    }

    /// <summary>
    /// Set through Enable by ANIMAL_DungeonArena to block clicks while panels or animations are
    /// active.
    /// </summary>
    private bool _enable = true;

    public bool Enable
    {
        set
        {
            _enable = value;
        }
    }
}
