/*
 * Holds what a construction needs and yields, parsed from an XML node: duration, minimum player
 * and friendship levels, resource costs, a resource reward with an optional quest id, and required
 * building stages. CanConstruct checks these against the player and entity managers in a fixed
 * order and reports the first condition that fails. ConsumeResources deducts the cost. A premium
 * option replaces the normal cost with a single RC row until that cost is consumed or reset.
 */
using System.Collections.Generic;

using Dralavia.Xml;

using UnityEngine;


public class CConstructionDescription
{
	// duration
	public STimeSpan m_Duration;

	public int m_RequiredLevel;
	public int requiredFriendshipLevel;
	public CResourceTable resourceCosts;
	public CResourceTable resourceReward;
	public string rewardQuestId;

	public List<BuildingRequirement> requiredBuildings;

	public CResourceTable tmpResourceRcCosts;

	public CConstructionDescription() {}
	
	public CConstructionDescription( XmlNode _Node )
	{
		FromXmlNode( _Node );
	}

	void FromXmlNode( XmlNode _Node )
	{
		XmlAttributeCollection attribs = _Node.Attributes;
		
		// duration
		XmlNode Attrib = attribs.GetNamedItem( "duration" );
		if (Attrib != null)
		{
			int durationSeconds;
			// A duration that fails to parse leaves durationSeconds at 0, so the span is zero, the
			// same as when the attribute is missing.
			int.TryParse( Attrib.Text, out durationSeconds );

			m_Duration = new STimeSpan(durationSeconds);
		}
		else
			m_Duration = new STimeSpan(0);

		// level
		Attrib = attribs.GetNamedItem( "level" );
		if (Attrib != null)
		{
			// A missing level attribute leaves the default 0, and an unparsable one is set to 0 by
			// TryParse, so in both cases no level is required.
			int.TryParse( Attrib.Text, out m_RequiredLevel );
		}

		Attrib = attribs.GetNamedItem( "f_level" );
		if( Attrib != null )
		{
			int.TryParse( Attrib.Text, out requiredFriendshipLevel );
		}

		// read costs
		XmlNode CostsElem = _Node.ChildNodes.GetNamedItem( "costs" );
		if (CostsElem != null)
		{
			this.resourceCosts = new CResourceTable( CostsElem );
		}

		// read reward
		XmlNode xmlReward = _Node.ChildNodes.GetNamedItem ("reward");
		if (xmlReward != null){
			this.resourceReward = new CResourceTable ( xmlReward );

			XmlNode rewardQuestNode = xmlReward.ChildNodes.GetNamedItem ("quest");
			if (rewardQuestNode != null) {
				rewardQuestId = ((XmlNodeList)rewardQuestNode.Attributes).GetNamedItemSafe ("id").Text;
			}
		}

		// The list is created only when at least one building element exists, so requiredBuildings
		// stays null rather than empty otherwise.
		XmlElement requirements = (XmlElement)_Node.ChildNodes.GetNamedItem( "requirements" );
		if( requirements != null )
		{
			XmlNodeList requiredBuildingsNodes = requirements.GetChildElements( "building" );
			if( requiredBuildingsNodes.Count > 0 )
			{
				requiredBuildings = new List<BuildingRequirement>();
				for( int i = 0; i < requiredBuildingsNodes.Count; ++i )
				{
					requiredBuildings.Add( new BuildingRequirement( requiredBuildingsNodes[i] ) );
				}
			}
		}
	}

	/// <summary>
	/// Tests against the premium RC table when one is set, and otherwise against the regular costs.
	/// </summary>
	public CanConstructResultInfo CanConstruct()
	{
		return CanConstruct( true, tmpResourceRcCosts );
	}

	/// <summary>
	/// Checks run in the order level, friendship, buildings, resources, and the first failure
	/// returns. For example, a player with a high enough level who lacks building id 5 at stage 2
	/// gets MissingRequiredBuilding with those two values, and resources are never checked. A
	/// non-null _manualResources replaces resourceCosts; when neither is set, the resource test
	/// always passes.
	/// </summary>
	public CanConstructResultInfo CanConstruct(bool _includeEnergyTest, CResourceTable _manualResources) 
	{
		// Test if level is sufficient
		if( CPlayerManager.Instance.Level < m_RequiredLevel )
		{
			return new CanConstructResultInfo( CanConstructResult.LevelTooLow, null, null );
		}

		if( CPlayerManager.Instance.FriendshipLevel < requiredFriendshipLevel )
		{
			return new CanConstructResultInfo( CanConstructResult.FriendshipLevelTooLow, null, null );
		}

		// Test there are buildings required
		if( requiredBuildings != null )
		{
			// Test if the buildings are constructed
			for( int i = 0; i < requiredBuildings.Count; ++i )
			{
				BuildingRequirement req = requiredBuildings[i];
				List<CEntityStationary> buildings = CEntityManager.Instance.FindStationaries( req.buildingId, req.buildingStage );
				if( buildings.Count == 0 )
				{
					CanConstructResultInfo result = new CanConstructResultInfo( CanConstructResult.MissingRequiredBuilding, null, null );
					result.missingBuildingId = req.buildingId;
					result.missingBuildingStage = req.buildingStage;
					return result;
				}
			}
		}

		// Test if there are enough resources
		CResourceTable resources = resourceCosts;
		if( _manualResources != null )
		{
			resources = _manualResources;
		}
		if( resources != null )
		{
		    // The lacking table has rows only when something is short; it is returned together
		    // with the table that was tested.
		    CResourceTable lackingTable = CPlayerManager.Instance.CheckResources( resources );
		    if ( lackingTable.HasRows() == true )
			{
				return new CanConstructResultInfo( CanConstructResult.NotEnoughResources, lackingTable, resources );
			}
		}

		return new CanConstructResultInfo( CanConstructResult.Success );
	}

	/// <summary>
	/// The premium table takes priority over the regular costs and is cleared after use, so a later
	/// call charges the regular costs again.
	/// </summary>
	public void ConsumeResources( HarborMaster.KPI.CResourceKPI _kpi )
	{
		if( tmpResourceRcCosts != null ) 
		{
			CPlayerManager.Instance.ConsumeResources( tmpResourceRcCosts, _kpi );
			ResetPremiumBuyOption();
		}
		else if( resourceCosts != null )
		{
			CPlayerManager.Instance.ConsumeResources( resourceCosts, _kpi );
		}
	}
	public void ConsumeResources( HarborMaster.KPI.CResourceKPI _kpi , CResourceTable _manualCost )
	{
		CPlayerManager.Instance.ConsumeResources( _manualCost, _kpi );
		ResetPremiumBuyOption();
	}
	
	/// <summary>
	/// Builds a one-row table costing _rcValue RC. The parameterless CanConstruct and
	/// ConsumeResources both read it.
	/// </summary>
	public void SetPremiumBuyOption( int _rcValue ) 
	{
		tmpResourceRcCosts = new CResourceTable();
		CResourceTable.CTableRow rcRow = new CResourceTable.CTableRow( CRTypes.EResourceType.RC, _rcValue );
		tmpResourceRcCosts.AddRow( rcRow );
	}
	public void ResetPremiumBuyOption()
	{
		tmpResourceRcCosts = null;
	}

	public class BuildingRequirement
	{
		public int buildingId;
		public int buildingStage;

		/// <summary>
		/// Both the id and stage attributes go through int.Parse, so a non-numeric value throws.
		/// </summary>
		public BuildingRequirement( XmlNode _Node )
		{
			FromXmlNode( _Node );
		}

		void FromXmlNode( XmlNode _Node )
		{
			XmlAttributeCollection attribs = _Node.Attributes;

			XmlNode attrib = attribs.GetNamedItemSafe( "id" );
			buildingId = int.Parse( attrib.Text );

			attrib = attribs.GetNamedItemSafe( "stage" );
			buildingStage = int.Parse( attrib.Text );
		}
	}
}
