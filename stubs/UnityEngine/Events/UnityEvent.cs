// Stand-in for Unity's UnityEngine.Events (written fresh from Unity's documented behaviour):
// UnityAction delegates and UnityEvent with runtime listeners and the persistent ones scene data
// sets (the host adds them: the player's scene files).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);
	public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

	[Serializable]
	public abstract class UnityEventBase
	{
		internal readonly List<Delegate> m_Calls = new List<Delegate>();
		internal readonly List<Delegate> m_Persistent = new List<Delegate>();
		public int GetPersistentEventCount() { return m_Persistent.Count; }
		// For the host: a listener as scene data sets it; it stays through RemoveAllListeners.
		public void AddPersistentListener(Delegate call) { m_Persistent.Add(call); }
		public void RemoveAllListeners() { m_Calls.Clear(); }
		protected void AddCall(Delegate d) { if (d != null) m_Calls.Add(d); }
		protected void RemoveCall(Delegate d)
		{
			int i = m_Calls.FindLastIndex(c => c.Equals(d));
			if (i >= 0) m_Calls.RemoveAt(i);
		}
		// The persistent listeners first, then the others; listeners added or removed while invoking
		// take effect on the next Invoke; a listener's exception reaches the caller.
		protected void InvokeAll(params object[] args)
		{
			foreach (Delegate d in m_Persistent.Concat(m_Calls).ToArray())
			{
				try { d.DynamicInvoke(args); }
				catch (System.Reflection.TargetInvocationException e) { System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
			}
		}
	}

	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		public void AddListener(UnityAction call) { AddCall(call); }
		public void RemoveListener(UnityAction call) { RemoveCall(call); }
		public void Invoke() { InvokeAll(); }
	}
	[Serializable]
	public class UnityEvent<T0> : UnityEventBase
	{
		public void AddListener(UnityAction<T0> call) { AddCall(call); }
		public void RemoveListener(UnityAction<T0> call) { RemoveCall(call); }
		public void Invoke(T0 arg0) { InvokeAll(arg0); }
	}
	[Serializable]
	public class UnityEvent<T0, T1> : UnityEventBase
	{
		public void AddListener(UnityAction<T0, T1> call) { AddCall(call); }
		public void RemoveListener(UnityAction<T0, T1> call) { RemoveCall(call); }
		public void Invoke(T0 arg0, T1 arg1) { InvokeAll(arg0, arg1); }
	}
}
