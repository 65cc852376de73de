/*
 * Computes a checksum of a byte array on a thread-pool thread, started from the constructor, and
 * passes the result to an optional callback.
 */
using System;
using System.Threading;

internal class CDralaviaAsyncCrc
{
	private byte[] m_Data;
	private ManualResetEvent m_DoneEvent;
	private UInt32 m_Crc;

    private Action<UInt32> m_OnCalculated = null;

	public CDralaviaAsyncCrc(byte[] _Data, Action<UInt32> _OnCalculated)
	{
        m_OnCalculated = _OnCalculated;
		m_Data = _Data;
		m_DoneEvent = new ManualResetEvent(false);
		ThreadPool.QueueUserWorkItem(Worker, m_DoneEvent);
	}
	
	public void Worker(object _Obj)
	{
		m_DoneEvent.Set();
		m_Crc = CChecksumCalculator.Instance.ComputeChecksum(m_Data);
        if (m_OnCalculated != null)
        {
            // The callback runs on the pool thread, not the caller's.
            m_OnCalculated(m_Crc);
        }
	}
}
