/*
 * Central horse configuration. It holds static lists of the main and special attribute flags,
 * filled once by the first constructor and read by the breeding cost code. It also holds normal
 * and premium random-property ranges, an aging-group table, breeding parameters and a re-aging
 * cost table, all loaded by ParseFromGlobalXML; before that call, aging lookups return zero.
 * GenerateRandomShop returns a one-horse tutorial list while a tutorial trigger is set. Otherwise
 * it reuses a cached shop until it is forced or 20 hours pass, then builds normal and premium
 * horses sized by player level. Static helpers count and index EHorseProperty flags by their bits.
 */
using System.Collections.Generic;
using Dralavia.Xml;
using System;

public class CHorseParamManager
{
	//----------------------------------------
	public static List<CRTypes.EHorseProperty> s_BaseAttribList = new List<CRTypes.EHorseProperty>(4);
	public static List<CRTypes.EHorseProperty> s_SpecialAttribList = new List<CRTypes.EHorseProperty>(7);
	
	//----------------------------------------
	private List<UnityEngine.Vector3> m_HorseAgingGroups;
	
	//----------------------------------------
	private CHorseRandomPropertyRange m_PropNormal = new CHorseRandomPropertyRange();
	private CHorseRandomPropertyRange m_PropPremium = new CHorseRandomPropertyRange();
	
	//----------------------------------------
	private CHorseBreedingParameters m_HorseBreedingParams = new CHorseBreedingParameters();
	
	//----------------------------------------
	private CResourceTable m_HorseReagingCost = new CResourceTable();

    //
    //  Cached Horse Shop set
    //
    private bool m_bForceNewHorseShop = true;    // for first StartUp to refresh set as well
    /// <summary>
    /// Only compared against when the shop is not forced. The first call, being forced, resets it
    /// anyway.
    /// </summary>
    private SDateTime m_LastRefreshedTime = SDateTime.Now();  // normal horses shop will regenerated after START
    /// <summary>
    /// Null means the next GenerateRandomShop call builds a new shop.
    /// </summary>
    private List<CHorseRandomProperty> m_LastHorseShop;

    public bool ForceNewHorseShop
    {
        get{ return m_bForceNewHorseShop; }
        set
        {
            m_bForceNewHorseShop = value;
        }
    }

	////////////////////////////////////////////////////////////////////////////////
	//	Constructor

	public CHorseParamManager()
	{
		// The lists are static, so this guard stops later constructions from appending duplicates.
		if( s_BaseAttribList.Count == 0 )
		{
			s_BaseAttribList.Add( CRTypes.EHorseProperty.MAIN_ATTRIB_SPEED );
			s_BaseAttribList.Add( CRTypes.EHorseProperty.MAIN_ATTRIB_JUMP );
			s_BaseAttribList.Add( CRTypes.EHorseProperty.MAIN_ATTRIB_ENDURANCE );
			s_BaseAttribList.Add( CRTypes.EHorseProperty.MAIN_ATTRIB_SKILLS );

			s_SpecialAttribList.Add( CRTypes.EHorseProperty.SPECIAL_SPEED );
			s_SpecialAttribList.Add( CRTypes.EHorseProperty.SPECIAL_TOUGHNESS );
			s_SpecialAttribList.Add( CRTypes.EHorseProperty.SPECIAL_KEEPCALM );
			s_SpecialAttribList.Add( CRTypes.EHorseProperty.SPECIAL_FORCE );
			s_SpecialAttribList.Add( CRTypes.EHorseProperty.SPECIAL_SUNSHINE );
			s_SpecialAttribList.Add( CRTypes.EHorseProperty.SPECIAL_SUPERSTAR );
		}
	}

    ////////////////////////////////////////////////////////////////////////////////
    //	

    public void ParseFromGlobalXML()
    {
        // ///////////////////////////////////////////////////////////
        m_PropNormal.ParseFromGlobalXML( CStaticDataManager.Instance.GetValue("HorsePropNormal") );
        m_PropPremium.ParseFromGlobalXML(CStaticDataManager.Instance.GetValue("HorsePropPremium"));

        // ///////////////////////////////////////////////////////////
        // Prepare Horse Aging Table
        PrepareHorseAgingTable();

        // ///////////////////////////////////////////////////////////
        m_HorseBreedingParams.ParseFromGlobalXML( CStaticDataManager.Instance.GetValue("HorseBreeding") );
        
        // ///////////////////////////////////////////////////////////
        m_HorseReagingCost = CStaticDataManager.Instance.GetResources("HorseReagingCost");
    }


    ////////////////////////////////////////////////////////////////////////////////
    //	Prepare Horse Aging Table

	private void PrepareHorseAgingTable()
	{
        // Taken as the highest group index, so the table gets iMaxGroup + 1 entries. For example,
        // 3 reads children "0" to "3".
        int iMaxGroup = CStaticDataManager.Instance.GetInt("MaxHorseAgingGroups");
		// ///////////////////////////////////////////////////////////
        if (iMaxGroup <= 0)
		{
			// An empty table makes GetMaxHourseAgeGroup return 0 and GetHoreAgeGroup return
			// Vector3.zero.
			CDralaviaDebug.LogWarning("Num Defined Horse Aging Groups is <= 0 .... )");
			m_HorseAgingGroups = new List<UnityEngine.Vector3>();
			return;
		}
		//-------------------------------------
        m_HorseAgingGroups = new List<UnityEngine.Vector3>(iMaxGroup + 1);
        
        CGlobalValue horseAging = CStaticDataManager.Instance.GetValue("HorseAging");
        
        for (int i = 0; i <= iMaxGroup; ++i)
        {
        	CGlobalValue horseAgingGroup = horseAging.GetChild(i.ToString());
        	
        	UnityEngine.Vector3 maxMinTime = new UnityEngine.Vector3(0.0f, 0.0f, 0.0f);

        	maxMinTime.x = horseAgingGroup.GetFloat("min");
        	maxMinTime.y = horseAgingGroup.GetFloat("max");
			// Each group must satisfy 0 <= min <= max <= 1 with max > 0. Later groups must also
			// start at or after the previous max: groups (0, 0.3) then (0.3, 0.6) pass, but a
			// second min of 0.25 throws.
			if (maxMinTime.x < 0.0f)
			{	throw new GameConfigException( "Time Value for Horse Aging min must be >= 0 (idx:"+i+")" );
			}
			if( maxMinTime.y <= 0.0f || maxMinTime.y > 1.0f)
			{	throw new GameConfigException( "Time Value for Horse Aging max must be > 0 and <= 1 (idx:"+i+")" );
			}
			if( maxMinTime.x > maxMinTime.y)
			{	throw new GameConfigException( "Time Value for Horse Aging min must be <= max (idx:"+i+")" );
			}
			if( i >= 1)
			{
				if( maxMinTime.x < m_HorseAgingGroups[i-1].y )
				{	throw new GameConfigException( "Time Value for Horse Aging min must be >= previos max (idx:"+i+")" );
				}
			}
			//
			maxMinTime.z = horseAgingGroup.GetInt("time");  // 'z' includes regular time!
			
			// A negative time is clamped to 0. The next check then allows a zero time only for the
			// last group.
			if( maxMinTime.z < 0.0f )  // if it will be last group!
			{
				maxMinTime.z = 0.0f;
			}
			if( maxMinTime.z <= 0.0f && i < iMaxGroup )
			{	throw new GameConfigException( "Time Value for Horse Aging must > 0 !!! (except last) (idx:"+i+")" );
			}
			//
			m_HorseAgingGroups.Add( maxMinTime );
        }
        
	}


    //=========================================================================
    //
    // Generates random horse according the received horse parameters
    //
    //=========================================================================
    
    public CHorseRandomProperty GenerateRandomProperty(bool _bPremium, bool _bForShop, bool _bAsPony)
    {
        CHorseRandomProperty rlt;

        if (_bPremium)
        {
            rlt = m_PropPremium.GenerateRandomProperty(_bPremium, _bForShop, _bAsPony);
        }
        else
        {
            rlt = m_PropNormal.GenerateRandomProperty(_bPremium, _bForShop, _bAsPony);
        }

        return rlt;
    }

    public List<CHorseRandomProperty> GenerateRandomShop()
    {

      
        // Either trigger sets the force flag, so the first call after the tutorial rebuilds the
        // shop. The tutorial list itself is not cached.
        if (CQuestTriggers.Instance.CheckTriggered("ShowGUI\\LimitHorseShopTutorial") || CQuestTriggers.Instance.CheckTriggered("ShowGUI\\LimitHorseShopTutorial2"))
        {
            ForceNewHorseShop = true;
            return GetTutorialList();
        }

        if (this.ForceNewHorseShop)
        {
            // A forced refresh drops the cache and restarts the 20-hour timer from now.
            ForceNewHorseShop = false;
            m_LastHorseShop = null;   // immediatly act for next Shop View
            m_LastRefreshedTime = SDateTime.Now();     // for next time START duration based
        }
        else
        {
            SDateTime currentTime = SDateTime.Now();
            STimeSpan diffTime = currentTime - m_LastRefreshedTime;
            // 72000 s = 20 h. Once that much time has passed, the cache is dropped and the timer
            // restarts at the current time.
            int durationInSec = 72000; // Duration for refreshing Horse shop in sec.  20 hours

            if (diffTime.SecondsTotal >= durationInSec)
            {
                ForceNewHorseShop = false;
                m_LastHorseShop = null;     // for next time START duration based
                m_LastRefreshedTime = currentTime;
            }
        }

        //  which one is cached try to return them FIRST!
        if (m_LastHorseShop != null)
        {
            // The same list instance is returned on every cached call, so changes made by a caller
            // persist into later views.
            return m_LastHorseShop;
        }

		int iMaxPlayerLevel = CPlayerManager.Instance.Level;
		
		int iMaxNormal = CStaticDataManager.Instance.GetXPLevelTable().GetHorseShopAmount(iMaxPlayerLevel, false);
		int iMaxPremium = CStaticDataManager.Instance.GetXPLevelTable().GetHorseShopAmount(iMaxPlayerLevel, true);


        List<CHorseRandomProperty> rlt = null;

        int iAllOfThem = iMaxNormal + iMaxPremium;
		
		// Both counts come from the XP level table for the player's level; a zero total throws.
		if( iAllOfThem == 0 )
        {
			throw new GameConfigException("Horse Shop should have at least 1 horse !!!");
        }

        rlt = new List<CHorseRandomProperty>(iAllOfThem);

        //
		int iPonyIndex = UnityEngine.Random.RandomRange(0, iMaxNormal);   // 0 ... ? normals as pony
        for (int i = 0; i < iMaxNormal; ++i)
        {
            rlt.Add(GenerateRandomProperty(false, true, (i == iPonyIndex)&&(iMaxNormal >= 2)));

            // Once the second normal horse exists, the second horse's sex is flipped if it matches
            // the first, so the first two normal horses are always one female and one male.
            if (i == 1)
            {
                if (iMaxNormal >= 2)
                {
                    bool bNormalFemale1 = rlt[0].m_Property.CheckFlag(CRTypes.EHorseProperty.IS_FEMALE);
                    bool bNormalFemale2  = rlt[1].m_Property.CheckFlag(CRTypes.EHorseProperty.IS_FEMALE);

                    if (bNormalFemale1 == bNormalFemale2)
                    {
                        if (bNormalFemale1)
                        {
                            rlt[1].m_Property.ResetFlag(CRTypes.EHorseProperty.IS_FEMALE);
                        }
                        else
                        {
                            rlt[1].m_Property.SetFlag(CRTypes.EHorseProperty.IS_FEMALE);
                        }
                    }
                }
            }
        }

		// Premium horses are appended after the normal ones and are never ponies.
		for(int i=0; i<iMaxPremium; ++i)
		{
            rlt.Add(GenerateRandomProperty(true, true, false));
        }

        if (rlt.Count > 0)
        {
            m_LastHorseShop = rlt;   //  MAY cached for more then 1 view !
        }

        return rlt;
    }

    private List<CHorseRandomProperty> GetTutorialList()
    {
        List<CHorseRandomProperty> rlt = new List<CHorseRandomProperty>(1);

        CHorseRandomProperty first=null;

        // The second tutorial trigger takes precedence and yields a female ANDALUSIER; otherwise a
        // male KNABSTRUPPER is returned.
        if (CQuestTriggers.Instance.CheckTriggered("ShowGUI\\LimitHorseShopTutorial2"))
        {
            first = m_PropNormal.FetchRandomPropertyOfType(CRTypes.EHorseType.ANDALUSIER);
            first.m_Property.SetFlag(CRTypes.EHorseProperty.IS_FEMALE);
        }
        else
        {
            first = m_PropNormal.FetchRandomPropertyOfType(CRTypes.EHorseType.KNABSTRUPPER);
            first.m_Property.ResetFlag(CRTypes.EHorseProperty.IS_FEMALE);
        }


        
        if (first != null)
        {
            rlt.Add(first);
        }

        return rlt;
    }

    ////////////////////////////////////////////////////////////////////////////////
    //

    public int GetMaxHourseAgeGroup()
    {
    	if( null == m_HorseAgingGroups )
    	{
    		return 0;
    	}
    	
    	if( m_HorseAgingGroups.Count == 0 )
    	{
    		return 0;
    	}
    	
        // Returns the highest valid index, not the count: a table of four groups gives 3.
        return m_HorseAgingGroups.Count-1;
    }

    public UnityEngine.Vector3 GetHoreAgeGroup(int _idx)
    {
        if (null == m_HorseAgingGroups)
        {
        	return UnityEngine.Vector3.zero;
        }
        
        // Indices at or past the end return Vector3.zero instead of throwing.
        if( _idx >= m_HorseAgingGroups.Count )
        {
        	return UnityEngine.Vector3.zero;
        }

        return m_HorseAgingGroups[_idx];
    }

    ////////////////////////////////////////////////////////////////////////////////
    //

    public CHorseBreedingParameters GetBreedingParameters()
    {
        return m_HorseBreedingParams;
    }
    
    ////////////////////////////////////////////////////////////////////////////////
    //

    public static int GetNumAttributes()
    {
        int numAttribs = 0;

        // Counts enum members that share a bit with 15, skipping a member whose value is exactly
        // 15.
        foreach (Enum e in Enum.GetValues(typeof(CRTypes.EHorseProperty)))
        {
            int iFlag = Convert.ToInt32(e);

            if (iFlag == 15)
            {
                continue;
            }

            if ((iFlag & 15) > 0)
            {
                numAttribs++;
            }
        }

        return numAttribs;

    }

    public static int GetNumProperties()
    {
        int numProperties = 0;

        // Counts enum members that share a bit with 1008, skipping a member whose value is exactly
        // 1008.
        foreach (Enum e in Enum.GetValues(typeof(CRTypes.EHorseProperty)))
        {
            int iFlag = Convert.ToInt32(e);

            if( iFlag == 1008 )
            {
                continue;
            }

            if ( (iFlag & 1008) > 0 )
            {
                numProperties++;
            }
        }

        return numProperties;
    }

    public static int GetAttributeIdx(CRTypes.EHorseProperty _attrib)
    {
        switch(_attrib)
        {
            case CRTypes.EHorseProperty.MAIN_ATTRIB_SPEED:
            case CRTypes.EHorseProperty.MAIN_ATTRIB_JUMP:
            case CRTypes.EHorseProperty.MAIN_ATTRIB_ENDURANCE:
            case CRTypes.EHorseProperty.MAIN_ATTRIB_SKILLS:
                // The index is the number of left shifts that turn the base flag into this flag,
                // so a flag twice MAIN_ATTRIB_SPEED gives 1.
                return CalcFlagDifference( (int)_attrib, (int)CRTypes.EHorseProperty.MAIN_ATTRIB_SPEED );
            default:
                throw new GameConfigException("Invalid Attribute: "+_attrib.ToString() );
        }
    }

    public static int GetPropertyIdx(CRTypes.EHorseProperty _property)
    {
        switch(_property)
        {
            case CRTypes.EHorseProperty.SPECIAL_SPEED:
            case CRTypes.EHorseProperty.SPECIAL_TOUGHNESS:
            case CRTypes.EHorseProperty.SPECIAL_KEEPCALM:
            case CRTypes.EHorseProperty.SPECIAL_FORCE:
            case CRTypes.EHorseProperty.SPECIAL_SUNSHINE:
            case CRTypes.EHorseProperty.SPECIAL_SUPERSTAR:
                // Indexed from SPECIAL_SPEED the same way, so an index of 0 means SPECIAL_SPEED
                // itself.
                return CalcFlagDifference( (int)_property, (int)CRTypes.EHorseProperty.SPECIAL_SPEED );
            default:
                throw new GameConfigException("Invalid Property: "+_property.ToString() );
        }
    }

    // _BaseFlag  have to be the "smallest"
    private static int CalcFlagDifference( int _curFlag, int _baseFlag )
    {
        if( _curFlag == _baseFlag )
        {
            return 0;
        }

        // Tries shifts 0 to 31 and returns -1 when none matches.
        for (int i = 0; i < 32; ++i)
        {
            if( (_baseFlag << i) == _curFlag )
            {
                return i;
            }
        }
        return -1;  // should never happen ...
    }

    public CResourceTable GetHorseReagingCost( int _level )
    {
        // The level is clamped into 1..MaxSubLevel before the lookup, so 0 is priced as 1 and
        // anything above the maximum is priced as the maximum.
        _level = UnityEngine.Mathf.Clamp( _level, 1, CStaticDataManager.Instance.GetInt("MaxSubLevel") );

		return m_HorseReagingCost.GenerateResourceTable(_level);
    }
}
