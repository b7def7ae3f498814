// Stand-in for Unity's player loop: the objects of the scene, the lifecycle messages, frames, Destroy, Instantiate,
// scene loading from the host's table, and the placeholders that stand in for what the scene files held.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Runtime
	{
		internal static readonly List<GameObject> Roots = new List<GameObject>();
		static readonly List<KeyValuePair<Object, float>> _toDestroy = new List<KeyValuePair<Object, float>>();
		static readonly Dictionary<string, MethodInfo> _methods = new Dictionary<string, MethodInfo>();
		static readonly Assembly _engine = typeof(Runtime).Assembly;
		internal static bool InOnDisable;
		static string _pendingScene;

		// The host's scene table: scene name -> builds its root objects.
		public static readonly Dictionary<string, Action> Scenes = new Dictionary<string, Action>();
		public static event Action<string> SceneBuilt;
		public static string ActiveScene { get; private set; } = "";
		public static string PendingScene { get { return _pendingScene; } }

		public static IEnumerable<GameObject> AllObjects()
		{
			var list = new List<GameObject>();
			foreach (GameObject r in Roots.ToList()) Walk(r, list);
			return list;
		}
		static void Walk(GameObject go, List<GameObject> list)
		{
			if (go._destroyed) return;
			list.Add(go);
			foreach (Transform c in go.transform._children.ToList()) Walk(c.gameObject, list);
		}
		static IEnumerable<MonoBehaviour> Behaviours()
		{
			return AllObjects().Where(g => g.activeInHierarchy).SelectMany(g => g._components.OfType<MonoBehaviour>()).ToList();
		}

		// ---- lifecycle messages

		internal static MethodInfo FindMethod(Type type, string name)
		{
			string key = type.FullName + ":" + name;
			if (_methods.TryGetValue(key, out MethodInfo m)) return m;
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
			{
				m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.FirstOrDefault(x => x.Name == name && x.GetParameters().Length <= 1 && !x.IsGenericMethodDefinition);
				if (m != null) break;
			}
			_methods[key] = m;
			return m;
		}
		internal static bool Call(Component c, string name, object arg)
		{
			MethodInfo m = FindMethod(c.GetType(), name);
			if (m == null) return false;
			try
			{
				ParameterInfo[] ps = m.GetParameters();
				if (ps.Length == 1 && arg is string text && !ps[0].ParameterType.IsAssignableFrom(typeof(string)))
					arg = ps[0].ParameterType.IsEnum ? Enum.Parse(ps[0].ParameterType, text) : Convert.ChangeType(text, ps[0].ParameterType, System.Globalization.CultureInfo.InvariantCulture);
				object r = m.Invoke(c, ps.Length == 0 ? null : new[] { arg });
				if (r is IEnumerator e && c is MonoBehaviour mb && (name == "Start" || m.ReturnType == typeof(IEnumerator))) mb.StartCoroutine(e);
			}
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
			catch (ArgumentException e) { Debug.LogException(e); }
			return true;
		}
		internal static bool Message(GameObject go, string name, object arg)
		{
			if (!go.activeInHierarchy) return false;
			bool any = false;
			foreach (MonoBehaviour mb in go._components.OfType<MonoBehaviour>().ToList())
				if (!mb._destroyed) any |= Call(mb, name, arg);
			return any;
		}

		internal static Component AddComponent(GameObject go, Type type)
		{
			var c = (Component)Activator.CreateInstance(type, true);
			c._gameObject = go;
			go._components.Add(c);
			if (go.SceneMade) Fill(c, go, Depth(go));
			if (go.activeInHierarchy) Wake(c);
			return c;
		}
		static void Wake(Component c)
		{
			if (!(c is MonoBehaviour mb) || c._destroyed) return;
			if (!mb._awoken)
			{
				mb._awoken = true;
				Call(mb, "Awake", null);
			}
			if (mb.enabled && !mb._destroyed && mb.gameObject.activeInHierarchy) Call(mb, "OnEnable", null);
		}
		internal static void Activated(GameObject go)
		{
			if (!go.activeInHierarchy) return;
			foreach (Component c in go._components.ToList()) Wake(c);
			foreach (Transform t in go.transform.Children()) if (t.gameObject._activeSelf) Activated(t.gameObject);
		}
		internal static void Deactivated(GameObject go)
		{
			foreach (MonoBehaviour mb in go._components.OfType<MonoBehaviour>().ToList())
			{
				mb.StopAllCoroutines();
				if (mb.enabled && mb._awoken) Disable(mb);
			}
			foreach (Transform t in go.transform.Children()) if (t.gameObject._activeSelf) Deactivated(t.gameObject);
		}
		internal static void Enable(Behaviour b)
		{
			if (b is MonoBehaviour mb && !mb._awoken) { Wake(mb); return; }
			Call(b, "OnEnable", null);
		}
		internal static void Disable(Behaviour b)
		{
			bool was = InOnDisable;
			InOnDisable = true;
			try { Call(b, "OnDisable", null); } finally { InOnDisable = was; }
		}

		// ---- destroy

		internal static void Delay(Object obj, float t)
		{
			_toDestroy.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
		}
		internal static void DestroyNow(Object obj)
		{
			if (obj._destroyed) return;
			if (obj is GameObject go)
			{
				if (go.activeInHierarchy) Deactivated(go);
				Dispose(go);
				Transform p = go.transform.parent;
				if (p != null) p._children.Remove(go.transform); else Roots.Remove(go);
			}
			else if (obj is Component c)
			{
				if (c is Transform) { DestroyNow(c.gameObject); return; }
				if (c is MonoBehaviour mb)
				{
					mb.StopAllCoroutines();
					if (mb.enabled && mb._awoken && mb.gameObject.activeInHierarchy) Disable(mb);
					if (mb._awoken) Call(mb, "OnDestroy", null);
				}
				c._destroyed = true;
				c.gameObject._components.Remove(c);
			}
			else obj._destroyed = true;
		}
		static void Dispose(GameObject go)
		{
			foreach (Transform t in go.transform._children.ToList()) Dispose(t.gameObject);
			foreach (Component c in go._components.ToList())
			{
				if (c is MonoBehaviour mb)
				{
					mb.StopAllCoroutines();
					mb.CancelInvoke();
					if (mb._awoken) Call(mb, "OnDestroy", null);
				}
				c._destroyed = true;
			}
			go._destroyed = true;
		}

		// ---- frames

		public static int Frames { get; private set; }

		// Runs one frame: Start, Update, Invoke, coroutines, LateUpdate, OnGUI, end of frame, Destroy, scene loading.
		public static void Frame()
		{
			Time.Advance();
			Frames++;
			foreach (MonoBehaviour mb in Behaviours())
				if (!mb._started && mb.enabled && !mb._destroyed && mb.gameObject.activeInHierarchy)
				{
					mb._started = true;
					Call(mb, "Start", null);
				}
			List<MonoBehaviour> all = Behaviours().Where(m => m._started).ToList();
			foreach (MonoBehaviour mb in all) if (Live(mb)) Call(mb, "Update", null);
			foreach (MonoBehaviour mb in AllBehaviours()) if (!mb._destroyed && mb.gameObject.activeInHierarchy) mb.RunInvokes();
			RunCoroutines(false);
			foreach (MonoBehaviour mb in all) if (Live(mb)) Call(mb, "LateUpdate", null);
			GUI.Drawn.Clear();
			foreach (MonoBehaviour mb in all) if (Live(mb)) Call(mb, "OnGUI", null);
			RunCoroutines(true);
			foreach (var d in _toDestroy.ToList())
				if (d.Value <= Time.time) { _toDestroy.Remove(d); DestroyNow(d.Key); }
			if (_pendingScene != null) LoadNow();
			Input.EndFrame();
			Physics.EndFrame();
		}
		static bool Live(MonoBehaviour mb) { return !mb._destroyed && mb.enabled && mb.gameObject.activeInHierarchy; }
		static IEnumerable<MonoBehaviour> AllBehaviours()
		{
			return AllObjects().SelectMany(g => g._components.OfType<MonoBehaviour>()).ToList();
		}
		static void RunCoroutines(bool endOfFrame)
		{
			foreach (MonoBehaviour mb in AllBehaviours())
				foreach (Coroutine co in mb._coroutines.ToList())
					if (!co._done && !mb._destroyed && co.Ready(endOfFrame)) co.Step();
		}

		// ---- scenes

		public static void LoadScene(string name) { _pendingScene = name; }
		// Builds a scene now: every root object not kept by DontDestroyOnLoad goes first.
		public static void LoadNow()
		{
			string name = _pendingScene;
			_pendingScene = null;
			foreach (GameObject r in Roots.ToList()) if (!r._keep) DestroyNow(r);
			ActiveScene = name;
			Debug.Log("Scene loaded: " + name);
			if (Scenes.TryGetValue(name, out Action build)) build();
			else Debug.LogError("Scene '" + name + "' couldn't be loaded because it is not in the host's scene table");
			SceneBuilt?.Invoke(name);
		}
		public static void ApplicationPause(bool pause) { foreach (MonoBehaviour mb in Behaviours()) Call(mb, "OnApplicationPause", pause); }
		public static void ApplicationQuit()
		{
			foreach (MonoBehaviour mb in Behaviours()) Call(mb, "OnApplicationQuit", null);
			PlayerPrefs.Save();
		}

		// Clears every object, the time and the pending work: each test starts from here.
		public static void Reset()
		{
			foreach (GameObject r in Roots.ToList()) DestroyNow(r);
			Roots.Clear();
			_toDestroy.Clear();
			_pendingScene = null;
			ActiveScene = "";
			Application.Quitting = false;
			Frames = 0;
			Time.Reset();
			PlayerPrefs.Reload();
		}

		// ---- placeholders

		// A blank scene-made object: a GameObject field's object starts inactive, as the popups and prefabs it stands for.
		public static GameObject Placeholder(string name, Transform parent, Type component)
		{
			var go = new GameObject(name, false) { SceneMade = true };
			if (parent != null)
			{
				go.transform.SetParentQuiet(parent);
				go._depth = parent.gameObject._depth + 1;
			}
			else Roots.Add(go);
			if (component == typeof(GameObject)) { go._activeSelf = false; go._template = true; }
			else if (component != null && component != typeof(Transform)) go.AddComponent(component);
			return go;
		}
		static int Depth(GameObject go) { return go._depth; }
		const int MaxDepth = 4;

		internal static bool MayAdd(GameObject go, Type type)
		{
			if (type.IsAbstract || type.IsInterface || !typeof(Component).IsAssignableFrom(type)) return false;
			if (type.Assembly == _engine) return true;
			return !go._components.Any(c => c.GetType().Assembly != _engine);
		}

		static IEnumerable<FieldInfo> SerializedFields(Type type, bool all)
		{
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (!f.IsInitOnly && (f.Attributes & FieldAttributes.NotSerialized) == 0 && (all || f.IsPublic || f.IsDefined(typeof(SerializeField), false)))
						yield return f;
		}
		static bool Serializable(Type t)
		{
			return t.IsClass && !t.IsAbstract && ((t.Attributes & TypeAttributes.Serializable) != 0 || typeof(UnityEngine.Events.UnityEventBase).IsAssignableFrom(t)) && !typeof(Object).IsAssignableFrom(t) && !typeof(Delegate).IsAssignableFrom(t)
				&& t.Namespace != "System" && !(t.Namespace ?? "").StartsWith("System.") && t.GetConstructor(Type.EmptyTypes) != null;
		}

		// Gives each serialized field that is null what the scene would have held.
		static void Fill(object target, GameObject go, int depth)
		{
			foreach (FieldInfo f in SerializedFields(target.GetType(), false))
			{
				if (f.GetValue(target) != null) continue;
				Type t = f.FieldType;
				object v = null;
				if (t == typeof(string)) v = "";
				else if (t.IsArray) v = Array.CreateInstance(t.GetElementType(), 0);
				else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) v = Activator.CreateInstance(t);
				else if (depth >= MaxDepth || f.IsDefined(typeof(HideInInspector), false)) continue;
				else if (t == typeof(GameObject)) v = Placeholder(f.Name, go.transform, t);
				else if (t == typeof(Transform)) v = Placeholder(f.Name, go.transform, t).transform;
				else if (typeof(Component).IsAssignableFrom(t) && !t.IsAbstract) v = Placeholder(f.Name, go.transform, t).GetComponent(t);
				else if (Serializable(t))
				{
					v = Activator.CreateInstance(t);
					Fill(v, go, depth + 1);
				}
				if (v != null) f.SetValue(target, v);
			}
		}

		// ---- Instantiate

		internal static Object Clone(Object original, Vector3? position, Quaternion? rotation, Transform parent)
		{
			if (ReferenceEquals(original, null) || original._destroyed) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject source = original as GameObject ?? (original as Component)?.gameObject;
			if (source == null) return original;
			var map = new Dictionary<object, object>();
			GameObject copy = CloneTree(source, map);
			copy.name = source.name + "(Clone)";
			if (source._template) copy._activeSelf = true;
			copy._template = false;	// the clone is a scene object; prefabs inside it stay prefabs
			foreach (var pair in map.ToList())
				if (pair.Key is Component from && !(from is Transform)) CopyFields(from, pair.Value, map);
			if (parent != null) copy.transform.SetParentQuiet(parent); else Roots.Add(copy);
			if (position.HasValue) copy.transform.position = position.Value;
			if (rotation.HasValue) copy.transform.rotation = rotation.Value;
			Activated(copy);
			return (Object)map[original];
		}
		static GameObject CloneTree(GameObject source, Dictionary<object, object> map)
		{
			var go = new GameObject(source.name, false)
			{
				SceneMade = source.SceneMade, tag = source.tag, layer = source.layer, _activeSelf = source._activeSelf, _depth = source._depth, _template = source._template
			};
			map[source] = go;
			map[source.transform] = go.transform;
			go.transform.localPosition = source.transform.localPosition;
			go.transform.localRotation = source.transform.localRotation;
			go.transform.localScale = source.transform.localScale;
			foreach (Component c in source._components.Where(c => !(c is Transform) && !c._destroyed))
			{
				var n = (Component)Activator.CreateInstance(c.GetType(), true);
				n._gameObject = go;
				go._components.Add(n);
				map[c] = n;
			}
			foreach (Transform child in source.transform.Children())
				CloneTree(child.gameObject, map).transform.SetParentQuiet(go.transform);
			return go;
		}
		static void CopyFields(object from, object to, Dictionary<object, object> map)
		{
			if (from is Behaviour b) ((Behaviour)to).SetEnabledQuiet(b.enabled);
			foreach (FieldInfo f in SerializedFields(from.GetType(), from.GetType().Assembly == _engine))
				f.SetValue(to, Remap(f.GetValue(from), map, 0));
		}
		static object Remap(object v, Dictionary<object, object> map, int depth)
		{
			if (v == null) return null;
			if (v is Object o) return map.TryGetValue(o, out object m) ? m : o;
			// a listener of a UnityEvent on an object inside the clone calls the clone's, as a persistent listener does
			if (v is Delegate d && d.Target is Object to && map.TryGetValue(to, out object mt)) return Delegate.CreateDelegate(d.GetType(), mt, d.Method);
			Type t = v.GetType();
			if (v is Array a && t.GetElementType() != null && !t.GetElementType().IsPrimitive)
			{
				Array n = Array.CreateInstance(t.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) n.SetValue(Remap(a.GetValue(i), map, depth), i);
				return n;
			}
			if (v is Array pa) return pa.Clone();
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				var n = (IList)Activator.CreateInstance(t);
				foreach (object e in (IList)v) n.Add(Remap(e, map, depth));
				return n;
			}
			if (depth < MaxDepth && Serializable(t))
			{
				object n = Activator.CreateInstance(t);
				foreach (FieldInfo f in SerializedFields(t, true)) f.SetValue(n, Remap(f.GetValue(v), map, depth + 1));
				return n;
			}
			return v;
		}
	}
}
