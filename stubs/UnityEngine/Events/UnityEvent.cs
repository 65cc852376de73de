// Stand-in for UnityEngine.Events: UnityAction delegates and UnityEvent lists of listeners that Invoke calls in order.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);
	public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

	[Serializable]
	public abstract partial class UnityEventBase
	{
		internal readonly List<Delegate> m_Listeners = new List<Delegate>();

		protected void AddDelegate(Delegate d)
		{
			if (d != null)
				m_Listeners.Add(d);
		}

		/// <summary>
		/// Only the last copy of a listener added more than once is removed here, while Unity's
		/// RemoveListener removes every copy with that target and method.
		/// </summary>
		protected void RemoveDelegate(Delegate d)
		{
			int i = m_Listeners.LastIndexOf(d);
			if (i >= 0)
				m_Listeners.RemoveAt(i);
		}

		protected Delegate[] Snapshot()
		{
			return m_Listeners.ToArray();
		}

		public void RemoveAllListeners()
		{
			m_Listeners.Clear();
		}
	}

	[Serializable]
	public partial class UnityEvent : UnityEventBase
	{
		public void AddListener(UnityAction call) { AddDelegate(call); }
		public void RemoveListener(UnityAction call) { RemoveDelegate(call); }

		public void Invoke()
		{
			foreach (Delegate d in Snapshot())
				((UnityAction)d)();
		}
	}

	[Serializable]
	public abstract partial class UnityEvent<T0> : UnityEventBase
	{
		public void AddListener(UnityAction<T0> call) { AddDelegate(call); }
		public void RemoveListener(UnityAction<T0> call) { RemoveDelegate(call); }

		public void Invoke(T0 arg0)
		{
			foreach (Delegate d in Snapshot())
				((UnityAction<T0>)d)(arg0);
		}
	}
}
