// Stand-in for UnityEngine.Events: UnityEvent and UnityAction. Listeners are what the host wires from the scene, or what code adds.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);
	public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

	[Serializable]
	public abstract class UnityEventBase
	{
		protected List<Delegate> _listeners = new List<Delegate>();
		protected void Fire(params object[] args)
		{
			foreach (Delegate d in _listeners.ToArray())
			{
				if (d.Target is Object o && o == null) continue;
				try { d.DynamicInvoke(args); }
				catch (System.Reflection.TargetInvocationException e) { Debug.LogException(e.InnerException); }
			}
		}
	}

	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		/// <summary>
		/// This stub has no RemoveListener or RemoveAllListeners, unlike Unity's UnityEvent.
		/// </summary>
		public void AddListener(UnityAction call) { _listeners.Add(call); }
		public void Invoke() { Fire(); }
	}

	[Serializable]
	public abstract class UnityEvent<T0> : UnityEventBase
	{
		public void AddListener(UnityAction<T0> call) { _listeners.Add(call); }
		public void Invoke(T0 arg0) { Fire(arg0); }
	}
}
