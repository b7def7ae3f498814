/*
 * Passes two button presses on as the instance events OnPratica and OnGioca; a press does nothing
 * when that event has no handler.
 */
using UnityEngine;

public class ANIMAL_MainMenuPraticaAndGioca : MonoBehaviour {

    public delegate void DelegatePratica();
    public delegate void DelegateGioca();

    public event DelegatePratica OnPratica;
    public event DelegateGioca OnGioca;

    void OnPressPratica()
    {
        if (OnPratica != null)
            OnPratica();
    }

    void OnPressGioca()
    {
        if (OnGioca != null)
            OnGioca();
    }
}
