/*
 * Polls pending Unity WWW requests on each manager update, each tagged with a numeric id and a
 * completion callback. The live manager is exposed through a static Instance while it is
 * registered. AddRequest registers a request and returns its id. Each update first drops entries
 * marked for removal, then fires the callback of every finished request and marks it. AbortRequest
 * disposes a request and marks it, so removal clears its callback.
 */
using UnityEngine;
using System.Collections.Generic;
using HarborMaster.GameService;
using SimpleJSON;

namespace HarborMaster.GameService.Implementations.HTTP
{
	internal class CHTTPGameServiceRequestManager : CDralaviaManagerBase
	{
		private static CHTTPGameServiceRequestManager s_Instance;
		public static CHTTPGameServiceRequestManager Instance
		{
			get { return s_Instance; }
		}

		public class RequestGroup
		{
			/// <summary>
			/// Shared by every group, so ids count up from 0 in creation order across all managers.
			/// </summary>
			public static long nextUID = 0;
			public long uid;
			public WWW request; 
			public OnRequestResponeDelegate on_done_callback = null; 

			public RequestGroup(WWW _request, OnRequestResponeDelegate _callback)
			{
				uid = nextUID;
				++nextUID;
				request = _request;
				on_done_callback = _callback;
			}
		}

		List<RequestGroup> m_requests = new List<RequestGroup>();
		Dictionary<long,RequestGroup> m_requestsByUID = new Dictionary<long,RequestGroup>();
		List<RequestGroup> m_to_delete = new List<RequestGroup>();

		public CHTTPGameServiceRequestManager() : base()
		{
		}
		
		protected override void OnAddManager()
		{
			base.OnAddManager();
			s_Instance = this;
			CDralaviaDebug.Log("Initializing CHTTPGameServiceRequestManager: ");
		}
		
		protected override void OnRemoveManager()
		{
			s_Instance = null;
			base.OnRemoveManager();
		}

		public long AddRequest(WWW request, OnRequestResponeDelegate callback)
		{
			RequestGroup temp = new RequestGroup(request, callback);
			m_requests.Add(temp);
			m_requestsByUID[temp.uid] = temp;
			return temp.uid;
		}

		public void AbortRequest(long _uid)
		{
			RequestGroup request = null;
			m_requestsByUID.TryGetValue( _uid, out request);
			if (request != null)
			{
				request.request.Dispose();
				m_to_delete.Add(request);
			}

		}
		
		protected override void OnUpdateManager(float aTimeElapsed)
		{
			base.OnUpdateManager (aTimeElapsed);
			// Removal runs before polling, so a request that finished in the last update is gone
			// before isDone is checked again, and its callback fires once. Deferring removal also
			// keeps entries from being removed while the loop below walks the list.
			RemoveAllRequestsMarkedForDeletion();

			for (int i = 0; i < m_requests.Count; ++i)
			{
				var mRequest = m_requests[i];
				if (mRequest.request.isDone)
				{
					m_to_delete.Add(mRequest);
                    mRequest.on_done_callback(mRequest.request);
				}
		    }
		}

		private void RemoveAllRequestsMarkedForDeletion()
		{
			for (int ataIdx = 0; ataIdx < m_to_delete.Count; ++ataIdx)
			{
				RequestGroup to_delete = m_to_delete[ataIdx];
				to_delete.on_done_callback = null;
				m_requests.Remove(to_delete);
				m_requestsByUID.Remove(to_delete.uid);
			}
			m_to_delete.Clear();
		}
	}	
}
