/*
 * Parses a slot description XML element into a HideCapacity flag and a list of slot entries, one
 * per child slot element. The constructor runs FromXmlNode, which calls AddValue for each child.
 * AddValue resolves the type name against the slot type enum and reads id, optional visitId
 * (default 0), level and optional cost and reward tables. It uses HasSlot to reject duplicate ids.
 * Callers then query the count, look up entries by index or count entries per type.
 */
using System;
using System.Collections.Generic;
using Dralavia.Utils;
using Dralavia.Xml;

public class CEntitySlotDescription 
{
  private List<CEntitySlotDescriptionData> m_Slots;
  private bool m_bHideCapacity = false;

  public CEntitySlotDescription( XmlNode _Node ) {
    FromXmlNode( _Node );
  }
  
  private void FromXmlNode( XmlNode _Node ) {
    try {
      // HideCapacity is parsed as an integer, and any non-zero value turns hiding on. A
      // non-numeric value throws, and the catch below rewraps it.
      if( ((XmlElement)_Node).HasAttribute( "HideCapacity" ) ) {
        int lHideCapacityValue = int.Parse( ((XmlElement)_Node).GetAttributeSafe( "HideCapacity" ) );
        if( lHideCapacityValue != 0 )
          m_bHideCapacity = true;        
      }
      
      m_Slots = new List<CEntitySlotDescriptionData>();
      XmlAttributeCollection attribs = _Node.Attributes;
      XmlNodeList childNodes = ((XmlElement)_Node).GetChildElements( "slot" );
      for( int i = 0; i < childNodes.Count; ++i ) {
        AddValue( childNodes[i] );
      }
    }catch(Exception e){
      throw new GameConfigException(
        "\n\nError parsing SlotDescription values! \n->"+
        e.Message+"\n" 
        ,e);
    }
  }
  
  private void AddValue( XmlNode _Node ) {
    XmlElement el = (XmlElement)_Node;
    
    String sType = null;
    
    // The value is upper-cased before it is compared with enum member names, so "horse" matches a
    // member named HORSE. A name that matches no member throws below.
    sType = el.GetAttributeSafe( "type" ).ToUpper();
    Boolean bFound = false;
    CRTypes.ESlotType lType = CRTypes.ESlotType.HUMAN;
    foreach( CRTypes.ESlotType t in Enum.GetValues( typeof(CRTypes.ESlotType) ) ) {
      if( t.ToString().Equals( sType ) ) {
        bFound = true;
        lType  = t;
      }
    }
    
    if( !bFound )
      throw new GameConfigException( "Invalid Slot Type found. ("+sType+")!" );
    
    CEntitySlotDescriptionData newSlotData = new CEntitySlotDescriptionData();
    newSlotData.type = lType;

    String sVal = String.Empty;
    
    // int.Parse throws when id or level is not numeric. visitId is parsed only when the attribute
    // exists.
    sVal = el.GetAttributeSafe( "id" );
    newSlotData.uid = int.Parse( sVal );
    
    if( el.HasAttribute( "visitId" ) ) {
      sVal = el.GetAttributeSafe( "visitId" );
      newSlotData.visitId = int.Parse( sVal );
    } else {
      newSlotData.visitId = 0;
    }
    
    sVal = el.GetAttributeSafe( "level" );
    newSlotData.level = int.Parse( sVal );

    // costs and reward are optional; without them, inTable and outTable stay null.
    XmlNode _CostNode = _Node.ChildNodes.GetNamedItem( "costs" );
    if( null != _CostNode ) {
      newSlotData.inTable = new CResourceTable( _CostNode );
    }
    
    XmlNode _RewardNode = _Node.ChildNodes.GetNamedItem( "reward" );
    if( null != _RewardNode ) {
      newSlotData.outTable = new CResourceTable( _RewardNode );
    }
    
    // The duplicate check runs after the entry is parsed, so an entry with a repeated id is never
    // added.
    if( this.HasSlot( newSlotData.uid ) )
      throw new GameConfigException( "Slot with id (" + newSlotData.uid + ") already defined!" );
    
    m_Slots.Add( newSlotData );
  }
  
  private Boolean HasSlot(int uid) {
    if( m_Slots == null)
      return false;
    
    foreach( CEntitySlotDescriptionData sd in m_Slots ) {
      if( sd.uid == uid )
        return true;
    }
    
    return false;
  }
  
  public int NumSlots { 
    get {
      if( m_Slots == null )
        return 0;
      
      return m_Slots.Count;
    } 
  }
  
  public bool HideCapacity {
    get{
      return m_bHideCapacity;
    }
  }

  public CEntitySlotDescriptionData GetSlotDesc( int idx ) {
    // An index at or past NumSlots returns null instead of throwing.
    if( idx >= NumSlots ) {
      return null;
    }
    return m_Slots[idx];
  }
  
  public int GetSlotAmount( CRTypes.ESlotType _type ) {
    if( m_Slots == null )
      return 0;
    
    int amount = 0;
    // Counts by linear scan. Example: slots HUMAN, HORSE, HORSE give 2 for HORSE.
    foreach( CEntitySlotDescriptionData sd in m_Slots ) {
      if( sd.type == _type )
        ++amount;
    }
    
    return amount;
  }
}
