/*
 * Keeps the street tiles on layer 1 of a tk2d tilemap, the terrain grid's street flags and the
 * savegame's STREETS records in step with one another. Each street is keyed by its cell index y *
 * width + x, and one extra record with a negative unique id holds the street count. On load,
 * OnDeSerialize stages the saved records and either paints them onto the tilemap or, if there is
 * no count record, writes the current tilemap out instead. After edits, SyncStreetsToSavegame
 * compares the tilemap with the known list and sends only changed records to the game service,
 * while CalcStreetChangeDif runs the same comparison without storing anything.
 */
using System;
using System.Collections.Generic;

using HarborMaster;

using UnityEngine;


/// <summary>
/// Manages the streets of the tilemap and keeps them in sync with the savegame.
///
///  use the CStreetManager.Instance from everywhere
/// </summary>

public class CStreetManager : CSerializableManagerBase
{
  /// <summary>
  /// Set when the manager is added and reset to null on removal, so Instance is null outside that
  /// window.
  /// </summary>
  private static CStreetManager s_Instance;

  /// <summary>
  /// Known streets as last synced; entries for removed streets stay here with tile id -1, so the
  /// count includes them.
  /// </summary>
  List<CEntityStreet> m_Streets = null;
  /// <summary>
  /// Staging list filled from the savegame; SyncStreetsFromSavegame consumes it and sets it back to
  /// null.
  /// </summary>
  List<CEntityStreet> m_StreetsSync = null;
  /// <summary>
  /// Count record: its tile id field holds m_Streets.Count rather than a tile, and its negative
  /// unique id marks it on load.
  /// </summary>
  CEntityStreet m_StreetAmount = null;

  tk2dTileMap m_TileMap = null;

  /// <summary>
  /// Invoked only at the end of SyncStreetsToSavegame.
  /// </summary>
  public CDralaviaGenericDelegate<Action> delegateStreetsChanged;

  public CStreetManager()
  {
  }

  public static CStreetManager Instance
  {
    get { return s_Instance; }
  }

  protected override void OnAddManager()
  {
    base.OnAddManager();

    s_Instance = this;
  }

  protected override void OnRemoveManager()
  {
    base.OnRemoveManager();

    s_Instance = null;
  }

  /// <summary>
  /// Counts removed entries too, since they are kept with tile id -1.
  /// </summary>
  public int NumStreets
  {
    get
    {
      if (m_Streets == null)
      {
        return 0;
      }
      else
      {
        return m_Streets.Count;
      }
    }
  }

  protected override void OnUpdateManager(float aTimeElapsed)
  {
    base.OnUpdateManager(aTimeElapsed);
  }

  #region Streets

  /// <summary>
  /// Must run before OnDeSerialize or any sync method; without a tilemap they return at once, and
  /// OnDeSerialize then leaves its staged list unapplied.
  /// </summary>
  public void Init(tk2dTileMap TileMap)
  {
    if (TileMap == null)
    {
      throw new GameLogicException("Street Manager Initialize Failed while Tilemap = null");
    }

    m_TileMap = TileMap;
  }

  /// <summary>
  /// The lists are emptied but kept; with the tilemap and count record gone, later syncs return
  /// early and Serialize writes nothing.
  /// </summary>
  public void Clear()
  {
    if (m_Streets != null)
    {
      m_Streets.Clear();
    }

    if (m_StreetsSync != null)
    {
      m_StreetsSync.Clear();
    }

    m_StreetAmount = null;
    m_TileMap = null;
  }

  /// <summary>
  /// Writes the count record first, then one record per known street, all under STREETS.
  /// </summary>
  public override CSerializedEntityListContainer Serialize()
  {
    CSerializedEntityListContainer sc = new CSerializedEntityListContainer();

    if (m_Streets != null && m_StreetAmount != null)
    {
      // The count record is missing after Clear(), so nothing is written without it.
      sc.AddEntity(ESerializedEntityCategory.STREETS, m_StreetAmount.Serialize());

      for (int i = 0; i < m_Streets.Count; i++)
      {
        sc.AddEntity(ESerializedEntityCategory.STREETS, m_Streets[i].Serialize());
      }
    }

    return sc;
  }

  /// <summary>
  /// Rebuilds the staging list from the STREETS records, skipping destroyed records and any that
  /// are not CSerializedStreet.
  /// </summary>
  public override void OnDeSerialize(CSerializedEntityListContainer _container)
  {
    m_StreetsSync = new List<CEntityStreet>();
    m_StreetAmount = null;

    CSerializedEntityList s_StreetList = _container.GetEntityListOrNull(ESerializedEntityCategory.STREETS);

    if (s_StreetList != null && s_StreetList.Count > 0)
    {
      for (int i = 0; i < s_StreetList.Count; i++)
      {
        CSerializedStreet cs = _container.GetEntityListOrNull(ESerializedEntityCategory.STREETS)[i] as CSerializedStreet;

        if (cs != null && !cs.destroyed)
        {
          // Any record with a negative id is taken as the count record; if there are several, the
          // last one wins.
          if (cs.uniqueId < 0)
          {
            m_StreetAmount = new CEntityStreet(cs);
          }
          else
          {
            m_StreetsSync.Add(new CEntityStreet(cs));
          }
        }
      }
    }

    if (m_StreetsSync != null)
    {
      CDralaviaDebug.Log("Streets From Savegame " + m_StreetsSync.Count);
    }

    // No count record means the savegame holds no street data yet, so the current tilemap is
    // written out; otherwise the saved state is painted onto the tilemap.
    if (m_StreetAmount == null)
    {
      SyncStreetsToSavegame();
    }
    else
    {
      SyncStreetsFromSavegame();
    }
  }

  /// <summary>
  /// Scans layer 1 row by row and returns one entry per street tile. It also sets or clears the
  /// grid's street flag for every cell, so callers that only compare still update the grid.
  /// </summary>
  List<CEntityStreet> CreateStreetList()
  {
    List<CEntityStreet> streetList = new List<CEntityStreet>();

    if (m_TileMap == null)
    {
      return streetList;
    }

    for (int y = 0; y < m_TileMap.height; y++)
    {
      for (int x = 0; x < m_TileMap.width; x++)
      {
        SGridPos pos = new SGridPos(x, y);

        tk2dRuntime.TileMap.TileInfo tInfo;

        if (tk2dRuntime.TileMap.TilePlacer.GetIsStreet(m_TileMap, x, y, 1, out tInfo))
        {
          CEntityStreet e = new CEntityStreet();
          // Cell index: with width 40, x 3 and y 2 give 83; CalcGridPosFromUniqueId reverses it.
          e.m_iUniqueId = (y * m_TileMap.width) + x;
          e.m_iTileId = m_TileMap.GetTileIdAtPosition(1, x, y);

          if (e.m_iUniqueId < 0)
          {
            streetList.Insert(0, e);
          }
          else
          {
            streetList.Add(e);
          }

          CTerrain.Current.Grid.TryPlaceStreet(pos, true);
        }
        else
        {
          CTerrain.Current.Grid.TryRemoveStreet(pos);
        }
      }
    }

    return streetList;
  }

  /// <summary>
  /// Applies the staged savegame list to the tilemap cell by cell. A street tile with no saved
  /// record is erased; a saved record whose tile id differs from the map is painted in, and a saved
  /// id of -1 clears the cell. Throws GameConfigException if nothing is staged while a tilemap is
  /// set.
  /// </summary>
  public void SyncStreetsFromSavegame()
  {
    if (m_TileMap == null)
    {
      return;
    }

    if (m_StreetsSync == null)
    {
      throw new GameConfigException("Sync Street From Savegame Failed. (Sync = NULL)");
    }

    for (int y = 0; y < m_TileMap.height; y++)
    {
      for (int x = 0; x < m_TileMap.width; x++)
      {
        CEntityStreet streetTemp = new CEntityStreet();
        SGridPos pos = new SGridPos(x, y);

        streetTemp.m_iUniqueId = (y * (int)m_TileMap.width) + x;
        // -1 marks a cell without a street, the same value stored for removed streets.
        streetTemp.m_iTileId = -1;

        tk2dRuntime.TileMap.TileInfo tInfo;

        if (tk2dRuntime.TileMap.TilePlacer.GetIsStreet(m_TileMap, x, y, 1, out tInfo))
        {
          streetTemp.m_iTileId = m_TileMap.GetTileIdAtPosition(1, x, y);

          CTerrain.Current.Grid.TryPlaceStreet(pos, true);
        }
        else
        {
          CTerrain.Current.Grid.TryRemoveStreet(pos);
        }

        bool streetIsListed = false;
        CEntityStreet syncUpData = null;

        // There is no break, so if the staging list holds several differing records for one cell,
        // the last one is used.
        for (int j = 0; j < m_StreetsSync.Count; j++)
        {
          CEntityStreet sUn2 = m_StreetsSync[j];

          if (sUn2.m_iUniqueId == streetTemp.m_iUniqueId)
          {
            streetIsListed = true;

            if (sUn2.m_iTileId != streetTemp.m_iTileId)
            {
              syncUpData = sUn2;
            }
          }
        }

        if (streetTemp.m_iTileId >= 0 && !streetIsListed)
        {
          tk2dRuntime.TileMap.TilePlacer.SplatTileEditor(m_TileMap, x, y, 1, -1, 0, false);
          CTerrain.Current.Grid.TryRemoveStreet(pos);
        }

        if (syncUpData != null)
        {
          tk2dRuntime.TileMap.TilePlacer.SplatTileEditor(m_TileMap, x, y, 1, syncUpData.m_iTileId, 0, false);

          if (syncUpData.m_iTileId >= 0)
          {
            CTerrain.Current.Grid.TryPlaceStreet(pos, true);
          }
          else
          {
            CTerrain.Current.Grid.TryRemoveStreet(pos);
          }
        }
      }
    }

    // The staged list, -1 entries included, becomes the known list, and the staging slot is freed.
    m_Streets = m_StreetsSync;
    m_StreetsSync = null;

    tk2dRuntime.TileMap.TilePlacer.PostSync(m_TileMap, 1);

    CPlayerManager.Instance.SetHarborValuesDirty();
  }

  /// <summary>
  /// Compares the tilemap with m_Streets and sends each changed record to the game service. Matched
  /// entries take the new tile id, vanished ones get -1 and are kept, unmatched tiles are appended,
  /// and then the count record is updated and sent. Vanished entries are resent on every call, even
  /// when nothing else changed.
  /// </summary>
  public void SyncStreetsToSavegame()
  {
    if (m_TileMap == null)
    {
      return;
    }

    List<CEntityStreet> actualStreets = CreateStreetList();

    if (m_Streets != null)
    {
      for (int i = 0; i < m_Streets.Count; i++)
      {
        int indexInActual = -1;

        for (int j = 0; j < actualStreets.Count && indexInActual < 0; j++)
        {
          if (actualStreets[j].m_iUniqueId == m_Streets[i].m_iUniqueId)
          {
            indexInActual = j;
          }
        }

        if (indexInActual >= 0)
        {
          if (m_Streets[i].m_iTileId != actualStreets[indexInActual].m_iTileId)
          {
            m_Streets[i] = actualStreets[indexInActual];

            CGameServiceManager.Instance.SyncData(ESerializedEntityCategory.STREETS, m_Streets[i].Serialize());
          }

          // Matched tiles are removed so that only new streets remain for the loop below.
          actualStreets.RemoveAt(indexInActual);
        }
        else
        {
          m_Streets[i].m_iTileId = -1;

          CGameServiceManager.Instance.SyncData(ESerializedEntityCategory.STREETS, m_Streets[i].Serialize());
        }
      }
    }
    else
    {
      m_Streets = new List<CEntityStreet>();
    }

    for (int i = 0; i < actualStreets.Count; i++)
    {
      m_Streets.Add(actualStreets[i]);

      CGameServiceManager.Instance.SyncData(ESerializedEntityCategory.STREETS, m_Streets[m_Streets.Count - 1].Serialize());
    }

    if (m_StreetAmount == null)
    {
      m_StreetAmount = new CEntityStreet();
    }

    // Example: 5 known entries, one of them removed, plus two new tiles give a count of 7.
    m_StreetAmount.m_iTileId = m_Streets.Count;

    CGameServiceManager.Instance.SyncData(ESerializedEntityCategory.STREETS, m_StreetAmount.Serialize());

    CPlayerManager.Instance.SetHarborValuesDirty();

    if (delegateStreetsChanged != null && delegateStreetsChanged.Valid)
    {
      delegateStreetsChanged.Invoke();
    }
  }

  /// <summary>
  /// Puts the last synced list back onto the tilemap, dropping tile edits made since the last
  /// SyncStreetsToSavegame. If m_Streets was null and a tilemap is set, the call throws.
  /// </summary>
  public void ShopAbortStreetBuy()
  {
    m_StreetsSync = m_Streets;
    m_Streets = null;

    SyncStreetsFromSavegame();
  }

  /// <summary>
  /// Inverse of the cell index: 83 with width 40 gives x 3, y 2. Ids past the last row give (-1,
  /// -1).
  /// </summary>
  SGridPos CalcGridPosFromUniqueId(int uniqueId)
  {
    int x = uniqueId % m_TileMap.width;
    int y = uniqueId / m_TileMap.width;

    if (y >= m_TileMap.height)
    {
      return new SGridPos(-1, -1);
    }

    SGridPos pos = new SGridPos(x, y);

    return pos;
  }

  /// <summary>
  /// Runs the same comparison as SyncStreetsToSavegame, but on street group ids, and leaves
  /// m_Streets and the savegame untouched. Each entry holds the old group, the new group and the
  /// cell, with -1 meaning no street. A tile change within one group is not reported, and neither
  /// is a change to a tile that has no group.
  /// </summary>
  public List<StreetDifData> CalcStreetChangeDif()
  {
    List<StreetDifData> difList = new List<StreetDifData>();

    int oldIndex = -1;
    int newIndex = -1;

    if (m_TileMap == null)
    {
      return difList;
    }

    List<CEntityStreet> actualStreets = CreateStreetList();

    if (m_Streets != null)
    {
      for (int i = 0; i < m_Streets.Count; i++)
      {
        int indexInActual = -1;

        for (int j = 0; j < actualStreets.Count && indexInActual < 0; j++)
        {
          if (actualStreets[j].m_iUniqueId == m_Streets[i].m_iUniqueId)
          {
            indexInActual = j;
          }
        }

        if (indexInActual >= 0)
        {
          if (m_Streets[i].m_iTileId != actualStreets[indexInActual].m_iTileId)
          {
            oldIndex = tk2dRuntime.TileMap.TilePlacer.GetStreetGrpIdByTileId(m_TileMap, m_Streets[i].m_iTileId);
            newIndex = tk2dRuntime.TileMap.TilePlacer.GetStreetGrpIdByTileId(m_TileMap, actualStreets[indexInActual].m_iTileId);

            if (newIndex != -1 && oldIndex != newIndex)
            {
              difList.Add(new StreetDifData(oldIndex, newIndex, CalcGridPosFromUniqueId(m_Streets[i].m_iUniqueId)));
            }
          }

          actualStreets.RemoveAt(indexInActual);
        }
        else
        {
          oldIndex = tk2dRuntime.TileMap.TilePlacer.GetStreetGrpIdByTileId(m_TileMap, m_Streets[i].m_iTileId);
          newIndex = -1;

          if (oldIndex != -1)
          {
            difList.Add(new StreetDifData(oldIndex, newIndex, CalcGridPosFromUniqueId(m_Streets[i].m_iUniqueId)));
          }
        }
      }
    }

    // Streets left unmatched are new, so their old group is -1.
    for (int i = 0; i < actualStreets.Count; i++)
    {
      oldIndex = -1;
      newIndex = tk2dRuntime.TileMap.TilePlacer.GetStreetGrpIdByTileId(m_TileMap, actualStreets[i].m_iTileId);

      if (newIndex != -1)
      {
        difList.Add(new StreetDifData(oldIndex, newIndex, CalcGridPosFromUniqueId(actualStreets[i].m_iUniqueId)));
      }
    }

    return difList;
  }

  #endregion


  #region General Infos + Calculations

  /// <summary>
  /// Adds the harbor values of each known street's description into _Values. Descriptions are
  /// looked up once per group id, and null results are cached as well. _Values must already hold
  /// every value type a description reports, because += through the indexer throws
  /// KeyNotFoundException on a missing key.
  /// </summary>
  public void CollectHarborValues(Dictionary<CRTypes.EHarborValue, float> _Values)
  {
    if (m_Streets == null)
    {
      return;
    }

    if (m_Streets.Count == 0)
    {
      return;
    }

    Dictionary<int, CEntityDescriptionStreet> loadedStreetDefinitions = new Dictionary<int, CEntityDescriptionStreet>();

    foreach (CEntityStreet street in m_Streets)
    {
      int grpId = tk2dRuntime.TileMap.TilePlacer.GetStreetGrpIdByTileId(m_TileMap, street.m_iTileId);

      CEntityDescriptionStreet streetDefinition = null;

      if (loadedStreetDefinitions.ContainsKey(grpId) == true)
      {
        streetDefinition = loadedStreetDefinitions[grpId];
      }
      else
      {
        streetDefinition = CDescriptionRegistry.Instance.GetStreetDescriptionByTilemapGrpId(grpId);

        loadedStreetDefinitions.Add(grpId, streetDefinition);
      }

      if (streetDefinition != null)
      {
        CHarborValuesDescription harborValues = streetDefinition.GetHarborValuesDescription();

        if (harborValues != null)
        {
          // could be cached by harborvalues if needed to save performance.
          foreach (CRTypes.EHarborValue harborValueType in (CRTypes.EHarborValue[])Enum.GetValues(typeof(CRTypes.EHarborValue)))
          {
            if (harborValueType == CRTypes.EHarborValue.NONE)
            {
              continue;
            }

            float fAmount = 0;

            if (harborValues.GetHarborValue(harborValueType, ref fAmount))
            {
              _Values[harborValueType] += fAmount;
            }
          }
        }
      }
    }
  }

  #endregion

}
