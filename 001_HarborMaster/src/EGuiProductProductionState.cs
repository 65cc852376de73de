/// <summary>
/// State of a product entry in the production selector. The entry shows it as its GuiState, so
/// each value is the id of the panel the entry declares for it.
/// </summary>
public enum EGuiProductProductionState
{
    LOCKED = (int)EGuiSlotState.LOCKED,
    BUY = (int)EGuiSlotState.FREE,
    READY = (int)EGuiSlotState.READY,
    RUNNING = (int)EGuiSlotState.OPERATING,
    CLAIMABLE = (int)EGuiSlotState.UNCLAIMED,
    LOCKED_LEVEL = (int)EGuiSlotState.LOCKED_LEVEL,
    LOCKED_BUILDING_LEVEL = (int)EGuiSlotState.LOCKED_BUILDING_LEVEL
}
