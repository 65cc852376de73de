/// <summary>
/// Horse-assignment settings: the mode, wish link, source character and destination building that
/// CAssignHorseObject reads to decide which horses it allows.
/// </summary>
public class CAssignHorseParam : CLogicParams
{
	public enum EMODE
	{
		ASSIGN_STABLE,
		ASSIGN_WISH,
		ASSIGN_TRAINING_OPEN,
		ASSIGN_TRAINING_CLOSED,
		ASSIGN_EVENT,
		ASSIGN_BREEDING
	}

	public CAssignHorseParam.EMODE m_eMode;
	public CWishLink m_WishLink;
	public CEntityCharacter m_SourceCharacter;
	public CEntityStationaryWithSlots m_DestinationBuilding;
}
