// Stands in for an animation event of a scene: some seconds after its object is enabled, it sends a message to its target.
using System.Collections;
using UnityEngine;

namespace Host
{
	public class SceneEvent : MonoBehaviour
	{
		[SerializeField] internal float _after;
		[SerializeField, HideInInspector] internal GameObject _target;
		[SerializeField] internal string _method;

		IEnumerator Start()
		{
			yield return new WaitForSeconds(_after);
			_target.SendMessage(_method, SendMessageOptions.DontRequireReceiver);
		}
	}
}
