/// <summary>
/// Turns a stationary entity's XML description into an ordered array of stages and an optional
/// harbor-values block, then answers per-stage-index questions: construction requirements, costs,
/// rewards, duration, efficiency, harbor values, and which stage unlocks at a given player or
/// friendship level. The array index is the stage number that every accessor takes. Some accessors
/// check bounds and return int.MaxValue, NotAvailable or null, or do nothing, when the index is out
/// of range. The others index the array directly, so an out-of-range stage throws
/// IndexOutOfRangeException. The level-unlock queries report stage index 1, or any stage when there
/// are fewer than two, as a new building.
/// </summary>
public class CEntityDescriptionStationary : CEntityDescription 
{
	public CEntityStageDescription[] m_Stages;
	public CHarborValuesDescription m_HarborValuesDesc;
	
	public CEntityDescriptionStationary(Dralavia.Xml.XmlNode _Node) 
	{
		FromXmlNode(_Node);
	}
	
	public override void FromXmlNode(Dralavia.Xml.XmlNode _Node) 
	{
		base.FromXmlNode(_Node);
		// The harborvalues child is optional; when it is absent the field is left as it was, which
		// is null for a freshly constructed description.
		Dralavia.Xml.XmlNode harborvalues = _Node.ChildNodes.GetNamedItem("harborvalues");
		if (harborvalues != null)
		{
			m_HarborValuesDesc = new CHarborValuesDescription(harborvalues);
		}
		
		// Stages keep the document order of the stage elements. The cast requires _Node to be an
		// element.
		Dralavia.Xml.XmlNodeList stageNodes = ((Dralavia.Xml.XmlElement)_Node).GetChildElements("stage");
		m_Stages = new CEntityStageDescription[stageNodes.Count];
		int count = 0;
		foreach (Dralavia.Xml.XmlNode node in stageNodes)
		{
			m_Stages[count] = new CEntityStageDescription(node);
			count++;
		}
	}
	
	public override CUnlockedFeatureInfo GetNewFeatureAtLevel(int _level)
	{
		CEntityStageDescription stageDesc = GetStageDescriptionUnlockingAtLevel(_level);
		if (stageDesc != null)
		{
			// Example: with stage levels 1, 5 and 9, level 5 matches stage 1 and gives
			// NEW_BUILDING, while level 9 matches stage 2 and gives NEW_BUILDING_STAGE.
			if (m_Stages.Length < 2 || stageDesc == m_Stages[1])
			{
				return new CUnlockedFeatureInfo(EUnlockedFeatureType.NEW_BUILDING, this, stageDesc);		
			}

			return new CUnlockedFeatureInfo(EUnlockedFeatureType.NEW_BUILDING_STAGE, this, stageDesc);
		}
		
		// If no stage unlocks, compare build limits with the previous level, clamped at 0 so that
		// level 0 compares with itself and gains nothing. Example: limit 2 at level 4 and 3 at
		// level 5 gives a gain of 1.
		int lastLevel = System.Math.Max(0, _level - 1);
		int lastBuildLimit = GetBuildLevelLimit(lastLevel);
		int buildLimit = GetBuildLevelLimit(_level);
		int buildLimitGain = buildLimit - lastBuildLimit;
		if (buildLimitGain > 0)
		{
			return new CUnlockedFeatureInfo(EUnlockedFeatureType.NEW_BUILDING_BUILDLIMIT, this, buildLimitGain);
		}
		
		return null;
	}
	
	public override CUnlockedFeatureInfo GetNewFeatureAtFriendLevel(int _level)
	{
		// The friendship variant reports only new buildings. Stage upgrades and build-limit
		// changes yield null here.
		CEntityStageDescription stageDesc = GetStageDescriptionUnlockingAtFriendLevel(_level);
		if (stageDesc != null)
		{
			if (m_Stages.Length < 2 || stageDesc == m_Stages[1])
			{
				return new CUnlockedFeatureInfo(EUnlockedFeatureType.NEW_BUILDING, this, stageDesc);		
			}
		}
		
		return null;
	}

	public bool IsUpgradable(int _Stage)
	{
		// Returns true only for indices 1 to Length-1; stage 0 is excluded.
		if(_Stage > 0 && _Stage < m_Stages.Length)
		{
			return true;
		}
		return false;
	}
	
	public float GetStageEfficiency(int _Stage)
	{
		// No bounds check: _Stage must be a valid index.
		CEntityStageDescription stage = m_Stages[_Stage];
		return stage.m_Efficiency;
	}
	
	public STimeSpan GetStageTime(int _Stage)
	{
		CDralaviaDebug.LogWarning("GetStageTime: "+_Stage);
		CConstructionDescription constructionDesc = m_Stages[_Stage].m_ConstructionDesc;
		return constructionDesc.m_Duration;
	}

	public CResourceTable GetStageReward(int _Stage)
	{
		CConstructionDescription constructionDesc = m_Stages[_Stage].m_ConstructionDesc;
		return constructionDesc.resourceReward;
	}
	
	public string GetStageRewardQuestId(int _Stage)
	{
		CConstructionDescription constructionDesc = m_Stages[_Stage].m_ConstructionDesc;
		return constructionDesc.rewardQuestId;
	}
	
	public CResourceTable GetStageResourceCosts(int _Stage)
	{
		CConstructionDescription constructionDesc = m_Stages[_Stage].m_ConstructionDesc;
		return constructionDesc.resourceCosts;
	}
	
	public int GetRequiredLevel(int _Stage)
	{
		if (m_Stages.Length > _Stage && _Stage >= 0)
		{
			CConstructionDescription constructionDesc = m_Stages[_Stage].m_ConstructionDesc;
			return constructionDesc.m_RequiredLevel;
		}
		// Out-of-range stages get int.MaxValue, which no int level exceeds.
		return int.MaxValue;
	}
	
	public int GetRequiredFriendshipLevel(int _Stage)
	{
		if (m_Stages.Length > _Stage && _Stage >= 0)
		{
			CConstructionDescription constructionDesc = m_Stages[_Stage].m_ConstructionDesc;
			return constructionDesc.requiredFriendshipLevel;
		}
		return int.MaxValue;
	}

	public CanConstructResultInfo CanConstructStage(int _Stage)
	{
		if (m_Stages.Length > _Stage && _Stage >= 0)
		{
			CConstructionDescription constructionDesc = m_Stages[_Stage].m_ConstructionDesc;
			return constructionDesc.CanConstruct();
		}
		
		// Out-of-range stages report NotAvailable instead of throwing.
		return new CanConstructResultInfo(CanConstructResult.NotAvailable);
	}
	
	public CanDestructResultInfo CanDestructStage(int _Stage)
	{
		if (m_Stages.Length > _Stage && _Stage >= 0)
		{
			CDestructionDescription destructionDesc = m_Stages[_Stage].m_DestructionDesc;
			return destructionDesc.CanDestruct();
		}
		
		return new CanDestructResultInfo(CanDestructResult.NotAvailable);
	}
	
	public CanConstructResultInfo BuyStage(int _Stage)
	{
		CConstructionDescription constructionDesc = m_Stages[_Stage].m_ConstructionDesc;
		// Resources are consumed only when the check returns Ok. The result is returned either
		// way, so callers can see the reason for a refusal.
		CanConstructResultInfo resultInfo = constructionDesc.CanConstruct();

		if (resultInfo.result == CanConstructResult.Ok)
		{
			constructionDesc.ConsumeResources( new HarborMaster.KPI.CResourceKPI(HarborMaster.KPI.EKPIReason.REASON_BUILDING_CONSTRUCTION, -1, GetId() ) );
		}
		return resultInfo;
	}
    
	public CEntityStageDescription GetStageDescription(int _Stage)
	{
		// This is the only stage accessor that also tolerates a null m_Stages.
		if (m_Stages != null && m_Stages.Length > _Stage && _Stage >= 0)
		{
			return m_Stages[_Stage];
		}
		return null;
	}
	
	public CEntityStageDescription GetStageDescriptionUnlockingAtLevel(int _Level)
	{
		if (m_Stages != null)
		{
			for (int i = 0; i < m_Stages.Length; i++)
			{
				// The first stage in array order with exactly this level wins; later stages with
				// the same level are never returned.
				if (m_Stages[i].m_ConstructionDesc.m_RequiredLevel == _Level)
				{
					return m_Stages[i];
				}
			}
		}
		return null;		
	}
	
	public CEntityStageDescription GetStageDescriptionUnlockingAtFriendLevel(int _Level)
	{
		if (m_Stages != null)
		{
			for (int i = 0; i < m_Stages.Length; i++)
			{
				if (m_Stages[i].m_ConstructionDesc.requiredFriendshipLevel == _Level)
				{
					return m_Stages[i];
				}
			}
		}
		return null;		
	}
	
	public CEntityStageDescription GetHighestStageDescriptionForLevel(int _Level)
	{
		if (m_Stages != null)
		{
			CEntityStageDescription highestStage = null;
			// The stages must be in ascending required-level order, because the loop stops at the
			// first stage above _Level. Example: with levels 1, 5 and 9, _Level 6 gives stage 1
			// and _Level 0 gives null.
			for (int i = 0; i < m_Stages.Length; i++)
			{
				if (m_Stages[i].m_ConstructionDesc.m_RequiredLevel <= _Level)
				{
					highestStage = m_Stages[i];
				}
				else
				{
					break;
				}
			}
			return highestStage;
		}
		return null;
	}
	
	public CHarborValuesDescription GetHarborValuesDescription()
	{
		return m_HarborValuesDesc;
	}
	
	public CHarborValuesDescription GetStageHarborValuesDescription(int _stage)
	{
		return m_Stages[_stage].m_HarborValuesDesc;
	}
	
	public float GetStageHarborValue(int _stage, CRTypes.EHarborValue _type)
	{
		float value = 0;
		// This reads the stage's own harbor values, not m_HarborValuesDesc, and yields 0 when the
		// type is not found.
		if ( m_Stages[_stage].m_HarborValuesDesc.GetHarborValue(_type, ref value) )
		{
			return value;
		}
		return 0;
	}
	
	public void SetPremiumBuyOption(int _Stage, int _rcValue)
	{
		// Out-of-range stages are ignored silently, as they are in ResetPremiumBuyOption.
		if (m_Stages.Length > _Stage && _Stage >= 0)
		{
			CConstructionDescription constructionDesc = m_Stages[_Stage].m_ConstructionDesc;
			constructionDesc.SetPremiumBuyOption(_rcValue);
		}
	}
	
	public void ResetPremiumBuyOption(int _Stage)
	{
		if (m_Stages.Length > _Stage && _Stage >= 0)
		{
			CConstructionDescription constructionDesc = m_Stages[_Stage].m_ConstructionDesc;
			constructionDesc.ResetPremiumBuyOption();
		}
	}
}
