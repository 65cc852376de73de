/*
 * Keeps the home town's data (town name and unlocked expansion zone ids) and owns the excavatable
 * spawner. Changes to the data set a dirty flag, and the next enabled update syncs the whole data
 * set to the game service. Unlocking a zone or loading data marks the zones dirty; the next update
 * then recomputes each zone's availability and updates the tile flags and ground objects. Updates
 * run only while UpdatingEnabled is true, and that is switched off when the manager is added.
 * Listeners can subscribe to town name, zone unlock and grid flag changes.
 */
using HarborMaster;
using Dralavia;
using System.Collections.Generic;
using System;
using UnityEngine;

//=================================================================================================
public class CHomeTownManager : CSerializableManagerBase
{
    /// <summary>
    /// Set when the manager is added and cleared when it is removed, so Instance is null outside
    /// that window.
    /// </summary>
    private static CHomeTownManager s_Instance;
    /// <summary>
    /// Marks home town data that still has to be synced to the game service.
    /// </summary>
    private bool m_bDirty;
    /// <summary>
    /// Marks that zone availability and tile flags must be rebuilt on the next enabled update.
    /// </summary>
    private bool m_bExpansionZonesDirty;
    private CHomeTownData m_HomeTownData = new CHomeTownData();
    private CExcavatableSpawner m_excavatableSpawner = new CExcavatableSpawner();


    /// <summary>
    /// Each event is invoked only when it is set and reports itself as Valid.
    /// </summary>
    public CDralaviaGenericDelegate<System.Action<string>> TownNameChanged;
    public CDralaviaGenericDelegate<System.Action<int>> ExpansionZoneUnlocked;
    public CDralaviaGenericDelegate<System.Action> GridFlagsChanged;


    //=============================================================================================
    public CHomeTownManager()
    {
    }

    public static CHomeTownManager Instance
    {
        get
        {
            return s_Instance;
        }
    }


    //=============================================================================================
    public CExcavatableSpawner excavatableSpawner
    {
        get
        {
            return m_excavatableSpawner;
        }
    }

    
    /// <summary>
    /// Resets only the stored data; the dirty flags and the spawner are left as they are.
    /// </summary>
    public void Clear()
    {
        m_HomeTownData.Clear();
    }


    //=============================================================================================
    protected override void OnAddManager()
    {
        base.OnAddManager();

        s_Instance = this;
        // OnUpdateManager does nothing until other code turns updating back on.
        this.UpdatingEnabled = false;
    }

    protected override void OnRemoveManager()
    {
        base.OnRemoveManager();
        s_Instance = null;
    }


    //=============================================================================================
    // this function is called from another manager (sign in data is pushing manager, not pulling)
    public void CalculateOfflineProgress(CSignInData _data)
    {
        excavatableSpawner.CalculateOfflineProgress(_data.timeLastLogin);
    }

    //=============================================================================================
    public void SetExpansionZoneUnlocked(int _zoneId)
    {
        if (!m_HomeTownData.UnlockedZoneIds.Contains(_zoneId))
        {
            m_HomeTownData.UnlockedZoneIds.Add(_zoneId);
            m_bDirty = true;
            SetExpansionZonesDirty();


            if (ExpansionZoneUnlocked != null && ExpansionZoneUnlocked.Valid)
            {
                ExpansionZoneUnlocked.Invoke(_zoneId);
            }
        }
    }

    public void SetExpansionZonesDirty()
    {
        m_bExpansionZonesDirty = true;
    }

    public bool IsExpansionZoneUnlocked(int _zoneId)
    {
        return m_HomeTownData.UnlockedZoneIds.Contains(_zoneId);
    }

    public List<int> GetUnlockedExpansionZones()
    {
        return m_HomeTownData.UnlockedZoneIds;
    }

    //=============================================================================================
    private void UpdateExpansionZones()
    {
        m_bExpansionZonesDirty = false;
        UpdateExpansionZonesAvailability();
        UpdateExpansionZonesGroundFlags();
    }

    //=============================================================================================
    private void UpdateExpansionZonesAvailability()
    {
        // first update availability of unlockable expansion zones
        List<CEntityExpansionZone> lExpansionZones = CEntityManager.Instance.GetAllEntitiesOfType<CEntityExpansionZone>();
        foreach (CEntityExpansionZone lZone in lExpansionZones)
        {
            CEntityDescriptionExpansionZone lDesc = lZone.DescriptionContainer.ExpansionZoneDescription;

            // see if all requirements are met
            bool lLevelReqMet = true;
            if (lZone.uid == 1)
                lLevelReqMet = (CPlayerManager.Instance.Level >= lDesc.m_LevelRequirement);
            bool lReqZonesMet = true;
            // Required zones are checked only when the level requirement passes; otherwise the
            // zone is already blocked.
            if (lLevelReqMet)
            {
                foreach (int lRequiredZone in lDesc.m_RequiredZones)
                {
                    if (!IsExpansionZoneUnlocked(lRequiredZone))
                    {
                        lReqZonesMet = false;
                        break;
                    }
                }
            }

            if (!IsExpansionZoneUnlocked(lDesc.m_Uid) && lLevelReqMet && lReqZonesMet && !CEntityManager.Instance.isForeignGameLoaded)
            {
                // set status to available
                if (!lZone.GetProducer<CExpansionZoneProducer>().IsRunning) // if running it already show the indicator
                {
                    lZone.GetProducer<CExpansionZoneProducer>().SetReadyForProduction();
                }
            }
            else
            {
                // set status to deactivated
                lZone.GetProducer<CExpansionZoneProducer>().SetInactive();
            }
        }
    }


    //=============================================================================================
    private void UpdateExpansionZonesGroundFlags()
    {
        CGrid lGrid = CTerrainManager.Instance.Terrain.Grid;

        List<CEntityExpansionZone> lExpansionZones = CEntityManager.Instance.GetAllEntitiesOfType<CEntityExpansionZone>();

        foreach (CEntityExpansionZone lZone in lExpansionZones)
        {
            CEntityDescriptionExpansionZone lDesc = lZone.DescriptionContainer.ExpansionZoneDescription;

            int lZoneUid = lDesc.m_Uid;
            // The ground object is found under the visual's parent by name, for example
            // "Vis_Expansion_03" becomes "GroundExpansion_03".
            string lGoName = lZone.Visual.name.Replace("Vis_Expansion", "GroundExpansion");
            GameObject lGroundGo = CUnityUtils.FindTransform(lZone.Visual.gameObject.transform.parent, lGoName).gameObject;

            if (!IsExpansionZoneUnlocked(lZoneUid))
            {
                CExpansionZoneInfo lZoneInfo = CTerrainManager.Instance.GetExpansionZoneInfo(lZoneUid);

                // prepare map info for building
                int lMapWidth = Mathf.RoundToInt(lZoneInfo.GridArea.width);
                int lMapHeight = Mathf.RoundToInt(lZoneInfo.GridArea.height);
                for (int lLoopRows = 0; lLoopRows < lMapHeight; lLoopRows++)
                {
                    for (int lLoopCols = 0; lLoopCols < lMapWidth; lLoopCols++)
                    {
                        int lCol = lLoopCols + lZoneInfo.GridPosition.x;
                        int lRow = lLoopRows + lZoneInfo.GridPosition.y;

                        lGrid.RemoveTileFlag(lCol, lRow, CGrid.EMapFlags.GridLevel1);
                    }
                }

                // reactivate visual terrain
                lGroundGo.SetActive(true);
            }
        }

        // This loop goes over the stored unlocked ids rather than the zone entities, and reads
        // each zone's info from the terrain manager.
        foreach (int lUnlockedZoneUid in m_HomeTownData.UnlockedZoneIds)
        {
            CExpansionZoneInfo lZoneInfo = CTerrainManager.Instance.GetExpansionZoneInfo(lUnlockedZoneUid);

            string lGoName = lZoneInfo.Visual.name.Replace("Vis_Expansion", "GroundExpansion");
            GameObject lGroundGo = CUnityUtils.FindTransform(lZoneInfo.Visual.gameObject.transform.parent, lGoName).gameObject;
            lGroundGo.SetActive(false);

            // prepare map info for building
            int lMapWidth = Mathf.RoundToInt(lZoneInfo.GridArea.width);
            int lMapHeight = Mathf.RoundToInt(lZoneInfo.GridArea.height);
            for (int lLoopRows = 0; lLoopRows < lMapHeight; lLoopRows++)
            {
                for (int lLoopCols = 0; lLoopCols < lMapWidth; lLoopCols++)
                {
                    int lCol = lLoopCols + lZoneInfo.GridPosition.x;
                    int lRow = lLoopRows + lZoneInfo.GridPosition.y;

                    lGrid.AddTileFlag(lCol, lRow, CGrid.EMapFlags.GridLevel1);
                }
            }
        }

        // Raised once per refresh, after both passes, so listeners see the final flags.
        if (GridFlagsChanged != null && GridFlagsChanged.Valid)
        {
            GridFlagsChanged.Invoke();
        }
    }

    //=============================================================================================
    public bool excavatableSpawnEnabled
    {
        get
        {
            return excavatableSpawner.m_Enabled;
        }
        set
        {
            excavatableSpawner.m_Enabled = value;
        }
    }

    //=============================================================================================
    public string TownName
    {
        get
        {
            return m_HomeTownData.TownName;
        }
        set
        {
            if (!string.IsNullOrEmpty(value))
            {
                if (value.Length > 20)
                {
                    m_HomeTownData.TownName = value.Substring(0,20);
                }
                else
                {
                    m_HomeTownData.TownName = value;
                }
                m_bDirty = true;

                if (TownNameChanged != null && TownNameChanged.Valid)
                {
                    TownNameChanged.Invoke(m_HomeTownData.TownName);
                }

            }
        }
    }

    //=============================================================================================
    protected override void OnUpdateManager(float aTimeElapsed)
    {
        base.OnUpdateManager(aTimeElapsed);

        if (!this.UpdatingEnabled)
        {
            return;
        }

        excavatableSpawner.Update();

        if (m_bExpansionZonesDirty)
        {
            UpdateExpansionZones();
        }

        if (m_bDirty)
        {
            CSerializedHomeTownData lData = m_HomeTownData.Serialize();
            // Sends the full home town data, not just the changed fields.
            CGameServiceManager.Instance.SyncData(ESerializedEntityCategory.HOMETOWN, lData);
            m_bDirty = false;
        }
    }

    //=============================================================================================
    public override CSerializedEntityListContainer Serialize()
    {
        CSerializedEntityListContainer lContainer = new CSerializedEntityListContainer();
        lContainer.AddEntity(ESerializedEntityCategory.HOMETOWN, m_HomeTownData.Serialize());
        return lContainer;
    }

    /// <summary>
    /// Data is cleared first, so a container without a HOMETOWN list leaves the town empty; only
    /// the first entry of that list is read. The zones are marked dirty so the next enabled update
    /// refreshes them, while m_bDirty is left unset, so loaded data is not synced straight back.
    /// </summary>
    public override void OnDeSerialize(CSerializedEntityListContainer _container)
    {
        Clear();

        CSerializedEntityList lList = _container.GetEntityListOrNull(ESerializedEntityCategory.HOMETOWN);
        if (lList != null && lList.Count > 0)
        {
            m_HomeTownData.DeSerialize((CSerializedHomeTownData)lList[0]);
        }
        m_bExpansionZonesDirty = true;
    }
}
