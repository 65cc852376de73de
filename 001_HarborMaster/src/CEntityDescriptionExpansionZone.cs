/*
 * Parses an expansion zone description: an optional level attribute as the level requirement,
 * defaulting to 0, and a comma-separated list of required zone ids. Empty entries are skipped, so
 * "3,,5," yields zones 3 and 5; any other non-numeric entry makes int.Parse throw.
 */
using Dralavia.Xml;
using System;
using System.Collections.Generic;

public class CEntityDescriptionExpansionZone : CEntityDescription 
{	

	public int m_LevelRequirement = 0;
    public List<int> m_RequiredZones = new List<int>();
	
	public CEntityDescriptionExpansionZone(XmlNode _Node)
    {
	 	FromXmlNode(_Node);	
	}
	
	public override void FromXmlNode(XmlNode _Node)
	{
		base.FromXmlNode(_Node);

		XmlNode levelNode = _Node.Attributes.GetNamedItem("level");
		if (levelNode != null)
        {
			m_LevelRequirement = Convert.ToInt32(levelNode.InnerText);
		}

		XmlNode requiredNode = _Node.ChildNodes.GetNamedItem("required");
        if(requiredNode != null)
        {
            String[] levels = requiredNode.InnerText.Split(',');
            foreach (var lvl in levels)
            {
                if (String.IsNullOrEmpty(lvl))
                    continue;
                int intlvl = int.Parse(lvl);          
                m_RequiredZones.Add(intlvl);
            }
        }
	}
}
