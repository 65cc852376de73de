/*
 * Slot tab for visitor accommodation; the base class builds one row per slot of the type named on
 * CGuiSlotAccomodationVisitor.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class CBuildingInfoComponentSlotsAccomodationVisitor : CBuildingInfoComponentSlotsBase
{
  public override string categorySpriteId { get { return "Slots_AccomodationVisitor"; } }
  public override Type GuiSlotType { get { return typeof(CGuiSlotAccomodationVisitor); } }
}
