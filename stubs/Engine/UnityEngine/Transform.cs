// Stand-in for UnityEngine.Transform: the hierarchy and stored positions, rotations and scales (nothing is rendered).
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		Transform _parent;
		internal readonly List<Transform> _children = new List<Transform>();
		public Vector3 localPosition { get; set; }
		public Quaternion localRotation { get; set; } = Quaternion.identity;
		public Vector3 localScale { get; set; } = Vector3.one;

		public Transform parent
		{
			get { return _parent; }
			set { SetParent(value); }
		}
		public void SetParent(Transform p) { SetParent(p, true); }
		public void SetParent(Transform p, bool worldPositionStays)
		{
			if (ReferenceEquals(p, _parent)) return;
			Vector3 pos = position;
			bool wasActive = gameObject.activeInHierarchy;
			if (_parent != null) _parent._children.Remove(this); else Runtime.Roots.Remove(gameObject);
			_parent = p;
			if (p != null) p._children.Add(this); else Runtime.Roots.Add(gameObject);
			if (worldPositionStays) position = pos;
			bool isActive = gameObject.activeInHierarchy;
			if (wasActive && !isActive) Runtime.Deactivated(gameObject);
			else if (!wasActive && isActive) Runtime.Activated(gameObject);
		}
		internal void SetParentQuiet(Transform p)
		{
			if (_parent != null) _parent._children.Remove(this); else Runtime.Roots.Remove(gameObject);
			_parent = p;
			p._children.Add(this);
		}
		internal IEnumerable<Transform> Children() { return _children.Where(c => !c._destroyed).ToList(); }
		public IEnumerator GetEnumerator() { return Children().GetEnumerator(); }
		public int childCount { get { return _children.Count(c => !c._destroyed); } }
		public Transform GetChild(int index) { return Children().ElementAt(index); }
		public Transform root { get { return _parent == null ? this : _parent.root; } }
		public bool IsChildOf(Transform t) { for (Transform p = this; p != null; p = p._parent) if (p == t) return true; return false; }
		public int GetSiblingIndex() { return _parent == null ? 0 : _parent._children.IndexOf(this); }
		public void SetSiblingIndex(int i) { if (_parent == null) return; _parent._children.Remove(this); _parent._children.Insert(System.Math.Min(i, _parent._children.Count), this); }
		public void SetAsLastSibling() { SetSiblingIndex(int.MaxValue); }
		public void SetAsFirstSibling() { SetSiblingIndex(0); }
		public void DetachChildren() { foreach (Transform c in Children()) c.SetParent(null); }

		// Finds by name or path; on a scene-made object a missing child is answered with a new blank one.
		public Transform Find(string path)
		{
			Transform t = FindStrict(path);
			if (t == null && gameObject.SceneMade)
			{
				Transform at = this;
				foreach (string part in path.Split('/'))
				{
					Transform next = at.FindStrict(part);
					if (next == null) next = Runtime.Placeholder(part, at, null).transform;
					at = next;
				}
				t = at;
			}
			return t;
		}
		public Transform FindChild(string path) { return Find(path); }
		internal Transform FindStrict(string path)
		{
			if (string.IsNullOrEmpty(path)) return this;
			Transform at = this;
			foreach (string part in path.Split('/'))
			{
				if (part == "..") { at = at._parent; if (at == null) return null; continue; }
				at = at.Children().FirstOrDefault(c => c.name == part);
				if (at == null) return null;
			}
			return at;
		}

		public Quaternion rotation
		{
			get { return _parent == null ? localRotation : _parent.rotation * localRotation; }
			set { localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value; }
		}
		public Vector3 lossyScale { get { return _parent == null ? localScale : Vector3.Scale(_parent.lossyScale, localScale); } }
		public Vector3 position
		{
			get { return _parent == null ? localPosition : _parent.TransformPoint(localPosition); }
			set { localPosition = _parent == null ? value : _parent.InverseTransformPoint(value); }
		}
		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
		public Vector3 localEulerAngles { get { return localRotation.eulerAngles; } set { localRotation = Quaternion.Euler(value); } }
		public Vector3 forward { get { return rotation * Vector3.forward; } }
		public Vector3 right { get { return rotation * Vector3.right; } }
		public Vector3 up { get { return rotation * Vector3.up; } }

		public Vector3 TransformPoint(Vector3 p) { return position + rotation * Vector3.Scale(lossyScale, p); }
		public Vector3 InverseTransformPoint(Vector3 p)
		{
			Vector3 d = Quaternion.Inverse(rotation) * (p - position);
			Vector3 s = lossyScale;
			return new Vector3(s.x == 0 ? 0 : d.x / s.x, s.y == 0 ? 0 : d.y / s.y, s.z == 0 ? 0 : d.z / s.z);
		}
		public Vector3 TransformDirection(Vector3 d) { return rotation * d; }
		public Vector3 InverseTransformDirection(Vector3 d) { return Quaternion.Inverse(rotation) * d; }
		public void Translate(Vector3 v) { Translate(v, Space.Self); }
		public void Translate(Vector3 v, Space space) { position += space == Space.Self ? rotation * v : v; }
		public void Translate(float x, float y, float z) { Translate(new Vector3(x, y, z)); }
		public void Rotate(Vector3 euler) { Rotate(euler, Space.Self); }
		public void Rotate(Vector3 euler, Space space)
		{
			if (space == Space.Self) localRotation = localRotation * Quaternion.Euler(euler);
			else rotation = Quaternion.Euler(euler) * rotation;
		}
		public void Rotate(float x, float y, float z) { Rotate(new Vector3(x, y, z)); }
		public void Rotate(Vector3 axis, float angle) { localRotation = localRotation * Quaternion.AngleAxis(angle, axis); }
		public void RotateAround(Vector3 point, Vector3 axis, float angle)
		{
			Quaternion q = Quaternion.AngleAxis(angle, axis);
			position = point + q * (position - point);
			rotation = q * rotation;
		}
		public void LookAt(Transform target) { LookAt(target.position); }
		public void LookAt(Vector3 target)
		{
			Vector3 d = target - position;
			if (d != Vector3.zero) rotation = Quaternion.LookRotation(d);
		}
	}

	public enum Space { World, Self }
}
