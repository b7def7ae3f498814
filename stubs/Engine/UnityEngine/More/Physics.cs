// Stand-in for UnityEngine.Physics, Physics2D, colliders and raycast hits: nothing is simulated; a raycast hits the object the host tapped this frame.
using System.Linq;

namespace UnityEngine
{
	public class Collider : Component
	{
		public bool enabled { get; set; } = true;
	}
	public class BoxCollider : Collider { }

	public class Collider2D : Behaviour { }
	public class BoxCollider2D : Collider2D { }

	public struct RaycastHit
	{
		public Collider collider { get; internal set; }
	}

	public struct RaycastHit2D
	{
		public Collider2D collider { get; internal set; }
		public Transform transform { get { return collider != null ? collider.transform : null; } }
		public static implicit operator bool(RaycastHit2D hit) { return hit.collider != null; }
	}

	public static class Physics
	{
		// For the host: the object a touch lands on this frame. Physics raycasts hit its enabled Collider, Physics2D ones its enabled Collider2D.
		public static GameObject HitForThisFrame { get; set; }
		// For the host, at the end of each frame.
		public static void EndFrame() { HitForThisFrame = null; }

		internal static T Tapped<T>(System.Func<T, bool> on) where T : Component
		{
			GameObject go = HitForThisFrame;
			if (go == null || !go.activeInHierarchy) return null;
			return go.GetComponents<T>().FirstOrDefault(on);
		}
		static RaycastHit[] Hits()
		{
			Collider c = Tapped<Collider>(x => x.enabled);
			return c == null ? new RaycastHit[0] : new[] { new RaycastHit { collider = c } };
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance) { return Hits().Length > 0; }
		public static RaycastHit[] RaycastAll(Ray ray, float maxDistance) { return Hits(); }
	}

	public static class Physics2D
	{
		static RaycastHit2D[] Hits()
		{
			Collider2D c = Physics.Tapped<Collider2D>(x => x.enabled);
			return c == null ? new RaycastHit2D[0] : new[] { new RaycastHit2D { collider = c } };
		}

		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction) { return Hits().FirstOrDefault(); }
		public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance) { return Hits(); }
	}
}
