/*
 * Slot tab for breeding; the base class builds one row per slot of the type named on
 * CGuiSlotBreeding.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class CBuildingInfoComponentSlotsBreeding : CBuildingInfoComponentSlotsBase
{
  public override string categorySpriteId { get { return "Slots_Breeding"; } }
  public override Type GuiSlotType { get { return typeof(CGuiSlotBreeding); } }
}
