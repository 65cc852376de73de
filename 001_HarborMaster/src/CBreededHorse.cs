/*
 * Holds a bred horse's property flags and attributes, its outfit and its model type. ToString
 * writes them as debug text: model, set flags, base attribute values and outfit.
 */
using System;

public class CBreededHorse
{
	public CHorseProperty property = new CHorseProperty();

	public CVisualHorseOutfit outfit = new CVisualHorseOutfit();

	public CRTypes.EHorseType mdlType = CRTypes.EHorseType.NONE;

	public string ToString()
	{
		string text = string.Empty;
		text = text + "Model: " + this.mdlType.ToString() + "\n";
		text += "Property:";
		foreach (Enum propertyValue in Enum.GetValues(typeof(CRTypes.EHorseProperty)))
		{
			// The two mask values are left out of the flag list.
			if ((CRTypes.EHorseProperty)((object)propertyValue) == CRTypes.EHorseProperty.MASK_ATTRIB || (CRTypes.EHorseProperty)((object)propertyValue) == CRTypes.EHorseProperty.MASK_PROPERTY)
			{
				continue;
			}
			if (this.property.CheckFlag((CRTypes.EHorseProperty)((object)propertyValue)))
			{
				text = text + " " + propertyValue.ToString();
			}
		}
		text += "\n";
		text += "AttribValues:";
		// Attribute values are listed in s_BaseAttribList order.
		CRTypes.EHorseProperty[] array = CHorseParamManager.s_BaseAttribList.ToArray();
		for (int i = 0; i < array.Length; i++)
		{
			CRTypes.EHorseProperty attribute = array[i];
			text = text + " " + this.property.GetAttributeValue(attribute).ToString();
		}
		text += "\n";
		text = text + "Outfit: " + this.outfit.ToString();
		return text;
	}
}
