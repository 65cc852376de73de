//
public class CHorseEntryParam
{
	/// <summary>
	/// Shop entries are set up by InitForHorseShop and move entries by InitForAssign; each Init
	/// call overwrites the mode.
	/// </summary>
	public enum eDisplayMode
	{
		eModeShop,
		eModeMove
	}

	private bool				m_bPrecacheInit=false;
	/// <summary>
	/// Stays -1 until an Init call. The shop path stores the caller's id and the assign path stores
	/// the horse's uid.
	/// </summary>
	private int					m_iEntryId=-1;
	private CHorseRandomProperty m_RandomProperty;
	private CEntityHorse		m_HorseEntity;
	private eDisplayMode		m_DisplayMode;
	private CAssignHorseParam	m_AssignHorseParam;
    private CGarageHorseData    m_GarageHorseData;


	public bool IsPrecacheInit
    {
		get{ return m_bPrecacheInit;}
    }

	public eDisplayMode DisplayMode
    {
		get{ return m_DisplayMode;}
    }

	public CHorseRandomProperty RandomProperty
    {
		get{ return m_RandomProperty;}
    }
	public CEntityHorse HorseEntity
    {
		get{ return m_HorseEntity;}
    }
	public CAssignHorseParam AssignHorseParam
	{
		get{ return m_AssignHorseParam;}
	}

    public CGarageHorseData GarageHorseData
    {
        get
        {
            return m_GarageHorseData;
        }
    }

	public int EntryId
	{
		get{ return m_iEntryId;}
	}


	/// <summary>
	/// Nothing in this class clears the flag once it is set.
	/// </summary>
	public void InitPrecache()
	{
		m_bPrecacheInit = true;   //  only outside way to set to PrecacheInit = true !!!
	}

	public void InitForHorseShop( CHorseRandomProperty _rndProp, CGarageHorseData _garageData = null, int _entryId = 0 )
	{
		m_DisplayMode   = eDisplayMode.eModeShop;    //always shoping mode
		m_RandomProperty= _rndProp;
        m_GarageHorseData = _garageData;
		m_iEntryId		= _entryId;                  //  always => 0 <= _entryId for shop

		// The check runs after the fields are assigned, so a negative id throws with the entry
		// already switched to shop mode and holding the new property.
		if( m_iEntryId < 0 )
		{
			throw new GameConfigException("Entry Id must be >= 0 !!!");
		}
	}

	//  the Horse is not necessary a real entity
	public void InitForAssign( CEntityHorse _horse, CAssignHorseParam _asgParam )
	{
        if (null == _horse)
        {
            throw new GameConfigException("Invalid Horse (NULL) in InitForAssign");
        }

		// The default mode value counts as an assign mode alongside ASSIGN_WISH, and both training
		// modes are also accepted. Any other mode throws before the entry changes.
		bool bAssignMode = (_asgParam.m_eMode == default(CAssignHorseParam.EMODE)) || (_asgParam.m_eMode == CAssignHorseParam.EMODE.ASSIGN_WISH);
		bool bTrainsMode = (_asgParam.m_eMode == CAssignHorseParam.EMODE.ASSIGN_TRAINING_CLOSED) || (_asgParam.m_eMode == CAssignHorseParam.EMODE.ASSIGN_TRAINING_OPEN);

		if( !bAssignMode && !bTrainsMode )
		{
            throw new GameConfigException("Invalid AssignHorseParam Mode in InitForAssign");
		}

		m_DisplayMode   = eDisplayMode.eModeMove;    //always let the Entry to move from some place (source) to destination
		m_HorseEntity	= _horse;
		m_AssignHorseParam = _asgParam;
		// Reads the uid through the property just set, so the id always matches the stored horse.
		m_iEntryId		= HorseEntity.uid;
	}

}
