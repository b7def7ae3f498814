// Stands in for an animation event of a scene: some seconds after its object is enabled, it sends a message to its target.
using System.Collections;
using UnityEngine;

namespace Host
{
	public class SceneEvent : MonoBehaviour
	{
		internal float _after;
		internal GameObject _target;
		internal string _method;

		IEnumerator Start()
		{
			yield return new WaitForSeconds(_after);
			_target.SendMessage(_method, SendMessageOptions.DontRequireReceiver);
		}
	}
}
