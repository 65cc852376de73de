using System;

/// <summary>
/// A span of whole seconds, the companion of SDateTime (SDateTime - SDateTime gives one, and
/// SDateTime + STimeSpan moves a date). Invalid is -1 second.
/// </summary>
public struct STimeSpan
{
	private int m_Seconds;

	public static readonly STimeSpan Zero = new STimeSpan(0);
	public static readonly STimeSpan Invalid = new STimeSpan(-1);

	public STimeSpan(int _Seconds)
	{
		m_Seconds = _Seconds;
	}

	public int SecondsTotal { get { return m_Seconds; } set { m_Seconds = value; } }

	/// <summary>
	/// Whole days of the span.
	/// </summary>
	public int Days()
	{
		return m_Seconds / 86400;
	}

	/// <summary>
	/// Hours within the day (0..23).
	/// </summary>
	public int Hours()
	{
		return (m_Seconds / 3600) % 24;
	}

	/// <summary>
	/// Minutes within the hour (0..59).
	/// </summary>
	public int Minutes()
	{
		return (m_Seconds / 60) % 60;
	}

	/// <summary>
	/// Seconds within the minute (0..59).
	/// </summary>
	public int Seconds()
	{
		return m_Seconds % 60;
	}

	/// <summary>
	/// Short display form for counters: "1d 02h" with days, "01:02:03" with hours, "02:03"
	/// otherwise. A negative span shows as zero.
	/// </summary>
	public string GetTimeString()
	{
		STimeSpan span = new STimeSpan(Math.Max(0, m_Seconds));
		if (span.Days() > 0)
		{
			return string.Format("{0}d {1:D2}h", span.Days(), span.Hours());
		}
		if (span.Hours() > 0)
		{
			return string.Format("{0:D2}:{1:D2}:{2:D2}", span.Hours(), span.Minutes(), span.Seconds());
		}
		return string.Format("{0:D2}:{1:D2}", span.Minutes(), span.Seconds());
	}

	/// <summary>
	/// Full display form: "1d 02:03:04" with days, "02:03:04" otherwise. A negative span shows as
	/// zero.
	/// </summary>
	public string GetTimeStringLong()
	{
		STimeSpan span = new STimeSpan(Math.Max(0, m_Seconds));
		if (span.Days() > 0)
		{
			return string.Format("{0}d {1:D2}:{2:D2}:{3:D2}", span.Days(), span.Hours(), span.Minutes(), span.Seconds());
		}
		return string.Format("{0:D2}:{1:D2}:{2:D2}", span.Hours(), span.Minutes(), span.Seconds());
	}

	public override string ToString()
	{
		return m_Seconds.ToString();
	}

	public override int GetHashCode()
	{
		return m_Seconds;
	}

	public override bool Equals(object _Other)
	{
		return (_Other is STimeSpan) && this == (STimeSpan)_Other;
	}

	public static bool operator ==(STimeSpan _A, STimeSpan _B)
	{
		return _A.m_Seconds == _B.m_Seconds;
	}
	public static bool operator !=(STimeSpan _A, STimeSpan _B)
	{
		return _A.m_Seconds != _B.m_Seconds;
	}
	public static bool operator <(STimeSpan _A, STimeSpan _B)
	{
		return _A.m_Seconds < _B.m_Seconds;
	}
	public static bool operator >(STimeSpan _A, STimeSpan _B)
	{
		return _A.m_Seconds > _B.m_Seconds;
	}
}
