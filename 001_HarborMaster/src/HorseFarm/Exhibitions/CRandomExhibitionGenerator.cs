/*
 * Builds random exhibitions from templates and tuning tables that Init loads from
 * RandomExhibitions.xml; Init must run before any generation. GenerateRandomExhibition picks a
 * random template and fills an exhibition through CreateExhibitionFromTemplate. It rejects the
 * result when an active exhibition already uses its description id. Creation clamps the difficulty
 * to the highest loaded level and takes two required requirements and one optional requirement
 * from the template's shuffled pools. It then sums per-requirement modifiers into one multiplier
 * that scales the XP and VC amounts of the fee and rewards. Config values are looked up in the
 * difficulty level's table first and the default table second.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Dralavia.Utils;
using EnumExtensions;
using Dralavia.Xml;

namespace HorseFarm.Exhibitions
{
	public class CRandomExhibitionGenerator
	{
		public CRandomExhibitionGenerator()
		{
		}

		/// <summary>
		/// Comes from REWARD_LOSING_PCT in the default table, and is 0 until Init has run.
		/// </summary>
		public float LosingRewardPercent
		{
			get { return m_losingRewardPercent; }
		}

		// -------------------------------------------------------------------------
		public void Init()
		{
			LoadFromXML();
		}

		// -------------------------------------------------------------------------
		public CExhibition GenerateRandomExhibition(int _difficultyLevel, bool _bTimeLimited)
		{
			CExhibition exhib = null;

			// Makes up to 10 attempts when validation fails. Exceptions are caught, counted and
			// retried the same way. After 10 failed attempts the last exhibition created is
			// returned anyway, even though it failed validation, or null if none was created.
			bool bRetry = false;
			int retryCount = 0;
			do
			{
				bRetry = false;

				int numTemplates = m_templates.Count;
				// The int overload of Random.Range excludes its maximum, so any template index can
				// be chosen. With no templates the index is 0, and the list access throws outside
				// the try.
				int randIdx = UnityEngine.Random.Range(0, numTemplates);
				CRandomExhibitionTemplate template = m_templates[randIdx];

				try
				{
					exhib = CreateExhibitionFromTemplate(template, _difficultyLevel, _bTimeLimited);

					// Validation reads CExhibitionManager.Instance, so the manager must exist when
					// generating.
					bool bValid = ValidateGeneratedExhibition(exhib);
					if (!bValid)
					{
						CDralaviaDebug.LogWarning("GenerateRandomExhibition: Retrying due to exhibition validation failed.");
						bRetry = true;
						retryCount++;
					}
				}
				catch(Exception)
				{
					CDralaviaDebug.LogWarning("GenerateRandomExhibition: Retrying due to error during exhibition creation.");
					bRetry = true;
					retryCount++;
				}
			}
			while (bRetry && retryCount < 10);

			return exhib;
		}

		// -------------------------------------------------------------------------
		public CExhibition CreateExhibitionFromTemplate(CRandomExhibitionTemplate _template, int _difficultyLevel, bool _bTimeLimited)
		{
			CExhibition exhib = new CExhibition();

			// Only the upper end is clamped. Example: five loaded levels (maximum 4) and
			// OPT_DIFFICULTY_MOD 1. A request for 7 gives 4 and 4, and a request for 2 gives 2 and
			// 3.
			int difficultyLevel = Math.Min(_difficultyLevel, m_maxRegisteredDifficultyLevel);
			int optDifficultyLevel = Math.Min(_difficultyLevel + m_optionalRequirementDifficultyModifier, m_maxRegisteredDifficultyLevel);

			try
			{
				// Exhibition status
				exhib.descId = _template.m_descId;
				exhib.Category = _template.m_category;
				exhib.TitleLocaId = _template.m_titleLocaIds.GetRandomValue();
				exhib.DescLocaId = _template.m_descLocaIds.GetRandomValue();

				exhib.Duration = new STimeSpan(_template.m_duration.GetRandomValue());

				if (_bTimeLimited)
				{
					exhib.AvailableDuration = new STimeSpan(_template.m_duration.GetRandomValue());
					exhib.AvailableDuration = new STimeSpan(120);
				}

				// Exhibition requirements
				_template.ShuffleRequirements();

				// -- required
				CExhibitionRequirement req1 = CreateRequirement(_template.GetRequirementData(0), difficultyLevel);
				// req1 and req2 come from positions 0 and 1 of the freshly shuffled key list, so
				// they are different pool entries. A pool with fewer than two keys throws, and the
				// throw is wrapped below.
				exhib.SetRequirement(CExhibition.ERequirements.REQUIRED_1, req1);

				CExhibitionRequirement req2 = CreateRequirement(_template.GetRequirementData(1), difficultyLevel);
				exhib.SetRequirement(CExhibition.ERequirements.REQUIRED_2, req2);

				// -- optional
				CExhibitionRequirement optReq = CreateRequirement(_template.GetOptionalRequirementData(0), optDifficultyLevel);
				// The optional requirement is built at the raised optional difficulty, not the
				// main one.
				exhib.SetRequirement(CExhibition.ERequirements.OPTIONAL, optReq);

				// Reward calculation
				float rewardMod = CalculateRewardModifier(exhib);

				// Fee
				exhib.Fee = new CResourceTable();

				// The fee uses the same rewardMod as the rewards, so requirements that raise
				// rewards raise the fee too.
				CResourceTable.CTableRow feeRow = GetConfigGlobalValueAsResource("FEE_VC", difficultyLevel, rewardMod);
				exhib.Fee.AddRow(feeRow);

				// Reward
				string rewardTypeName1 = GetConfigGlobalValue<IRandomProvider<string>>("REWARD_1", difficultyLevel).GetRandomValue();
				// Each provider yields a global value name such as REWARD_ITEM.
				// GetConfigGlobalValueAsResource then turns the name's suffix into a resource type
				// and draws its amount.
				string rewardTypeName2 = GetConfigGlobalValue<IRandomProvider<string>>("REWARD_2", difficultyLevel).GetRandomValue();

				exhib.Reward = new CResourceTable();

				CResourceTable.CTableRow rewardRow1 = GetConfigGlobalValueAsResource(rewardTypeName1, difficultyLevel, rewardMod);
				exhib.Reward.AddRow(rewardRow1);

				CResourceTable.CTableRow rewardRow2 = GetConfigGlobalValueAsResource(rewardTypeName2, difficultyLevel, rewardMod);
				exhib.Reward.AddRow(rewardRow2);

				// Optional Reward
				CWeightedStringSet optRewardTypePool = GetConfigGlobalValue<CWeightedStringSet>("REWARD_OPT", optDifficultyLevel);

				// -- making sure there will be no overlaps in reward type with standard rewards
				optRewardTypePool = optRewardTypePool.Clone();
				// The removal works on the clone made just above, so the configured pool stays
				// intact for later calls. Only rewardTypeName2 is checked, and only when it is
				// REWARD_ITEM or REWARD_RC.
				if (rewardTypeName2 == "REWARD_ITEM" || rewardTypeName2 == "REWARD_RC")
				{
					optRewardTypePool.RemoveElement(rewardTypeName2);
				}

				string optRewardTypeName = optRewardTypePool.GetRandomValue();

				float optRewardAmountMod = GetConfigGlobalValue<float>("REWARD_OPT_PCT", optDifficultyLevel);

				exhib.OptionalReward = new CResourceTable();

				// The optional amount uses both multipliers. Example: base XP 100, rewardMod 1.5
				// and REWARD_OPT_PCT 0.5 give 75.
				CResourceTable.CTableRow optRewardRow = GetConfigGlobalValueAsResource(optRewardTypeName, optDifficultyLevel, rewardMod * optRewardAmountMod);
				exhib.OptionalReward.AddRow(optRewardRow);
			}
			catch (Exception ex)
			{
				// Every failure surfaces as GameLogicException, which GenerateRandomExhibition's
				// catch counts as a retry.
				throw new HarborMaster.GameLogicException("Error generating exhibition from template", ex);
			}

			return exhib;
		}

		// -------------------------------------------------------------------------
		private CExhibitionRequirement CreateRequirement(CGlobalValue _reqData, int _difficultyLevel)
		{
			// The requirement type comes from the entry's name; its value may still be missing and
			// is resolved below.
			EExhibitionRequirement reqType = CEnumExtensions.ToEnum<EExhibitionRequirement>(_reqData.name);

			// Get max value from difficulty level if no value was given in the exhibition template
			if (!_reqData.HasValue())
			{
				// Lookup order is the template value, then this difficulty's table, then the
				// default table. _reqData is passed by ref and HasValue is rechecked after each
				// stage, so the first stage with a value wins.
				CGlobalValueSet diffLevelSet = m_difficultyLevels[_difficultyLevel];
				diffLevelSet.TryGetChild(_reqData.name, ref _reqData);
			}

			// Get default max value if still no value available
			if (!_reqData.HasValue())
			{
				m_DefaultValues.TryGetChild(_reqData.name, ref _reqData);
			}

			if (!_reqData.HasValue())
			{
				throw new HarborMaster.GameLogicException("Exhibition template requirement '" + _reqData.name + "' has no value assigned, and also no value was found in difficulty table nor in default table.");
			}

			// create
			CExhibitionRequirement req = CExhibitionRequirement.Create(reqType);

			req.FromGlobalValue(_reqData);

			return req;
		}

		// -------------------------------------------------------------------------
		private T GetConfigGlobalValue<T>(string _globalName, int _difficultyLevel)
		{
			CGlobalValue globalValue = null;
			// Same fallback order as for requirements; a null after both lookups means the name is
			// absent from both tables.
			m_difficultyLevels[_difficultyLevel].TryGetChild(_globalName, ref globalValue);
			if (globalValue == null)
			{
				m_DefaultValues.TryGetChild(_globalName, ref globalValue);
			}

			if (globalValue == null)
			{
				throw new GameConfigException("RandomExhibitions.xml global value '" + _globalName + "' was not found");
			}

			return globalValue.GetValue<T>();
		}

		// -------------------------------------------------------------------------
		/*
		 * Get a random value from <_globalName>, resolve an object name hint through
		 * type name suffix hint and multiply this value by <_multiplicator>.
		 */
		private CResourceTable.CTableRow GetConfigGlobalValueAsResource(string _globalName, int _difficultyLevel, float _multiplicator)
		{
			CResourceTable.CTableRow rowResult = null;

			// get type suffix
			string[] splitted = _globalName.Split('_');
			// The suffix is the second underscore-separated token: REWARD_XP gives XP and FEE_VC
			// gives VC. A name without an underscore gives an empty string and reaches the default
			// throw.
			string typeName = splitted.Length > 1 ? splitted[1] : string.Empty;

			// get random value
			int value = GetConfigGlobalValue<IRandomProvider<int>>(_globalName, _difficultyLevel).GetRandomValue();

			// shortcuts
			switch (typeName)
			{
				// XP
				case "XP":
					rowResult = new CResourceTable.CTableRow(new CRTypes.SResourceInfo(CRTypes.EResourceType.XP));
					// Only XP and VC are scaled and rounded. Example: 80 × 1.25 gives 100.
					rowResult.amount = Mathf.RoundToInt(value * _multiplicator);
					break;

				// VC
				case "VC":
					rowResult = new CResourceTable.CTableRow(new CRTypes.SResourceInfo(CRTypes.EResourceType.VC));
					rowResult.amount = Mathf.RoundToInt(value * _multiplicator);
					break;

				// RC
				case "RC":
					rowResult = new CResourceTable.CTableRow(new CRTypes.SResourceInfo(CRTypes.EResourceType.RC));
					// RC amounts are used as drawn and ignore the multiplier.
					rowResult.amount = value;
					break;

				// ITEM
				case "ITEM":
					// For items the drawn value goes into the resource info and the amount is
					// fixed at 1.
					rowResult = new CResourceTable.CTableRow(new CRTypes.SResourceInfo(CRTypes.EResourceType.EXHIBITION_ITEM, value));
					rowResult.amount = 1;
					break;

				default:
					throw new GameConfigException("Could find a hint for a valid resource type in global value name '" + _globalName + "'");
			}

			return rowResult;
		}

		// -------------------------------------------------------------------------
		private float CalculateRewardModifier(CExhibition _exhib)
		{
			float resultMod = 1.0f;

			// Casts 0 to 2 to ERequirements to cover three requirement slots. Each slot's type
			// name is looked up in the modifier table and added to the base 1.0. Example: 0.2, 0.1
			// and 0.0 give 1.3.
			for (int i = 0; i < 3; ++i)
			{
				CExhibitionRequirement req = _exhib.GetRequirement((CExhibition.ERequirements) i);
				// Concatenating with an empty string turns the enum into its name for the table
				// lookup.
				string reqName = req.type + "";
				resultMod += m_RewardModifiers.GetFloat(reqName);
			}

			return resultMod;
		}

		// ---------------------
		private bool ValidateGeneratedExhibition(CExhibition _exhib)
		{
			// Only DescLocaId is compared; every other field may repeat across active exhibitions.
			foreach(CExhibition exhib in CExhibitionManager.Instance.ActiveExhibitionsList)
			{
				if(exhib.DescLocaId == _exhib.DescLocaId)
				{
					CDralaviaDebug.LogWarning("ValidateGeneratedExhibition: An exihibition with descLocaId " + _exhib.DescLocaId + " already exists.");

					return false;
				}
			}

			return true;
		}

		// -------------------------------------------------------------------------
		private void LoadFromXML()
		{
			// parse root
			XmlNode root = HarborMaster.CMiscUtils.LoadXmlFromFile("Assets/Data/Resources/Data/RandomExhibitions.xml");

			// default values
			XmlElement defaultValuesElem = root.ChildNodes.GetNamedItemSafe("default-values") as XmlElement;
			// Sections are parsed in order: defaults, reward modifiers, difficulty levels, then
			// templates. The lists are appended to and never cleared, so a second Init adds
			// another copy of every level and template.
			m_DefaultValues.Parse(defaultValuesElem);

			// Reward modifiers
			XmlElement rewardModifierElem = root.ChildNodes.GetNamedItemSafe("reward-and-fee-modifiers") as XmlElement;
			m_RewardModifiers.Parse(rewardModifierElem);

			// difficulty levels
			XmlElement diffLevelsElem = root.ChildNodes.GetNamedItemSafe("difficulty-levels") as XmlElement;
			// The list index becomes the difficulty level, so the child order in the file defines
			// the level numbers.
			foreach (XmlElement diffLevElem in diffLevelsElem.ChildNodes)
			{
				CGlobalValueSet diffLevSet = new CGlobalValueSet();
				diffLevSet.Parse(diffLevElem);

				m_difficultyLevels.Add(diffLevSet);
			}

			// templates
			XmlElement templatesElem = root.ChildNodes.GetNamedItemSafe("templates") as XmlElement;
			foreach (XmlElement templateElem in templatesElem.ChildNodes)
			{
				CRandomExhibitionTemplate template = new CRandomExhibitionTemplate();
				template.FromXML(templateElem);

				m_templates.Add(template);
			}

			// finish
			m_maxRegisteredDifficultyLevel = m_difficultyLevels.Count - 1;
			// The line above sets the maximum level to the last list index, which is 2 for three
			// levels and -1 for none.
			m_optionalRequirementDifficultyModifier = m_DefaultValues.GetInt("OPT_DIFFICULTY_MOD");
			m_losingRewardPercent = m_DefaultValues.GetFloat("REWARD_LOSING_PCT");
		}

		// =========================================================================
		// members
		private CGlobalValueSet m_RewardModifiers = new CGlobalValueSet();
		private CGlobalValueSet m_DefaultValues = new CGlobalValueSet();
		/// <summary>
		/// Indexed directly by difficulty level.
		/// </summary>
		private List<CGlobalValueSet> m_difficultyLevels = new List<CGlobalValueSet>();
		private List<CRandomExhibitionTemplate> m_templates = new List<CRandomExhibitionTemplate>();
		private int m_maxRegisteredDifficultyLevel;
		private int m_optionalRequirementDifficultyModifier;
		private float m_losingRewardPercent;
	}
}
