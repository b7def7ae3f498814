/*
 * Copies this object's localScale onto its child "Label" every frame.
 */
using UnityEngine;

public class ANIMAL_ScaleLabel : MonoBehaviour
{
    GameObject _label;

    void Start()
    {
        _label = transform.FindChild("Label").gameObject;
    }

    void Update()
    {
        // Unity's overloaded null check is also true once the label object has been destroyed.
        if (_label != null)
        {
            _label.transform.localScale = transform.localScale;
        }
    }
}
