/*
 * Slot tab for horse accommodation; the base class builds one row per slot of the type named on
 * CGuiSlotAccomodationHorse.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class CBuildingInfoComponentSlotsAccomodationHorse : CBuildingInfoComponentSlotsBase
{
  public override string categorySpriteId { get { return "Slots_AccomodationHorse"; } }
  public override Type GuiSlotType { get { return typeof(CGuiSlotAccomodationHorse); } }
}
