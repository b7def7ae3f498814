/*
 * Passes an id to the ANIMAL_FavoriteStar on a child named "favourite", and does nothing when the
 * child or the component is missing.
 */
using UnityEngine;

public class ANIMAL_RecordCheckFavourite : MonoBehaviour
{
    public void Check(int id)
    {
        if (transform.FindChild("favourite") != null)
        {
            GameObject favourite = transform.FindChild("favourite").gameObject;
            if (favourite.GetComponent<ANIMAL_FavoriteStar>() != null)
            {
                favourite.GetComponent<ANIMAL_FavoriteStar>().Check(id);
            }
        }
    }
}
