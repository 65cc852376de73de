/*
 * Character description for horses that reuses the character parsing and reports a new-horse
 * unlock at exactly its construction's required level.
 */
using UnityEngine;
using Dralavia.Xml;
using Dralavia;

public class CEntityDescriptionHorse : CEntityDescriptionCharacter
{
	public CEntityDescriptionHorse(XmlNode _Node)
	{
		FromXmlNode(_Node);
	}

	public override void FromXmlNode(XmlNode _Node)
	{
		base.FromXmlNode(_Node);
	}


	public override CUnlockedFeatureInfo GetNewFeatureAtLevel(int _level)
		{	
			if ( m_ConstructionDesc.m_RequiredLevel == _level )
			{	
				return new CUnlockedFeatureInfo(EUnlockedFeatureType.NEW_HORSE, this, null);
			}

			return null;
	}
}
