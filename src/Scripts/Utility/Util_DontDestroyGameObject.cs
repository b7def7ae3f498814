/*
 * Marks its GameObject to survive scene loads each time it is enabled.
 */
using System.Xml.Serialization;
using UnityEngine;
using UnityEngine.UI;

public class Util_DontDestroyGameObject : MonoBehaviour
{
	void OnEnable ()
	{
		DontDestroyOnLoad(gameObject);
	}
}
