// Stand-in for Unity's yield instructions (Coroutine, WaitForSeconds, WaitForEndOfFrame, ...) and AsyncOperation/ResourceRequest, resumed by the stand-in's player loop.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public partial class YieldInstruction
	{
	}

	public sealed partial class Coroutine : YieldInstruction
	{
		internal MonoBehaviour m_Owner;
		internal IEnumerator m_Routine;
		internal string m_MethodName;
		internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
		internal object m_Wait;
		internal int m_WaitFrame;
		internal float m_ResumeTime;
		internal bool m_Done;
		internal bool m_Stopped;

		internal Coroutine()
		{
		}
	}

	public sealed partial class WaitForSeconds : YieldInstruction
	{
		internal float m_Seconds;

		public WaitForSeconds(float seconds)
		{
			m_Seconds = seconds;
		}
	}

	public sealed partial class WaitForEndOfFrame : YieldInstruction
	{
	}

	public abstract partial class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }

		public object Current
		{
			get { return null; }
		}

		public bool MoveNext()
		{
			return keepWaiting;
		}

		public virtual void Reset()
		{
		}
	}

	// An operation that completes at the start of the next frame (loading in the stand-in is immediate underneath).
	public partial class AsyncOperation : YieldInstruction
	{
		bool m_IsDone;
		float m_Progress;
		internal Action m_OnComplete;
		bool m_AllowSceneActivation = true;

		/// <summary>
		/// This is a plain event here, so a handler added after TryComplete has run is never
		/// called; in Unity, a handler registered after the operation has completed is called at
		/// once.
		/// </summary>
		public event Action<AsyncOperation> completed;

		internal AsyncOperation()
		{
			PlayerLoop.AddPending(this);
		}

		public bool isDone
		{
			get { return m_IsDone; }
		}

		public float progress
		{
			get { return m_Progress; }
		}

		internal bool TryComplete()
		{
			if (!m_AllowSceneActivation)
			{
				m_Progress = 0.9f;
				return false;
			}
			if (m_OnComplete != null)
				m_OnComplete();
			m_Progress = 1f;
			m_IsDone = true;
			if (completed != null)
				completed(this);
			return true;
		}
	}

	public partial class ResourceRequest : AsyncOperation
	{
		internal Object m_Asset;

		internal ResourceRequest()
		{
		}
	}
}
