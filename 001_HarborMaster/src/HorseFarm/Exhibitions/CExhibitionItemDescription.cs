/*
 * Describes an exhibition item read from XML: its sprite, shop category, equip slot, win-chance
 * bonus and optional construction data.
 */
using Dralavia.Xml;
using HarborMaster;

namespace HorseFarm.Exhibitions
{
	public class CExhibitionItemDescription : CDescription
	{
		public CConstructionDescription m_ConstructionDesc = new CConstructionDescription();

		private string m_Spritename;
		private EExhibitionItemEquipSlot m_EquipSlot = EExhibitionItemEquipSlot.UNINITIALIZED;
		private float m_Bonus;

		public CExhibitionItemDescription(XmlNode _node)
		{
			this.FromXmlNode(_node);
		}

		public string Spritename
		{
			get
			{
				return m_Spritename;
			}
		}

		public EExhibitionItemEquipSlot EquipSlot
		{
			get { return m_EquipSlot; }
		}

		public float Bonus
		{
			get { return m_Bonus; }
		}

		public override void FromXmlNode(XmlNode node)
		{
			base.FromXmlNode(node);
			XmlHelper.ParseString(node, "spriteId", out m_Spritename);
			XmlHelper.ParseString(node, "shopCategory", out m_ShopCategory);
			XmlHelper.ParseEnum<EExhibitionItemEquipSlot>(node, "equipSlot", out m_EquipSlot);
			XmlHelper.ParseFloat(node, "bonus", out m_Bonus);
			XmlNode constructionNode = node.ChildNodes.GetNamedItem("construction");
			if (constructionNode != null)
			{
				// Without a construction node, the default-constructed description stays in place.
				m_ConstructionDesc = new CConstructionDescription(constructionNode);
			}
		}

		public override CUnlockedFeatureInfo GetNewFeatureAtLevel(int _level)
		{
			// Reports the item as a newly unlocked feature only at exactly the construction's
			// required level.
			if (m_ConstructionDesc.m_RequiredLevel == _level)
			{
				return new CUnlockedFeatureInfo(EUnlockedFeatureType.NEW_EXHIBITION_ITEM, this, null);
			}
			return null;
		}
	}
}
