/// <summary>
/// Holds the horse-breeding configuration loaded by ParseFromGlobalXML, which validates the
/// choose-ratio set and throws for non-positive direct-buy factors or negative level-distance
/// settings. CalcCost requires a breed house. Each given horse adds, as VC, a level cost scaled
/// across the cost range (range 10–50, MaxSubLevel 5, level 3 gives 10 + 40*2/4 = 30) plus a random
/// cost for each main or special flag it has. With both horses, each level of difference beyond the
/// free distance adds the extra cost as RC (levels 7 and 2, free 3, extra 5 gives 10). Both totals
/// are scaled by the house's level factor, and a row is added only when positive. GetRandomChoose
/// yields 0–2, the indices BreedHorse accepts.
/// </summary>
public class CHorseBreedingParameters
{
	private Dralavia.Utils.IntRange m_RangeCostLevel = Dralavia.Utils.IntRange.ONE;
	private int m_BreedLvlExtraCost = 0;

	private Dralavia.Utils.IntRange m_RangeCostMainAtrrib	= Dralavia.Utils.IntRange.ONE;
	private Dralavia.Utils.IntRange m_RangeCostSpecial		= Dralavia.Utils.IntRange.ONE;
	private int m_FreeBreedLvlDist			    = 99;

	private Dralavia.Utils.CWeightedIntSet m_ChooseRatio = new Dralavia.Utils.CWeightedIntSet();

	
	private float m_fDirectBuy_MainAttrib = 1;
	private float m_fDirectBuy_Special = 1;
	private float m_fDirectBuy_AttribVal = 1;
	
	
	
	private CHorseBreedCalculator [] m_BreedCalculators = new CHorseBreedCalculator[3] { new CHorseBreedCalculator(), new CHorseBreedCalculator(), new CHorseBreedCalculator() };

	
	public CHorseBreedingParameters() {}

	public void ParseFromGlobalXML( CGlobalValue group )
	{
		//-----------------------------------------------------------
		m_RangeCostLevel = Dralavia.Utils.IntRange.Parse( group.GetString("CostLevel") );
		m_RangeCostMainAtrrib = Dralavia.Utils.IntRange.Parse( group.GetString("CostMainAttrib") );
		m_RangeCostSpecial = Dralavia.Utils.IntRange.Parse( group.GetString("CostSpecial") );

		m_ChooseRatio = group.GetWeightedIntSet("ChooseRatio");
		m_ChooseRatio.ValidateTotalWidthMatch(100);
		m_ChooseRatio.ValidateKeyRange( 1, 3 );   // 1-3

		//-----------------------------------------------------------
		m_fDirectBuy_MainAttrib = group.GetFloat("DirectBuy_MainAttrib");
		if( m_fDirectBuy_MainAttrib <= 0.0f )
		{
			throw new GameConfigException("HorseBreeding DirectBuy MainAttrib is <= 0.0 !");
		}
		m_fDirectBuy_Special = group.GetFloat("DirectBuy_Special");
		if( m_fDirectBuy_Special <= 0.0f )
		{
			throw new GameConfigException("HorseBreeding DirectBuy Special is <= 0.0 !");
		}
		m_fDirectBuy_AttribVal = group.GetFloat("DirectBuy_AttribVal");
		if( m_fDirectBuy_AttribVal <= 0.0f )
		{
			throw new GameConfigException("HorseBreeding DirectBuy AttribVal is <= 0.0 !");
		}
		//-----------------------------------------------------------
		m_FreeBreedLvlDist = group.GetInt("FreeBreedLvlDist");
		if( m_FreeBreedLvlDist < 0 )
		{
			throw new GameConfigException("FreeBreedLvlDist is < 0 !");
		}
		m_BreedLvlExtraCost = group.GetInt("BreedLvlExtraCost");
		if( m_BreedLvlExtraCost < 0 )
		{
			throw new GameConfigException("BreedLvlExtraCost is <= 0 !");
		}
		//-----------------------------------------------------------
        m_BreedCalculators[0].ParseFromGlobalXML( group.GetChild("HorseChanceLow") );
        m_BreedCalculators[1].ParseFromGlobalXML( group.GetChild("HorseChanceMedium") );
        m_BreedCalculators[2].ParseFromGlobalXML( group.GetChild("HorseChanceHigh") );
		//-----------------------------------------------------------
	}

	public CResourceTable CalcCost( CEntityBreedhouse _house, CEntityHorse _horseF, CEntityHorse _horseM )
	{
		CResourceTable cost = new CResourceTable();
		int subCostVC = 0;
		int subCostRC = 0;
		float multiplier = 1.0f;
		
		if( null == _house )
		{
			throw new GameConfigException("Invalid BreedHouse given in CalcBreedingCost");
		}
		
		// Get Multiplier
		multiplier = CStaticDataManager.Instance.GetBuildingLevelTable().GetBreedingCostFactor(_house.Level);
		
		// Get Horse Parameters
		
		if( null != _horseF )
		{
			// Calc VC for 'Female' Horse
			int horseLevel = _horseF.GetHorseLevel();
			int iMaxHorseSubLevel = CStaticDataManager.Instance.GetInt("MaxSubLevel");
			int randCostLevel = m_RangeCostLevel.min + (int)( (float) ( m_RangeCostLevel.maxInclusive - m_RangeCostLevel.min ) * (float)(horseLevel-1) / (iMaxHorseSubLevel-1) );
			subCostVC += randCostLevel;			
			//
			foreach( CRTypes.EHorseProperty cattrib in CHorseParamManager.s_BaseAttribList )
			{
				if( _horseF.CheckPropertyFlag(cattrib) )
				{
					int randCostAttrib = m_RangeCostMainAtrrib.GetRandomValue();
					subCostVC += randCostAttrib;
				}
			}
			//
			foreach( CRTypes.EHorseProperty cspecial in CHorseParamManager.s_SpecialAttribList )
			{
				if( _horseF.CheckPropertyFlag(cspecial) )
				{
					int randCostSpecial = m_RangeCostSpecial.GetRandomValue();
					subCostVC += randCostSpecial;
				}
			}
		}
		
		if( null != _horseM )
		{
			// Calc VC for 'Male' Horse
			int horseLevel = _horseM.GetHorseLevel();
			int iMaxHorseSubLevel = CStaticDataManager.Instance.GetInt("MaxSubLevel");
			int randCostLevel = m_RangeCostLevel.min + (int)( (float) ( m_RangeCostLevel.maxInclusive - m_RangeCostLevel.min ) * (float)(horseLevel-1) / (iMaxHorseSubLevel-1) );
			subCostVC += randCostLevel;			
			//
			foreach( CRTypes.EHorseProperty cattrib in CHorseParamManager.s_BaseAttribList )
			{
				if( _horseM.CheckPropertyFlag(cattrib) )
				{
					int randCostAttrib = m_RangeCostMainAtrrib.GetRandomValue();
					subCostVC += randCostAttrib;
				}
			}
			//
			foreach( CRTypes.EHorseProperty cspecial in CHorseParamManager.s_SpecialAttribList )
			{
				if( _horseM.CheckPropertyFlag(cspecial) )
				{
					int randCostSpecial = m_RangeCostSpecial.GetRandomValue();
					subCostVC += randCostSpecial;
				}
			}
		}
		
		// Calc RC for the level difference of both horses
		if( ( null != _horseF ) && ( null != _horseM ) )
		{
			int diffLevelMinusFree = UnityEngine.Mathf.Abs( _horseM.GetHorseLevel()-_horseF.GetHorseLevel() ) - m_FreeBreedLvlDist;
			for(int i=0; i<diffLevelMinusFree; ++i)
			{
				subCostRC += m_BreedLvlExtraCost;
			}
		}
		
		
		// Apply Builidng Level stuff
		if( subCostVC > 0 )
		{
			subCostVC = UnityEngine.Mathf.RoundToInt( subCostVC * multiplier );
		}
		if( subCostRC > 0 )
		{
			subCostRC = UnityEngine.Mathf.RoundToInt( subCostRC * multiplier );
		}
		
		
		//
		if( subCostVC > 0 )
		{
			cost.AddRow( new CResourceTable.CTableRow( CRTypes.EResourceType.VC, subCostVC ) );
		}
		if( subCostRC > 0 )
		{
			cost.AddRow( new CResourceTable.CTableRow( CRTypes.EResourceType.RC, subCostRC ) );
		}
		//
		return cost;
	}
	
	public int GetRandomChoose()
	{
		return m_ChooseRatio.GetRandomValue()-1;   // 1-3 => 0-2
	}
	
	public CResourceTable GetDirectBuyCost( CHorseProperty _property )
	{
		CResourceTable cost = new CResourceTable();
		if( null == _property )
		{
			CDralaviaDebug.LogWarning("GetDirectBuyCost => Invalid CHorseProperty");
			return cost;
		}

		float fMainAttribCost = 0;
		float fSpecialCost = 0;
		float fAttribValsCost = 0;
		foreach( CRTypes.EHorseProperty cattrib in CHorseParamManager.s_BaseAttribList )
		{
			if( _property.CheckFlag(cattrib) )
			{
				fMainAttribCost += m_fDirectBuy_MainAttrib;
			}
		}
		foreach( CRTypes.EHorseProperty cspecial in CHorseParamManager.s_SpecialAttribList )
		{
			if( _property.CheckFlag(cspecial) )
			{
				fSpecialCost += m_fDirectBuy_Special;
			}
		}
		for( int i=0; i<_property.m_fAttribValues.Length; ++i )
		{
			fAttribValsCost += _property.m_fAttribValues[i] * m_fDirectBuy_AttribVal;
		}

		int Cost_RC = (int)(fMainAttribCost + fSpecialCost + fAttribValsCost);
		cost.AddRow( new CResourceTable.CTableRow( CRTypes.EResourceType.RC, Cost_RC ) );
		return cost;
	}

	//
	public CBreededHorse BreedHorse( CEntityHorse _father, CEntityHorse _mother, int _idx )
	{
		if( _idx < 0 || _idx >= m_BreedCalculators.Length )
		{
			throw new GameConfigException("Invalid Breed Loop Index: "+_idx.ToString() );
		}
		
		return m_BreedCalculators[_idx].BreedHorse( _father, _mother, _idx );
	}

}
