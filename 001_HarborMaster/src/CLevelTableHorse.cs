/// <summary>
/// Horse level table. trainingTimeFactor is inherited from the previous level when omitted. The
/// reward is not inherited, and it stays null when a level has no reward child.
/// </summary>
public class CLevelTableHorse
{
	#region CLevelData class
	public class CLevelDataHorse
	{
		public int xp;
		public CResourceTable reward;
		public float trainingTimeFactor = 1.0f;
		
		public CLevelDataHorse()
		{
		}
	}
	#endregion

	private System.Collections.Generic.List<CLevelDataHorse> m_LevelData = new System.Collections.Generic.List< CLevelDataHorse >();

	public CLevelTableHorse()
	{
	}

	public double[] GetValuesAsArray()
	{
		double[] returnArray = new double[GetMaxPlayableLevel()];
		for(int loop = 0; loop < GetMaxPlayableLevel(); loop++)
		{
			returnArray[loop] = GetXPRequiredForLevel(loop+1);
		}
		return returnArray;
	}

	/// <summary>
	/// The level count must match MaxSubLevel, and the top level's xp must not exceed
	/// MaxHorseSkillValue, because GetLevelProgress uses that value as the end of the final level.
	/// </summary>
	public void LoadFromXML( Dralavia.Xml.XmlDocument _document )
	{
		if ( _document == null )
			return;

		Dralavia.Xml.XmlNodeList levelList = _document.DocumentElement.GetChildElements( "level" );
		m_LevelData = new System.Collections.Generic.List<CLevelDataHorse>(levelList.Count);

		for ( int i = 0; i < levelList.Count; i++ )
		{
			Dralavia.Xml.XmlElement levelElement = levelList[i] as Dralavia.Xml.XmlElement;

			CLevelDataHorse curLevelData = new CLevelDataHorse();
			curLevelData.xp = int.Parse(levelElement.GetAttributeSafe("xp"));
			
			// Level 0 must give TrainingTimeFactor. Later levels reuse the previous value when
			// they omit it.
			if(levelElement.HasAttribute("TrainingTimeFactor") || i==0)
				curLevelData.trainingTimeFactor = float.Parse(levelElement.GetAttributeSafe("TrainingTimeFactor"), System.Globalization.CultureInfo.InvariantCulture);
			else
				curLevelData.trainingTimeFactor = m_LevelData[i-1].trainingTimeFactor;
			
			Dralavia.Xml.XmlNode levelRewardNode = levelElement.ChildNodes.GetNamedItem("reward");
			if(levelRewardNode != null)
				curLevelData.reward = new CResourceTable(levelRewardNode);
			
			m_LevelData.Add(curLevelData);
		}
		
		if(GetMaxPlayableLevel() != CStaticDataManager.Instance.GetInt("MaxSubLevel"))
			throw new GameConfigException("Horse Level Table mismatch MaxSubLevel");

		if(GetMaxXP() > CStaticDataManager.Instance.GetInt("MaxHorseSkillValue"))
			throw new GameConfigException("Horse Level Table mismatch MaxHorseSkillValue");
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
		while ( level < GetMaxPlayableLevel() && _xp >= GetXPRequiredForLevel( level + 1 ) )
		{
			++level;
		}
		return level;
	}

	/// <summary>
	/// the maximum playable level = GetNumDefinedLevels() - 1 (because lvl 0 is valid in es and PlayNow)
	/// </summary>
	public int GetMaxPlayableLevel()
	{
		return m_LevelData.Count - 1;
	}
	
	public int GetMaxDefinedLevel()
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
			return m_LevelData[ m_LevelData.Count-1 ].xp;
		}

		return 0;
	}

	/// <summary>
	/// Gives the 0..1 progress within the current level. Values at or above MaxHorseSkillValue
	/// return 1 before the int cast, which could overflow for very large floats.
	/// </summary>
	public float GetLevelProgress(float _curXP)
	{
		// hotfix for numbers huger then 2147483647
		int maxHorseSkillValue = CStaticDataManager.Instance.GetInt("MaxHorseSkillValue");
		if(_curXP >= (float)maxHorseSkillValue)
			return 1.0f;
		
		int curLvl = GetLevelByXP((int)_curXP);
		
		int lvlStart = 0;
		int lvlEnd = 0;
		// At max level, progress runs from the max level's xp up to MaxHorseSkillValue.
		if(curLvl >= GetMaxPlayableLevel())
		{
			// in max level
			lvlStart = GetMaxXP();
			lvlEnd = maxHorseSkillValue;
		}
		else
		{
			// between levels (curLvl)
			lvlStart = GetXPRequiredForLevel(curLvl);
			lvlEnd = GetXPRequiredForLevel(curLvl+1);
		}
		
		// Clamped to 0..1. If the two ends are equal the division is float and yields NaN or
		// infinity, not an exception.
		float curLvlProgress = UnityEngine.Mathf.Clamp((_curXP-lvlStart)/(lvlEnd-lvlStart), 0.0f, 1.0f);
		return curLvlProgress;
	}

	/// <summary>
	/// Returns the XP required for specific level
	/// </summary>
	/// <returns></returns>
	/// 
	public int GetXPRequiredForLevel(int _level)
	{
		_level = UnityEngine.Mathf.Clamp(_level, 0, GetMaxPlayableLevel());
		return m_LevelData[_level].xp;
	}

	/// <summary>
	/// returns seemless coalesced Rewards for all CalcRewards between _minLevel and _maxInclusive
	/// </summary>
	/// <param name="_minLevel">min lvl inclusive</param>
	/// <param name="_maxInclusive">max lvl inclusive</param>
	public CResourceTable GetCalcReward(int _minLevel, int _maxInclusive)
	{
		// Returns null, not an empty table, when min > max or when no level in the range has a
		// reward.
		CResourceTable rewards = null;
		
		if(_minLevel > _maxInclusive)
			return rewards;
		
		// Clamping happens after the min > max check, so a range lying entirely above max
		// collapses to the max level alone.
		_minLevel = UnityEngine.Mathf.Clamp(_minLevel, 0, GetMaxPlayableLevel());
		_maxInclusive = UnityEngine.Mathf.Clamp(_maxInclusive, 0, GetMaxPlayableLevel());
		
		for(int i = _minLevel; i <= _maxInclusive; i++)
		{
			if(m_LevelData[i].reward != null)
			{
				// auto - create rft row if first valid, else auto add reward row
				if(rewards == null)
				{
					rewards = new CResourceTable();
				}
				
				// Sums the rewards of every level in the inclusive range, e.g. levels 2..4 with
				// rewards at 2 and 4 give their total.
				rewards += m_LevelData[i].reward;
			}
		}
		
		return rewards;
	}

	/// <summary>
	/// returns the TrainingTime factor for a specific level
	/// </summary>
	public float GetTrainingTimeFactor(int _level)
	{
		_level = UnityEngine.Mathf.Clamp(_level, 0, GetMaxPlayableLevel());
		return m_LevelData[_level].trainingTimeFactor;
	}
	#endregion
}
