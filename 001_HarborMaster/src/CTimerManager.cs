using System;
using System.Collections.Generic;

/// <summary>
/// Runs callbacks after a number of manager updates (AddWaitForUpdates) or after a time in
/// seconds (AddTimer). A wait for n updates fires in the n-th update counted from the one running
/// when it is added (a callback's own update), else from the next one; a timer that a callback adds
/// fires in the next update at the earliest. A callback may re-arm its timer with RepeatAfterUpdates.
/// </summary>
public class CTimerManager : CDralaviaManagerBase
{
	public class STimer
	{
		private Action<STimer> m_Callback;
		private bool m_bCountUpdates;
		private int m_iUpdatesLeft;
		private float m_fSecondsLeft;
		private bool m_bRepeat;

		public STimer(string _Name, Action<STimer> _Callback)
		{
			m_Callback = _Callback;
		}

		/// <summary>
		/// Called from the callback: fire again after _Updates more updates.
		/// </summary>
		public void RepeatAfterUpdates(int _Updates)
		{
			WaitUpdates(_Updates);
			m_bRepeat = true;
		}

		internal void WaitUpdates(int _Updates)
		{
			m_bCountUpdates = true;
			m_iUpdatesLeft = _Updates;
		}

		internal void WaitSeconds(float _Seconds)
		{
			m_bCountUpdates = false;
			m_fSecondsLeft = _Seconds;
		}

		/// <summary>
		/// Counts one update; true when the timer is due.
		/// </summary>
		internal bool Tick(float _TimeElapsed)
		{
			if (m_bCountUpdates)
			{
				--m_iUpdatesLeft;
				return m_iUpdatesLeft <= 0;
			}
			m_fSecondsLeft -= _TimeElapsed;
			return m_fSecondsLeft <= 0f;
		}

		/// <summary>
		/// Runs the callback; true when the callback asked to repeat.
		/// </summary>
		internal bool Fire()
		{
			m_bRepeat = false;
			if (m_Callback != null)
			{
				m_Callback(this);
			}
			return m_bRepeat;
		}
	}

	private static CTimerManager s_Instance;

	private List<STimer> m_Timers = new List<STimer>();
	private List<STimer> m_Added = new List<STimer>();
	private List<STimer> m_Due = new List<STimer>();

	public static CTimerManager Instance
	{
		get { return s_Instance; }
	}

	protected override void OnAddManager()
	{
		base.OnAddManager();
		s_Instance = this;
	}

	protected override void OnRemoveManager()
	{
		base.OnRemoveManager();
		Clear();
		if (s_Instance == this)
		{
			s_Instance = null;
		}
	}

	/// <summary>
	/// Calls _Callback in the _Updates-th update from now (1 = the next update).
	/// </summary>
	public STimer AddWaitForUpdates(string _Name, int _Updates, Action<STimer> _Callback)
	{
		STimer timer = new STimer(_Name, _Callback);
		timer.WaitUpdates(_Updates);
		m_Added.Add(timer);
		return timer;
	}

	/// <summary>
	/// Calls _Callback in the first update at which _Seconds have passed.
	/// </summary>
	public STimer AddTimer(string _Name, float _Seconds, Action<STimer> _Callback)
	{
		STimer timer = new STimer(_Name, _Callback);
		timer.WaitSeconds(_Seconds);
		m_Added.Add(timer);
		return timer;
	}

	/// <summary>
	/// Drops the timer so it will not fire; a timer that already fired or null is ignored.
	/// </summary>
	public void RemoveTimer(STimer _Timer)
	{
		if (_Timer == null)
		{
			return;
		}
		m_Timers.Remove(_Timer);
		m_Added.Remove(_Timer);
		m_Due.Remove(_Timer);
	}

	/// <summary>
	/// Drops every pending timer.
	/// </summary>
	public void Clear()
	{
		m_Timers.Clear();
		m_Added.Clear();
		m_Due.Clear();
	}

	protected override void OnUpdateManager(float aTimeElapsed)
	{
		base.OnUpdateManager(aTimeElapsed);

		// Timers added since the last update start counting now.
		m_Timers.AddRange(m_Added);
		m_Added.Clear();

		for (int i = m_Timers.Count - 1; i >= 0; --i)
		{
			if (m_Timers[i].Tick(aTimeElapsed))
			{
				m_Due.Insert(0, m_Timers[i]);
				m_Timers.RemoveAt(i);
			}
		}

		// Fired in the order they were added; a callback may add, remove or clear timers.
		while (m_Due.Count > 0)
		{
			STimer timer = m_Due[0];
			m_Due.RemoveAt(0);
			if (timer.Fire())
			{
				m_Added.Add(timer);
			}
		}

		// Timers added by this update's callbacks count it too (CGameLogic's loadup relies on this:
		// the farm's entities are queued before its loading countdown turns the managers on).
		for (int i = 0; i < m_Added.Count; ++i)
		{
			m_Added[i].Tick(0f);
		}
	}
}
