/*
 * Local game service that owns a local game database, recreates and initialises it on ReInit,
 * forwards each update tick to it and creates requests bound to itself.
 */
using UnityEngine;
using Dralavia.Logging;

namespace HarborMaster
{
	public class CLocalGameService : IGameService
	{
		CLocalGameDataBase m_dataBase;

		public CLocalGameDataBase dataBase { get { return m_dataBase; } }

		public CLocalGameService()
		{

		}

		public void ReInit()
		{
			m_dataBase = new CLocalGameDataBase();
			m_dataBase.Init();
		}

		public void Update( float _timeElapsed )
		{
			m_dataBase.Update();
		}

		public IGameServiceRequest CreateRequest()
		{
			return new CLocalGameServiceRequest( this );
		}
	}

}
