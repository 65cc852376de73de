/*
 * Parses a building part description from XML. It splits the part's numeric id into category,
 * building, part and color numbers and reads optional harbor values and construction data.
 * Construction data drives the unlock level, costs, the construction check and purchase. Harbor
 * values are looked up by type, with 0 as the fallback.
 */
using System;
using Dralavia.Xml;

public class CEntityDescriptionBuildingPart : CDescription
{
	public CConstructionDescription m_ConstructionDesc;
	private CHarborValuesDescription m_HarborValuesDesc;

	public int m_catId;
	public int m_bldId;
	public int m_partId;
	public int m_colorId;

	public CEntityDescriptionBuildingPart(XmlNode _Node)
    {
		FromXmlNode(_Node);
    }

	public override void FromXmlNode(XmlNode _Node)
	{
		base.FromXmlNode(_Node);

		XmlAttributeCollection attributes = _Node.Attributes;

		// The id is read as fixed-width digits: one for category, three for building, two for part
		// and two for color. Example: 12345678 gives category 1, building 234, part 56 and color
		// 78.
		XmlNode metaId = attributes.GetNamedItem("id");
		string id = metaId.InnerText;
		m_catId = Convert.ToInt32(id.Substring(0,1));
		m_bldId = Convert.ToInt32(id.Substring(1,3));
		m_partId = Convert.ToInt32(id.Substring(4,2));
		m_colorId = Convert.ToInt32(id.Substring(6,2));

		XmlNode harborValuesDescNode = _Node.ChildNodes.GetNamedItem("harborvalues");
		if (harborValuesDescNode != null)
		{
			m_HarborValuesDesc = new CHarborValuesDescription(harborValuesDescNode);
		}

		XmlNode constructionDescNode = _Node.ChildNodes.GetNamedItem("construction");
		if(constructionDescNode != null)
		{
			m_ConstructionDesc = new CConstructionDescription(constructionDescNode);
		}
	}


	public override CUnlockedFeatureInfo GetNewFeatureAtLevel(int _level)
	{	
		// The part is reported as a new feature only at exactly its required level.
		if ( m_ConstructionDesc.m_RequiredLevel == _level )
        {	
            return new CUnlockedFeatureInfo(EUnlockedFeatureType.NEW_BUILDING_PART, this, null);
        }

        return null;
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
		// Without construction data the part reports NotAvailable.
		if (m_ConstructionDesc != null)
		{
			return m_ConstructionDesc.CanConstruct();
		}
		
		return new CanConstructResultInfo(CanConstructResult.NotAvailable);
		
	}

	public CanConstructResultInfo Buy()
	{
		CanConstructResultInfo result = m_ConstructionDesc.CanConstruct();

		// Resources are consumed only when the check returns Ok. The KPI record gets -1 in place
		// of an entity uid, plus this part's id.
		if (result.result == CanConstructResult.Ok)
		{
		    m_ConstructionDesc.ConsumeResources(new HarborMaster.KPI.CResourceKPI(HarborMaster.KPI.EKPIReason.REASON_BUILDING_CONSTRUCTION, -1, GetId()));
		}

		return result;
	}

	public CHarborValuesDescription GetHarborValuesDescription()
	{
		return m_HarborValuesDesc;
	}

	public float GetHarborValue(CRTypes.EHarborValue _type)
	{
		float _harborValueFloat = 0.0f;
		// Returns 0 when there are no harbor values or the type is not defined.
		if (m_HarborValuesDesc != null && m_HarborValuesDesc.GetHarborValue(_type, ref _harborValueFloat))
		{
			return _harborValueFloat;
		}

		return 0f;
	}
}
