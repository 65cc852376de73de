/*
 * Reads a harbor configuration node into a table that maps each harbor-value id to a float amount,
 * and answers lookups from it. Each "value" child must carry an id, parsed as the harbor-value
 * enum, and an invariant-culture float "amount", and an id may not appear twice.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Dralavia;
using Dralavia.Xml;
using HarborMaster;

public class CHarborValuesDescription
{
    private Dictionary<CRTypes.EHarborValue, float> m_Values = new Dictionary<CRTypes.EHarborValue, float>();


    public CHarborValuesDescription(XmlNode _Node)
	{
        FromXmlNode(_Node);
	}

    /// <summary>
    /// Any failure, including the duplicate-id error from AddValue, is rethrown as a
    /// GameConfigException that wraps the cause.
    /// </summary>
    private void FromXmlNode(XmlNode _Node)
    {
        try
        {
            m_Values.Clear();
            XmlAttributeCollection lAttributes = _Node.Attributes;
            XmlNodeList lValueNodes = (_Node as XmlElement).GetChildElements("value");
            for (int lNumValue = 0; lNumValue < lValueNodes.Count; lNumValue++)
            {
                this.AddValue(lValueNodes[lNumValue]);
            }
        }
        catch (Exception e)
        {
            throw new GameConfigException("Error parsing harbor values!", e);
        }
    }

    /// <summary>
    /// Rejects a repeated id instead of letting the later entry overwrite the earlier one.
    /// </summary>
    private void AddValue(XmlNode _Node)
    {
        XmlElement lValueElement = _Node as XmlElement;
        CRTypes.EHarborValue lId = CRTypes.ParseConfigValue<CRTypes.EHarborValue>(lValueElement.GetAttributeSafe("id"));
        if (m_Values.ContainsKey(lId))
        {
            throw new GameConfigException("Harbor value table contains a duplicate entry for harbor value " + lId.ToString());
        }
        // float.Parse uses the invariant culture, so the decimal separator in "amount" does not
        // depend on the device locale.
        float lHarborValue = float.Parse(lValueElement.GetAttributeSafe("amount"), CultureInfo.InvariantCulture);
        m_Values[lId] = lHarborValue;
    }

    /// <summary>
    /// Returns false and leaves _Value unchanged when the id has no entry, so callers can preset a
    /// default.
    /// </summary>
    public bool GetHarborValue(CRTypes.EHarborValue _HarborValue, ref float _Value)
    {
        if (m_Values.ContainsKey(_HarborValue))
        {
            _Value = m_Values[_HarborValue];
            return true;
        }
        return false;
    }
}
