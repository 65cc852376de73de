/*
 * Defines a slot category for building info that has the sprite id "Slots_ServiceVisitorHorse" and
 * uses CGuiSlotServiceVisitorHorse as the GUI type for its slots.
 */
using System;

public class CBuildingInfoComponentSlotsServiceVisitorHorse : CBuildingInfoComponentSlotsBase
{
    public CBuildingInfoComponentSlotsServiceVisitorHorse()
    {
    }

    public override string categorySpriteId
    {
        get
        {
            return "Slots_ServiceVisitorHorse";
        }
    }

    public override Type GuiSlotType
    {
        get
        {
            return typeof(CGuiSlotServiceVisitorHorse);
        }
    }
}
