/*
 * Treats two toggle buttons as mutually exclusive filters. Toggling one of them raises its static
 * event and then switches the other one off.
 */
using UnityEngine;

public class ANIMAL_FilterButtonPreferiti : MonoBehaviour {
	
    public delegate void DelegateFilterButtonPreferiti();
    public static event DelegateFilterButtonPreferiti OnFilterButtonPreferiti;

    public delegate void DelegateFilterButtonCerca();
    public static event DelegateFilterButtonCerca OnFilterButtonCerca;

    public tk2dUIToggleButton _buttonFilterPreferiti;
    public tk2dUIToggleButton _buttonFilterCerca;

    private void OnToggle(tk2dUIToggleButton sender)
    {
        // The sender is matched by reference; a toggle that is neither of the two assigned buttons
        // is ignored.
        if(_buttonFilterPreferiti == sender)
        {
            if (OnFilterButtonPreferiti != null)
                OnFilterButtonPreferiti();

            _buttonFilterCerca.IsOn = false;

        }else
        if (_buttonFilterCerca == sender)
        {
            if (OnFilterButtonCerca != null)
                OnFilterButtonCerca();

            _buttonFilterPreferiti.IsOn = false;
        }
    }
}
