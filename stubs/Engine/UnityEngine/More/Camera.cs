// Stand-in for UnityEngine.Camera: an orthographic view of the fixed screen that converts points; nothing is rendered.
using System.Linq;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		static Camera _standby;
		public float orthographicSize { get; set; } = 5;

		// The scene's enabled cameras; a scene without one gets a stand-by camera at the origin, outside the scene.
		public static Camera[] allCameras
		{
			get
			{
				Camera[] all = FindObjectsOfType<Camera>();
				return all.Length > 0 ? all : new[] { Standby };
			}
		}
		public static Camera main
		{
			get
			{
				Camera[] all = allCameras;
				return all.FirstOrDefault(c => c.CompareTag("MainCamera")) ?? all[0];
			}
		}
		static Camera Standby
		{
			get
			{
				if (_standby == null)
				{
					var go = new GameObject("Main Camera", false) { tag = "MainCamera" };
					_standby = go.AddComponent<Camera>();
				}
				return _standby;
			}
		}

		float UnitsPerPixel { get { return 2 * orthographicSize / Screen.height; } }
		public Vector3 ScreenToWorldPoint(Vector3 p)
		{
			Vector3 c = transform.position;
			return new Vector3(c.x + (p.x - Screen.width / 2f) * UnitsPerPixel, c.y + (p.y - Screen.height / 2f) * UnitsPerPixel, c.z + p.z);
		}
		public Vector3 WorldToScreenPoint(Vector3 p)
		{
			Vector3 c = transform.position;
			return new Vector3((p.x - c.x) / UnitsPerPixel + Screen.width / 2f, (p.y - c.y) / UnitsPerPixel + Screen.height / 2f, p.z - c.z);
		}
		public Ray ScreenPointToRay(Vector3 p) { return new Ray(ScreenToWorldPoint(p), Vector3.forward); }
	}
}
