/*
 * Extends the shared entity description with character data read from XML: prefab names, optional
 * construction data, a character type and, for horses, a horse type. The sub-prefab falls back to
 * the main prefab. An unknown type name, a horse without prefabSub, or a horse type of NONE raises
 * a GameConfigException.
 */
using UnityEngine;
using System;
using Dralavia.Xml;
using Dralavia;

public class CEntityDescriptionCharacter : CEntityDescription
{
	public string m_PrefabName;
	public string m_PrefabSubName;
	
	/// <summary>
	/// Defaults to an empty construction description, so there is one even when the XML has no
	/// construction node.
	/// </summary>
	public CConstructionDescription m_ConstructionDesc = new CConstructionDescription();

	public CRTypes.ECharType m_eCharType = CRTypes.ECharType.NONE;
	public CRTypes.EHorseType m_eHorseType = CRTypes.EHorseType.NONE;
	
	public CEntityDescriptionCharacter()
	{
	}

	public CEntityDescriptionCharacter(XmlNode _Node)
	{
		FromXmlNode(_Node);
	}

	public override void FromXmlNode(XmlNode _Node)
	{
		base.FromXmlNode(_Node);

		m_PrefabName = string.Empty;
		m_PrefabSubName = string.Empty;

		XmlAttributeCollection attributes = _Node.Attributes;

		XmlNode prefab = attributes.GetNamedItemSafe("prefab");
		m_PrefabName = prefab.InnerText;		

		XmlNode subPrefab = attributes.GetNamedItem("prefabSub");
		if(subPrefab != null)
		{
			m_PrefabSubName = subPrefab.InnerText;
		}
		else
		{
			// Without prefabSub, both names point to the same prefab.
			m_PrefabSubName = m_PrefabName;
		}

		XmlNode constructionNode = _Node.ChildNodes.GetNamedItem("construction");
		if(constructionNode != null)
		{
			m_ConstructionDesc = new CConstructionDescription(constructionNode);
		}
		XmlNode charTypeNode = attributes.GetNamedItem("chartype");

		if(charTypeNode != null)
		{
			bool typeParsed = false;
			// The attribute is compared in upper case with each enum name except NONE, so "horse"
			// matches HORSE; no match throws.
			foreach(CRTypes.ECharType calcType in Enum.GetValues(typeof(CRTypes.ECharType)))
			{
				if (calcType == CRTypes.ECharType.NONE)
				{
					continue;
				}

				if (charTypeNode.InnerText.ToUpper().Equals(calcType.ToString()))
				{
					m_eCharType = calcType; typeParsed = true;
				}
			}

			if (!typeParsed)
			{
				throw new GameConfigException("Invalid Chartype found. (" + charTypeNode.InnerText + ") in char: " + m_Id);
			}
		}

		
		if(m_eCharType == CRTypes.ECharType.HORSE)
		{	
			if (subPrefab == null)
			{
				throw new GameConfigException("Missing Attribut \"prefabSub\" for Horse in char: " + m_Id);
			}
			XmlNode horseType = attributes.GetNamedItemSafe("horsetype");
			
			bool horsetypeparsed = false;
			// NONE takes part in this match, so a horse type of NONE is rejected separately below.
			foreach(CRTypes.EHorseType calcType in Enum.GetValues(typeof(CRTypes.EHorseType)))
			{
				if (horseType.InnerText.ToUpper().Equals(calcType.ToString()))
				{
					m_eHorseType = calcType; horsetypeparsed = true;
				}
			}

			if (!horsetypeparsed)
			{
				throw new GameConfigException("Invalid HorseType found. (" + horseType.InnerText + ") in char: " + m_Id);
			}
			if (m_eHorseType == CRTypes.EHorseType.NONE)
			{
				throw new GameConfigException("Invalid HorseType found. (" + m_eHorseType + ") in char: " + m_Id);
			}		
		}

	}
}
