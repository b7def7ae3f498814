// Stand-in for UnityEngine.GameObject: components, active state, tags, layers, Find and messages.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> _components = new List<Component>();
		internal bool _activeSelf = true;
		internal bool _keep;
		// Built by the host's scene table or a placeholder: answers missing children and components as the scene would.
		public bool SceneMade;
		internal bool _template;
		internal int _depth;
		string _tag = "Untagged";

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, true) { }
		public GameObject(string name, params Type[] components) : this(name, true)
		{
			foreach (Type t in components) AddComponent(t);
		}
		internal GameObject(string name, bool register)
		{
			this.name = name;
			var tr = new Transform();
			tr._gameObject = this;
			_components.Add(tr);
			if (register) Runtime.Roots.Add(this);
		}

		public Transform transform { get { return (Transform)_components[0]; } }
		public GameObject gameObject { get { return this; } }
		public string tag { get { return _tag; } set { _tag = value; } }
		public int layer { get; set; }
		public bool activeSelf { get { return _activeSelf; } }
		public bool activeInHierarchy
		{
			get
			{
				if (_destroyed || !_activeSelf) return false;
				Transform p = transform.parent;
				return p == null || p.gameObject.activeInHierarchy;
			}
		}
		public bool active { get { return activeInHierarchy; } set { SetActive(value); } }
		public SceneManagement.Scene scene { get { return SceneManagement.SceneManager.GetActiveScene(); } }
		public bool CompareTag(string t) { return _tag == t; }

		public void SetActive(bool value)
		{
			if (_activeSelf == value || _destroyed) return;
			bool wasActive = activeInHierarchy;
			_activeSelf = value;
			bool isActive = activeInHierarchy;
			if (wasActive && !isActive) Runtime.Deactivated(this);
			else if (!wasActive && isActive) Runtime.Activated(this);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type type) { return Runtime.AddComponent(this, type); }

		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public Component GetComponent(Type type)
		{
			Component found = _components.FirstOrDefault(c => type.IsInstanceOfType(c) && !c._destroyed);
			// Unlike Unity, which returns null when the component is missing, an object with
			// SceneMade set may have the missing component added here. Whether it is added is
			// decided by Runtime.MayAdd.
			if (found == null && SceneMade && Runtime.MayAdd(this, type)) found = AddComponent(type);
			return found;
		}
		public Component GetComponent(string type)
		{
			return _components.FirstOrDefault(c => c.GetType().Name == type && !c._destroyed);
		}
		public T[] GetComponents<T>() { return _components.Where(c => c is T && !c._destroyed).Cast<T>().ToArray(); }
		public Component[] GetComponents(Type type) { return _components.Where(c => type.IsInstanceOfType(c) && !c._destroyed).ToArray(); }
		public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
		public T GetComponentInChildren<T>(bool includeInactive) { return GetComponentsInChildren<T>(includeInactive).FirstOrDefault(); }
		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			var list = new List<T>();
			Collect(this, includeInactive, list);
			return list.ToArray();
		}
		static void Collect<T>(GameObject go, bool includeInactive, List<T> list)
		{
			if (!includeInactive && !go.activeInHierarchy) return;
			list.AddRange(go._components.Where(c => c is T && !c._destroyed).Cast<T>());
			foreach (Transform c in go.transform) Collect(c.gameObject, includeInactive, list);
		}
		public T GetComponentInParent<T>()
		{
			for (Transform t = transform; t != null; t = t.parent)
			{
				// Components on inactive ancestors count here. Unity's GetComponentInParent<T>()
				// by default skips inactive GameObjects.
				T c = t.gameObject.GetComponents<T>().FirstOrDefault();
				if (c != null) return c;
			}
			return default(T);
		}

		public static GameObject Find(string name)
		{
			if (name.Contains("/"))
			{
				string path = name.TrimStart('/');
				string first = path.Split('/')[0];
				foreach (GameObject r in Runtime.Roots.ToList())
					if (r.name == first && r.activeInHierarchy)
					{
						Transform t = r.transform.FindStrict(path.Substring(first.Length).TrimStart('/'));
						if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
					}
				return null;
			}
			return Runtime.AllObjects().FirstOrDefault(g => g.name == name && g.activeInHierarchy);
		}
		public static GameObject FindWithTag(string tag)
		{
			return Runtime.AllObjects().FirstOrDefault(g => g.tag == tag && g.activeInHierarchy);
		}

		public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			if (!Runtime.Message(this, methodName, value) && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}
		public void BroadcastMessage(string methodName) { BroadcastMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void BroadcastMessage(string methodName, object value) { BroadcastMessage(methodName, value, SendMessageOptions.RequireReceiver); }
		public void BroadcastMessage(string methodName, object value, SendMessageOptions options)
		{
			if (!activeInHierarchy) return;
			Runtime.Message(this, methodName, value);
			// No error is logged here when nothing in the hierarchy receives the message, whatever
			// the options. Unity's BroadcastMessage logs an error for RequireReceiver when no
			// receiver is found.
			foreach (Transform c in transform.Children()) c.gameObject.BroadcastMessage(methodName, value, options);
		}
	}
}
