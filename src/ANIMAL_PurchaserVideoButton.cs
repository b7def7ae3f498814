/*
 * At Start, writes ANIMAL_GameProperties.Instance._IAP_VIDEO into this object's text mesh; that
 * instance must already exist by then.
 */
using UnityEngine;

public class ANIMAL_PurchaserVideoButton : MonoBehaviour
{

    tk2dTextMesh _textMesh;

    void Start()
    {
        _textMesh = GetComponent<tk2dTextMesh>();
        _textMesh.text = ANIMAL_GameProperties.Instance._IAP_VIDEO.ToString();
    }

    void Update()
    {

    }

}
