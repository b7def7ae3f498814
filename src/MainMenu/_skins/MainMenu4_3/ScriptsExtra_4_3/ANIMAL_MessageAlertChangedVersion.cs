/*
 * Raises OnExit and then destroys its own GameObject, but only when a handler is subscribed.
 */
using UnityEngine;

public class ANIMAL_MessageAlertChangedVersion : MonoBehaviour
{

    public delegate void DelegateExit();
    public event DelegateExit OnExit;

    void Exit()
    {
        if (OnExit != null)
        {
            OnExit();
            Destroy(this.gameObject);
        }
    }


}
