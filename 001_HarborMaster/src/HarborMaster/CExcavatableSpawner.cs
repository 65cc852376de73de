/*
 * Spawns excavatable entities of each category over time from weighted lists in static data. The
 * constructor loads per-category limits, intervals and entity ratios, and CalculateOfflineProgress
 * sets each category's last spawn time. Update then moves that time forward one interval at a time
 * up to now, spawning one entity per step while the category's count in the buildable area is
 * below its maximum. Spawn picks an entity by ratio, creates it and places it at a random free
 * grid position, or discards it when no position is found.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace HarborMaster
{
	/// <summary>
	/// Manages the spawning of excavatable blockades onto the sea.
	/// </summary>
	public class CExcavatableSpawner
	{

		/// <summary>
		/// Ratio is a relative weight: it is summed into m_RatioMax and drawn against in
		/// GetRandomExcavatable.
		/// </summary>
		private struct SEntityInfo
		{
			public int m_EntityId;
			public float m_Ratio;
			public SEntityInfo(int _Id, float _Ratio)
			{
				this.m_EntityId = _Id;
				this.m_Ratio = _Ratio;
			}

		}

		private struct SCategoryData
		{
			public float m_RatioMax;
			public int m_MaxNumExcavatabled;
			public int m_RespawnIntervalSeconds;
			public List<SEntityInfo> m_EntityInfos;
			/// <summary>
			/// Moved forward by whole intervals in Update, or set to now when the category is at
			/// its maximum.
			/// </summary>
			public SDateTime m_LastSpawnTime;
		}

		/// <summary>
		/// Indexed by the int value of EExcavatableCategory; categories absent from
		/// ExcavationSettings keep zeroed fields and a null entity list.
		/// </summary>
		private CExcavatableSpawner.SCategoryData[] m_CategoryDatas = new CExcavatableSpawner.SCategoryData[2];
		public bool m_Enabled = true;
		/// <summary>
		/// Null when static data has no ExcavationSpawnLimits; it is the search area used for zone
		/// 0.
		/// </summary>
		private Rect? m_RectSpawnLimits;

		public CExcavatableSpawner()
		{
			if (CStaticDataManager.Instance.HasValue("ExcavationSpawnLimits"))
			{
				var node = CStaticDataManager.Instance.GetValue("ExcavationSpawnLimits");
				m_RectSpawnLimits = Rect.MinMaxRect(
					node.GetInt("minx"),
					node.GetInt("miny"),
					node.GetInt("maxx"),
					node.GetInt("maxy"));
			}

			CGlobalValue rootSpawnNode = CStaticDataManager.Instance.GetValue("ExcavationSettings");
			for (int i = (int)EExcavatableCategory.Obstacles; i < (int)EExcavatableCategory.num_excavatable_categories; i++ )
			{
				if (!rootSpawnNode.HasChild(((EExcavatableCategory)i).ToString()))
					continue;
				
				CGlobalValue typeNode = rootSpawnNode.GetChild(((EExcavatableCategory)i).ToString());
				this.m_CategoryDatas[i].m_MaxNumExcavatabled = typeNode.GetInt("NumExcavatabled");
				this.m_CategoryDatas[i].m_RespawnIntervalSeconds = typeNode.GetInt("IntervalSeconds");//This is the generic attribut for this value over all excavatables of this type
				//The IntervalSeconds value of the individual entities is outdated/unused
				Dictionary<string, CGlobalValue> entities = typeNode.GetChild("Entities").ValueGroup;
				this.m_CategoryDatas[i].m_EntityInfos = new List<CExcavatableSpawner.SEntityInfo>();
				foreach (KeyValuePair<string, CGlobalValue> entry in entities)
				{
					float ratio = entry.Value.GetFloat("Ratio");
					this.m_CategoryDatas[i].m_EntityInfos.Add(new CExcavatableSpawner.SEntityInfo(entry.Value.GetInt("EntityId"), ratio));
					// m_RatioMax is the sum of all ratios, for example ratios 1 and 3 give 4, and
					// it is the upper bound of the random draw.
					this.m_CategoryDatas[i].m_RatioMax += ratio;
				}
			}
		}

		public void CalculateOfflineProgress(int _lastUpdateTime)
		{
			SDateTime offlineSpawn = new SDateTime(0);
			// A negative value such as -1 leaves time zero, so every category starts from zero.
			if (_lastUpdateTime > -1)
				offlineSpawn = new SDateTime(_lastUpdateTime);
			
			for (int i = (int)EExcavatableCategory.Obstacles; i < (int)EExcavatableCategory.num_excavatable_categories; i++)
			{
				this.m_CategoryDatas[i].m_LastSpawnTime = offlineSpawn;
			}
		}

		public void Update()
		{
			if (!m_Enabled) return;
			if (!CQuestManager.Instance.IsTutorialCompleted()) return;
			// Shared by all categories in one Update, so at most ten loop passes run per call in
			// total, and any remaining backlog waits for the next call.
			int safeCount = 10;
			for (int i = (int)EExcavatableCategory.Obstacles; i < (int)EExcavatableCategory.num_excavatable_categories; i++)
			{
				int seconds = SDateTime.Now().Seconds;
				int iCatIdx = i;
				int numExcavatablesInBuildableArea = this.CountExcavatablesInBuildableArea((EExcavatableCategory)i);
				while (this.m_CategoryDatas[iCatIdx].m_LastSpawnTime.Seconds < seconds)
				{
					safeCount--;
					if (safeCount < 0)
					{
						break;
					}

					if (numExcavatablesInBuildableArea >= this.m_CategoryDatas[iCatIdx].m_MaxNumExcavatabled)
					{
						// At the maximum, the spawn time is set to now, so time spent at the cap
						// does not build up spawns for later.
						this.m_CategoryDatas[iCatIdx].m_LastSpawnTime.Seconds = seconds;
						break;
					}

					int interval = this.m_CategoryDatas[iCatIdx].m_RespawnIntervalSeconds;
					int lastSpawnTime = this.m_CategoryDatas[iCatIdx].m_LastSpawnTime.Seconds;
					// Example: with interval 300, last spawn 1000 and now 1700, the steps to 1300
					// and 1600 spawn, then 1900 exceeds 1700 and the loop stops. An interval of
					// zero never moves the time forward, so the loop repeats until the cap of ten
					// or the maximum count stops it.
					int checkValue = lastSpawnTime + interval;
					if (checkValue > seconds)
					{
						break;
					}

					this.m_CategoryDatas[iCatIdx].m_LastSpawnTime.Seconds = checkValue;
					// The time moves forward even outside town mode, so steps that pass there are
					// used up without a spawn.
					if (CGuiHandler.Instance.Mode == ECharacterMode.MODE_TOWN)
					{
						bool st = this.Spawn(-1, (EExcavatableCategory)iCatIdx);
						if (st)
						{
							numExcavatablesInBuildableArea++;
						}
						else
						{
							CDralaviaDebug.LogWarning("Excavatable Spawn failed.");
						}
					}
				}
			}
		}

		public int GetRandomExcavatable(int _Category)
		{
			List<CExcavatableSpawner.SEntityInfo> list = this.m_CategoryDatas[_Category].m_EntityInfos;
			if (list.Count > 0)
			{
				// Weighted pick: with ratios 1 and 3 and a draw of 2.5, the running sum is 1 and
				// then 4, so the second entity is chosen. Returning the last entry covers a draw
				// that no sum reaches because of float rounding.
				float random = UnityEngine.Random.Range(0f, this.m_CategoryDatas[_Category].m_RatioMax);
				float ratioSum = 0f;
				for (int i = 0; i < list.Count; i++)
				{
					ratioSum += list[i].m_Ratio;
					if (ratioSum >= random)
					{
						return list[i].m_EntityId;
					}
				}
				return list[list.Count - 1].m_EntityId;
			}
			
			throw new GameConfigException(string.Concat(new object[]
			{
				"No values for excatables type: ",
				_Category,
				" present!"
			}));
		}

		public bool Spawn(int _zoneUID, EExcavatableCategory _CategoryIdx)
		{
			int randomExcavatable = this.GetRandomExcavatable((int)_CategoryIdx);
		    CDralaviaDebug.LogWarning("Spawning : " + randomExcavatable);
            CEntityDescriptionStationary statDesc = CDescriptionRegistry.Instance.GetStationaryDescription(randomExcavatable);
			CEntityManager.Instance.SpawnEntitiesWaitingForSpawn();
			CEntityExacavatable entity = (CEntityExacavatable)CEntityFactory.Instance.CreateEntity(new CEntityDescriptionContainer(statDesc));
			// Runs before the position search, which reads the footprint size from
			// VisualStationary.
			entity.CreateVisualObject();
            var gridPos = FindRandomFreePositionForStationary(_zoneUID, entity);
            if (gridPos.IsValid())
			{
				entity.GridPosition = gridPos;
				CEntityManager.Instance.AddEntityGridObject(entity);
                CDralaviaDebug.LogWarning("spawn pos: " + gridPos);
				return true;
			}
            CDralaviaDebug.LogWarning("No free position for excavatable to spawn");
			// An entity that found no position is de-initialized instead of being added to the
			// entity manager.
			entity.OnDeInit();
		    return false;
		}

        private SGridPos FindRandomFreePositionForStationary(int _zoneUID, CEntityStationary _entity)
        {
            var spriteComp = _entity.VisualStationary;//thats a stationary even the name....
            var size = spriteComp.Size;
            var zonesToCheck = new List<int>();
            // A positive id searches only that zone and zero only zone 0. A negative id searches
            // any unlocked expansion zone plus four zeros: with unlocked zones 3 and 5 the list is
            // 3, 5, 0, 0, 0, 0, so zone 0 is drawn with a chance of 4 in 6.
            if (_zoneUID > 0)
            {
                zonesToCheck.Add(_zoneUID);
            }
            else if (_zoneUID == 0)
            {
                zonesToCheck.Add(0);
            }
            else
            {
                //check every of the zones including 0 for blockade spawn
                zonesToCheck.AddRange(CHomeTownManager.Instance.GetUnlockedExpansionZones());
                zonesToCheck.AddRange(new int[4]);
            }

            var pos = SGridPos.Invalid;
            var attempts = 0;
            // Up to five random zone draws, each asking the terrain for a free GridLevel1 area of
            // the entity's size; the first valid position ends the search.
            while (pos == SGridPos.Invalid && attempts < 5)
            {
                int zoneIdx = UnityEngine.Random.Range(0, zonesToCheck.Count);
                int zone = zonesToCheck[zoneIdx];
                Rect? gridArea = null;
                if (zone == 0)
                {
                    gridArea = m_RectSpawnLimits;
                }
                else
                {
                    var zoneInfo = CTerrainManager.Instance.GetExpansionZoneInfo(zone);
                    gridArea = zoneInfo.GridArea;
                }

                pos = CTerrain.Current.FindPosition(CGrid.EMapFlags.GridLevel1, (int)size.x, (int)size.y, gridArea, 10);
                attempts++;
            }

            if (pos == SGridPos.Invalid)
            {
                CDralaviaDebug.LogWarning("Found not random free position for stationary " + _entity.DescriptionContainer.Description.m_Name + " in zone " + _zoneUID);
            }
            return pos;
        }

		private int CountExcavatablesInBuildableArea(EExcavatableCategory _category)
		{
			int buildableArea = 0;
			foreach (CEntityExacavatable e in CEntityManager.Instance.GetExcavatablesByCategory(_category))
			{
				// Counts only entities inside the buildable area, so excavatables outside it do
				// not count toward the category maximum.
				if (CTerrain.Current.Grid.IsInBuildableArea(e.GridPosition))
				{
					buildableArea++;
				}
			}
			return buildableArea;
		}
	}
}
