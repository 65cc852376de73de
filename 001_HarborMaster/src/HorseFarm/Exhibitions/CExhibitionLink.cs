/*
 * Ties one horse, one loading-point building and up to four equipped items to an exhibition, and
 * moves that entry through RUNNING, FINISHED and CLAIMED. The exhibition, horse and building are
 * kept as UIDs and resolved lazily through the managers, so a link read from a save holds only ids
 * until first access. Start places the horse in a free exhibition slot, starts its exhibition
 * producer with a level-scaled duration and consumes the items. Claim rolls or takes the outcome,
 * pays rewards, frees the slot and lets the exhibition hide or abort itself. A win also claims
 * every other running or finished link to the same exhibition as a loss.
 */
using UnityEngine;
using HarborMaster;
using HarborMaster.KPI;

namespace HorseFarm.Exhibitions
{
	public class CExhibitionLink : Dralavia.IUIDObject
	{
		public CDralaviaGenericDelegate<System.Action<CExhibitionLink>> delegateHorseChanged;
		public CDralaviaGenericDelegate<System.Action<CExhibitionLink, EExhibitionItemEquipSlot>> delegateItemChanged;

		public enum EState
		{
			UNINITIALIZED = -1,
			RUNNING,
			FINISHED,
			CLAIMED
		}

		public int uid
		{
			get { return m_uid; }
			set { m_uid = value; }
		}

		public bool IsDirty
		{
			get { return m_bDirty; }
			set { m_bDirty = value; }
		}

		public EState State
		{
			get { return m_state; }
			set
			{
				if (m_state != value)
				{
					IsDirty = true;
				}
				m_state = value;
			}
		}

		/// <summary>
		/// Computed on first read and cached; later changes to the horse or items are not reflected
		/// until CalculateWinChance is called again.
		/// </summary>
		public CExhibitionWinChanceData WinChanceData
		{
			get
			{
				if (m_WinChanceData == null)
				{
					CalculateWinChance();
				}
				return m_WinChanceData;
			}
		}

		public CExhibition Exhibition
		{
			get
			{
				// A UID of -1 means none; a UID that does not resolve yields null and is looked up
				// again on the next read.
				if (m_Exhibition == null && m_ExhibitionUID != -1)
				{
					m_Exhibition = CExhibitionManager.Instance.GetExhibitionByUIDOrNull(m_ExhibitionUID);
				}
				return m_Exhibition;
			}

			set
			{
				m_Exhibition = value;
				m_ExhibitionUID = (m_Exhibition == null) ? -1 : m_Exhibition.uid;
			}
		}

		public CEntityHorse Horse
		{
			get
			{
				if (m_Horse == null && m_HorseUID != -1)
				{
					m_Horse = (CEntityHorse) CEntityManager.Instance.GetEntityByUIDOrNull(m_HorseUID);
				}
				return m_Horse;
			}

			set
			{
				m_Horse = value;
				m_HorseUID = (m_Horse == null) ? -1 : m_Horse.uid;

				if (delegateHorseChanged != null && delegateHorseChanged.Valid)
				{
					delegateHorseChanged.Invoke(this);
				}
			}
		}

		public CEntityLoadingPoint Building
		{
			get
			{
				if (m_Building == null && m_BuildingUID != -1)
				{
					m_Building = (CEntityLoadingPoint) CEntityManager.Instance.GetEntityByUIDOrNull(m_BuildingUID);
				}
				return m_Building;
			}

			set
			{
				m_Building = value;
				m_BuildingUID = (m_Building == null) ? -1 : m_Building.uid;
			}
		}
			
		public int GetItemInSlot(EExhibitionItemEquipSlot _slot)
		{
			return m_ItemIds[(int) _slot];
		}

		/// <summary>
		/// Listeners are told which slot changed; the cached win chance is not refreshed here.
		/// </summary>
		public void SetItemInSlot(EExhibitionItemEquipSlot _slot, int _itemId)
		{
			m_ItemIds[(int) _slot] = _itemId;
			if (delegateItemChanged != null && delegateItemChanged.Valid)
			{
				delegateItemChanged.Invoke(this, _slot);
			}
		}

		/// <summary>
		/// Each requirement adds its full base chance or nothing, and each item adds its Bonus.
		/// With base chances 0.3, 0.3 and 0.1, a horse meeting REQUIRED_1 and OPTIONAL with one
		/// item of bonus 0.05 gets 0.3, 0, 0.1 and 0.05. Without a horse, only the item bonuses are
		/// set. The result also replaces the cache.
		/// </summary>
		public CExhibitionWinChanceData CalculateWinChance()
		{
			var ret = new CExhibitionWinChanceData();
			
			if (Horse != null)
			{
				CExhibitionWinChanceData baseWinChance = CExhibitionManager.Instance.GetBaseWinChanceData();
				ret.fChanceReq1 = baseWinChance.fChanceReq1 * (IsHorseFulfillingRequirement(CExhibition.ERequirements.REQUIRED_1) ? 1f : 0);
				ret.fChanceReq2 = baseWinChance.fChanceReq2 * (IsHorseFulfillingRequirement(CExhibition.ERequirements.REQUIRED_2) ? 1f : 0);
				ret.fChanceOpt = baseWinChance.fChanceOpt * (IsHorseFulfillingRequirement(CExhibition.ERequirements.OPTIONAL) ? 1f : 0);
			}

			foreach (int itemId in m_ItemIds)
			{
				if (itemId != -1)
				{
					CExhibitionItemDescription desc = CDescriptionRegistry.Instance.GetDescriptionOrNull(itemId) as CExhibitionItemDescription;
					if (desc != null)
					{
						ret.fChanceItems += desc.Bonus;
					}
				}
			}
			m_WinChanceData = ret;

			return ret;
		}

		public bool IsHorseFulfillingBasicRequirements()
		{
			if (Horse == null)
			{
				return false;
			}

			// A premium purchase bypasses both required checks; the optional requirement is not
			// part of this test.
			if (RequirementsPremiumBought)
			{
				return true;
			}

			return Exhibition.GetRequirement(CExhibition.ERequirements.REQUIRED_1).IsFulfillingRequirement(this) &&
				   Exhibition.GetRequirement(CExhibition.ERequirements.REQUIRED_2).IsFulfillingRequirement(this);
		}

		public bool IsHorseFulfillingRequirement(CExhibition.ERequirements _idx)
		{
			if (Horse == null)
			{
				return false;
			}

			// The premium purchase covers only the two required slots, so OPTIONAL is still
			// checked against the exhibition's requirement.
			if ((_idx == CExhibition.ERequirements.REQUIRED_1 || _idx == CExhibition.ERequirements.REQUIRED_2) &&
				RequirementsPremiumBought)
			{
				return true;
			}

			return Exhibition.GetRequirement(_idx).IsFulfillingRequirement(this);
		}

		/// <summary>
		/// Ready only with a horse and an item id in each of the four slots.
		/// </summary>
		public bool IsSetupComplete()
		{
			if (Horse == null)
			{
				return false;
			}

			foreach (var itemId in m_ItemIds)
			{
				if (itemId == -1)
				{
					return false;
				}
			}
			return true;
		}

		public void Start()
		{
			CDralaviaDebug.Assert(Exhibition != null);
			CDralaviaDebug.Assert(Horse != null);
			CDralaviaDebug.Assert(Building != null);

			// Throws GameLogicException if the horse's producer is active on another link or the
			// building has no free exhibition slot; both checks run before any state changes.
			CExhibitionProducer producer = Horse.GetProducer<CExhibitionProducer>();
			if (!producer.IsInactiveCore && producer.ExhibitionLink != null)
			{
				throw new GameLogicException("Cannot start Exhibition: Horse is already on an Exhibition: " + producer.ExhibitionLink.ToStringDetailed());
			}

			CSlotExhibition slot = Building.GetFreeSlotOrNull(CRTypes.ESlotType.EXHIBITION) as CSlotExhibition;
			if (slot == null)
			{
				throw new GameLogicException("Cannot start Exhibition: No free EXHIBITION slot in building " + Building.uid);
			}
			slot.Entity = Horse;
			Building.dirty = true;
			producer.ExhibitionLink = this;

			STimeSpan durationSpan = new STimeSpan();
			float factor = CStaticDataManager.Instance.GetBuildingLevelTable().GetExhibitionTimeFactor(Building.Level);
			// Durations lengthened by the building-level factor round up, and all others round
			// down: 100 s with factor 1.005 gives 101 s, and 95 s with 0.9 gives 85 s.
			if (factor > 1)
			{
				STimeSpan timespan = Exhibition.Duration;
				durationSpan = new STimeSpan(Mathf.CeilToInt((float) timespan.SecondsTotal * factor));
			}
			else
			{
				durationSpan = new STimeSpan(Mathf.FloorToInt((float) Exhibition.Duration.SecondsTotal * factor));
			}

			producer.Start(durationSpan);
			// One unit of each slot's item is consumed, each with its own KPI carrying this link's
			// uid.
			foreach (int itemId in m_ItemIds)
			{
				CResourceKPI kpi = new CResourceKPI(EKPIReason.REASON_EXHIB_ITEM_CONSUMED);
				kpi.uid = this.uid;
				CExhibitionInventoryManager.Instance.ConsumeItemAmount(itemId, 1, kpi);
			}
			State = EState.RUNNING;

			{
				CExhibitionKPI kpi = new CExhibitionKPI(EKPIType.EXHIBITION_STARTED, Exhibition.descId, Exhibition.uid, uid);
				CKPIManager.Instance.AddKPI(kpi);
			}

			Horse.LinkExhibitionLinkWithWishLink(this);
			Building.TryUpdateSlotVisibility();
		}

		public void Finish()
		{
			State = EState.FINISHED;
			CExhibitionKPI kpi = new CExhibitionKPI(EKPIType.EXHIBITION_FINISHED, Exhibition.descId, Exhibition.uid, uid);
			CKPIManager.Instance.AddKPI(kpi);
		}

		/// Claims the reward, deciding by the win chance whether the horse won or lost.
		public void Claim()
		{
			// Random.value is never below 0, so a total chance of 0 or less always loses.
			float chance = WinChanceData.GetTotalChance();
			bool bWon = (Random.value < chance);

			Claim(bWon);
		}

		public void Claim(bool _bWon)
		{
			CExhibitionKPI kpi = new CExhibitionKPI(EKPIType.EXHIBITION_CLAIMED, Exhibition.descId, Exhibition.uid, uid, _bWon);
			CKPIManager.Instance.AddKPI(kpi);

			Horse.UnlinkExhibitionLinkWithWishLink(this);
			CExhibitionClaimedEventData eventData;
			if (_bWon)
			{
				eventData = HandleHorseWon();
			}
			else
			{
				eventData = HandleHorseLost();
			}
			// The slot is looked up by the horse's uid, so it must still hold this horse.
			CSlotExhibition slot = (CSlotExhibition) Building.GetSlotUsing(CRTypes.ESlotType.EXHIBITION, Horse.uid);
			slot.Entity = null;
			Building.dirty = true;
			// The state must be CLAIMED before Exhibition.TryAbort runs; otherwise this link would
			// still count as unclaimed and the exhibition would only be hidden.
			State = EState.CLAIMED;

			CExhibitionManager.Instance.NotifyExhibitionClaimed(eventData);
			Exhibition.TryAbort();

			Building.TryUpdateSlotVisibility();
		}

		CExhibitionClaimedEventData HandleHorseWon()
		{
			CExhibitionClaimedEventData claimData = new CExhibitionClaimedEventData();
			claimData.ExhibLink = this;
			claimData.bWon = true;
			CResourceTable reward = Exhibition.Reward.GenerateResourceTable(0);
			CPlayerManager.Instance.AdjustResourceAmount(reward, false, new CResourceKPI(EKPIReason.REASON_EXHIB_REWARD, Exhibition.descId, Exhibition.uid));
			claimData.Reward = reward;

			// For the optional reward only the flag is recorded, so claimData.Reward holds the
			// main reward alone. The win dialog is given the reward tables, not the generated
			// amounts.
			if (IsHorseFulfillingRequirement(CExhibition.ERequirements.OPTIONAL))
			{
				CResourceTable optReward = Exhibition.OptionalReward.GenerateResourceTable(0);
				CPlayerManager.Instance.AdjustResourceAmount(optReward, false, new CResourceKPI(EKPIReason.REASON_EXHIB_REWARD, Exhibition.descId, Exhibition.uid));
				claimData.bOptionalRewardGained = true;
			}

			var dialogParams = new CExhibitionWinLoseDialogParams(this, Exhibition.Reward);
			dialogParams.optionalReward = Exhibition.OptionalReward;
			CLogicManager.Instance.AddLogicExclusive<CExhibitionDialogWin>(dialogParams);

			// handle sibling exhibitions
			foreach (CExhibitionLink otherLink in CExhibitionManager.Instance.ActiveExhibitionLinksList)
			{
				// Each sibling is claimed as lost while this link is not yet CLAIMED, so the
				// sibling's TryAbort only hides the exhibition; the final abort comes from this
				// link's own Claim.
				if (otherLink != this && otherLink.Exhibition == this.Exhibition)
				{
					if (otherLink.State == CExhibitionLink.EState.RUNNING || otherLink.State == CExhibitionLink.EState.FINISHED)
					{
						otherLink.Claim(false);
					}
				}
			}

			return claimData;
		}

		CExhibitionClaimedEventData HandleHorseLost()
		{
			CResourceTable baseReward = Exhibition.CalculateLoserReward();
			CResourceTable reward = baseReward.GenerateResourceTable(0);
			CPlayerManager.Instance.AdjustResourceAmount(reward, false, new CResourceKPI(EKPIReason.REASON_EXHIB_REWARD, Exhibition.descId, Exhibition.uid));

			var dialogParams = new CExhibitionWinLoseDialogParams(this, baseReward);
			// The lose dialog is queued, while the win dialog goes through AddLogicExclusive.
			CLogicQueueManager.Instance.QueueLogic<CExhibitionDialogLose>(dialogParams);

			CExhibitionClaimedEventData claimData = new CExhibitionClaimedEventData();
			claimData.ExhibLink = this;
			claimData.bWon = false;
			claimData.Reward = reward;

			return claimData;
		}

		#region Serializable
		/// <summary>
		/// Restores ids only, then resolves the horse, building and exhibition, throwing
		/// GameDataConsistencyException if any is missing; those must therefore be loaded before
		/// links.
		/// </summary>
		public void DeSerialize(CSerializedExhibitionLink _serial)
		{
			m_uid = _serial.uid;
			m_state = (EState) _serial.state;
			m_HorseUID = _serial.horseUID;
			m_ExhibitionUID = _serial.exhibitionUID;
			m_BuildingUID = _serial.buildingUID;
			RequirementsPremiumBought = _serial.requirementsPremiumBought;
			
			for(int i = 0; i < m_ItemIds.Length; ++i)
			{
				m_ItemIds[i] = _serial.m_itemIds.GetUserDataInt(i.ToString());
			}
			if (Horse == null)
			{
				throw new GameDataConsistencyException("Horse does not exist anymore: " + m_HorseUID);
			}
			if (Building == null)
			{
				throw new GameDataConsistencyException("LoadingPoint does not exist anymore: " + m_BuildingUID);
			}
			if (Exhibition == null)
			{
				throw new GameDataConsistencyException("Exhibition does not exist anymore: " + m_ExhibitionUID);
			}
		}

		/// <summary>
		/// Repairs a producer that lost its back-link and rejects one pointing at a different link;
		/// a producer that is neither running nor finished is forced to done.
		/// </summary>
		public void PostDeserialize()
		{
			CExhibitionProducer producer = Horse.GetProducer<CExhibitionProducer>();
			if (producer.ExhibitionLink == null)
			{
				CDralaviaDebug.LogWarning("ExhibitionProducer lost ExhibitionLink. Recovering it.");
				producer.ExhibitionLink = this;
			}
			else if (producer.ExhibitionLink != this)
			{
				throw new GameDataConsistencyException("ExhibitionProducer does not link back to correct ExhibitionLink.");
			}
			if (!producer.IsRunning && !producer.IsFinished)
			{
				CDralaviaDebug.LogWarning("ExhibitionProducer should be running or finished. Recovering it.");
				producer.SetDone();
			}
		}

		public CSerializedExhibitionLink Serialize()
		{
			var ret = new CSerializedExhibitionLink();
			ret.uid = m_uid;
			// The id field is written as 0 for every link.
			ret.id = 0;
			ret.state = (int) m_state;
			ret.horseUID = m_HorseUID;
			ret.exhibitionUID = m_ExhibitionUID;
			ret.buildingUID = m_BuildingUID;
			ret.requirementsPremiumBought = RequirementsPremiumBought;
			for (int i = 0; i < m_ItemIds.Length; ++i)
			{
				ret.m_itemIds.SetUserData(i.ToString(), m_ItemIds[i]);
			}
			// A claimed link is saved as destroyed.
			ret.destroyed = m_state == EState.CLAIMED;
			return ret;
		}
		#endregion Serializable

		public string ToStringDetailed()
		{
			string ret = "UID: " + m_uid + " State: " + m_state + " Horse: " + m_HorseUID + " Exhib: " + Exhibition.ToStringDetailed();
			return ret;
		}

		private int m_uid = -1;
		private bool m_bDirty = true;
		private EState m_state = EState.UNINITIALIZED;
		private int m_ExhibitionUID = -1;
		private int m_HorseUID = -1;
		private int m_BuildingUID = -1;
		/// <summary>
		/// Four item ids indexed by the integer value of EExhibitionItemEquipSlot, with -1 meaning
		/// empty.
		/// </summary>
		private int[] m_ItemIds = new int[4];
		private CExhibition m_Exhibition;
		private CEntityHorse m_Horse;
		private CEntityLoadingPoint m_Building;
		public bool RequirementsPremiumBought;
		private CExhibitionWinChanceData m_WinChanceData;

		public CExhibitionLink()
		{
			// All slots start empty, so IsSetupComplete fails and CalculateWinChance adds no item
			// bonus until items are set.
			for (int i = 0; i < m_ItemIds.Length; ++i)
			{
				m_ItemIds[i] = -1;
			}
		}
	}
}
