/// <summary>
/// Which state panel a slot or list entry shows; the numbers are the panel ids of the
/// GuiStatePanel attributes on the slot classes.
/// </summary>
public enum EGuiSlotState
{
    LOCKED = 0,
    FREE = 1,
    READY = 2,
    BUY = 3,
    BUSY = 4,
    WISH_AVAILABLE = 5,
    WISH_NOT_AVAILABLE = 6,
    CLAIMABLE = 7,
    OPERATING = 8,
    UNCLAIMED = 9,
    LOCKED_LEVEL = 10,
    LOCKED_BUILDING_LEVEL = 11
}
