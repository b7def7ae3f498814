// Stand-in for UnityEngine.MonoBehaviour: coroutines with their yields, Invoke and InvokeRepeating.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		internal bool _awoken, _started;
		internal readonly List<Coroutine> _coroutines = new List<Coroutine>();
		internal readonly List<Invocation> _invokes = new List<Invocation>();

		public static void print(object message) { Debug.Log(message); }

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (routine == null) return null;
			if (!gameObject.activeInHierarchy && !Runtime.InOnDisable)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
				return null;
			}
			var co = new Coroutine(this, routine);
			_coroutines.Add(co);
			co.Step();
			return co;
		}
		public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
		public Coroutine StartCoroutine(string methodName, object value)
		{
			MethodInfo m = Runtime.FindMethod(GetType(), methodName);
			if (m == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
			var routine = (IEnumerator)m.Invoke(this, m.GetParameters().Length == 0 ? null : new[] { value });
			Coroutine co = StartCoroutine(routine);
			if (co != null) co._methodName = methodName;
			return co;
		}
		public void StopCoroutine(IEnumerator routine) { foreach (Coroutine c in _coroutines.ToArray()) if (c._root == routine) c.Stop(); }
		public void StopCoroutine(Coroutine routine) { if (routine != null) routine.Stop(); }
		public void StopCoroutine(string methodName) { foreach (Coroutine c in _coroutines.ToArray()) if (c._methodName == methodName) c.Stop(); }
		public void StopAllCoroutines() { foreach (Coroutine c in _coroutines.ToArray()) c.Stop(); }

		public void Invoke(string methodName, float time) { _invokes.Add(new Invocation { Method = methodName, At = Time.time + time, Repeat = -1 }); }
		public void InvokeRepeating(string methodName, float time, float repeatRate) { _invokes.Add(new Invocation { Method = methodName, At = Time.time + time, Repeat = repeatRate }); }
		public void CancelInvoke() { _invokes.Clear(); }
		public void CancelInvoke(string methodName) { _invokes.RemoveAll(i => i.Method == methodName); }

		internal class Invocation { public string Method; public float At; public float Repeat; }

		internal void RunInvokes()
		{
			foreach (Invocation inv in _invokes.ToArray())
			{
				if (inv.At > Time.time || !_invokes.Contains(inv)) continue;
				if (inv.Repeat < 0) _invokes.Remove(inv); else inv.At += Math.Max(inv.Repeat, Time.deltaTime);
				Runtime.Call(this, inv.Method, null);
				if (_destroyed) return;
			}
		}
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal readonly MonoBehaviour _owner;
		internal readonly IEnumerator _root;
		internal string _methodName;
		readonly Stack<IEnumerator> _stack = new Stack<IEnumerator>();
		object _waiting;
		internal bool _done;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine)
		{
			_owner = owner;
			_root = routine;
			_stack.Push(routine);
		}

		internal void Stop()
		{
			_done = true;
			_owner._coroutines.Remove(this);
		}

		// Whether the current yield lets the coroutine go on in this phase of the frame.
		internal bool Ready(bool endOfFrame)
		{
			object w = _waiting;
			if (w is WaitForEndOfFrame) return endOfFrame;
			if (endOfFrame) return false;
			if (w == null) return true;
			if (w is WaitForSeconds s) return Time.time >= s._until;
			if (w is Coroutine c) return c._done;
			if (w is AsyncOperation a) return a.isDone;
			// Any other yield, WaitForFixedUpdate among them, resumes in the next update pass as
			// if it were a plain null yield. Unity resumes a WaitForFixedUpdate only after the
			// next FixedUpdate.
			return true;
		}

		internal void Step()
		{
			while (!_done)
			{
				IEnumerator top = _stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e)
				{
					Debug.LogException(e);
					Stop();
					return;
				}
				if (_done) return;
				if (!more)
				{
					_stack.Pop();
					if (_stack.Count == 0) { Stop(); return; }
					_waiting = null;
					continue;
				}
				object y = top.Current;
				if (y is IEnumerator nested) { _stack.Push(nested); continue; }
				if (y is WaitForSeconds s) s._until = Time.time + s._seconds;
				_waiting = y;
				return;
			}
		}
	}

	public class YieldInstruction { }
	public sealed class WaitForEndOfFrame : YieldInstruction { }
	public sealed class WaitForFixedUpdate : YieldInstruction { }
	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float _seconds;
		internal float _until;
		public WaitForSeconds(float seconds) { _seconds = seconds; }
	}
	public class AsyncOperation : YieldInstruction
	{
		/// <summary>
		/// Every AsyncOperation here reports done from the moment it is created. In Unity, isDone
		/// stays false until the operation it tracks has finished.
		/// </summary>
		public bool isDone { get; internal set; } = true;
	}
}
