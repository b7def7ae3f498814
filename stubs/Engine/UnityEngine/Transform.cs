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
			// Only the world position is kept; Unity's SetParent with worldPositionStays also
			// keeps world rotation and scale, but here local rotation and scale stay as they were.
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

		// Finds by name or path; on a scene-made object a missing child is answered with a new blank one.
		public Transform Find(string path)
		{
			Transform t = FindStrict(path);
			// Unity's Find would return null here rather than build anything.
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
		public Vector3 lossyScale { get { return _parent == null ? localScale : Scale(_parent.lossyScale, localScale); } }
		public Vector3 position
		{
			get { return _parent == null ? localPosition : _parent.TransformPoint(localPosition); }
			set { localPosition = _parent == null ? value : _parent.InverseTransformPoint(value); }
		}
		public Vector3 TransformPoint(Vector3 p) { return position + rotation * Scale(lossyScale, p); }
		public Vector3 InverseTransformPoint(Vector3 p)
		{
			Vector3 d = Quaternion.Inverse(rotation) * (p - position);
			Vector3 s = lossyScale;
			return new Vector3(s.x == 0 ? 0 : d.x / s.x, s.y == 0 ? 0 : d.y / s.y, s.z == 0 ? 0 : d.z / s.z);
		}
		public Vector3 TransformDirection(Vector3 d) { return rotation * d; }
		static Vector3 Scale(Vector3 a, Vector3 b) { return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z); }
	}
}
