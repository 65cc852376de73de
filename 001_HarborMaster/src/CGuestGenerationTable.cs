/*
 * Loads guest-generation rules from an XML document and answers at run time which guest level and
 * wish budget to spawn, and how long to wait before the next guest. LoadFromXML runs its steps in
 * a fixed order: the prestige base sets the maximum prestige level and sizes the lodge-slot table
 * that the next two steps rely on, and the per-player-level guest table is filled last. A prestige
 * ratio, player prestige over accumulated anti-prestige, is cached behind a dirty flag.
 * GetGuestGenerationTime and GetNormalizedPrestigeRatio both map that ratio onto ascending
 * spawn-time thresholds. Invalid configuration raises GameConfigException.
 */
using UnityEngine;
using Dralavia.Xml;
using System.Collections.Generic;
using System;

public class CGuestGenerationTable
{
	#region IMLPEMENTATION

	/// <summary>
	/// One weighted choice within a player level: a guest level, its selection weight (normalized
	/// by the owning CGuestGenerationData after loading) and a wish budget ranging from wishesMin
	/// to wishesMin + wishesRandom.
	/// </summary>
	internal class CGuestGenerationDataEntry
	{
		public int		guestLevel;
		public float	randomFactor;
		public int		wishesMin;
		public int		wishesRandom;

	
		/// <summary>
		/// Floats are parsed with the invariant culture, so a value like "0.5" reads the same under
		/// any system locale. The guest level must lie in 0..MaxSubLevel from CStaticDataManager
		/// and a negative weight is rejected; a weight of exactly 0 passes here and is filtered by
		/// the caller.
		/// </summary>
		public void Parse(XmlElement _element)
		{
			guestLevel		= int.Parse(_element.GetAttributeSafe("Level"));
			randomFactor	= float.Parse(_element.GetAttributeSafe("Random"), System.Globalization.CultureInfo.InvariantCulture);
			wishesMin		= int.Parse(_element.GetAttributeSafe("WishesMin"));
			wishesRandom	= int.Parse(_element.GetAttributeSafe("WishesRandom"));

			int maxSubLevel		= CStaticDataManager.Instance.GetInt("MaxSubLevel");
			
			if (guestLevel < 0 || guestLevel > maxSubLevel)
				throw new GameConfigException("GuestLevel of (" + guestLevel.ToString() + ") exceeds MaxSublevel (" + maxSubLevel.ToString() + ")!");	

			if (randomFactor < 0)
				throw new GameConfigException("Random Factor of (" + randomFactor.ToString() + ") must be >= 0.0f!");	
		}

		/// <summary>
		/// Compact debug text, used by the candidate logging in GetRandomGuestDefinition.
		/// </summary>
		public string ToString()
		{
			return "L: " + guestLevel.ToString() + " R: " + randomFactor.ToString() + " WM: " + wishesMin.ToString() + " WR: " + wishesRandom.ToString();
		}
	}

	/// <summary>
	/// All weighted guest choices for one player level, plus that level's anti-prestige, which
	/// CalcCurrentRatio adds to the ratio's denominator. guests stays null until the first Guest
	/// element is read. After the fallback pass, one instance may be shared by several player
	/// levels.
	/// </summary>
	internal class CGuestGenerationData
	{
		public int 									iAntiPrestige;
		public List<CGuestGenerationDataEntry> 		guests;

		/// <summary>
		/// Linear scan used while loading to reject a guest level listed twice in the same player
		/// level; a null list counts as containing nothing.
		/// </summary>
		public bool ContainesGuestLevel(int guestLevel)
		{
			if (guests == null)
				return false;

			foreach (CGuestGenerationDataEntry e in guests)
				if (e.guestLevel == guestLevel)
					return true;

			return false;
		}

		/// <summary>
		/// Null entries are ignored. guests must already exist; InitGuestGenerationTable creates it
		/// on the first Guest element, before any AddEntry call.
		/// </summary>
		public void AddEntry(CGuestGenerationDataEntry entry)
		{
			if (entry == null)
				return;

			guests.Add(entry);
		}

		/// <summary>
		/// A level is usable only with at least one entry. An empty list is also reset to null, so
		/// later checks see the same state as a level that never had guests.
		/// </summary>
		public bool IsValid()
		{
			if (guests == null)
				return false;

			if (guests.Count == 0)
			{
				guests = null;
				return false;
			}
			
			return true;
		}

		/// <summary>
		/// Divides each weight by the sum so the weights total 1 and can be compared against a
		/// single roll in [0,1]; weights 2, 1 and 1 become 0.5, 0.25 and 0.25. At its only call
		/// site IsValid has passed and only positive weights were added, so the sum is above zero.
		/// </summary>
		public void Normalize()
		{
			if (guests == null)
				return;


			// Calc Random total
			float fTotalRandom = 0f;
			foreach (CGuestGenerationDataEntry e in guests)
				fTotalRandom += e.randomFactor;

			// Normalize
			foreach (CGuestGenerationDataEntry e in guests)
				e.randomFactor /= fTotalRandom;
		}
	}

	/// <summary>
	/// One spawn-speed step: the prestige ratio needed to reach it, the minimum delay that
	/// GetGuestGenerationTime returns for it, and the upper bound of the random extra delay added
	/// to that minimum.
	/// </summary>
	internal class CGuestGenerationTimeEntry
	{
		public float fRequiredPrestigeRatio;
		public float fMinTime;
		public float fTimeOffset;
	}


	private int		m_InitialPrestige;
	private int 	m_InitialAntiPrestige;
	private int		m_InitialStreetCorrectionCount; // Correction is applied for player-defined starting-streets
	private int		m_InitialStreetCorrectionValue;
	
	/// <summary>
	/// Highest prestige level from PrestigeBase; the spawn-time table holds one entry for each
	/// level from 0 to this value.
	/// </summary>
	private int 	m_MaxPrestigeLevel = 0;
	
	/// <summary>
	/// Indexed by player level and sized from the XP level table; after loading, an undefined slot
	/// points at the nearest preceding valid definition.
	/// </summary>
	private List<CGuestGenerationData> 		m_LevelData = new List<CGuestGenerationData>();
	/// <summary>
	/// Spawn steps indexed by prestige level, with strictly increasing required ratios as enforced
	/// in InitSpawnTimeTable; null until loaded.
	/// </summary>
	private List<CGuestGenerationTimeEntry> m_SpawnTimes;
	/// <summary>
	/// Anti-prestige per human lodge slot index; while it is still empty,
	/// GetHumanLodgeSlotAntiPrestige returns 0.
	/// </summary>
	private int[] 							m_HumanLodgeSlotAntiPrestige = new int[0];

	// Helper
	private float							m_fCurPrestigeRatio = 1.0f;
	/// <summary>
	/// Starts false, so until SetPrestigeRatioDirty or GetNormalizedPrestigeRatio(true) is called,
	/// the cached ratio keeps its initial 1.0.
	/// </summary>
	private bool							m_bCurPrestigeRatioDirty;


	

	private void InitPrestigeBase (XmlDocument _document)
	{
		if (_document == null)
			return;
		
		// Exactly one PrestigeBase element must exist. Its attributes set the maximum prestige
		// level, the lodge-slot table size, and the initial prestige, anti-prestige and
		// street-correction count.
		XmlNodeList baseNodes = _document.DocumentElement.GetChildElements("PrestigeBase");

		if (baseNodes.Count != 1)
			throw new GameConfigException("Require 1 Definition of < PrestigeBase MaxLevel=\"xx\" /> ! ");

		m_MaxPrestigeLevel = int.Parse((baseNodes[0] as XmlElement).GetAttributeSafe("MaxLevel"));

		if (m_MaxPrestigeLevel < 1)
			throw new GameConfigException("Require MaxLevel Value >= 1 !");

		int iMaxSlotIdx = int.Parse((baseNodes[0] as XmlElement).GetAttributeSafe("MaxHumanLodgeSlotAntiPrestige"));

		if (iMaxSlotIdx < 1)
			throw new GameConfigException("Require MaxHumanLodgeSlotAntiPrestige Value >= 1 !");

		// One extra slot makes indices 0 through MaxHumanLodgeSlotAntiPrestige addressable. The
		// value -1 marks undefined entries, which InitHumanLodgeSlotAntiPrestige later fills from
		// their predecessor.
		m_HumanLodgeSlotAntiPrestige = new int[iMaxSlotIdx + 1];

		for (int i = 0; i < iMaxSlotIdx + 1; i++)
			m_HumanLodgeSlotAntiPrestige[i] = -1;

		m_InitialPrestige = int.Parse((baseNodes[0] as XmlElement).GetAttributeSafe("InitialPrestige"));

		if (m_InitialPrestige < 0)
			throw new GameConfigException("Require InitialPrestige Value > 0 !");

		m_InitialAntiPrestige = int.Parse((baseNodes[0] as XmlElement).GetAttributeSafe("InitialAntiPrestige"));

		if (m_InitialAntiPrestige < 0)
			throw new GameConfigException("Require InitialAntiPrestige Value > 0 !"); 
	
		m_InitialStreetCorrectionCount = int.Parse((baseNodes[0] as XmlElement).GetAttributeSafe("InitialStreetCorrectionCount"));
		
		if (m_InitialStreetCorrectionCount < 0)
			throw new GameConfigException("Require InitialStreetCorrectionCount Value >= 0 !"); 
	}

	/// <summary>
	/// LoadFromXML does not call this, and the correction stays 0 until it runs. It turns the
	/// configured number of starting streets into prestige using the prestige value of street
	/// description 10004: 3 streets worth 5 each give 15. CalcCurrentRatio and
	/// GetPrestigeAbsolutValue subtract that amount from the player's prestige.
	/// </summary>
	public void InitialCalcStreetCorrection()
	{
		if (m_InitialStreetCorrectionCount > 0)
		{
			CEntityDescriptionStreet streetDef = CDescriptionRegistry.Instance.GetStreetDescription(10004);

			if (streetDef == null)
				throw new GameConfigException("Cant fetch initial Gamesave Street definition !");

			m_InitialStreetCorrectionValue = m_InitialStreetCorrectionCount * (int)streetDef.GetHarborValue(CRTypes.EHarborValue.PRESTIGE);
		}
	}

	private void InitSpawnTimeTable (XmlDocument _document)
	{
		if (_document == null)
			return;
		
		XmlNodeList elements = _document.DocumentElement.GetChildElements("Timespan");

		// Requires exactly one Timespan per prestige level from 0 to MaxLevel, so MaxLevel 3 needs
		// four elements. The list is pre-filled with nulls, so elements may appear in any order
		// and are placed by their Level attribute.
		if (m_MaxPrestigeLevel + 1 != elements.Count)
			throw new GameConfigException("Amount of Guest TimeSpans (" + elements.Count.ToString() + ") mismatch expected Amount of Prestige-MaxLevel (" + (m_MaxPrestigeLevel + 1).ToString() + ")");

		m_SpawnTimes = new List<CGuestGenerationTimeEntry>(m_MaxPrestigeLevel);

		for (int i = 0; i < m_MaxPrestigeLevel +1; i++)
			m_SpawnTimes.Add(null);

		for (int i = 0; i < elements.Count; i++)
		{
			int iLevel = int.Parse((elements[i] as XmlElement).GetAttributeSafe("Level"));

			if (iLevel < 0 || iLevel > m_MaxPrestigeLevel)
				throw new GameConfigException("Timespan of (" + iLevel.ToString() + ") exceeds Prestige-MaxLevel (" + m_MaxPrestigeLevel.ToString() + ")!");

			CGuestGenerationTimeEntry e = new CGuestGenerationTimeEntry();

			e.fRequiredPrestigeRatio	= float.Parse((elements[i] as XmlElement).GetAttributeSafe("PrestigeRatio"), System.Globalization.CultureInfo.InvariantCulture);
			e.fMinTime					= float.Parse((elements[i] as XmlElement).GetAttributeSafe("MinTime"), System.Globalization.CultureInfo.InvariantCulture);
			e.fTimeOffset				= float.Parse((elements[i] as XmlElement).GetAttributeSafe("Random"), System.Globalization.CultureInfo.InvariantCulture);

			// Basic Validation
			if (e.fMinTime <= 0)
				throw new GameConfigException("TimeSpan Level (" + iLevel.ToString() + ") Defined Mintime <= 0!");

			// A second element for the same level is rejected; together with the count check this
			// leaves no gaps, which the loop below still verifies.
			if (m_SpawnTimes[iLevel] != null)
				throw new GameConfigException("TimeSpan Level (" + iLevel.ToString() + ") Multiple Defined!");

			// Map to List
			m_SpawnTimes[iLevel] = e;
		}

		// Verify every Level is defined
		for (int i = 0; i < m_SpawnTimes.Count; i++)
		{
			if (m_SpawnTimes[i]==null)
				throw new GameConfigException("Timespan Definition for Level " + i.ToString() + " not Defined !!!");

			if (i > 0)
			{
				// Required ratios must rise strictly with level, so the threshold searches in
				// GetGuestGenerationTime and GetNormalizedPrestigeRatio can take the last index
				// whose ratio is not above the current one.
				if (m_SpawnTimes[i].fRequiredPrestigeRatio <= m_SpawnTimes[i-1].fRequiredPrestigeRatio)
					throw new GameConfigException("PrestigeRatio Definition for Level " + i.ToString() + " is <= previous one !!!");
			}
		}
	}

	private void InitHumanLodgeSlotAntiPrestige (XmlDocument _document)
	{
		if (_document == null)
			return;
		
		int maxSlotIdx = m_HumanLodgeSlotAntiPrestige.Length;

		if (maxSlotIdx < 0)
			return;

		XmlNodeList elements = _document.DocumentElement.GetChildElements("HumanLodgeSlotAntiPrestige");

		for (int i = 0; i < elements.Count; i++)
		{
			XmlElement element	= elements[i] as XmlElement;
			int idx				= int.Parse(element.GetAttributeSafe("idx"));
			int antiprestige	= int.Parse(element.GetAttributeSafe("AntiPrestige"));

			// The table length is MaxHumanLodgeSlotAntiPrestige + 1, so accepted idx values run
			// from 0 to that maximum.
			if (idx < 0 || idx >= maxSlotIdx)
				throw new GameConfigException("HumanLodgeSlotAntiPrestige has an Idx Value <0 or > MaxHumanLodgeSlotAntiPrestige");

			if (antiprestige < 0)
				throw new GameConfigException("HumanLodgeSlotAntiPrestige has an AntiPrestige Value < 0 !!");

			m_HumanLodgeSlotAntiPrestige[idx] = antiprestige;
		}

		// Init hole Table
		// => Slots without definition take bonus value from predecessor
		for (int i = 0; i < maxSlotIdx; i++)
		{
			// Example with table length 6 and definitions idx 2 = 5 and idx 4 = 8: the result is
			// 0, 0, 5, 5, 8, 8. An undefined slot 0 becomes 0, and each later -1 copies the slot
			// before it.
			if (i == 0)
			{
				if (m_HumanLodgeSlotAntiPrestige[i] < 0)
					m_HumanLodgeSlotAntiPrestige[i] = 0;
			}
			else
			{
				if ( m_HumanLodgeSlotAntiPrestige[i] < 0)
					m_HumanLodgeSlotAntiPrestige[i] = m_HumanLodgeSlotAntiPrestige[i-1];
			}
		}
	}

	/// <summary>
	/// Builds one CGuestGenerationData per player level defined in the XP level table. Each level
	/// element gives its anti-prestige and weighted Guest children. A duplicated guest level
	/// throws, and zero-weight guests are dropped. A valid level is normalized and stored. Level 0
	/// must be valid when present; other invalid levels only log a warning and are filled by the
	/// fallback pass.
	/// </summary>
	private void InitGuestGenerationTable (XmlDocument _document)
	{
		XmlNodeList levels = _document.DocumentElement.GetChildElements("level");

		int numLevels = CStaticDataManager.Instance.GetXPLevelTable().GetNumDefinedLevels();

		m_LevelData = new List<CGuestGenerationData>(numLevels);

		for (int i = 0; i < numLevels; i++)
			m_LevelData.Add(null);

		for (int i = 0; i < levels.Count; i++)
		{
			XmlElement element = levels[i] as XmlElement;

			int level = int.Parse(element.GetAttributeSafe("idx"));
			int anti  = int.Parse(element.GetAttributeSafe("AntiPrestige"));

			if (level >= numLevels)
				throw new GameConfigException("Level Generation Table exceeds max Defined Levels in Level.xml");

			CGuestGenerationData data = new CGuestGenerationData();

			data.iAntiPrestige		 = anti;
			XmlNodeList guestNodes = element.GetChildElements("Guest");

			for (int g = 0; g < guestNodes.Count; g++)
			{
				// LazyInit
				if (g == 0)
					data.guests = new List<CGuestGenerationDataEntry>(guestNodes.Count);

				CGuestGenerationDataEntry guestElement = new CGuestGenerationDataEntry();
				guestElement.Parse(guestNodes[g] as XmlElement);

				if (data.ContainesGuestLevel(guestElement.guestLevel))						
				     throw new GameConfigException("Guest Level (" + guestElement.guestLevel.ToString() + ") Multiple Defined in: " + level.ToString());
				else if (guestElement.randomFactor > 0) // If we add a definition with random factor 0, this breaks our normalizing
					data.AddEntry(guestElement);				
			}

			// Try Normalize
			if (!data.IsValid())
			{
				if (level == 0)
					throw new GameConfigException("Guest Definition for Level 0 MUST be Valid !!!");
				else
				{
					CDralaviaDebug.LogWarning("Guest Definition failed for  (" + level.ToString() + "). Fallback to Previous Valid Guest-Definition.");
				}
			}
			else
			{
				// A second valid element with the same idx is rejected, while an invalid duplicate
				// only triggers the warning above.
				if (m_LevelData[level] != null)
					throw new GameConfigException("Definition for GuestGeneration Level (" + level.ToString() + ")  already defined!");
				
				data.Normalize();
				m_LevelData[level] = data;
			}
		}

		// Verify all levels are defined
		#region verifyGuestDefinitions
		string strFallback = string.Empty;

		// Fallback pass: an undefined or invalid level reuses the last valid level before it. With
		// levels 0 and 3 defined out of five, levels 1 and 2 share level 0's data and level 4
		// shares level 3's. The indices that fell back are gathered into one warning.
		int iLastDefinedIdx = 0;

		for (int i = 0; i < m_LevelData.Count; i++)
		{
			if (m_LevelData[i] == null || !m_LevelData[i].IsValid())
			{			
				m_LevelData[i] = m_LevelData[iLastDefinedIdx];

				if (strFallback.Length > 0)
				    strFallback += ", " + i.ToString();
				else
					strFallback += i.ToString();
			}
			else
			{
				iLastDefinedIdx = i;
			}
		}

		if (strFallback.Length > 0)
		{
			CDralaviaDebug.LogWarning("Apply Generation Fallback to: " + strFallback);
		}
		#endregion
	}
		
	/// <summary>
	/// The prestige base is read first because the spawn-time and lodge-slot steps use the maximum
	/// level and table size it sets. A null document leaves the current state unchanged.
	/// </summary>
	public void LoadFromXML (XmlDocument _document)
	{
		if (_document == null)
			return;

		InitPrestigeBase(_document);
		InitSpawnTimeTable(_document);
		InitHumanLodgeSlotAntiPrestige(_document);
		InitGuestGenerationTable(_document);

	}

	/// <summary>
	/// Player levels beyond the table reuse the last entry. A single roll in [0,1] walks the
	/// cumulative normalized weights, and the first entry whose running sum reaches the roll is
	/// chosen. The last entry is taken regardless, so float rounding below 1 cannot leave the
	/// result null. Example: weights 0.5, 0.25, 0.25 and roll 0.6 give running sums 0.5 then 0.75,
	/// picking the second guest.
	/// </summary>
	public CGeneratedGuestData GetRandomGuestDefinition ( int iPlayerLevel)
	{
		// User higher Level who have no definiton => take last defined Level
		if (iPlayerLevel >= m_LevelData.Count)
			iPlayerLevel = m_LevelData.Count-1;

		CGuestGenerationData genData = m_LevelData[iPlayerLevel];

		float subLevelRatio = UnityEngine.Random.RandomRange(0.0f, 1.0f);

		int numCount = genData.guests.Count;

		if (numCount < 1)
			throw new GameConfigException("GetRandomGuestDefinition => Amount of Datasets is 0 !!!");

		foreach (CGuestGenerationDataEntry dataentry in genData.guests)
		{
			CDralaviaDebug.LogWarning("Possible Generate: " + dataentry.ToString());
		}

		CGeneratedGuestData result = null;
		float fRandest = 0.0f;
		int i = 0;

		for (; i < numCount && result == null; i++)
		{
			fRandest += genData.guests[i].randomFactor;

			if (subLevelRatio <= fRandest || i == numCount - 1)
			{
				result = new CGeneratedGuestData();

				result.Level		= genData.guests[i].guestLevel;
				// The integer overload of Unity's random range excludes its upper bound, hence the
				// +1: with wishesMin 2 and wishesRandom 3 the budget is 2 to 5.
				result.WishBudget	= genData.guests[i].wishesMin + UnityEngine.Random.RandomRange(0, genData.guests[i].wishesRandom+1);
			}
		}

		// The loop has already incremented i past the chosen entry when it exits, so the logged
		// index is one-based.
		CDralaviaDebug.LogWarning("RandFactor Used: " + subLevelRatio.ToString() + "(" + i.ToString() + ") Level: " + result.Level.ToString() + " Wishes: " + result.WishBudget.ToString());
		return result;
	}

	/// <summary>
	/// Indices past the table reuse its last entry, so slots beyond the configured maximum repeat
	/// that value; an empty table yields 0.
	/// </summary>
	private int GetHumanLodgeSlotAntiPrestige(int _slotIdx)
	{
		int maxSlotIdx = m_HumanLodgeSlotAntiPrestige.Length;

		if (maxSlotIdx == 0)
			return 0;

		// max definition exceeded, take repeating bonus
		if (_slotIdx >= maxSlotIdx)
			return m_HumanLodgeSlotAntiPrestige[maxSlotIdx-1];

		return m_HumanLodgeSlotAntiPrestige[_slotIdx];
	}

	/// <summary>
	/// Visits each lodge entity and counts its human slots, used plus free, with one running
	/// counter shared across all lodges. The counter is incremented before the lookup, so the first
	/// slot uses table index 1, the second index 2, and so on, and the values are summed. Two
	/// lodges with 2 and 1 slots and a table 0, 4, 4, 6 add entries 1, 2 and 3, giving 14.
	/// </summary>
	private int FetchHumanLodgeSlotAntiPrestige()
	{
		int countSlot = 0;
		int iAntiPrestige = 0;

		// accumulate all
		CEntityManager.Instance.ForEachEntityOfType<CEntityLodge>(delegate (CEntityLodge _lodge)
		{
			int slotCount = _lodge.GetSlotManager().GetNumUsedSlots(CRTypes.ESlotType.HUMAN) + _lodge.GetSlotManager().GetNumFreeSlots(CRTypes.ESlotType.HUMAN);

			for (int i = 0; i < slotCount; i++)
			{
				countSlot++;
				iAntiPrestige += GetHumanLodgeSlotAntiPrestige(countSlot);
			}
		});

		return iAntiPrestige;
	}

	/// <summary>
	/// Recomputes only when flagged dirty and level data exist. The player level is clamped into
	/// the table, and the ratio is adjusted prestige over total anti-prestige. Example: prestige
	/// 100 plus initial 20 minus correction 0 is 120; level anti-prestige 50 plus initial 10 plus
	/// lodge slots 20 is 80; the ratio is 1.5.
	/// </summary>
	private void CalcCurrentRatio()
	{
		if (!m_bCurPrestigeRatioDirty || m_LevelData.Count == 0)
			return;
	
		int level = CPlayerManager.Instance.Level;

		level = Mathf.Clamp(level, 0, m_LevelData.Count-1);

		int iAntiPrestiges	= m_LevelData[level].iAntiPrestige + m_InitialAntiPrestige;
		int iPrestiges		= CPlayerManager.Instance.GetHarborValueInt(CRTypes.EHarborValue.PRESTIGE) + m_InitialPrestige - m_InitialStreetCorrectionValue;

		// Get anti-prestige from Street Related Human-Lodge Slots
		int iPendingAntiPrestiges = FetchHumanLodgeSlotAntiPrestige();
		
		m_fCurPrestigeRatio = (float)iPrestiges / (float)(iAntiPrestiges + iPendingAntiPrestiges);

		m_bCurPrestigeRatioDirty = false;
	}

	public float GetGuestGenerationTime()
	{
		// Without a table of at least two spawn steps, a fixed delay of 1 is returned.
		if (m_SpawnTimes == null || m_SpawnTimes.Count < 2)
			return 1.0f;

		CalcCurrentRatio();
			
		float fWorst 	= m_SpawnTimes[0].fRequiredPrestigeRatio;
		float fBest 	= m_SpawnTimes[m_SpawnTimes.Count-1].fRequiredPrestigeRatio;
		int iUpperIdx	= 0;

		// Picks the highest step whose required ratio does not exceed the current ratio, clamped
		// to the first and last step. Thresholds 0.5, 1.0 and 2.0 with ratio 1.5 select step 1.
		if (m_fCurPrestigeRatio <= fWorst)
			iUpperIdx = 0;
		else if (m_fCurPrestigeRatio >= fBest)
			iUpperIdx = m_SpawnTimes.Count-1;
		else
		{
			for (int i = 0; i < m_SpawnTimes.Count; i++)
			{
				if (m_SpawnTimes[i].fRequiredPrestigeRatio <= m_fCurPrestigeRatio)
					iUpperIdx = i;
			}			
		}

		// The random spread is added to the minimum, so MinTime 10 and Random 5 give a delay
		// between 10 and 15.
		return m_SpawnTimes[iUpperIdx].fMinTime +  UnityEngine.Random.RandomRange(0.0f, m_SpawnTimes[iUpperIdx].fTimeOffset);
	}

	/**
	 * Gets the normalized reputation ratio.
	 * Cant update per se => any pending changings to the building slots migth be invalid
	 * FetchHumanLodgeSlotAntiPrestige -> logically not executeable at the moment => Trigger SlotSystemChanged to Avoid
	 * @param _bEnsureRecalc if set to <c>true</c> flags the value dirty to update on demand
	 */
	
	public float GetNormalizedPrestigeRatio ( bool _bEnsureRecalc )
	{
		// Have to update on demand, becaus we cant fetch all relevent data on executeable point
		if (_bEnsureRecalc)
			m_bCurPrestigeRatioDirty = true;

		// Returns 0.5 before any level data is loaded.
		if (m_LevelData.Count == 0)
			return 0.5f;

		CalcCurrentRatio();

		float fWorst 	= m_SpawnTimes[0].fRequiredPrestigeRatio;
		float fBest 	= m_SpawnTimes[m_SpawnTimes.Count-1].fRequiredPrestigeRatio;
		float fResult	= 0.0f;

		// Maps the same step selection to 1 for the lowest prestige and 0 for the highest, using 1
		// - index / (steps - 1). With three steps, a ratio between the first and second threshold
		// gives 1.0, and one between the second and third gives 0.5.
		if (m_fCurPrestigeRatio <= fWorst)
			fResult = 1.0f;
		else if (m_fCurPrestigeRatio >= fBest)
			fResult = 0.0f;
		else
		{
			int iUpperIdx = 0;

			for (int i = 0; i < m_SpawnTimes.Count; i++)
			{
				if (m_SpawnTimes[i].fRequiredPrestigeRatio <= m_fCurPrestigeRatio)
					iUpperIdx = i;
			}

			fResult = 1.0f - (float)iUpperIdx / ((float)(m_SpawnTimes.Count-1));
		}

		return fResult;
	}
		
	/**
	 * Flags the Prestige ratio dirty => Triggers the Recalc on demand
	 * FetchHumanLodgeSlotAntiPrestige -> logically not executeable at the moment => Trigger SlotSystemChanged to Avoid
	 */

	public void SetPrestigeRatioDirty()
	{		
		// Only sets the flag; the recalculation happens when one of the ratio getters next calls
		// CalcCurrentRatio.
		m_bCurPrestigeRatioDirty = true;
	}

	public int GetPrestigeAbsolutValue()
	{
		// Unlike CalcCurrentRatio, it does not add m_InitialPrestige.
		int iResult = CPlayerManager.Instance.GetHarborValueInt(CRTypes.EHarborValue.PRESTIGE);

		// This subtracts m_InitialStreetCorrectionValue, as CalcCurrentRatio does.
		iResult -= m_InitialStreetCorrectionValue;
		
		return iResult;
	}



	#endregion // IMPLEMENTATION
}
