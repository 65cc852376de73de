using System;
using UnityEngine;

namespace HarborMaster
{
 	//============================================================
	/// <summary>
	/// Describes a request from the client to the server
	/// </summary>
	//============================================================
	public abstract class CAsyncRequest : IAsyncRequest
	{
		private CDralaviaGenericDelegate<Action<CAsyncResponse>> m_delegateResponseReceived = null;

		//==========================================================
        /// <summary>
        /// so that derived classes can release their specific ressources (such as http requests)
        /// </summary>
		//==========================================================
		protected abstract void ReleaseResources();

        //==========================================================
        /// <summary>
        /// this function should obviously only be called by the request sender
        /// </summary>
        /// <param name="_response"></param>
        //==========================================================
        protected void DispatchResponse(CAsyncResponse _response)
        {
            // Invokes only while at least one callback is registered and valid. A response with no
            // listeners is silently dropped.
            if (this.m_delegateResponseReceived != null && this.m_delegateResponseReceived.Valid)
            {
                this.m_delegateResponseReceived.Invoke(_response);
            }
        }

		//==========================================================
		//==========================================================
		public void AddCallback( Action<CAsyncResponse> _callback)
		{
            m_delegateResponseReceived += _callback;
		}

        //==========================================================
        //==========================================================
        public void RemoveCallback(Action<CAsyncResponse> _callback)
        {
            m_delegateResponseReceived -= _callback;
        }

        //==========================================================
        //==========================================================
        public void Destroy()
        {
			if( this.m_delegateResponseReceived != null)
			{
				// Callbacks are cleared before releasing resources, so nothing can fire during or
				// after teardown.
				this.m_delegateResponseReceived.Clear(); 
			}
				
            ReleaseResources();
        }
	}
}
