using System;

/// <summary>
/// Names the slot type (CRTypes.ESlotType) that a GUI slot class shows; read by
/// CBuildingInfoComponentSlotsBase.
/// </summary>
[AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
public class SlotTypeAttribute : Attribute
{
	private CRTypes.ESlotType m_SlotType;

	public SlotTypeAttribute(CRTypes.ESlotType _SlotType)
	{
		m_SlotType = _SlotType;
	}

	public CRTypes.ESlotType SlotType
	{
		get { return m_SlotType; }
	}
}
