/*
 * Reads a name from a text input and raises either a search or an exit event, destroying its own
 * object after either.
 */
using UnityEngine;

public class ANIMAL_Search : MonoBehaviour
{
    public tk2dUITextInput _text;

    /// <summary>
    /// Events
    /// </summary>
    public delegate void DelegateSearchAvatar(string name);
    public event DelegateSearchAvatar OnSearch;
    public delegate void DelegateExit();
    public event DelegateExit OnExit;

    /// <summary>
    /// Call function event
    /// </summary>
    private void CallSearch()
    {
        string playerName = _text.Text.Trim();
        // A blank or whitespace-only entry does nothing and leaves the panel in place.
        if (playerName.Length == 0)
            return;

        if(OnSearch != null)
            OnSearch(playerName);

        Destroy(gameObject);
    }

    private void CallExit()
    {
        if (OnExit != null)
            OnExit();

        Destroy(gameObject);
    }
}
