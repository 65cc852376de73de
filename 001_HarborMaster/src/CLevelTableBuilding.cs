/// <summary>
/// Holds per-level building modifiers read from XML: an XP threshold plus factors for wish delays,
/// training, exhibitions, breeding cost, production, interaction, downgrade cost and personal
/// delay. LoadFromXML must run first; level 0 parses every attribute, and each later level copies
/// any attribute it omits from the level before it. After loading, the number of playable levels
/// must equal the static value MaxSubLevel, otherwise GameConfigException is thrown. Getters clamp
/// the level into range and return stored values, and GetDowngradeFixCost wraps its number in a new
/// resource table.
/// </summary>
public class CLevelTableBuilding
{
	#region CLevelData class
	/// <summary>
	/// LoadFromXML sets every field for every level, so these initializers are replaced either by a
	/// parsed value or by the previous row's value.
	/// </summary>
	public class CLevelDataBuilding
	{
		public int xp;
		public float humanWishDelayFactor = 1.0f;
		public float horseWishDelayFactor = 1.0f;
		
		public float trainingTimeFactor = 1.0f;
		public float exhibitionTimeFactor = 1.0f;
		
		public int trainingSkillGain = 1;
		
		public float breedingCostFactor = 1.0f;
		
		public float productionTimeFactor = 1.0f;
		public float interactionTimeFactor = 1.0f;
		
		public int downgradeFixCost = 10;
		
		public float personalDelayFactor = 1.0f;
		
		public CLevelDataBuilding()
		{
		}
	}
	#endregion

	/// <summary>
	/// List index equals level number; LoadFromXML replaces the whole list.
	/// </summary>
	private System.Collections.Generic.List<CLevelDataBuilding> m_LevelData = new System.Collections.Generic.List<CLevelDataBuilding>();

	public CLevelTableBuilding()
	{
	}

	public void LoadFromXML( Dralavia.Xml.XmlDocument _document )
	{
		// A null document leaves the previously loaded table in place.
		if ( _document == null )
			return;

		Dralavia.Xml.XmlNodeList levelList = _document.DocumentElement.GetChildElements( "level" );
		m_LevelData = new System.Collections.Generic.List<CLevelDataBuilding>(levelList.Count);

		for ( int i = 0; i < levelList.Count; i++ )
		{
			Dralavia.Xml.XmlElement levelElement = levelList[i] as Dralavia.Xml.XmlElement;

			CLevelDataBuilding curLevelData = new CLevelDataBuilding();
			curLevelData.xp = int.Parse(levelElement.GetAttributeSafe("xp"));
			
			// At level 0 the attribute is parsed whether present or not; later levels parse it
			// only when present and otherwise take the previous row's value, which is already in
			// m_LevelData because rows are appended in order.
			if(levelElement.HasAttribute("HumanWishDelayFactor") || i==0)
				curLevelData.humanWishDelayFactor = float.Parse(levelElement.GetAttributeSafe("HumanWishDelayFactor"), System.Globalization.CultureInfo.InvariantCulture);
			else
				curLevelData.humanWishDelayFactor = m_LevelData[i-1].humanWishDelayFactor;

			if(levelElement.HasAttribute("HorseWishDelayFactor") || i==0)
				curLevelData.horseWishDelayFactor = float.Parse(levelElement.GetAttributeSafe("HorseWishDelayFactor"), System.Globalization.CultureInfo.InvariantCulture);
			else
				curLevelData.horseWishDelayFactor = m_LevelData[i-1].horseWishDelayFactor;

			if(levelElement.HasAttribute("TrainingTimeFactor") || i==0)
				curLevelData.trainingTimeFactor = float.Parse(levelElement.GetAttributeSafe("TrainingTimeFactor"), System.Globalization.CultureInfo.InvariantCulture);
			else
				curLevelData.trainingTimeFactor = m_LevelData[i-1].trainingTimeFactor;

			if(levelElement.HasAttribute("ExhibitionTimeFactor") || i==0)
				curLevelData.exhibitionTimeFactor = float.Parse(levelElement.GetAttributeSafe("ExhibitionTimeFactor"), System.Globalization.CultureInfo.InvariantCulture);
			else
				curLevelData.exhibitionTimeFactor = m_LevelData[i-1].exhibitionTimeFactor;
			
			// Unlike the float factors, this integer is parsed without an explicit culture.
			if(levelElement.HasAttribute("TrainingSkillGain") || i==0)
				curLevelData.trainingSkillGain = int.Parse(levelElement.GetAttributeSafe("TrainingSkillGain"));
			else
				curLevelData.trainingSkillGain = m_LevelData[i-1].trainingSkillGain;
			
			if(levelElement.HasAttribute("BreedingCostFactor") || i==0)
				curLevelData.breedingCostFactor = float.Parse(levelElement.GetAttributeSafe("BreedingCostFactor"), System.Globalization.CultureInfo.InvariantCulture);
			else
				curLevelData.breedingCostFactor = m_LevelData[i-1].breedingCostFactor;

			if(levelElement.HasAttribute("ProductionTimeFactor") || i==0)
				curLevelData.productionTimeFactor = float.Parse(levelElement.GetAttributeSafe("ProductionTimeFactor"), System.Globalization.CultureInfo.InvariantCulture);
			else
				curLevelData.productionTimeFactor = m_LevelData[i-1].productionTimeFactor;

			if(levelElement.HasAttribute("InteractionTimeFactor") || i==0)
				curLevelData.interactionTimeFactor = float.Parse(levelElement.GetAttributeSafe("InteractionTimeFactor"), System.Globalization.CultureInfo.InvariantCulture);
			else
				curLevelData.interactionTimeFactor = m_LevelData[i-1].interactionTimeFactor;
			
			if(levelElement.HasAttribute("DowngradeFixCost") || i==0)
				curLevelData.downgradeFixCost = int.Parse(levelElement.GetAttributeSafe("DowngradeFixCost"));
			else
				curLevelData.downgradeFixCost = m_LevelData[i-1].downgradeFixCost;

			if(levelElement.HasAttribute("PersonalDelayFactor") || i==0)
				curLevelData.personalDelayFactor = float.Parse(levelElement.GetAttributeSafe("PersonalDelayFactor"), System.Globalization.CultureInfo.InvariantCulture);
			else
				curLevelData.personalDelayFactor = m_LevelData[i-1].personalDelayFactor;
				
			// Appending here, before the next iteration, is what lets the next level read
			// m_LevelData[i-1].
			m_LevelData.Add(curLevelData);
		}
		
		// Checked after all rows are read: with MaxSubLevel 5 the XML must hold exactly 6 level
		// elements, since level 0 counts.
		if(GetMaxPlayableLevel() != CStaticDataManager.Instance.GetInt("MaxSubLevel"))
			throw new GameConfigException("Building Level Table mismatch MaxSubLevel");
	}
	
	#region Get Methods
	/// <summary>
	/// Returns the lvl 0-Max, that is used to identify the XML-Tags 
	/// (xp => correlates with XPMgr)
	/// </summary>
	/// <param name="_xp"></param>
	/// <returns></returns>
	public int GetLevelByXP(int _xp)
	{
		int level = 0;
		// Walks upward while the XP reaches the next threshold: with thresholds 0, 50, 200, xp 60
		// gives 1 and xp 999 gives 2.
		while ( level < GetMaxPlayableLevel() && _xp >= GetXPRequiredForLevel( level + 1 ) )
		{
			++level;
		}
		return level;
	}

	/// <summary>
	/// the maximum playable level = GetNumDefinedLevels() - 1 (because lvl 0 is valid in es and PlayNow)
	/// </summary>
	private int GetMaxPlayableLevel()
	{
		// Returns -1 when nothing is loaded; private, so outside code sees levels only through the
		// getters.
		return m_LevelData.Count - 1;
	}
	
	private int GetNumDefinedLevels()
	{
		return m_LevelData.Count;
	}

	/// <summary>
	///  XP needed for max level
	/// </summary>
	/// <returns></returns>
	public int GetMaxXP()
	{
		if( m_LevelData.Count > 0 )
		{
			return m_LevelData[ GetMaxPlayableLevel() ].xp;
		}

		return 0;
	}

	/// <summary>
	/// Returns the XP required for specific level
	/// </summary>
	/// <returns></returns>
	/// 
	public int GetXPRequiredForLevel(int _level)
	{
		// Out-of-range levels are clamped to the first or last row.
		_level = UnityEngine.Mathf.Clamp(_level, 0, GetMaxPlayableLevel());
		return m_LevelData[_level].xp;
	}
	
	public float GetHumanWishDelayFactor(int _level)
	{
		_level = UnityEngine.Mathf.Clamp(_level, 0, GetMaxPlayableLevel());
		// Returns the stored factor unchanged; any rounding is left to the caller.
		return m_LevelData[_level].humanWishDelayFactor;
	}
	
	public float GetHorseWishDelayFactor(int _level)
	{
		_level = UnityEngine.Mathf.Clamp(_level, 0, GetMaxPlayableLevel());
		return m_LevelData[_level].horseWishDelayFactor;
	}
	
	/// <summary>
	/// multiplier for training time on horse (duration)
	/// </summary>
	public float GetTrainingTimeFactor(int _level)
	{
		_level = UnityEngine.Mathf.Clamp(_level, 0, GetMaxPlayableLevel());
		return m_LevelData[_level].trainingTimeFactor;
	}

	/// <summary>
	/// multiplier for exhibition time (duration)
	/// </summary>
	public float GetExhibitionTimeFactor(int _level)
	{
		_level = UnityEngine.Mathf.Clamp(_level, 0, GetMaxPlayableLevel());
		return m_LevelData[_level].exhibitionTimeFactor;
	}

	/// <summary>
	/// only te value, that should be increased for training, REMINDER: is just the value, that is increased,
	/// the whole attribute can be lower or greater (like 5*increase or increase/2 or 0)
	/// </summary>
	public int GetTrainingSkillGain(int _level)
	{
		_level = UnityEngine.Mathf.Clamp(_level, 0, GetMaxPlayableLevel());
		return m_LevelData[_level].trainingSkillGain;
	}
	
	/// <summary>
	/// used by breeding shop - just a factor
	/// </summary>
	public float GetBreedingCostFactor(int _level)
	{
		_level = UnityEngine.Mathf.Clamp(_level, 0, GetMaxPlayableLevel());
		return m_LevelData[_level].breedingCostFactor;
	}
	
	/// <summary>
	/// factor for Production-Buildong to get production time
	/// </summary>
	public float GetProductionTimeFactor(int _level)
	{
		_level = UnityEngine.Mathf.Clamp(_level, 0, GetMaxPlayableLevel());
		return m_LevelData[_level].productionTimeFactor;
	}
	
	/// <summary>
	/// factor for Interaction-Buildong to get interaction time
	/// </summary>
	public float GetInteractionTimeFactor(int _level)
	{
		_level = UnityEngine.Mathf.Clamp(_level, 0, GetMaxPlayableLevel());
		return m_LevelData[_level].interactionTimeFactor;
	}
	
	/// <summary>
	/// returns a resource table with RC - fixed downgrade cost
	/// </summary>
	public CResourceTable GetDowngradeFixCost(int _level)
	{
		_level = UnityEngine.Mathf.Clamp(_level, 0, GetMaxPlayableLevel());
		// A new table is built on each call, holding a single RC row with the level's
		// downgradeFixCost, 10 unless the XML sets another value.
		CResourceTable downgradeCost = new CResourceTable();
		downgradeCost.AddRow(new CResourceTable.CTableRow(CRTypes.EResourceType.RC, m_LevelData[_level].downgradeFixCost));
		return downgradeCost;
	}
	
	public float GetPersonalDelayFactor(int _level)
	{
		_level = UnityEngine.Mathf.Clamp(_level, 0, GetMaxPlayableLevel());
		return m_LevelData[_level].personalDelayFactor;
	}
	#endregion

	public double[] GetValuesAsArray()
	{
		// Holds thresholds for levels 1..max only, so index k is the XP for level k+1.
		double[] returnArray = new double[GetMaxPlayableLevel()];
		for(int loop = 0; loop < GetMaxPlayableLevel(); loop++)
		{
			returnArray[loop] = GetXPRequiredForLevel(loop+1);
		}
		return returnArray;
	}
}
