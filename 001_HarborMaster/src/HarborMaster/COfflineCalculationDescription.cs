/*
 * Parses one level's offline-calculation entry from XML. The "idx" attribute becomes level, and
 * each child OfflineCalculation element becomes a COfflineCalculationPersonalDesc in personal.
 * GetPersonalDesc then finds the entry for a given personal type.
 */
using System;
using System.Collections.Generic;
using Dralavia.Xml;

namespace HarborMaster
{
	public class COfflineCalculationDescription
	{
		public int level = 0;
		public List<COfflineCalculationPersonalDesc> personal = new List<COfflineCalculationPersonalDesc>();

		public COfflineCalculationDescription(Dralavia.Xml.XmlNode _Node)
		{
			FromXmlNode(_Node);
		}

		public COfflineCalculationPersonalDesc GetPersonalDesc(Type _type)
		{
			foreach(COfflineCalculationPersonalDesc calcDesc in personal)
			{
				// This is exact type equality, so a subclass does not match its base type's entry.
				// The first match wins, and null means there is none.
				if(calcDesc.classType == _type)
					return calcDesc;
			}
			return null;
		}

		private void FromXmlNode(XmlNode _Node)
		{
			XmlAttributeCollection attributes = _Node.Attributes;
			XmlNode levelAttr = attributes.GetNamedItemSafe("idx");
			level = int.Parse(levelAttr.Text);
			XmlNodeList personalNodes = (_Node as XmlElement).GetChildElements("OfflineCalculation");

            for (int i = 0; i < personalNodes.Count; i++)
			{
				COfflineCalculationPersonalDesc personalDesc = new COfflineCalculationPersonalDesc(personalNodes[i]);
				personal.Add(personalDesc);
			}
		}
	}
}
