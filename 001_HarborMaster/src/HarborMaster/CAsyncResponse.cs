/*
 * Named response to an asynchronous request: the constructor stores the name once and the property
 * exposes it with no setter. It is the argument type of the response callbacks in CAsyncRequest
 * and CBackendServicesManager.
 */
using UnityEngine;

namespace HarborMaster
{
	//============================================================
	/// <summary>
	/// Response to an asynchronous request
	/// </summary>
	//============================================================
	public class CAsyncResponse
	{
		private string m_name = null;

		//==========================================================
		// Constructor
		//==========================================================
		public CAsyncResponse(string _name)
		{
			m_name = _name;
		}

		//==========================================================
		//==========================================================
		public string name
		{
			get
            {
                return m_name;
            }
		}
	}
}
