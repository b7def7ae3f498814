// Until branch issue6 (Scenes.MainMenu.cs) is merged: its scene helpers, the same signatures. Removed at that merge.
using UnityEngine;

namespace Host
{
	public static partial class Scenes
	{
		public static GameObject Child(GameObject parent, string name) { return Runtime.Placeholder(name, parent.transform, null); }
		public static GameObject Button(GameObject parent, string name, GameObject target, string method) { return Wire(Child(parent, name), target, method); }
		public static GameObject Wire(GameObject go, GameObject target, string method)
		{
			go.GetComponent<BoxCollider>();
			tk2dUIItem b = go.GetComponent<tk2dUIItem>();
			b.sendMessageTarget = target;
			b.SendMessageOnClickMethodName = method;
			return go;
		}
	}
}
