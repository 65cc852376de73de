/*
 * Defines a slot category for building info that has the sprite id "Slots_ServiceHorse" and uses
 * CGuiSlotServiceHorse as the GUI type for its slots.
 */
using System;

public class CBuildingInfoComponentSlotsServiceHorse : CBuildingInfoComponentSlotsBase
{
    public CBuildingInfoComponentSlotsServiceHorse()
    {
    }

    public override string categorySpriteId
    {
        get
        {
            return "Slots_ServiceHorse";
        }
    }

    public override Type GuiSlotType
    {
        get
        {
            return typeof(CGuiSlotServiceHorse);
        }
    }
}
