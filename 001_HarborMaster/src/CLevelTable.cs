/// <summary>
/// Holds per-level player settings read from an XML document: an XP threshold, wish and wish-delay
/// times, weighted wish chances, prefered-horse settings, horse-shop ranges and a global value set.
/// LoadFromXML must run before any getter. It walks the level elements in order and seeds each
/// level from the one before, so an element needs only the attributes that change, while level 0
/// must define the PreferedHorse and HorseShop blocks. Most getters clamp the level into
/// 0..GetMaxPlayableLevel and then return a stored value, return a copy of a weighted set, or draw
/// a random value from a stored range or set.
/// </summary>
public class CLevelTable : ILevelTable
{
	#region CLevelData class
	/// <summary>
	/// One row of the table. The field initializers are the values level 0 keeps when its element
	/// omits a wish-time attribute; later levels start from the previous row instead.
	/// </summary>
	public class CLevelData
	{
		/// <summary>
		/// Level threshold in total XP, already multiplied by xpmult when that attribute is
		/// present.
		/// </summary>
		public int xp;
		/// <summary>
		/// Each wish timing defaults to 60 at level 0 and is inherited by later levels unless their
		/// element overrides it.
		/// </summary>
		public int wishTimeHuman = 60;
		public int wishTimeHorse = 60;
		public int wishDelayTimeHuman = 60;
		public int wishDelayTimeHorse = 60;
		
		public CGlobalValueSet globalValues = new CGlobalValueSet();
		
		/// <summary>
		/// Weighted choice of increase mode; parsing requires weights summing to 100 and keys
		/// within 0..2.
		/// </summary>
		public Dralavia.Utils.CWeightedIntSet preferedHorseIncrease = new Dralavia.Utils.CWeightedIntSet();
		public Dralavia.Utils.IntRange preferedHorseMaxAttribAdjust = Dralavia.Utils.IntRange.ZERO;
		/// <summary>
		/// Weights keyed by wishId*100 + position in the wish's value list; entries with weight 0
		/// or less are removed while parsing.
		/// </summary>
		public Dralavia.Utils.CWeightedIntSet wishFactors = new Dralavia.Utils.CWeightedIntSet();
		/// <summary>
		/// Keyed by wish id, not by the combined wishId*100 key used in wishFactors.
		/// </summary>
		public System.Collections.Generic.Dictionary<int, CWishBldLevelFactors> wishBldLevelFactors = new System.Collections.Generic.Dictionary<int, CWishBldLevelFactors>();
		
		/// <summary>
		/// Column chosen by the bPremium flag of the horse-shop getters.
		/// </summary>
		public Dralavia.Utils.IntRange[] horseShopAmount = new Dralavia.Utils.IntRange[]{Dralavia.Utils.IntRange.ZERO, Dralavia.Utils.IntRange.ZERO}; // [0]=Normal / [1]=Premuim
		public Dralavia.Utils.IntRange[] horseShopCost = new Dralavia.Utils.IntRange[]{Dralavia.Utils.IntRange.ZERO, Dralavia.Utils.IntRange.ZERO}; // [0]=Normal / [1]=Premuim
		public Dralavia.Utils.IntRange[] horseShopAttribRange = new Dralavia.Utils.IntRange[]{Dralavia.Utils.IntRange.ZERO, Dralavia.Utils.IntRange.ZERO}; // [0]=Normal / [1]=Premuim

		public CLevelData()
		{
		}
		
		/// <summary>
		/// returns a copy of wishBldLevelFactors (does a deep copy, calls Clone())
		/// </summary>
		public System.Collections.Generic.Dictionary<int, CWishBldLevelFactors> GetWishBldLevelFactorsClone()
		{
			// Each value is cloned so that a following level can edit its entries in
			// ParseWishFactors without changing this level's entries.
			System.Collections.Generic.Dictionary<int, CWishBldLevelFactors> newDict = new System.Collections.Generic.Dictionary<int, CWishBldLevelFactors>();
			foreach(System.Collections.Generic.KeyValuePair<int, CWishBldLevelFactors> curWishBldLevelFactor in wishBldLevelFactors)
			{
				newDict.Add(curWishBldLevelFactor.Key, curWishBldLevelFactor.Value.Clone());
			}
			return newDict;
		}
	}
	
	/// <summary>
	/// Per-wish chance of forming a new wish at a higher building level; ParseWishFactors requires
	/// keys 0..1 and weights summing to 100.
	/// </summary>
	public class CWishBldLevelFactors
	{		
		public Dralavia.Utils.CWeightedIntSet chancheHigherLevel = null; // key=up to buidling level new wish may form - value = weight to choose 0=curMaxLvl, 1=curMaxLvl+1
		
		public CWishBldLevelFactors()
		{
		}
		
		/// <summary>
		/// deep copy
		/// </summary>
		public CWishBldLevelFactors Clone()
		{
			CWishBldLevelFactors newObj = new CWishBldLevelFactors();
			// A null set stays null in the clone, so a wish without chanceHigherLevel still has no
			// set after copying.
			if(chancheHigherLevel != null)
				newObj.chancheHigherLevel = chancheHigherLevel.Duplicate();
			
			return newObj;
		}
	}
	#endregion
	
	/// <summary>
	/// List index equals level number; LoadFromXML replaces the whole list.
	/// </summary>
	private System.Collections.Generic.List<CLevelData> m_LevelData = new System.Collections.Generic.List<CLevelData>();

	public CLevelTable()
	{
	}
	
	/// <summary>
	/// Holds thresholds for levels 1..max only, so index k is the XP for level k+1; with three
	/// levels loaded the result is {xp of level 1, xp of level 2}.
	/// </summary>
	public double[] GetValuesAsArray()
	{
		double[] returnArray = new double[GetMaxPlayableLevel()];
		for(int loop = 0; loop < GetMaxPlayableLevel(); loop++)
		{
			returnArray[loop] = GetXPRequiredForLevel(loop+1);
		}
		return returnArray;
	}

	public void LoadFromXML( Dralavia.Xml.XmlDocument _document )
	{
		// A null document leaves the previously loaded table in place.
		if ( _document == null )
			return;

		Dralavia.Xml.XmlNodeList levelList = _document.DocumentElement.GetChildElements( "level" );
		m_LevelData = new System.Collections.Generic.List<CLevelData>(levelList.Count);

		for ( int i = 0; i < levelList.Count; i++ )
		{
			Dralavia.Xml.XmlElement levelElement = levelList[i] as Dralavia.Xml.XmlElement;

			CLevelData curLevelData = new CLevelData();
			// xpmult scales the base value and the cast truncates: xp 150 with xpmult 1.5 gives
			// 225, xp 10 with 0.25 gives 2.5, stored as 2.
			curLevelData.xp = int.Parse(levelElement.GetAttributeSafe("xp"));
			if(levelElement.HasAttribute("xpmult"))
			{
				float fXpMult = float.Parse(levelElement.GetAttributeSafe("xpmult"), System.Globalization.CultureInfo.InvariantCulture);
				curLevelData.xp = (int)(curLevelData.xp * fXpMult);
			}

			// wishFactors and wishBldLevelFactors are copied deeply because ParseWishFactors edits
			// them in place; the other fields are only ever reassigned by the parsers.
			if( i != 0)
			{// kopier last levelData to get default values, in the level table are only changes for given levels
				curLevelData.wishTimeHuman = m_LevelData[i-1].wishTimeHuman;
				curLevelData.wishTimeHorse = m_LevelData[i-1].wishTimeHorse;
				curLevelData.wishDelayTimeHuman = m_LevelData[i-1].wishDelayTimeHuman;
				curLevelData.wishDelayTimeHorse = m_LevelData[i-1].wishDelayTimeHorse;
				
				curLevelData.preferedHorseIncrease = m_LevelData[i-1].preferedHorseIncrease;
				curLevelData.preferedHorseMaxAttribAdjust = m_LevelData[i-1].preferedHorseMaxAttribAdjust;
				curLevelData.wishFactors = m_LevelData[i-1].wishFactors.Duplicate();
				curLevelData.wishBldLevelFactors = m_LevelData[i-1].GetWishBldLevelFactorsClone();
				
				// Copying element by element keeps this level's arrays separate from the previous
				// level's, since ParseHorseShop writes into them by index.
				for(int colIndex = 0; colIndex < 2; colIndex++)
				{
					curLevelData.horseShopAmount[colIndex] = m_LevelData[i-1].horseShopAmount[colIndex];
					curLevelData.horseShopCost[colIndex] = m_LevelData[i-1].horseShopCost[colIndex];
					curLevelData.horseShopAttribRange[colIndex] = m_LevelData[i-1].horseShopAttribRange[colIndex];
				}
			}
			
			// Each timing attribute replaces the inherited or default value only when present.
			if(levelElement.HasAttribute("wishTimeHuman") == true)
				curLevelData.wishTimeHuman = int.Parse(levelElement.GetAttributeSafe("wishTimeHuman"));
			if(levelElement.HasAttribute("wishTimeHorse") == true)
				curLevelData.wishTimeHorse = int.Parse(levelElement.GetAttributeSafe("wishTimeHorse"));
			if(levelElement.HasAttribute("wishDelayTimeHuman") == true)
				curLevelData.wishDelayTimeHuman = int.Parse(levelElement.GetAttributeSafe("wishDelayTimeHuman"));
			if(levelElement.HasAttribute("wishDelayTimeHorse") == true)
				curLevelData.wishDelayTimeHorse = int.Parse(levelElement.GetAttributeSafe("wishDelayTimeHorse"));

			// ------------------------------- PreferedHorse
			ParsePreferedHorse(i, levelElement, ref curLevelData);

			// ------------------------------- WishFactors
			ParseWishFactors(i, levelElement, ref curLevelData);

			// ------------------------------- HorseShop
			ParseHorseShop(i, levelElement, ref curLevelData);

			// ------------------------------- Global Values
			curLevelData.globalValues.Parse(levelElement);
			
			m_LevelData.Add(curLevelData);
		}
	}
	
	/// <summary>
	/// Uses only the last PreferedHorse child. At level 0 both attributes are parsed whether
	/// present or not, because there is nothing to inherit; later levels replace only the
	/// attributes they name, and a level without the element keeps everything inherited. Level 0
	/// without the element throws GameConfigException.
	/// </summary>
	private void ParsePreferedHorse(int i, Dralavia.Xml.XmlElement levelElement, ref CLevelData levelData)
	{
		Dralavia.Xml.XmlNodeList preferedHorseList = levelElement.GetChildElements( "PreferedHorse" );
		if(preferedHorseList.Count > 0)
		{
			if(preferedHorseList.Count > 1)
				CDralaviaDebug.LogWarning("PreferedHorse multple Defined ... use last one");
			
			Dralavia.Xml.XmlElement PreferedHorseElement = preferedHorseList[preferedHorseList.Count - 1] as Dralavia.Xml.XmlElement;
			if(PreferedHorseElement.HasAttribute("Mode") || i==0)
			{
				// A new set is built instead of filling the one still shared with the previous
				// level.
				levelData.preferedHorseIncrease = new Dralavia.Utils.CWeightedIntSet();
				levelData.preferedHorseIncrease.FromString(PreferedHorseElement.GetAttributeSafe("Mode"));
				levelData.preferedHorseIncrease.ValidateTotalWidthMatch(100);
				levelData.preferedHorseIncrease.ValidateKeyRange(0, 2);
			}
			if(PreferedHorseElement.HasAttribute("MaxAttribAdjust")|| i==0)
				levelData.preferedHorseMaxAttribAdjust = Dralavia.Utils.IntRange.Parse(PreferedHorseElement.GetAttributeSafe("MaxAttribAdjust"));
		}
		else if(i==0)
			throw new GameConfigException("Level 0 missing PreferedHorse definition!");
	}
	
	/// <summary>
	/// Each wishfactor's comma list gives one weight per building level: value "5,0,3" for id 19
	/// writes keys 1900=5, 1901=0 and 1902=3, and the later removal of weights at or below 0 drops
	/// 1901. Keys not mentioned stay inherited. Throws when the finished level has no wish factor
	/// at all.
	/// </summary>
	private void ParseWishFactors(int i, Dralavia.Xml.XmlElement levelElement, ref CLevelData levelData)
	{
		// a) write base chance of each wish
		Dralavia.Xml.XmlNodeList wishFactorList = levelElement.GetChildElements( "wishfactor" );
		for(int wishFactorIndex = 0; wishFactorIndex < wishFactorList.Count; wishFactorIndex++)
		{
			Dralavia.Xml.XmlElement wishFactorElement = wishFactorList[wishFactorIndex] as Dralavia.Xml.XmlElement;
			
			int wishId = int.Parse(wishFactorElement.GetAttributeSafe("id"));
			
			string wishValue = wishFactorElement.GetAttributeSafe("value");
			string[] wishValueSplit = wishValue.Split(',');
			if(wishValueSplit.Length == 0)
				throw new GameConfigException("Level Table has invalid WishFactor Array for Wish: " + wishId.ToString());
			
			for(int subIndex = 0; subIndex < wishValueSplit.Length; subIndex++)
			{
				int craftBuildingId = wishId*100 + subIndex; // CraftBuildingId = WishId * 100 + lvl => e.g. wishId=19 lvl=2 ==> 1902
				float factor = float.Parse(wishValueSplit[subIndex], System.Globalization.CultureInfo.InvariantCulture);
				
				// At level 0 the set starts empty, so only later levels must drop an inherited key
				// before adding the new weight.
				if(i > 0)
					levelData.wishFactors.TryRemoveElement(craftBuildingId);
				levelData.wishFactors.AddElement(craftBuildingId, factor);
			}
			// Runs after every wishfactor element, so a weight of 0 also deletes a key inherited
			// from the previous level.
			levelData.wishFactors.RemoveWeightsLessOrEqual(0.0f);
			
			// b) link wish to lvl system
			CWishBldLevelFactors curBldLevelFactors = null;
			// An inherited entry is edited in place; this does not touch the previous level
			// because LoadFromXML handed this level cloned entries.
			if(levelData.wishBldLevelFactors.ContainsKey(wishId))
				curBldLevelFactors = levelData.wishBldLevelFactors[wishId];
			else
				curBldLevelFactors = new CWishBldLevelFactors();
			
			// Without the attribute, an inherited entry keeps its set and a new entry keeps a null
			// set.
			if(wishFactorElement.HasAttribute("chanceHigherLevel"))
			{
				curBldLevelFactors.chancheHigherLevel = new Dralavia.Utils.CWeightedIntSet();
				curBldLevelFactors.chancheHigherLevel.FromString(wishFactorElement.GetAttributeSafe("chanceHigherLevel"));
				curBldLevelFactors.chancheHigherLevel.RemoveWeightsLessOrEqual(0.0f);
				
				// some checks
				curBldLevelFactors.chancheHigherLevel.ValidateTotalWidthMatch(100.0f, true, "invalid chanceHigherLevel sum (must be 100.0)");
				curBldLevelFactors.chancheHigherLevel.ValidateKeyRange(0, 1, true, "invalid chanceHigherLevel key range [0-1]");
			}
			
			// Only a newly created entry needs adding; an inherited one is already in the
			// dictionary.
			if(levelData.wishBldLevelFactors.ContainsKey(wishId) == false)
				levelData.wishBldLevelFactors.Add(wishId, curBldLevelFactors);
		}
		
		if(levelData.wishFactors.HasValues() == false)
			throw new GameConfigException("Level (" + i.ToString() + ") has no Wish Factors Defined !!!");
	}
	
	/// <summary>
	/// Same pattern as ParsePreferedHorse: the last HorseShop child wins, level 0 parses all six
	/// attributes, later levels override only those present, and level 0 without the element throws
	/// GameConfigException.
	/// </summary>
	private void ParseHorseShop(int i, Dralavia.Xml.XmlElement levelElement, ref CLevelData levelData)
	{
		Dralavia.Xml.XmlNodeList horseShopList = levelElement.GetChildElements( "HorseShop" );
		if(horseShopList.Count > 0)
		{
			if(horseShopList.Count > 1)
				CDralaviaDebug.LogWarning("HorseShop multple Defined ... use last one");
			
			Dralavia.Xml.XmlElement horseShopElement = horseShopList[horseShopList.Count - 1] as Dralavia.Xml.XmlElement;
			if(horseShopElement.HasAttribute("AmountNormal") || i==0)
				levelData.horseShopAmount[0] = Dralavia.Utils.IntRange.Parse(horseShopElement.GetAttributeSafe("AmountNormal"));
			if(horseShopElement.HasAttribute("AmountPremium") || i==0)
				levelData.horseShopAmount[1] = Dralavia.Utils.IntRange.Parse(horseShopElement.GetAttributeSafe("AmountPremium"));
			
			if(horseShopElement.HasAttribute("CostNormal") || i==0)
				levelData.horseShopCost[0] = Dralavia.Utils.IntRange.Parse(horseShopElement.GetAttributeSafe("CostNormal"));
			if(horseShopElement.HasAttribute("CostPremium") || i==0)
				levelData.horseShopCost[1] = Dralavia.Utils.IntRange.Parse(horseShopElement.GetAttributeSafe("CostPremium"));
			
			if(horseShopElement.HasAttribute("AttribRangeNormal") || i==0)
				levelData.horseShopAttribRange[0] = Dralavia.Utils.IntRange.Parse(horseShopElement.GetAttributeSafe("AttribRangeNormal"));
			if(horseShopElement.HasAttribute("AttribRangePremium") || i==0)
				levelData.horseShopAttribRange[1] = Dralavia.Utils.IntRange.Parse(horseShopElement.GetAttributeSafe("AttribRangePremium"));
		}
		else if(i==0)
			throw new GameConfigException("Level 0 missing HorseShop definition!");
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
		// Walks upward while the XP reaches the next threshold and stops at the max level: with
		// thresholds 0, 100, 250, xp 120 gives 1, xp 250 gives 2 and xp 5000 gives 2. The walk
		// stops at the first unmet threshold, so it relies on thresholds rising with level.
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
		// Returns -1 when nothing is loaded.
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
		// Out-of-range levels are clamped: -3 reads level 0 and a level past the end reads the
		// last row.
		_level = UnityEngine.Mathf.Clamp(_level, 0, GetMaxPlayableLevel());
		return m_LevelData[_level].xp;
	}

	/// <summary>
	/// returns the WishTime for a specific level, bHuman=user has human or pegasus(horse) in crafting slot
	/// </summary>
	public STimeSpan GetWishTimeForLevel(int _level, bool bHuman)
	{
		_level = UnityEngine.Mathf.Clamp(_level, 0, GetMaxPlayableLevel());
		
		if(bHuman)
			return new STimeSpan(m_LevelData[_level].wishTimeHuman);
		else
			return new STimeSpan(m_LevelData[_level].wishTimeHorse);
		
	}

	/// <summary>
	/// returns the the Delay-Time between finished and new wish
	/// </summary>
	public STimeSpan GetWishDelayTimeForLevel(int _level, bool bHuman, float _fTimeModFactor)
	{
		_level = UnityEngine.Mathf.Clamp(_level, 0, GetMaxPlayableLevel());
		
		// The horse value is the default and is replaced when bHuman is set.
		int delayInSec = m_LevelData[_level].wishDelayTimeHorse;
		if(bHuman)
			delayInSec = m_LevelData[_level].wishDelayTimeHuman;
		
		// Factors above 1 round up, factors at or below 1 round down: 45 with 1.1 gives 49.5, then
		// 50; 45 with 0.9 gives 40.5, then 40.
		if(_fTimeModFactor > 1.0f)
			delayInSec = (int)UnityEngine.Mathf.Ceil((float)delayInSec*_fTimeModFactor);
		else
			delayInSec = (int)UnityEngine.Mathf.Floor((float)delayInSec*_fTimeModFactor);
		
		return new STimeSpan(delayInSec);
	}
	
	/// <summary>
	/// Unlike the other getters this one does not clamp, so the level must already be in range; the
	/// stored set itself is returned.
	/// </summary>
	public CGlobalValueSet GetGlobalValueSet(int _level)
	{
		return m_LevelData[_level].globalValues;
	}

	/// <summary>
	/// returns a cloned version of the wish factors for the given level
	/// </summary>
	public Dralavia.Utils.CWeightedIntSet GetRandomWishFactors(int _level)
	{
		_level = UnityEngine.Mathf.Clamp(_level, 0, GetMaxPlayableLevel());
		// Returns a copy, so callers can change weights while drawing without altering the table.
		return m_LevelData[_level].wishFactors.Duplicate();
	}
	
	public CWishBldLevelFactors GetWishBldLevelFactorsClone(int _level, int _bldId)
	{
		_level = UnityEngine.Mathf.Clamp(_level, 0, GetMaxPlayableLevel());
		// Returns null when the wish id has no entry at that level, otherwise a clone.
		if(m_LevelData[_level].wishBldLevelFactors.ContainsKey(_bldId))
			return m_LevelData[_level].wishBldLevelFactors[_bldId].Clone();
		return null;
	}
	
	/// <summary>
	/// returns increase mode for prefered horse (0=attrib1, 1=attrib2+3, 2=all)
	/// </summary>
	/// <returns></returns>
	public int GetPreferedHorseIncreaseMode(int _level)
	{
		_level = UnityEngine.Mathf.Clamp(_level, 0, GetMaxPlayableLevel());
		// Draws from the weighted set on each call, so repeated calls can return different modes.
		return m_LevelData[_level].preferedHorseIncrease.GetRandomValue();
	}
	
	public int GetPreferedHorseMaxAttribAdjust(int _level)
	{
		_level = UnityEngine.Mathf.Clamp(_level, 0, GetMaxPlayableLevel());
		return m_LevelData[_level].preferedHorseMaxAttribAdjust.GetRandomValue();
	}

	public int GetHorseShopAmount(int _level, bool bPremium)
	{
		_level = UnityEngine.Mathf.Clamp(_level, 0, GetMaxPlayableLevel());
		// bPremium selects column 1, otherwise column 0; each call draws a new random value from
		// the range.
		return m_LevelData[_level].horseShopAmount[bPremium ? 1 : 0].GetRandomValue();
	}
	
	public int GetHorseShopCost(int _level, bool bPremium)
	{
		_level = UnityEngine.Mathf.Clamp(_level, 0, GetMaxPlayableLevel());
		return m_LevelData[_level].horseShopCost[bPremium ? 1 : 0].GetRandomValue();
	}
	
	public int GetHorseShopAttribRangeValue(int _level, bool bPremium)
	{
		_level = UnityEngine.Mathf.Clamp(_level, 0, GetMaxPlayableLevel());
		int randAttribVal = m_LevelData[_level].horseShopAttribRange[bPremium ? 1 : 0].GetRandomValue();
		
		// discard upper limit - idea: you can buy professionals yeah.., but you have to find them in the forrest :D
		UnityEngine.Mathf.Clamp(randAttribVal, 0, CStaticDataManager.Instance.GetInt("MaxHorseSkillValue"));
	
		return randAttribVal;
	}
	
	public int GetHorseShopAttribRangeMinValue(int _level)
	{
		_level = UnityEngine.Mathf.Clamp(_level, 0, GetMaxPlayableLevel());
		// Reads the lower bound of the normal column only, with no random draw.
		int minAttribVal = m_LevelData[_level].horseShopAttribRange[0].min;
		
		// discard upper limit
		UnityEngine.Mathf.Clamp(minAttribVal, 0, CStaticDataManager.Instance.GetInt("MaxHorseSkillValue"));
		
		return minAttribVal;
	}
	#endregion
}
