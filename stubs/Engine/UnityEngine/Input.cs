// Stand-in for UnityEngine.Input: the host reports a touch, a press, a release or a key for one frame.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public Vector2 position { get; set; }
		public TouchPhase phase { get; set; }
	}

	public static class Input
	{
		static readonly List<Touch> _touches = new List<Touch>();
		static readonly HashSet<KeyCode> _keysDown = new HashSet<KeyCode>();
		static bool _down, _up, _held;
		static Vector3 _mouse;

		public static int touchCount { get { return _touches.Count; } }
		public static Touch[] touches { get { return _touches.ToArray(); } }
		public static Touch GetTouch(int index) { return _touches[index]; }
		public static Vector3 mousePosition { get { return _mouse; } }
		public static bool GetMouseButtonDown(int button) { return button == 0 && _down; }
		public static bool GetMouseButtonUp(int button) { return button == 0 && _up; }
		public static bool GetMouseButton(int button) { return button == 0 && (_held || _down || _up); }
		public static bool GetKeyDown(KeyCode key) { return _keysDown.Contains(key); }
		/// <summary>
		/// GetKey is true only in the frame the host reports the key, the same as GetKeyDown. In
		/// Unity, GetKey stays true for as long as the key is held.
		/// </summary>
		public static bool GetKey(KeyCode key) { return _keysDown.Contains(key); }

		// For the host: what this frame reports.
		public static void Pointer(Vector3 screen, TouchPhase phase)
		{
			_mouse = screen;
			_touches.Clear();
			_touches.Add(new Touch { position = screen, phase = phase });
			_down |= phase == TouchPhase.Began;
			_up |= phase == TouchPhase.Ended;
			_held = phase == TouchPhase.Began || phase == TouchPhase.Moved || phase == TouchPhase.Stationary;
		}
		public static void Tap(Vector3 screen)
		{
			Pointer(screen, TouchPhase.Began);
			Pointer(screen, TouchPhase.Ended);
		}
		public static void Key(KeyCode key) { _keysDown.Add(key); }
		internal static void EndFrame()
		{
			_keysDown.Clear();
			_down = _up = false;
			if (!_held) _touches.Clear();
			else
			{
				for (int i = 0; i < _touches.Count; i++) { Touch t = _touches[i]; t.phase = TouchPhase.Stationary; _touches[i] = t; }
			}
		}
	}

	public enum KeyCode { None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32, Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z, RightShift = 303, LeftShift = 304, Menu = 319 }
}
