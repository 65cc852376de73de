/// <summary>
/// Reduced level table that keeps only xp and global values per level, with no inheritance between
/// levels.
/// </summary>
public class CLevelTableBasic : ILevelTable
{
	#region CLevelData class
	public class CLevelData
	{
		public int xp;
		public CGlobalValueSet globalValues = new CGlobalValueSet();
	
		public CLevelData()
		{
		}
	}
	#endregion

	private System.Collections.Generic.List<CLevelData> m_LevelData = new System.Collections.Generic.List<CLevelData>();

	public CLevelTableBasic()
	{
	}
	
	public double[] GetValuesAsArray()
	{
		// Holds the XP of levels 1..max, leaving out level 0.
		double[] returnArray = new double[GetMaxPlayableLevel()];
		for(int loop = 0; loop < GetMaxPlayableLevel(); loop++)
		{
			returnArray[loop] = GetXPRequiredForLevel(loop+1);
		}
		return returnArray;
	}

	/// <summary>
	/// A null document returns early and keeps the previous table. Level elements are read in
	/// document order, which must be ascending by xp for GetLevelByXP.
	/// </summary>
	public void LoadFromXML( Dralavia.Xml.XmlDocument _document )
	{
		if ( _document == null )
			return;

		Dralavia.Xml.XmlNodeList levelList = _document.DocumentElement.GetChildElements( "level" );
		m_LevelData = new System.Collections.Generic.List<CLevelData>(levelList.Count);

		for ( int i = 0; i < levelList.Count; i++ )
		{
			Dralavia.Xml.XmlElement levelElement = levelList[i] as Dralavia.Xml.XmlElement;

			CLevelData curLevelData = new CLevelData();
			curLevelData.xp = int.Parse(levelElement.GetAttributeSafe("xp"));
			curLevelData.globalValues.Parse(levelElement);
			
			m_LevelData.Add(curLevelData);
		}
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
		// Returns the highest level whose xp is reached, scanning from level 0 and assuming xp
		// rises with level.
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
		// Level 0 counts as a level, so an empty table gives -1 and every getter that clamps and
		// indexes then throws.
		return m_LevelData.Count - 1;
	}
	
	public int GetNumDefinedLevels()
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
		// Out-of-range levels are clamped to 0..max before indexing.
		_level = UnityEngine.Mathf.Clamp(_level, 0, GetMaxPlayableLevel());
		return m_LevelData[_level].xp;
	}

	public CGlobalValueSet GetGlobalValueSet(int _level)
	{
		_level = UnityEngine.Mathf.Clamp(_level, 0, GetMaxPlayableLevel());
		return m_LevelData[_level].globalValues;
	}
	#endregion
}
