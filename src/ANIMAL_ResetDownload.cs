/*
 * Component with empty Start and Update; attaching it has no effect.
 */
using UnityEngine;

public class ANIMAL_ResetDownload : MonoBehaviour
{
    void Start()
    {
    }

    void Update()
    {

    }
}
