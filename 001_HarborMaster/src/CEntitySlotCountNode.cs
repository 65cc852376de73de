/*
 * A graph node, listed under Value Provider, that outputs a slot count for the entity on its input
 * contact. Each Update reads that entity's slot manager. It writes either all unlocked slots of
 * the filtered type (used plus free) or only the used ones. A missing entity, or one without
 * slots, yields 0. The filter type and state are saved as XML attributes, and DeSerialize reads
 * them back under the same names.
 */
using System.Collections.Generic;
using System.Xml;

using UnityEngine;

using Dralavia.Xml;
using Dralavia.VSL;

using EnumExtensions;

using HarborMaster;
using HarborMaster.KPI;


[Dralavia.VSL.VSLNode("Entity Slot Count", "Value Provider/")]
public class CEntitySlotCountNode : CVSLNode
{
  [NodeInputContactField("Entity", null, null)]
  private CEntityContact m_InputContactEntity;

  [NodeOutputContactField("Count", null, null)]
  private CIntContact m_OutputContactCount;

  public enum EFilterSlotState
  {
    UNLOCKED,
    UNLOCKED_AND_USED,
  }

  public EFilterSlotState filterSlotState;
  public CRTypes.ESlotType filterSlotType = CRTypes.ESlotType.HORSE;

  public override void Update() {
    base.Update();
    // Resolves to null both when nothing is connected and when the connected entity is not a
    // stationary entity with slots. Either case outputs 0 below.
    CEntityStationaryWithSlots lEntity = m_InputContactEntity.Value != null && m_InputContactEntity.Value as CEntityStationaryWithSlots != null ? m_InputContactEntity.Value as CEntityStationaryWithSlots : null;
    if( lEntity != null ) {
      CSlotManager lSlotManager = lEntity.GetSlotManager();
      int lFreeSlotCount = lSlotManager.GetNumFreeSlots( filterSlotType );
      int lSlotCount = lSlotManager.GetNumUsedSlots( filterSlotType );
      // UNLOCKED adds used and free slots, while UNLOCKED_AND_USED takes only the used ones.
      // Example: 2 used and 3 free horse slots give 5 or 2.
      switch( filterSlotState ) {
        case EFilterSlotState.UNLOCKED: 
          m_OutputContactCount.Value = lSlotCount + lFreeSlotCount;
          break;
        case EFilterSlotState.UNLOCKED_AND_USED: 
          m_OutputContactCount.Value = lSlotCount;
          break;
      }
    } else {
      m_OutputContactCount.Value = 0;
    }
  }

  public override void DeSerialize( Dralavia.Xml.XmlNode myNode ) {
    base.DeSerialize( myNode );
    string lValue;
    // An attribute absent from the node leaves its field default in place, which is HORSE for the
    // type and UNLOCKED, the first enum member, for the state.
    if( Dralavia.Xml.XmlHelper.ParseString( myNode, "SlotType", out lValue ) ) {
      filterSlotType = lValue.ToEnum<CRTypes.ESlotType>();
    }
    if( Dralavia.Xml.XmlHelper.ParseString( myNode, "SlotState", out lValue ) ) {
      filterSlotState = lValue.ToEnum<EFilterSlotState>();
    }
  }

  public override void Serialize( Dralavia.Xml.XmlNode myNode, System.Collections.Generic.Dictionary<CNodeContact, Dralavia.Xml.XmlElement> serializedContacts, bool useReflection ) {
    base.Serialize( myNode, serializedContacts, useReflection );
    // Enum names are written, so ToEnum in DeSerialize can parse them back.
    XmlHelper.AddAttribute( myNode, "SlotType", filterSlotType.ToString() );
    XmlHelper.AddAttribute( myNode, "SlotState", filterSlotState.ToString() );
  }
}
