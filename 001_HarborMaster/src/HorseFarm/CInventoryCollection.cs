/*
 * Holds an item collection's id, title and description localization ids and an optional reward
 * table, filled from an XML node.
 */
using UnityEngine;
using Dralavia.Xml;

namespace HorseFarm
{
	public class CInventoryCollection
	{
		private int m_CollectionId = 0;
		private int m_TitleLocaId = 0;
		private int m_DescriptionLocaId = 0;
		private CResourceTable m_Reward = null;

		public CInventoryCollection()
		{
			
		}
		public int CollectionId
		{
			get { return m_CollectionId; }
			set { m_CollectionId = value; }
		}
		public int TitleLocaId
		{
			get { return m_TitleLocaId; }
			set { m_TitleLocaId = value; }
		}
		public int DescriptionLocaId
		{
			get { return m_DescriptionLocaId; }
			set { m_DescriptionLocaId = value; }
		}
		public  CResourceTable Reward
		{
			get { return m_Reward; }
		}

		public void FromXmlNode(XmlNode myNode)
		{
			XmlHelper.ParseInt(myNode, "id", out m_CollectionId);
			XmlHelper.ParseInt(myNode, "titleLocaId", out m_TitleLocaId);
			XmlHelper.ParseInt(myNode, "descLocaId", out m_DescriptionLocaId);
			// The reward stays null when the node has no "reward" child.
			XmlNode child = myNode.ChildNodes.GetNamedItem("reward");
			if (child != null)
			{
				m_Reward = new CResourceTable(child);
			}
		}

	}
}
