/*
 * Adds random exhibitions to the manager in two ways: normal ones are topped up when the count of
 * active non-time-limited exhibitions falls below config limits, and time-limited ones appear at
 * most once per respawn delay while spawning is enabled. Init must run after the manager's
 * singleton is set, since it reads config and subscribes to the removal event. Each spawn picks an
 * exhibition level for the player's level and hands the result to AddExhibition as new.
 */
using Dralavia.Utils;
using UnityEngine;
using System;

using Random = UnityEngine.Random;

namespace HorseFarm.Exhibitions
{
	public class CExhibitionSpawner
	{
		public bool m_Enabled = false;
		private int m_maxAmountNormalExhibitions = 0;
		private int m_autoRespawnWhenLessThan = 0; //if less than n active exhibitions spawn random exhibitions
		private IRandomProvider<int> m_AutoRespawnAmount = null;
		private float m_respawnChance = 0;
		private int m_maxAmountTimeLimitedExhibitions = 0;
		private int m_respawnDelaySeconds = 0;

		private SDateTime m_lastSpawnTime = new SDateTime();

		public CExhibitionSpawner()
		{
			//empty
		}

		public void Init()
		{
			FetchStaticConfigValues();

			CExhibitionManager.Instance.DelegateExhibitionRemoved += OnExhibitionRemoved;
		}

		private void FetchStaticConfigValues()
		{
			CGlobalValue exhibsConfig = CStaticDataManager.Instance.GetValue("Exhibitions");

			//respawn data
			CGlobalValue configNode = exhibsConfig.GetChild("Respawn");
			m_maxAmountNormalExhibitions = configNode.GetInt("MaxAmount");
			m_autoRespawnWhenLessThan = configNode.GetInt("AutoRespawnWhenLessThan");
			m_respawnChance = configNode.GetFloat("RespawnChance");
			m_AutoRespawnAmount = configNode.GetChildValue<IRandomProvider<int>>("AutoRespawnAmount");

			//special time limited stuff
			configNode = exhibsConfig.GetChild("TimeLimitedExhibitions");
			m_maxAmountTimeLimitedExhibitions = configNode.GetInt("MaxAmount");
			m_respawnDelaySeconds = configNode.GetInt("RespawnTimeSeconds");
		}

		/// <summary>
		/// Tops up normal exhibitions at sign-in and restarts the time-limited timer from the last
		/// update time; a value of -1 or lower leaves the timer unchanged.
		/// </summary>
		internal void CalculateOfflineProgress(int _lastUpdateTime)
		{
			// respawn if there are too few active exhibitions.
			TriggerAutoRespawn();

			// update timestamp
			SDateTime currentDateTime = SDateTime.Now();
			if( _lastUpdateTime > -1 )
			{
				m_lastSpawnTime = new SDateTime(_lastUpdateTime);
			}
		}

		public void TriggerAutoRespawn()
		{
			int count = CExhibitionManager.Instance.CountActiveExhibitions(false);
			if( count < m_autoRespawnWhenLessThan )
			{
				// Fills the gap minus one, plus a random amount: with a threshold of 5, 2 active
				// exhibitions and a roll of 1, 1 + (5 - 2 - 1) = 3 spawn.
				int numToSpawn = m_AutoRespawnAmount.GetRandomValue() + (m_autoRespawnWhenLessThan - count - 1);
				for( int i = 0; i < numToSpawn; ++i )
				{
					SpawnRandomExhibition(false);
				}
			}
		}

		/// <summary>
		/// Zeroing the timestamp lets the next enabled Update pass its delay check.
		/// </summary>
		public void TriggerSpawnTimeLimitedExhibition()
		{
			m_lastSpawnTime = new SDateTime(0);
		}

		/// <summary>
		/// Called during the manager's removal step, after the id is freed; it may roll one chance
		/// spawn and then still top up.
		/// </summary>
		private void OnExhibitionRemoved(CExhibition _exhibition)
		{
			if( CExhibitionManager.Instance.CountActiveExhibitions(false) < m_maxAmountNormalExhibitions)
			{
				// chance to spawn new exhibition when one got removed
				if( Random.value < m_respawnChance )
				{
					SpawnRandomExhibition(false);
				}
				TriggerAutoRespawn();
			}
		}

		internal void Update()
		{
			if( !m_Enabled ) return;

			//check if we need to spawn a time limited exhibitions
			int time = SDateTime.Now().Seconds;
			// The timestamp advances even when the time-limited cap is full, so the next attempt
			// waits a full delay.
			if( m_lastSpawnTime.Seconds + m_respawnDelaySeconds < time)
			{
				m_lastSpawnTime.Seconds = time;
				int count = CExhibitionManager.Instance.CountActiveExhibitions(true);
				if( count < m_maxAmountTimeLimitedExhibitions )
				{
					SpawnRandomExhibition(true);
				}
			}
		}

		internal void SpawnRandomExhibition(bool _bTimeLimited)
		{
			//spawn exhibitions appropriate for the player level
			int playerLevel = CPlayerManager.Instance.Level;
			IRandomProvider<int> exhibLevelProvider = CStaticDataManager.Instance.GetExhibitionLevels(playerLevel);
			CExhibition randomExhibition = CExhibitionManager.Instance.RandomExhibitionGenerator.GenerateRandomExhibition(exhibLevelProvider.GetRandomValue(), _bTimeLimited);
			// Null when every attempt threw: nothing is spawned.
			if( randomExhibition == null ) return;

			// add exhibition
			CExhibitionManager.Instance.AddExhibition( randomExhibition , true);
		}
	}
}
