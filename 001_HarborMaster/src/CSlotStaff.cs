/// <summary>
/// A building's slot for a staff member (CEntityPersonal, whose slot type is STAFF), as the
/// personal building's slots in Buildings.xml give them.
/// </summary>
public class CSlotStaff : CSlotEntityBase
{
	public override CRTypes.ESlotType GetSlotType()
	{
		return CRTypes.ESlotType.STAFF;
	}
}
