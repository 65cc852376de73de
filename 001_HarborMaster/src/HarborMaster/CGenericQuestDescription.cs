/*
 * Reads a quest prefab name and a level range from the "name" and "level" attributes of an XML
 * element, once, in the constructor.
 */
using Dralavia.Utils;
using Dralavia.Xml;

namespace HarborMaster
{
	class CGenericQuestDescription
	{
		//! Name des Prefabs
		public string questPrefabName;

		public IntRange levelRange;


		// ========================================

		public CGenericQuestDescription(XmlNode _node)
		{
			FromXmlNode(_node);
		}

		// ========================================

		private void FromXmlNode(XmlNode _node)
		{
			XmlNode node = _node;

			XmlElement qElm = node as XmlElement;
			XmlHelper.ParseString(qElm, "name", out questPrefabName);
			this.levelRange = IntRange.Parse( qElm.GetAttributeSafe("level"));
		}
	}
}
