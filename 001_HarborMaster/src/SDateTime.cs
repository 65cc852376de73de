/*
 * Stores a moment as whole seconds since the 1970 UTC reference date in one int, converts to and
 * from DateTime, and compares only by that count. A process-wide offset set by SetCurrentTime
 * shifts what Now returns, so the program can run on a clock other than the system's. Adding or
 * subtracting an STimeSpan moves a moment by its SecondsTotal, and subtracting two moments gives
 * the span between them.
 */
using System;

//================================================================
/// <summary>
/// Simple DateTime, Struct，免除GC的消耗
/// </summary>
public struct SDateTime {
	//================================================================
	private int m_Seconds;//相对1970年1月1日的秒
	/// <summary>
	/// 为了避免跟系统cur时间相比存在timezone不一致的问题。
	/// 这里改用 UTC. 底层则是统一采用 UTC.
	/// </summary>
	public SDateTime(int _SecondsSinceReferenceDate)
	{
		m_Seconds = _SecondsSinceReferenceDate;
	}
	public SDateTime(DateTime _Date)
	{
		// DateTime subtraction ignores Kind, so a local-time argument is measured as if it were
		// UTC; the cast drops fractions, e.g. 1.9 s becomes 1.
		TimeSpan diff = _Date - ReferenceDate;
		m_Seconds = (int)diff.TotalSeconds;
    }
    public SDateTime(DateTime _Date, int _Offset) : this(_Date)
    {
        m_Seconds += _Offset;
    }

	//================================================================
	// Static
	public static STimeSpan m_DiffFromSystemTime = STimeSpan.Zero;

	/// <summary>
	/// This equals the real moment one second before the reference date, because comparison looks
	/// only at the count.
	/// </summary>
	public static readonly SDateTime Invalid = new SDateTime(-1);
    public static readonly int ReferenceYear = 1970;
	/// <summary>
	/// ReferenceYear must stay declared above this line: static initializers run in text order, and
	/// year 0 would make this constructor throw.
	/// </summary>
	public static readonly DateTime ReferenceDate = new DateTime(ReferenceYear, 1, 1, 0, 0, 0, 0, DateTimeKind.Utc);
	public static void SetCurrentTime(SDateTime _Now)
	{
		// E.g. if _Now is 100 seconds ahead of the system clock, the stored offset is 100 and
		// every later Now() adds it.
		m_DiffFromSystemTime = _Now - new SDateTime(DateTime.UtcNow);
	}
    public int Seconds { get { return m_Seconds; } set { m_Seconds = value; } }



    public static SDateTime Now()
	{
		return new SDateTime(DateTime.UtcNow, m_DiffFromSystemTime.SecondsTotal);
	}

	public override int GetHashCode()
	{
		return m_Seconds;
	}

	public DateTime ToSystemDateTime()
	{
		return ReferenceDate.AddSeconds(m_Seconds);
	}

	public override bool Equals(object _Other)
	{
		if (!(_Other is SDateTime))
			return false;
		SDateTime B = (SDateTime)_Other;
		return this == B;
	}

	public override string ToString()
	{
		return m_Seconds.ToString();
	}

	//================================================================
	public static STimeSpan operator +(SDateTime c1, SDateTime c2)
	{
		return new STimeSpan(c1.m_Seconds + c2.m_Seconds);
	}
	public static STimeSpan operator -(SDateTime c1, SDateTime c2)
	{
		return new STimeSpan(c1.m_Seconds - c2.m_Seconds);
	}
	public static SDateTime operator +(SDateTime c1, STimeSpan c2)
	{
		return new SDateTime(c1.m_Seconds + c2.SecondsTotal);
	}
	public static SDateTime operator -(SDateTime c1, STimeSpan c2)
	{
		return new SDateTime(c1.m_Seconds - c2.SecondsTotal);
	}
	public static bool operator ==(SDateTime _A, SDateTime _B)
	{
		return _A.m_Seconds == _B.m_Seconds;
	}
	public static bool operator !=(SDateTime _A, SDateTime _B)
	{
		return _A.m_Seconds != _B.m_Seconds;
	}
	public static bool operator <(SDateTime _A, SDateTime _B)
	{
		return _A.m_Seconds < _B.m_Seconds;
	}
	public static bool operator >(SDateTime _A, SDateTime _B)
	{
		return _A.m_Seconds > _B.m_Seconds;
	}
}
