/*
 * Holds static data for one inventory item, filled either from an XML node or from a building part
 * description. Collection resolves the stored collection id through the inventory manager on each
 * read rather than keeping the object. RandomItemSet is set only from XML, and only when the node
 * has an itemIds attribute.
 */
using UnityEngine;
using Dralavia.Xml;
using Dralavia.Utils;

namespace HorseFarm
{
	public class CInventoryItemDescription
	{
		/** name of the item */
		private string m_Name;

        /** item title locaId */
        private int m_TitleLocaId;

        /** item description locaId */
        private int m_DescriptionLocaId;

        /** refernence id */
        private int m_Id;
		private int m_CollectionId;

		/** name of the sprite referencing this item*/ 
		private string m_Spritename;
		
		private IRandomProvider<int> m_randomItemSet;

		public CInventoryItemDescription()
		{
		}

		/// <summary>
		/// Returns false on null and leaves all fields unchanged. Otherwise the name becomes shop
		/// category, underscore, part name, so category "Deco" and name "Fence" give "Deco_Fence";
		/// the one loca id serves as title and description, the sprite is the bare part name, and
		/// collection id -1 is stored.
		/// </summary>
		public bool FromBuildingPartDescription(CEntityDescriptionBuildingPart desc)
		{
			if(desc == null)
				return false;
				
			m_Id = desc.m_Id;
			m_Name = desc.m_ShopCategory + "_" + desc.m_Name;
			m_TitleLocaId = desc.m_LocaId;			
			m_DescriptionLocaId = desc.m_LocaId;
			m_Spritename = desc.m_Name;
			m_CollectionId = -1;
			
			return true;
		}
		
		#region property

		public string Name
		{
			get { return m_Name; }
		}

        public int TitleLocaId
        {
            get { return m_TitleLocaId; }
        }

        public int DescriptionLocaId
        {
            get { return m_DescriptionLocaId; }
        }

        public int Id
        {
            get { return m_Id; }
        }

		public int CollectionId
		{
			get { return m_CollectionId; }
		}

		public CInventoryCollection Collection
		{
			get { return CInventoryManager.Instance.GetCollection(m_CollectionId); }
		}

		public string Spritename
		{
			get { return m_Spritename; }
		}
		
		public IRandomProvider<int> RandomItemSet
		{
			get { return m_randomItemSet; }
		}

		#endregion

		public void FromXmlNode(XmlNode node)
		{
			XmlHelper.ParseString(node, "name", out m_Name);
			XmlHelper.ParseString(node, "spriteName", out m_Spritename);
			XmlHelper.ParseInt(node, "titleLocaId", out m_TitleLocaId);
			XmlHelper.ParseInt(node, "descLocaId", out m_DescriptionLocaId);
			XmlHelper.ParseInt(node, "id", out m_Id);
			XmlHelper.ParseInt(node, "collectionId", out m_CollectionId);

			XmlNode itemIdNode = node.Attributes.GetNamedItem("itemIds");
			if(itemIdNode != null)
			{
				// The attribute's text is parsed by CWeightedIntSet.Parse into the random
				// provider.
				m_randomItemSet = CWeightedIntSet.Parse(itemIdNode.Text);
			}
		}

	}
}
