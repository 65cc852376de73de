/// <summary>
/// Reads a street's description from XML: a tile map group id, optional harbor values and optional
/// construction data. The level, cost, friendship and purchase queries all read the construction
/// data, and the harbor value lookups read the harbor values.
/// </summary>
public class CEntityDescriptionStreet : CEntityDescription
{
	private CHarborValuesDescription m_HarborValuesDesc;
	public CConstructionDescription m_ConstructionDesc;
	private int		m_iTileMapGrpId = -1;
	
	public CEntityDescriptionStreet(Dralavia.Xml.XmlNode _Node) 
	{
		FromXmlNode(_Node);
	}
	
	public override void FromXmlNode(Dralavia.Xml.XmlNode _Node) 
	{
		base.FromXmlNode(_Node);
		Dralavia.Xml.XmlAttributeCollection	attributes					=	_Node.Attributes;
		Dralavia.Xml.XmlNode					temp						=	attributes.GetNamedItemSafe("tilemapGrpId");
		m_iTileMapGrpId = System.Convert.ToInt32(temp.InnerText);
		
		Dralavia.Xml.XmlNode harborvalues = _Node.ChildNodes.GetNamedItem("harborvalues");
		// Harbor values are optional; without them GetHarborValue returns 0.
		if (harborvalues != null)
		{
			m_HarborValuesDesc = new CHarborValuesDescription(harborvalues);
		}
		
		Dralavia.Xml.XmlNode constructionNode = _Node.ChildNodes.GetNamedItem("construction");
		if (constructionNode != null)
		{
			m_ConstructionDesc = new CConstructionDescription(constructionNode);
		}
	}
	
	public override CUnlockedFeatureInfo GetNewFeatureAtLevel(int _level)
	{
		// Reports the street as a new unlock only at exactly its required level.
		if (m_ConstructionDesc.m_RequiredLevel == _level)
		{
			return new CUnlockedFeatureInfo(EUnlockedFeatureType.NEW_STREET, this);
		}
		
		return null;
	}

	public int GetTilemapGrpId()
	{
		// Every negative id becomes -1, for example -5 gives -1.
		if (m_iTileMapGrpId < 0)
		{
			return -1;
		}
		
		return m_iTileMapGrpId;
	}

	public CResourceTable GetResourceCosts()
	{
		return m_ConstructionDesc.resourceCosts;
	}
	
	public int GetRequiredLevel()
	{
		return m_ConstructionDesc.m_RequiredLevel;
	}
	
	public int GetRequiredFriendshipLevel(int _Stage)
	{
		return m_ConstructionDesc.requiredFriendshipLevel;
	}

	public CanConstructResultInfo CanConstructStage()
	{
		// Without construction data the street counts as not available.
		if (m_ConstructionDesc != null)
		{
			return m_ConstructionDesc.CanConstruct();
		}
		
		return new CanConstructResultInfo(CanConstructResult.NotAvailable);
	}

	public CanConstructResultInfo Buy()
	{
		CanConstructResultInfo resultInfo = m_ConstructionDesc.CanConstruct();

		// Resources are consumed only when the check returns Ok. Any other result is returned
		// without charging anything.
		if (resultInfo.result == CanConstructResult.Ok)
		{
			m_ConstructionDesc.ConsumeResources(new HarborMaster.KPI.CResourceKPI(HarborMaster.KPI.EKPIReason.REASON_BUILDING_CONSTRUCTION, -1, GetId() ) );
		}
		return resultInfo;
	}
	
	public CHarborValuesDescription GetHarborValuesDescription()
	{
		return m_HarborValuesDesc;
	}
	
	public float GetHarborValue(CRTypes.EHarborValue _type)
	{
		// Gives 0 when there are no harbor values or the type has no value.
		float value = 0;
		if (m_HarborValuesDesc != null && m_HarborValuesDesc.GetHarborValue(_type, ref value) )
		{
			return value;
		}
		return 0;
	}
}
