using System;
using System.Collections.Generic;

using Dralavia.Xml;

/// <summary>
/// The wishes a building description offers (its &lt;wishlist&gt; element): one wish for the
/// building itself and one per product (indexed like the producer's output tables). A wish says
/// who has it (source), from which player level (a negative level keeps it out of the random pick
/// but valid), from which building level a product is offered, whether it renews itself, its icon
/// and loca id, and the reward for fulfilling it:
/// <code>
/// &lt;wishlist&gt;
///   &lt;building source="HUMAN" level="0" autorefresh="true" icon="ICON_STALL" locaId="601"&gt;
///     &lt;reward&gt;&lt;item id="VC" amount="10"/&gt;&lt;/reward&gt;
///   &lt;/building&gt;
///   &lt;product source="HORSE" level="2" buildingLevel="1" autorefresh="false" icon="ICON_HAY" locaId="610"&gt;
///     &lt;reward&gt;&lt;item id="XP" amount="5"/&gt;&lt;/reward&gt;
///   &lt;/product&gt;
/// &lt;/wishlist&gt;
/// </code>
/// source is a CRTypes.EWishSource name; a wish that is not given has source NONE.
/// </summary>
public struct SEntityWishes
{
	public struct SProductWishData
	{
		public CRTypes.EWishSource m_Source;
		public int m_Level;
		public int m_BuildingLevel;
		public bool m_bAutoRefresh;
		public CTexNameLocaInfo m_Info;
		public CResourceTable m_Reward;

		public SProductWishData()
		{
			m_Source = CRTypes.EWishSource.NONE;
			m_Level = 0;
			m_BuildingLevel = 0;
			m_bAutoRefresh = true;
			m_Info = new CTexNameLocaInfo(string.Empty);
			m_Reward = new CResourceTable();
		}

		public static SProductWishData FromXmlElement(XmlElement _Element)
		{
			SProductWishData data = new SProductWishData();
			data.m_Source = (CRTypes.EWishSource)Enum.Parse(typeof(CRTypes.EWishSource), _Element.GetAttribute("source"), true);
			if (_Element.HasAttribute("level"))
			{
				data.m_Level = int.Parse(_Element.GetAttribute("level"));
			}
			if (_Element.HasAttribute("buildingLevel"))
			{
				data.m_BuildingLevel = int.Parse(_Element.GetAttribute("buildingLevel"));
			}
			if (_Element.HasAttribute("autorefresh"))
			{
				data.m_bAutoRefresh = bool.Parse(_Element.GetAttribute("autorefresh"));
			}
			int locaId = -1;
			if (_Element.HasAttribute("locaId"))
			{
				locaId = int.Parse(_Element.GetAttribute("locaId"));
			}
			data.m_Info = new CTexNameLocaInfo(_Element.HasAttribute("icon") ? _Element.GetAttribute("icon") : string.Empty, locaId);
			XmlNode reward = _Element.ChildNodes.GetNamedItem("reward");
			if (reward != null)
			{
				data.m_Reward = new CResourceTable(reward);
			}
			return data;
		}
	}

	public SProductWishData m_BuildingWish;
	public List<SProductWishData> m_ProductWishes;

	public SEntityWishes()
	{
		m_BuildingWish = new SProductWishData();
		m_ProductWishes = new List<SProductWishData>();
	}

	public void FromXmlNode(XmlNode _Node, CEntityDescription _Owner)
	{
		XmlElement element = (XmlElement)_Node;
		m_BuildingWish = new SProductWishData();
		m_ProductWishes = new List<SProductWishData>();
		foreach (XmlNode child in element.ChildNodes)
		{
			XmlElement childElement = child as XmlElement;
			if (childElement == null)
			{
				continue;
			}
			if (childElement.Name == "building")
			{
				m_BuildingWish = SProductWishData.FromXmlElement(childElement);
			}
			else if (childElement.Name == "product")
			{
				m_ProductWishes.Add(SProductWishData.FromXmlElement(childElement));
			}
			else
			{
				throw new GameConfigException("Description " + _Owner.m_Id + ": unknown wishlist element " + childElement.Name);
			}
		}
	}
}
