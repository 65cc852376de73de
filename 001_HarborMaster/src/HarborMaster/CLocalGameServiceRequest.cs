/*
 * Answers game-service requests locally instead of over a network: each IGameServiceRequest method
 * builds a response from the CLocalGameService database or the current time and passes it to
 * DispatchResponseDelayed. That helper defers the DispatchResponse call through
 * CTweenUtils.CallDelayed, so callers get results asynchronously, as they would from a server. The
 * static sm_SimulateHttpError flag is shared by all instances and swaps any pending response for a
 * connection error.
 */
using System;
using SimpleJSON;
using Holoville.HOTween;

namespace HarborMaster
{
	public class CLocalGameServiceRequest : CAsyncRequest, IGameServiceRequest
	{
		/// <summary>
		/// The flag is read inside the delayed callback, so its value at dispatch time decides the
		/// outcome, not its value when the request was made.
		/// </summary>
		public static bool sm_SimulateHttpError;
		private CLocalGameService m_service;
		public CLocalGameServiceRequest(CLocalGameService _service) : base()
		{
			m_service = _service;
		}

		///////
		// IGameServiceRequest
		///////

		public void SignIn()
		{
			CDralaviaDebug.Log("CLocalGameServiceRequest: SignIn");
			CSignInResponse response = new CSignInResponse();
			response.data.keepAliveInterval = 47;
			response.data.syncInterval = 5;
			response.data.timeLastRequest = -1;
			response.data.timeLastLogin = -1;
			response.data.timeLastUpdate = -1;
			response.data.dailyLoginBonusLevel = 0;
			response.data.timeLastDailyLoginBonusClaimed = -1;
			// Server time is whole seconds elapsed since SDateTime.ReferenceDate, and the int cast
			// drops fractional seconds.
			TimeSpan timeDiff = DateTime.UtcNow.Subtract(SDateTime.ReferenceDate);
			response.data.serverTime = (int)timeDiff.TotalSeconds;
			response.data.game = m_service.dataBase.game;
			DispatchResponseDelayed(response);
		}

		public void UpdateGameData(JSONNode _data)
		{
			CDralaviaDebug.Log("CLocalGameServiceRequest: UpdateGameData: " + _data.ToString());
			// Every category except KPI whose id key appears in the payload is synced, and absent
			// keys leave that category's stored data untouched.
			foreach(ESerializedEntityCategory category in Enum.GetValues(typeof(ESerializedEntityCategory)))
			{
				if(category==ESerializedEntityCategory.KPI)
					continue;
				string id= SerializedEntityCategoryAttribute.GetId(category);
				if(_data[id]!=null)
				{
					m_service.dataBase.SyncData(category,_data[id]);
				}
			}
			{
				COkResponse response = new COkResponse();
				DispatchResponseDelayed(response);
			}
		}

		public void KeepAlive()
		{
			CKeepAliveResponse response = new CKeepAliveResponse();
			response.data.serverTime = SDateTime.Now().Seconds;
			DispatchResponseDelayed(response);
		}

		public void RequestForeignHarbor(JSONNode _data)
		{
			CDralaviaDebug.Log("RequestForeignHarbor data" + _data.ToString());
			int id = _data["id"].AsInt;
			CForeignHarborResponse response = new CForeignHarborResponse();
            var count = m_service.dataBase.dummyGamesForVisit.Count;
            // The modulo wraps any id onto the dummy list, e.g. id 7 with three games picks index
            // 1.
            response.data.game = m_service.dataBase.dummyGamesForVisit[id % count];
			DispatchResponseDelayed(response);
		}

		protected override void ReleaseResources()
		{
		}


		// simulate http delay
		private void DispatchResponseDelayed(CAsyncResponse _response)
		{
			CTweenUtils.CallDelayed(()=>{
				if(sm_SimulateHttpError==true)
				{
					DispatchResponse(new CErrorResponse(CErrorResponse.ERR_CONNECTION));
					return;
				}
				DispatchResponse(_response);
			});
		}
	}

}
