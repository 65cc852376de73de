/*
 * Reads one stage of a stationary entity from XML. The stage has optional prefab, efficiency and
 * autoupgrade attributes, and optional construction, destruction and harbor value child elements.
 * Absent items keep the field defaults. FromXmlNode is virtual and is called from the constructor,
 * so an override runs before the body of the subclass's own constructor.
 */
using System;
using Dralavia.Xml;

public class CEntityStageDescription
{
  public string m_PrefabName;
  public float m_Efficiency = 1.0f;
  public bool m_AutoUpgrade = false;
  public CConstructionDescription m_ConstructionDesc = new CConstructionDescription();
  public CDestructionDescription m_DestructionDesc = new CDestructionDescription();
  public CHarborValuesDescription m_HarborValuesDesc = null;

  public CEntityStageDescription( XmlNode _Node ) {
    FromXmlNode( _Node );
  }

  protected virtual void FromXmlNode( XmlNode _Node ) {
    m_PrefabName = string.Empty;
    
    XmlAttributeCollection lNodeAttributeCollection = _Node.Attributes;
    XmlNode lNode = lNodeAttributeCollection.GetNamedItem( "prefab" );
    if( null != lNode ) {
      m_PrefabName = lNode.InnerText;
    }
    lNode = lNodeAttributeCollection.GetNamedItem( "efficiency" );
    if( null != lNode ) {
      // Parsing uses the invariant culture, so "0.5" reads the same under any locale. On failure,
      // TryParse writes 0 into m_Efficiency, which replaces the 1.0 default.
      float.TryParse( lNode.InnerText, System.Globalization.CultureInfo.InvariantCulture, out m_Efficiency );
    }
    lNode = lNodeAttributeCollection.GetNamedItem( "autoupgrade" );
    if( null != lNode ) {
      // Convert.ToBoolean accepts "true" or "false" in any letter case and throws on other text.
      m_AutoUpgrade = Convert.ToBoolean( lNode.InnerText );
    }
    
    XmlNode lConstNode = _Node.ChildNodes.GetNamedItem( "construction" );
    if( null != lConstNode ) {
      m_ConstructionDesc = new CConstructionDescription( lConstNode );
    }
    XmlNode lDestNode = _Node.ChildNodes.GetNamedItem( "destruction" );
    if( null != lDestNode ) {
      m_DestructionDesc = new CDestructionDescription( lDestNode );
    }
    // m_HarborValuesDesc stays null when the element is absent. Construction and destruction
    // instead keep their empty default descriptions.
    XmlNode lValueNode = _Node.ChildNodes.GetNamedItem( "harborvalues" );
    if( null != lValueNode ) {
      m_HarborValuesDesc = new CHarborValuesDescription( lValueNode );
    }
  }
}
