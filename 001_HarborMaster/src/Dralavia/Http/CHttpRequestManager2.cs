/*
 * Queues HTTP requests and advances them from the manager's update tick, calling Update on the
 * first NUM_CONCURRENT_REQUESTS entries of the queue each tick. Each request is held both in an
 * ordered list, which decides which requests run, and in a uid dictionary, which AbortRequest uses
 * to find it. Finished, fatally failed and aborted requests are only marked during a tick and are
 * removed at the start of the next one. Requests that report Error are moved to the back of the
 * queue at that same point.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
namespace Dralavia.Http
{
	public class CHttpRequestManager2 : CDralaviaManagerBase
	{
		public static int NUM_CONCURRENT_REQUESTS = 3;
		public static int NUM_RETRIES = 2;
		public static int REQUEST_TIMEOUT = 20;
		public static bool DebugSimulateLoseResponses;
		private static CHttpRequestManager2 m_Instance;
		private List<CHttpRequest2> m_requestQueue = new List<CHttpRequest2>();
		private Dictionary<long, CHttpRequest2> m_requestsByUID = new Dictionary<long, CHttpRequest2>();
		/// <summary>
		/// Removal waits for the next tick because UpdateRequest runs inside the index loop over
		/// m_requestQueue, and removing there would shift later entries down and skip one.
		/// </summary>
		private List<CHttpRequest2> m_requestsToDelete = new List<CHttpRequest2>();
		private List<CHttpRequest2> m_requestsToReEnqueue = new List<CHttpRequest2>();
		public static CHttpRequestManager2 Instance
		{
			get
			{
				return CHttpRequestManager2.m_Instance;
			}
		}
		protected override void OnAddManager()
		{
			base.OnAddManager();
			CHttpRequestManager2.m_Instance = this;
			CDralaviaDebug.Log(string.Concat(new object[]
			{
				"Initializing CHttpRequest2Manager: NUM_CONCURRENT_REQUESTS: ",
				CHttpRequestManager2.NUM_CONCURRENT_REQUESTS,
				" NUM_RETRIES: ",
				CHttpRequestManager2.NUM_RETRIES
			}));
		}
		protected override void OnRemoveManager()
		{
			CHttpRequestManager2.m_Instance = null;
			base.OnRemoveManager();
		}
		public long AddRequest(string _Url, Action<CHttpRequest2> _Callback)
		{
			CHttpRequest2 cHttpRequest = new CHttpRequest2(_Url, _Callback);
			return this.AddRequest(cHttpRequest);
		}
		public long AddRequest(string _Url, Action<CHttpRequest2> _Callback, object _UserData)
		{
			CHttpRequest2 cHttpRequest = new CHttpRequest2(_Url, _Callback, _UserData);
			return this.AddRequest(cHttpRequest);
		}
		/// <summary>
		/// The same request added twice sits in the queue twice, while the dictionary keeps one
		/// entry for its uid.
		/// </summary>
		public long AddRequest(CHttpRequest2 _request)
		{
			this.m_requestQueue.Add(_request);
			this.m_requestsByUID[_request.uid] = _request;
			return _request.uid;
		}
		/// <summary>
		/// An unknown uid is ignored. Removal runs first in the next OnUpdateManager, so an aborted
		/// request is not updated again.
		/// </summary>
		public void AbortRequest(long _uid)
		{
			CHttpRequest2 cHttpRequest = null;
			this.m_requestsByUID.TryGetValue(_uid, out cHttpRequest);
			if (cHttpRequest != null)
			{
				cHttpRequest.Abort();
				this.m_requestsToDelete.Add(cHttpRequest);
			}
		}
		protected override void OnUpdateManager(float _TimeElapsed)
		{
			base.OnUpdateManager(_TimeElapsed);
			this.RemoveAllRequestsMarkedForDeletion();
			this.ReEnqueueRequests();
			int num = CHttpRequestManager2.NUM_CONCURRENT_REQUESTS;
			// With a limit of 3 and five queued requests, entries 0 to 2 are updated and entries 3
			// and 4 wait. A limit of zero or less still updates entry 0, because the check follows
			// the decrement.
			for (int i = 0; i < this.m_requestQueue.Count; i++)
			{
				this.UpdateRequest(this.m_requestQueue[i]);
				num--;
				if (num <= 0)
				{
					break;
				}
			}
		}
		private void UpdateRequest(CHttpRequest2 _request)
		{
			CHttpRequest2.EState eState = _request.Update();
			if (eState != CHttpRequest2.EState.InProgress)
			{
				switch (eState)
				{
				case CHttpRequest2.EState.Error:
					// Example: the queue is A,B,C,D and A reports Error. On the next tick
					// ReEnqueueRequests gives B,C,D,A, so the requests behind A get their turn
					// before A is tried again.
					this.m_requestsToReEnqueue.Add(_request);
					if (_request.RetryCount == _request.WarnWhenNumRetriesLeft && _request.m_CallbackRetryWarn != null)
					{
						_request.m_CallbackRetryWarn(_request);
					}
					break;
				case CHttpRequest2.EState.ErrorFatal:
					if (_request.m_Callback != null)
					{
						_request.m_Callback(_request);
					}
					this.m_requestsToDelete.Add(_request);
					break;
				case CHttpRequest2.EState.Done:
					if (_request.m_Callback != null)
					{
						_request.m_Callback(_request);
					}
					this.m_requestsToDelete.Add(_request);
					break;
				}
			}
		}
		private void ReEnqueueRequests()
		{
			for (int i = 0; i < this.m_requestsToReEnqueue.Count; i++)
			{
				CHttpRequest2 item = this.m_requestsToReEnqueue[i];
				this.m_requestQueue.Remove(item);
				this.m_requestQueue.Add(item);
			}
			this.m_requestsToReEnqueue.Clear();
		}
		private void RemoveAllRequestsMarkedForDeletion()
		{
			for (int i = 0; i < this.m_requestsToDelete.Count; i++)
			{
				CHttpRequest2 cHttpRequest = this.m_requestsToDelete[i];
				// Clearing both callbacks drops the removed request's references to its callers'
				// methods.
				cHttpRequest.m_Callback = null;
				cHttpRequest.m_CallbackRetryWarn = null;
				this.m_requestQueue.Remove(cHttpRequest);
				this.m_requestsByUID.Remove(cHttpRequest.uid);
			}
			this.m_requestsToDelete.Clear();
		}
	}
}
