// Stand-in for UnityEngine.Events (the Unity engine is not available here): UnityAction delegates and
// UnityEvent, whose runtime listeners really run on Invoke, in the order they were added.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);

	[Serializable]
	public abstract class UnityEventBase
	{
		private readonly List<Delegate> m_listeners = new List<Delegate>();

		protected void AddDelegate(Delegate call) { if (call != null) m_listeners.Add(call); }
		protected void RemoveDelegate(Delegate call) { m_listeners.Remove(call); }
		public void RemoveAllListeners() { m_listeners.Clear(); }

		// A copy, so a listener may add or remove listeners while the event runs.
		protected Delegate[] Listeners() { return m_listeners.ToArray(); }
	}

	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		public void AddListener(UnityAction call) { AddDelegate(call); }
		public void RemoveListener(UnityAction call) { RemoveDelegate(call); }
		public void Invoke() { foreach (var d in Listeners()) ((UnityAction)d)(); }
	}

	[Serializable]
	public class UnityEvent<T0> : UnityEventBase
	{
		public void AddListener(UnityAction<T0> call) { AddDelegate(call); }
		public void RemoveListener(UnityAction<T0> call) { RemoveDelegate(call); }
		public void Invoke(T0 arg0) { foreach (var d in Listeners()) ((UnityAction<T0>)d)(arg0); }
	}
}
