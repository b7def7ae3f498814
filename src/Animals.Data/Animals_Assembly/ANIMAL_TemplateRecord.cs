/*
 * A list row whose height comes from its sprite bounds and whose button is enabled only while the
 * row's world y is at or below 1.5.
 */
using UnityEngine;

public class ANIMAL_TemplateRecord : MonoBehaviour
{
    public tk2dSprite _skin;
    public tk2dUIItem _button;

    public float Height
    {
        get { return _skin.GetBounds().size.y; }
    }

    // Use this for initialization
    void Start()
    {
    }

    void OnToggle(bool value)
    {
    }

    // Update is called once per frame
    void Update()
    {
        if (_button)
        {
            if (transform.position.y > 1.5)
            {
                _button.enabled = false;
            }
            else
            {
                _button.enabled = true;
            }
        }
    }
}
