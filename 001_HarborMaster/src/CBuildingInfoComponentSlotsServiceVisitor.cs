/*
 * Defines a slot category for building info that has the sprite id "Slots_ServiceVisitor" and uses
 * CGuiSlotServiceVisitor as the GUI type for each of its slots.
 */
using System;

public class CBuildingInfoComponentSlotsServiceVisitor : CBuildingInfoComponentSlotsBase
{
    public CBuildingInfoComponentSlotsServiceVisitor()
    {
    }

    public override string categorySpriteId
    {
        get
        {
            return "Slots_ServiceVisitor";
        }
    }

    public override Type GuiSlotType
    {
        get
        {
            return typeof(CGuiSlotServiceVisitor);
        }
    }
}
