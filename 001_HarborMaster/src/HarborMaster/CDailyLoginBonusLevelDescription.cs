/*
 * Reads one daily login bonus level from an XML node: its idx and locaId attributes and an
 * optional reward child.
 */
using System;
using Dralavia.Xml;

namespace HarborMaster
{
	public class CDailyLoginBonusLevelDescription
	{
		public int level;
		public int locaId;
		public CResourceTable resourceReward;

		public CDailyLoginBonusLevelDescription(XmlNode _Node)
		{
			this.FromXmlNode(_Node);
		}

		private void FromXmlNode(XmlNode _Node)
		{
			XmlAttributeCollection attributes = _Node.Attributes;

			XmlNode node = attributes.GetNamedItemSafe( "idx" );
			// Int32.Parse throws FormatException on non-numeric text, so idx and locaId must hold
			// integers.
			this.level = Int32.Parse(node.Text);

			node = attributes.GetNamedItemSafe("locaId");
			this.locaId = Int32.Parse(node.Text);

			XmlNode resourceNode = _Node.ChildNodes.GetNamedItem("reward");
			// Without a reward child, resourceReward stays null.
			if (resourceNode != null)
			{
				this.resourceReward = new CResourceTable(resourceNode);
			}
		}
	}
}
