using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// Owns the terrain (tile map, grid and grid renderer) of the running farm and the expansion
/// zones placed on it. A zone's visual is the child "Vis_Expansion&lt;uid&gt;" of the "Zones" root
/// of the terrain scene (with its ground object "GroundExpansion&lt;uid&gt;" beside it); its grid
/// area is the visual's grid position and size, or the area its entry in ExpansionZones.xml gives.
/// </summary>
public class CTerrainManager
{
	private static CTerrainManager s_Instance;

	private CTerrain m_Terrain;
	private Dictionary<int, CExpansionZoneInfo> m_ExpansionZones = new Dictionary<int, CExpansionZoneInfo>();

	public static CTerrainManager Instance
	{
		get
		{
			if (s_Instance == null)
			{
				s_Instance = new CTerrainManager();
			}
			return s_Instance;
		}
	}

	/// <summary>
	/// The terrain of the running farm, null outside the game logic.
	/// </summary>
	public CTerrain Terrain
	{
		get { return m_Terrain; }
	}

	/// <summary>
	/// Builds the terrain over the scene's tile map; called when the terrain scene has started.
	/// </summary>
	public void InitTerrain()
	{
		m_ExpansionZones.Clear();
		m_Terrain = new CTerrain();
		m_Terrain.Init();
	}

	public void DeInitTerrain()
	{
		if (m_Terrain != null)
		{
			m_Terrain.DeInit();
		}
		m_Terrain = null;
		m_ExpansionZones.Clear();
	}

	/// <summary>
	/// Empties the grid of entities (the unlocked area stays).
	/// </summary>
	public void ClearGrid()
	{
		if (m_Terrain != null && m_Terrain.Grid != null)
		{
			m_Terrain.Grid.Clear();
		}
	}

	/// <summary>
	/// The expansion zone of the given uid (its description uid).
	/// </summary>
	public CExpansionZoneInfo GetExpansionZoneInfo(int _uid)
	{
		CExpansionZoneInfo info;
		if (!m_ExpansionZones.TryGetValue(_uid, out info))
		{
			info = CreateExpansionZoneInfo(_uid);
			m_ExpansionZones[_uid] = info;
		}
		return info;
	}

	private CExpansionZoneInfo CreateExpansionZoneInfo(int _uid)
	{
		CExpansionZoneInfo info = new CExpansionZoneInfo();
		info.Description = (CEntityDescriptionExpansionZone)CDescriptionRegistry.Instance.EntityDescriptionsByUID[_uid];

		Transform visualTransform = CUnityUtils.FindTransform(CEntityExpansionZone.EntityRootObject.transform, "Vis_Expansion" + _uid);
		CDralaviaDebug.Assert(visualTransform != null, "Expansion zone visual Vis_Expansion" + _uid + " is missing.");
		info.Visual = visualTransform.GetComponent<CVisualStationary>();

		SGridPos gridPos = info.Visual.GridPosition;
		Dralavia.Xml.XmlElement zoneArea = FindZoneArea(_uid);
		if (!gridPos.IsValid() && zoneArea != null)
		{
			// A zone the scene does not place takes its area from its entry in ExpansionZones.xml.
			gridPos = new SGridPos(int.Parse(zoneArea.GetAttributeSafe("x")), int.Parse(zoneArea.GetAttributeSafe("y")));
			info.Visual.Size = new Vector2(int.Parse(zoneArea.GetAttributeSafe("width")), int.Parse(zoneArea.GetAttributeSafe("height")));
			info.Visual.GridPosition = gridPos;
			visualTransform.position = CTerrain.TileMap.GetTileCenterPosition(gridPos.x, gridPos.y);
		}
		else if (!gridPos.IsValid())
		{
			CTerrain.TileMap.GetTileAtPosition(visualTransform.position, out gridPos.x, out gridPos.y);
		}
		info.GridPosition = gridPos;
		info.GridArea = new Rect(gridPos.x, gridPos.y, info.Visual.Size.x, info.Visual.Size.y);
		return info;
	}

	// The zone's entry in ExpansionZones.xml when it gives the zone's grid area (x, y, width, height).
	private static Dralavia.Xml.XmlElement FindZoneArea(int _uid)
	{
		foreach (Dralavia.Xml.XmlNode node in HarborMaster.CMiscUtils.LoadXmlFromFile("Assets/Resources/Data/ExpansionZones.xml").GetChildElements("zone"))
		{
			Dralavia.Xml.XmlElement zone = node as Dralavia.Xml.XmlElement;
			if (zone.GetAttributeSafe("uid") == _uid.ToString() && zone.HasAttribute("x"))
			{
				return zone;
			}
		}
		return null;
	}
}
