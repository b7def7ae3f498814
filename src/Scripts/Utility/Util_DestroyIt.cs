/*
 * Destroys its own GameObject whenever OnDestroyIt is called.
 */
using System.Xml.Serialization;
using UnityEngine;
using UnityEngine.UI;

public class Util_DestroyIt : MonoBehaviour
{
	public void OnDestroyIt()
	{
		Destroy(this.gameObject);
	}
}
