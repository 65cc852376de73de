/// <summary>
/// The GUI states of a building slot, numbered as the slot GUIs number their state panels.
/// </summary>
public static class CSlotStateManager
{
	public enum SlotState
	{
		Locked = 0,
		Free = 1,
		Ready = 2,
		Buy = 3,
	}
}
