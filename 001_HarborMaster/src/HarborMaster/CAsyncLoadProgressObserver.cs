/*
 * Reports a 0..1 load progress for an optional AsyncOperation. Until SetDone is called, progress
 * comes from the operation, or is 0 when none was given. After SetDone it stays at 1 and the
 * operation reference is dropped. IsDone reflects only SetDone, not the operation's own isDone.
 */
using System;
using UnityEngine;

namespace HarborMaster
{
	//============================================================
	/// <summary>
	/// Observes the progress of an asynchronous load
	/// </summary>
	//============================================================
	public class CAsyncLoadProgressObserver
	{
		private bool m_bDone  = false;
		private AsyncOperation m_AsyncOp = null;

		//==========================================================
		//==========================================================
		public CAsyncLoadProgressObserver()
		{
		}

		//==========================================================
		//==========================================================
		public CAsyncLoadProgressObserver(AsyncOperation _AsyncOp)
		{
			m_AsyncOp = _AsyncOp;
		}

		//==========================================================
		// tells if the load is done or not
		//==========================================================
		public bool IsDone
		{
			get{ return m_bDone;}
		}

		//==========================================================
		//==========================================================
		public void SetDone()
		{
			m_bDone = true;
			m_AsyncOp = null;
		}

		//==========================================================
		// Progress is normalized 0..1
		//==========================================================
		public float GetProgress()
		{
			// The done flag is checked first because SetDone nulls m_AsyncOp; otherwise progress
			// would fall back to 0.
			if (m_bDone)
				return 1.0f;
			else if (m_AsyncOp != null)
				return m_AsyncOp.progress;
			else
				return 0.0f;
		}
	}
}
