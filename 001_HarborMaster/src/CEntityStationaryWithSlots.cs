/*
 * Manages a stationary building whose characters occupy typed slots, and runs building wish
 * actions: a guest, a horse, or both are seated in action slots while a CBuildingActionProducer
 * runs. A request is usually checked with CanRecieveBuildingWishAction and carried out by
 * LinkBuildingWishAction, which registers a CWishLink, fills slots, pays rewards and starts a
 * producer whose user data is the link uid. OnProducerClaimed reverses this by freeing the link
 * and slots and sending characters on. Slot queries are forwarded to m_SlotManager, and every
 * change to slots or characters sets the matching dirty flag.
 */
using System.Collections.Generic;
using System.Reflection;
using HarborMaster.KPI;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Building with a slot manager; slot, character and producer state are kept consistent through the
/// wish-link uid that the characters, the slots and the action producers share.
/// </summary>
[Obfuscation(Exclude = true)]
public class CEntityStationaryWithSlots : CEntityStationary
{
	/// <summary>
	/// Snapshot of how many buildings of one description exist against the build limits, used to
	/// tell why no further slot or building can be had.
	/// </summary>
	private class BuildingAmountInfo
	{
		/// <summary>
		/// Number of stationaries of this description already placed, from
		/// GetNumStationariesOfType.
		/// </summary>
		public int curBuild;

		/// <summary>
		/// Build limit at the player's current level.
		/// </summary>
		public int maxBuildLevel;

		/// <summary>
		/// Build limit at the highest playable level, the absolute cap.
		/// </summary>
		public int maxBuild;

		/// <summary>
		/// Description id; -1 until filled in by FetchBuildingAmountInfo.
		/// </summary>
		public int id = -1;

		public void Report()
		{
			CDralaviaDebug.LogError("BuildingAmountInfo - Id: " + id + " curBld: " + curBuild + " maxLvl: " + maxBuildLevel + " max: " + maxBuild);
		}

		/// <summary>
		/// Raises any negative count or limit to 0 so the comparisons in CanBuy never work with
		/// negative values.
		/// </summary>
		public void ClampLessThanNull()
		{
			if (curBuild < 0)
			{
				curBuild = 0;
			}
			if (maxBuildLevel < 0)
			{
				maxBuildLevel = 0;
			}
			if (maxBuild < 0)
			{
				maxBuild = 0;
			}
		}

		/// <summary>
		/// The level limit is checked first, so with curBuild 2, maxBuildLevel 2 and maxBuild 4 the
		/// result is NO_BUYABLE_BUILDING_LVL (a higher level would help). With curBuild 4,
		/// maxBuildLevel 5 and maxBuild 4 it is NO_BUYABLE_BUILDING (the hard cap is reached).
		/// </summary>
		public CIngameError CanBuy()
		{
			if (curBuild >= maxBuildLevel)
			{
				return new CIngameError(EIngameError.NO_BUYABLE_BUILDING_LVL);
			}
			if (curBuild >= maxBuild)
			{
				return new CIngameError(EIngameError.NO_BUYABLE_BUILDING);
			}
			return new CIngameError(EIngameError.SUCCESS);
		}
	}

	/// <summary>
	/// Countdown in OnUpdate calls, set to 2 when a training building's action producer is claimed;
	/// at zero the first claimable producer re-inits its finished visuals.
	/// </summary>
	private int m_iUpdateClainActionProducerTrainingDelay;

	public CEntityStationaryWithSlots()
	{
	}

	public override void FromDescription(CEntityDescriptionContainer _Description)
	{
		base.FromDescription(_Description);
	}

	/// <summary>
	/// Subscribes to slot purchases so that bought slots become visible at once, then sets
	/// visibility for the current state.
	/// </summary>
	protected override void OnInit()
	{
		base.OnInit();
		CSlotManager slotManager = GetSlotManager();
		if (slotManager != null)
		{
			slotManager.DelegateOnSlotBought += TryUpdateSlotVisibility;
		}
		TryUpdateSlotVisibility();
	}

	/// <summary>
	/// Characters are re-placed at their visit points before slot visibility is refreshed after
	/// loading.
	/// </summary>
	public override void OnPostDeserializedGameDone()
	{
		base.OnPostDeserializedGameDone();
		ReorganizeCharPositions();
		TryUpdateSlotVisibility();
	}

	/// <summary>
	/// Stables skip this normal pass and run the same repair in TryFixIllegalStates_Late instead;
	/// every other subclass repairs here.
	/// </summary>
	public override void TryFixIllegalStates()
	{
		base.TryFixIllegalStates();
		if (!(this is CEntityStable))
		{
			TryFixIllegalStatesInternal();
		}
	}

	public override void TryFixIllegalStates_Late()
	{
		base.TryFixIllegalStates_Late();
		if (this is CEntityStable)
		{
			TryFixIllegalStatesInternal();
		}
	}

	/// <summary>
	/// Runs in two passes. The first pass empties each used action slot whose character is missing,
	/// has no wish link, has a link the character manager no longer knows, or has no producer here
	/// running that link. The uids that pass these checks are collected. The second pass resets
	/// every running or claimable action producer whose link is lost or whose guest or horse is not
	/// among the collected uids. The first pass must come first, because the second relies on that
	/// list.
	/// </summary>
	private void TryFixIllegalStatesInternal()
	{
		List<int> list = new List<int>();
		CSlotManager slotManager = GetSlotManager();
		List<CSlotBase> list2 = new List<CSlotBase>();
		list2.AddRange(slotManager.GetSlots(CRTypes.ESlotType.ACTIONHORSESLEEP));
		list2.AddRange(slotManager.GetSlots(CRTypes.ESlotType.ACTIONHORSE));
		list2.AddRange(slotManager.GetSlots(CRTypes.ESlotType.ACTIONHUMAN));
		// Checks stop at the first failure per slot, so only one cause is logged for each slot.
		foreach (CSlotBase item in list2)
		{
			if (!item.IsUsed)
			{
				continue;
			}
			int data = item.Data;
			CEntityCharacter cEntityCharacter = CEntityManager.Instance.GetEntityByUID(data) as CEntityCharacter;
			if (cEntityCharacter == null)
			{
				item.EmptySlot();
				item.dirty = true;
				LogFixedIllegalState("character " + data + " in " + item.GetSlotType() + " " + item.UID + " does not exist.");
				continue;
			}
			// When the link is lost, the character's WishLinkUID is also reset to -1 so it no
			// longer points at a missing link.
			if (cEntityCharacter.WishLinkUID == -1)
			{
				item.EmptySlot();
				item.dirty = true;
				LogFixedIllegalState("character " + data + " in " + item.GetSlotType() + " " + item.UID + " has no wishlink.");
				continue;
			}
			int wishLinkUID = cEntityCharacter.WishLinkUID;
			CWishLink wishlinkByUID = CCharacterManager.Instance.GetWishlinkByUID(wishLinkUID);
			if (wishlinkByUID == null)
			{
				item.EmptySlot();
				item.dirty = true;
				cEntityCharacter.WishLinkUID = -1;
				cEntityCharacter.dirty = true;
				LogFixedIllegalState("character " + data + " in " + item.GetSlotType() + " " + item.UID + " has wishlink " + wishLinkUID + " lost!");
				continue;
			}
			// Matches the producer whose user data id equals the wish link uid, as set by
			// StartActionProducer.
			CBuildingActionProducer cBuildingActionProducer = FindActionProducer(wishLinkUID);
			if (cBuildingActionProducer == null)
			{
				item.EmptySlot();
				item.dirty = true;
				cEntityCharacter.WishLinkUID = -1;
				cEntityCharacter.dirty = true;
				LogFixedIllegalState("For character " + data + " in " + item.GetSlotType() + " " + item.UID + " with wishlink " + wishLinkUID + " there is no CBuildingActionProducer here with that wishlink!");
			}
			else
			{
				list.Add(data);
			}
		}
		List<CBuildingActionProducer> producers = GetProducers<CBuildingActionProducer>();
		foreach (CBuildingActionProducer item2 in producers)
		{
			bool flag = false;
			// Idle producers hold no link and are not checked.
			if (!item2.IsRunning && !item2.IsClaimable())
			{
				continue;
			}
			int userDataId = item2.GetUserDataId();
			CWishLink wishlinkByUID2 = CCharacterManager.Instance.GetWishlinkByUID(userDataId);
			if (wishlinkByUID2 == null)
			{
				LogFixedIllegalState("active CBuildingActionProducer " + item2.uid + " has lost its wishlink!");
				flag = true;
			}
			else if (wishlinkByUID2.CharId != -1 && list.IndexOf(wishlinkByUID2.CharId) == -1)
			{
				int num = -2;
				CEntityCharacter cEntityCharacter2 = CEntityManager.Instance.GetEntityByUID(wishlinkByUID2.CharId) as CEntityCharacter;
				if (cEntityCharacter2 != null)
				{
					num = cEntityCharacter2.WishLinkUID;
				}
				LogFixedIllegalState("The guest " + wishlinkByUID2.CharId + " linked in wishlink of CBuildingActionProducer " + item2.uid + " is not in any of the building's action slots! (wlk: " + wishlinkByUID2.uid + " guest.wlk" + num + ") (might be followup error)");
				flag = true;
			}
			else if (wishlinkByUID2.HorseId != -1 && list.IndexOf(wishlinkByUID2.HorseId) == -1)
			{
				int num2 = -2;
				CEntityCharacter cEntityCharacter3 = CEntityManager.Instance.GetEntityByUID(wishlinkByUID2.HorseId) as CEntityCharacter;
				if (cEntityCharacter3 != null)
				{
					num2 = cEntityCharacter3.WishLinkUID;
				}
				LogFixedIllegalState("The horse " + wishlinkByUID2.HorseId + " linked in wishlink of CBuildingActionProducer " + item2.uid + " is not in any of the building's action slots! (wlk: " + wishlinkByUID2.uid + " horse.wlk" + num2 + ") (might be followup error)");
				flag = true;
			}
			if (flag)
			{
				// EnterDefaultState drops the producer's action; its characters were already
				// released in the first pass or never sat here.
				item2.EnterDefaultState();
			}
		}
	}

	protected override void OnNewStage(int _CurrentStage)
	{
		base.OnNewStage(_CurrentStage);
		TryUpdateSlotVisibility();
	}

	/// <summary>
	/// Does nothing while the building has no visual or the visual has no
	/// CVisualStationarySlotHelper.
	/// </summary>
	public void TryUpdateSlotVisibility()
	{
		if (m_Visual != null)
		{
			CVisualStationarySlotHelper component = m_Visual.GetComponent<CVisualStationarySlotHelper>();
			if (component != null)
			{
				component.UpdateVisibility(GetSlotManager());
			}
		}
	}

	public CSlotManager GetSlotManager()
	{
		return m_SlotManager;
	}

	public int GetNumDefinedSlots(CRTypes.ESlotType t)
	{
		return m_SlotManager.GetNumDefinedSlots(t);
	}

	public int NumUsedSlots(CRTypes.ESlotType t)
	{
		return m_SlotManager.GetNumUsedSlots(t);
	}

	public bool HasFreeSlot(CRTypes.ESlotType t)
	{
		return m_SlotManager.GetFreeSlotOrNull(t) != null;
	}

	public CSlotBase GetFreeSlotOrNull(CRTypes.ESlotType t)
	{
		return m_SlotManager.GetFreeSlotOrNull(t);
	}

	public List<CSlotBase> GetSlots(CRTypes.ESlotType t)
	{
		return m_SlotManager.GetSlots(t);
	}

	public CSlotBase GetSlotById(int id)
	{
		return m_SlotManager.GetSlotById(id);
	}

	public CSlotBase GetSlotUsing(CRTypes.ESlotType t, int value)
	{
		return m_SlotManager.GetSlotUsing(t, value);
	}

	public CSlotBase GetSlotUsingVisitId(CRTypes.ESlotType t, int value)
	{
		return m_SlotManager.GetSlotUsingVisitId(t, value);
	}

	/// <summary>
	/// Convenience overload that discards the chosen slot.
	/// </summary>
	public virtual bool AddEntity(CEntity _Entity)
	{
		CSlotEntityBase slot;
		return AddEntity(_Entity, out slot);
	}

	/// <summary>
	/// Humans go to a HUMAN slot and horses to a HORSE slot. Any other entity uses INVALID, for
	/// which the slot manager decides whether a free slot exists. On failure slot is left null and
	/// the building is not marked dirty.
	/// </summary>
	public virtual bool AddEntity(CEntity _Entity, out CSlotEntityBase slot)
	{
		slot = null;
		if (_Entity == null)
		{
			return false;
		}
		CRTypes.ESlotType t = CRTypes.ESlotType.INVALID;
		if (_Entity is CEntityHuman)
		{
			t = CRTypes.ESlotType.HUMAN;
		}
		if (_Entity is CEntityHorse)
		{
			t = CRTypes.ESlotType.HORSE;
		}
		slot = m_SlotManager.GetFreeSlotOrNull(t) as CSlotEntityBase;
		if (slot != null)
		{
			slot.Entity = _Entity;
			CDralaviaDebug.Log("Use Slot: " + slot.UID);
			dirty = true;
			return true;
		}
		return false;
	}

	/// <summary>
	/// Looks up the slot holding the entity's uid by type. It returns false and logs a warning when
	/// the entity is in no HUMAN or HORSE slot here, or when it is neither a human nor a horse.
	/// </summary>
	public virtual bool RemoveEntityFromSlot(CEntity _Entity)
	{
		if (_Entity == null)
		{
			return false;
		}
		if (_Entity is CEntityHuman)
		{
			CSlotEntityBase cSlotEntityBase = m_SlotManager.GetSlotUsing(CRTypes.ESlotType.HUMAN, _Entity.uid) as CSlotEntityBase;
			if (cSlotEntityBase != null)
			{
				cSlotEntityBase.Entity = null;
				dirty = true;
				return true;
			}
		}
		if (_Entity is CEntityHorse)
		{
			CSlotEntityBase cSlotEntityBase2 = m_SlotManager.GetSlotUsing(CRTypes.ESlotType.HORSE, _Entity.uid) as CSlotEntityBase;
			if (cSlotEntityBase2 != null)
			{
				cSlotEntityBase2.Entity = null;
				dirty = true;
				return true;
			}
		}
		CDralaviaDebug.LogWarning("Entity with uid: " + _Entity.uid + " seems not to be Attached to an EntitySlot!!");
		return false;
	}

	/// <summary>
	/// Both buy methods forward to the slot manager, which reports the result through the callback.
	/// Visibility is refreshed through the DelegateOnSlotBought subscription made in OnInit.
	/// </summary>
	public void TryBuySlot(int id, System.Action<bool> callback)
	{
		m_SlotManager.TryBuySlot(id, callback);
	}

	public void TryBuySlotByType(CRTypes.ESlotType _type, System.Action<bool> callback)
	{
		m_SlotManager.TryBuySlotByType(_type, callback);
	}

	/// <summary>
	/// Returns true as soon as any producer is not ready for production, meaning it is running or
	/// still waiting to be claimed.
	/// </summary>
	public bool HasRunningActionProducer()
	{
		List<CBuildingActionProducer> producers = GetProducers<CBuildingActionProducer>();
		if (producers == null)
		{
			return false;
		}
		foreach (CBuildingActionProducer item in producers)
		{
			if (!item.IsReadyForProduction)
			{
				return true;
			}
		}
		return false;
	}

	public CIngameError CanRecieveBuildingWishAction(CRTypes.ESlotType _type, CCharacterWish _wish)
	{
		return CanRecieveBuildingWishAction(_type, _wish.WishLevel, _wish.WishId, _wish.Char);
	}

	/// <summary>
	/// A horse level is passed on as its negative so that the shared check can tell it from a human
	/// wish level. For example, horse level 3 becomes -3, and with building Level 5 the result is
	/// HORSELEVEL_LOW because 3 &lt; 5. Level 0 stays 0 and passes the level check.
	/// </summary>
	public CIngameError CanRecieveBuildingWishActionHorseCombined(CRTypes.ESlotType _type, CEntityHorse _horse, int _horseLevel, CCharacterWish _humanWish)
	{
		int num = ((_horseLevel != 0) ? ((int)(-_horseLevel)) : 0);
		return CanRecieveBuildingWishAction(_type, num, _humanWish.WishId, _horse);
	}

	/// <summary>
	/// Builds one error by priority. Construction or upgrading returns at once. Then the level
	/// check runs: a negative _level needs a horse level of at least the building Level, and a
	/// positive one must not exceed the building Level. Next comes the free slot check, then the
	/// buy options when the current error is NO_FREE_SLOT, and last, only when still successful, a
	/// ready producer. Example: wish level 6 at building Level 5 with all slots full gives
	/// BUILDINGLEVEL_LOW, which is then forcibly replaced by NO_FREE_SLOT.
	/// </summary>
	private CIngameError CanRecieveBuildingWishAction(CRTypes.ESlotType _type, int _level, int _wishId, CEntityCharacter _char)
	{
		CIngameError cIngameError = CIngameError.NOERROR;
		bool flag = (this as CEntityBuilding).IsInConstructionOrUpgrading();
		if (flag)
		{
			cIngameError.OverrideByHigherPriority(new CIngameError(EIngameError.BLD_IN_CONSTRUCTION, _wishId, this, _type, _char));
			return cIngameError;
		}
		if (_level < 0)
		{
			if (-_level < Level)
			{
				cIngameError.OverrideByHigherPriority(new CIngameError(EIngameError.HORSELEVEL_LOW, _wishId, this, _type, _char));
			}
		}
		else if (_level > Level)
		{
			cIngameError.OverrideByHigherPriority(new CIngameError(EIngameError.BUILDINGLEVEL_LOW, _wishId, this, _type, _char));
		}
		if (GetFreeSlotOrNull(_type) == null)
		{
			cIngameError.OverrideByHigherPriority(new CIngameError(EIngameError.NO_FREE_SLOT, _wishId, this, _type, _char));
			// A full building outranks a low building level here, because the error is replaced
			// outright rather than by priority.
			if (cIngameError.IsError(EIngameError.BUILDINGLEVEL_LOW))
			{
				cIngameError.OverrideError(new CIngameError(EIngameError.NO_FREE_SLOT, _wishId, this, _type, _char));
			}
		}
		// Reached only when NO_FREE_SLOT is the current error; a higher-priority error such as
		// HORSELEVEL_LOW skips the buy checks.
		if (cIngameError.IsError(EIngameError.NO_FREE_SLOT))
		{
			CIngameError cIngameError2 = GetSlotManager().CheckHasBuyableSlot(_type);
			if (!cIngameError2.IsSuccessed)
			{
				// The slot cannot be bought, so the slot manager's reason replaces NO_FREE_SLOT.
				// Then each matching building description is checked for whether another one could
				// be built.
				cIngameError.OverrideError(new CIngameError(cIngameError2.Error, _wishId, this, _type, _char));
				List<BuildingAmountInfo> list = FetchBuildingAmountInfo();
				foreach (BuildingAmountInfo item in list)
				{
					CIngameError cIngameError3 = item.CanBuy();
					if (cIngameError3.IsSuccessed)
					{
						// A buildable building wins. The error then carries that building's wish
						// id instead of the request's wish id, and later entries can no longer
						// lower it.
						cIngameError.OverrideError(new CIngameError(EIngameError.NO_BUILDING_AVAILABLE, CCharacterWishManager.Instance.CalcBuildingWishId(item.id), this, _type, _char));
					}
					else if (!cIngameError.IsError(EIngameError.NO_BUILDING_AVAILABLE) && (!cIngameError.IsError(EIngameError.NOT_BUYABLE_SLOT_LVL) || !cIngameError3.IsError(EIngameError.NO_BUYABLE_BUILDING_LVL)))
					{
						cIngameError.OverrideByHigherPriority(new CIngameError(cIngameError3.Error, _wishId, this, _type, _char));
					}
				}
			}
		}
		if (cIngameError.IsSuccessed)
		{
			bool bResult = false;
			// Any producer ready for production is enough; every producer is still visited.
			ForEachProducerOfType(delegate(CBuildingActionProducer _producer)
			{
				if (_producer != null && _producer.IsReadyForProduction)
				{
					bResult = true;
				}
			});
			if (!bResult)
			{
				cIngameError.OverrideByHigherPriority(new CIngameError(EIngameError.NO_FREE_PRODUCER, _wishId, this, _type, _char));
			}
		}
		return cIngameError;
	}

	/// <summary>
	/// A stable collects one entry for each description in its shop category whose building wish
	/// counts as a stable wish, so other stable types can be offered. Any other building gets a
	/// single entry for its own description. An empty category gives an empty list for stables.
	/// </summary>
	private List<BuildingAmountInfo> FetchBuildingAmountInfo()
	{
		List<BuildingAmountInfo> list = new List<BuildingAmountInfo>();
		string entitieCategoryName = CSingleton<CShopDataCache>.GetInstance().GetEntitieCategoryName(DescriptionContainer.Description.GetId());
		if (this is CEntityStable)
		{
			List<IShopItemDescription> allEntitiesInCategoryOrNull = CSingleton<CShopDataCache>.GetInstance().GetAllEntitiesInCategoryOrNull(entitieCategoryName);
			foreach (CEntityDescription item in allEntitiesInCategoryOrNull)
			{
				if (CCharacterWish.staticIsStableWish(CCharacterWishManager.Instance.CalcBuildingWishId(item.GetId())))
				{
					BuildingAmountInfo buildingAmountInfo = new BuildingAmountInfo();
					buildingAmountInfo.id = item.GetId();
					buildingAmountInfo.maxBuildLevel = item.GetBuildLevelLimit(CPlayerManager.Instance.Level);
					buildingAmountInfo.maxBuild = item.GetBuildLevelLimit(CStaticDataManager.Instance.GetXPLevelTable().GetMaxPlayableLevel());
					buildingAmountInfo.curBuild = CEntityManager.Instance.GetNumStationariesOfType(item.GetId(), true);
					buildingAmountInfo.ClampLessThanNull();
					list.Add(buildingAmountInfo);
				}
			}
		}
		else
		{
			BuildingAmountInfo buildingAmountInfo2 = new BuildingAmountInfo();
			CEntityDescription description = DescriptionContainer.Description;
			buildingAmountInfo2.id = description.GetId();
			buildingAmountInfo2.maxBuildLevel = description.GetBuildLevelLimit(CPlayerManager.Instance.Level);
			buildingAmountInfo2.maxBuild = description.GetBuildLevelLimit(CStaticDataManager.Instance.GetXPLevelTable().GetMaxPlayableLevel());
			buildingAmountInfo2.curBuild = CEntityManager.Instance.GetNumStationariesOfType(description.GetId(), true);
			buildingAmountInfo2.ClampLessThanNull();
			list.Add(buildingAmountInfo2);
		}
		return list;
	}

	/// <summary>
	/// Multiplier applied to wish rewards; 1 by default, overridable by subclasses.
	/// </summary>
	public virtual float GetBuildingEfficiencyXpVc()
	{
		return 1f;
	}

	/// <summary>
	/// All checks (link, characters, slots, ready producer) run before anything changes, so a false
	/// return leaves no state changed. On success it registers the link with BuildingId set to this
	/// building, seats the characters, pays the reward and starts the first ready producer.
	/// </summary>
	public virtual bool LinkBuildingWishAction(CWishLink _link)
	{
		if (_link == null)
		{
			CDralaviaDebug.LogError("Cant Add Building WishLink while given link is null");
			return false;
		}
		CEntityHuman cEntityHuman = ((_link.CharId >= 0) ? (CEntityManager.Instance.GetEntityByUID(_link.CharId) as CEntityHuman) : null);
		CEntityHorse cEntityHorse = ((_link.HorseId >= 0) ? (CEntityManager.Instance.GetEntityByUID(_link.HorseId) as CEntityHorse) : null);
		if (cEntityHuman == null && cEntityHorse == null)
		{
			CDralaviaDebug.LogError("Cant Add Building WishLink while Char and Horse are null");
			return false;
		}
		// Outside a lodge, a guest arriving with a horse needs the horse action slot that shares
		// the guest slot's VisitId, and that slot must be unused. In every other case any free
		// horse action slot is taken.
		CSlotEntityBase cSlotEntityBase = ((cEntityHuman != null) ? (GetFreeSlotOrNull(cEntityHuman.GetActionSlotType()) as CSlotEntityBase) : null);
		CSlotEntityBase cSlotEntityBase2 = null;
		if (cEntityHuman != null && cEntityHorse != null && cSlotEntityBase != null && !(this is CEntityLodge))
		{
			cSlotEntityBase2 = GetSlotUsingVisitId(cEntityHorse.GetActionSlotType(), cSlotEntityBase.VisitId) as CSlotEntityBase;
			if (cSlotEntityBase2 != null && cSlotEntityBase2.IsUsed)
			{
				cSlotEntityBase2 = null;
			}
		}
		else
		{
			cSlotEntityBase2 = ((cEntityHorse != null) ? (GetFreeSlotOrNull(cEntityHorse.GetActionSlotType()) as CSlotEntityBase) : null);
		}
		// Fails when no slot is found, or when either character that is present lacks its slot.
		if ((cSlotEntityBase == null && cSlotEntityBase2 == null) || (cEntityHuman != null && cSlotEntityBase == null) || (cEntityHorse != null && cSlotEntityBase2 == null))
		{
			CDralaviaDebug.LogError("Cant Add Building WishLink while no free Slot is found");
			return false;
		}
		CBuildingActionProducer cBuildingActionProducer = null;
		List<CBuildingActionProducer> producers = GetProducers<CBuildingActionProducer>();
		if (producers == null)
		{
			CDralaviaDebug.LogError("Cant Add Building WishLink while no Action Producer is defined");
			return false;
		}
		for (int i = 0; i < producers.Count && cBuildingActionProducer == null; i++)
		{
			if (producers[i] != null && producers[i].IsReadyForProduction)
			{
				cBuildingActionProducer = producers[i];
			}
		}
		if (cBuildingActionProducer == null)
		{
			CDralaviaDebug.LogError("Cant Add Building WishLink while no Action Producer is free");
			return false;
		}
		_link.BuildingId = uid;
		CCharacterManager.Instance.RegisterWishLink(_link);
		if (cSlotEntityBase != null)
		{
			cSlotEntityBase.Entity = cEntityHuman;
			cEntityHuman.WishLinkUID = _link.uid;
			PlaceCharToVisititPosition(cEntityHuman, cSlotEntityBase.VisitId);
			SEntityWishes wishDefinition = DescriptionContainer.Description.WishDefinition;
			// A guest with a special lodge home wish whose preferred horse matches the
			// accompanying horse gets the reward multiplied by the PreferedHorseMaxBonus value.
			float num = GetBuildingEfficiencyXpVc();
			if (cEntityHuman.CheckIsSpecialLodgeHomeWish && cEntityHuman.CheckPreferedHorseMatch(cEntityHorse, true).IsSuccessed)
			{
				num *= CStaticDataManager.Instance.GetFloat("PreferedHorseMaxBonus");
			}
			CResourceTable table = wishDefinition.m_BuildingWish.m_Reward.GenerateResourceTable(Level);
			CResourceTable resourceTable = cEntityHuman.SpawnResources(table, num);
			cEntityHuman.dirty = true;
			CStatisticsManager.Instance.AddStatisticValue(CStatisticsManager.KEY_TOTAL_GUEST_WISHES_FULFILLED, 1);
			CEntityManager.Instance.NotifyCharacterWishFulfilled(cEntityHuman.GetCharWishClone, this, resourceTable);
		}
		if (cSlotEntityBase2 != null)
		{
			cSlotEntityBase2.Entity = cEntityHorse;
			cEntityHorse.WishLinkUID = _link.uid;
			// When both arrive, the horse stands at the guest's visit point.
			PlaceCharToVisititPosition(cEntityHorse, (cSlotEntityBase != null) ? cSlotEntityBase.VisitId : cSlotEntityBase2.VisitId);
			cEntityHorse.dirty = true;
			// A horse is rewarded and counted only when it comes without a guest. With a guest
			// that has a special lodge home wish, the guest's preferred horse is randomized again
			// for the player's level.
			if (cSlotEntityBase == null)
			{
				SEntityWishes wishDefinition2 = DescriptionContainer.Description.WishDefinition;
				CResourceTable table2 = wishDefinition2.m_BuildingWish.m_Reward.GenerateResourceTable(Level);
				CResourceTable resourceTable2 = cEntityHorse.SpawnResources(table2, GetBuildingEfficiencyXpVc());
				CStatisticsManager.Instance.AddStatisticValue(CStatisticsManager.KEY_TOTAL_HORSE_WISHES_FULFILLED, 1);
				CEntityManager.Instance.NotifyCharacterWishFulfilled(cEntityHorse.GetCharWishClone, this, resourceTable2);
			}
			else if (cEntityHuman.CheckIsSpecialLodgeHomeWish)
			{
				cEntityHuman.GetPreferedHorse().Randomize(CPlayerManager.Instance.Level);
			}
		}
		// The producer must be started before characters are notified, so they receive a running
		// producer.
		StartActionProducer(ref cBuildingActionProducer, ref _link);
		if (cEntityHuman != null)
		{
			cEntityHuman.OnBuildingWishActionStarted(cBuildingActionProducer);
		}
		if (cEntityHorse != null)
		{
			cEntityHorse.OnBuildingWishActionStarted(cBuildingActionProducer);
		}
		TryUpdateSlotVisibility();
		CWishActionKPI wishActionKPI = new CWishActionKPI(EKPIType.WISH_ACTION_STARTED);
		if (cEntityHorse != null)
		{
			wishActionKPI.HorseUID = cEntityHorse.uid;
			wishActionKPI.HorseSlotIdx = cSlotEntityBase2.UID;
		}
		if (cEntityHuman != null)
		{
			wishActionKPI.GuestUID = cEntityHuman.uid;
			wishActionKPI.GuestSlotIdx = cSlotEntityBase.UID;
		}
		wishActionKPI.BuildingID = EntityId;
		wishActionKPI.BuildingUID = uid;
		wishActionKPI.WishLinkUID = _link.uid;
		wishActionKPI.ProducerUID = cBuildingActionProducer.uid;
		CKPIManager.Instance.AddKPI(wishActionKPI);
		dirty = true;
		return true;
	}

	/// <summary>
	/// Scales the producer's base duration by the building level's interaction time factor. Factors
	/// above 1 round up and others round down. For example, 7 s at 1.5 gives 11 s, 7 s at 0.5 gives
	/// 3 s, and 100 s at 1.25 gives 125 s. The link uid becomes the producer's user data id.
	/// </summary>
	protected virtual void StartActionProducer(ref CBuildingActionProducer _actProducer, ref CWishLink _link)
	{
		float interactionTimeFactor = CStaticDataManager.Instance.GetBuildingLevelTable().GetInteractionTimeFactor(Level);
		int secondsTotal;
		STimeSpan descriptionTimeSpan = _actProducer.DescriptionTimeSpan;
		secondsTotal = descriptionTimeSpan.SecondsTotal;
		int b = secondsTotal;
		if (interactionTimeFactor > 1f)
		{
			b += Mathf.CeilToInt((float)b * interactionTimeFactor) - b;
		}
		else
		{
			b += Mathf.FloorToInt((float)b * interactionTimeFactor) - b;
		}
		_actProducer.StartActionProducer(_link.uid, new STimeSpan(b));
	}

	/// <summary>
	/// Returns the first producer whose user data id equals the wish link uid, or null.
	/// </summary>
	public CBuildingActionProducer FindActionProducer(int _wishLinkUID)
	{
		List<CBuildingActionProducer> producers = GetProducers<CBuildingActionProducer>();
		foreach (CBuildingActionProducer item in producers)
		{
			if (item.GetUserDataId() == _wishLinkUID)
			{
				return item;
			}
		}
		return null;
	}

	/// <summary>
	/// When the visit point index is past the visual's defined points, a main building puts the
	/// character at the world origin. Other buildings snap it to the grid tile shifted by the index
	/// along x. For example, GridPosition (10, 4) with index 3 gives (13, 4). The visual is cast to
	/// CVisualStationary here, so Visual must be one.
	/// </summary>
	public virtual void PlaceCharToVisititPosition(CEntityCharacter _char, int _visitPtId)
	{
		if (_char == null)
		{
			return;
		}
		if (_visitPtId >= (Visual as CVisualStationary).GetNumVisitPoints())
		{
			CDralaviaDebug.LogError("Cant repos Char to Visitpos (" + _visitPtId + ") while visitpoint exceeds num defined points on: " + Visual.name);
			if (this is CEntityMainBuilding)
			{
				Vector3 randomPos = new Vector3(0f, 0f, 0f);
				float visitPointYRot = (Visual as CVisualStationary).GetVisitPointYRot(_visitPtId);
				_char.SetVisitPosition(randomPos, visitPointYRot);
			}
			else
			{
				SGridPos gridPosition = GridPosition;
				gridPosition.x += _visitPtId;
				_char.SnapToGrid(CTerrain.TileMap, gridPosition);
			}
		}
		else
		{
			Vector3 visitPointWorldPos = (Visual as CVisualStationary).GetVisitPointWorldPos(_visitPtId);
			float visitPointYRot2 = (Visual as CVisualStationary).GetVisitPointYRot(_visitPtId);
			_char.SetVisitPosition(visitPointWorldPos, visitPointYRot2);
		}
		_char.PlayDefaultIdleSet();
		StartActionAnimation();
	}

	/// <summary>
	/// Hook run after each placement; does nothing here.
	/// </summary>
	public virtual void StartActionAnimation()
	{
	}

	/// <summary>
	/// For action producers it undoes LinkBuildingWishAction. The link is freed first, then each
	/// found character leaves its action slot, and the guest is snapped to the nearest valid grid
	/// tile and set walking. The horse returns to its home slot in its linked building. Each
	/// character keeps its WishLinkUID only when ProcessWishSpecials reports true. Otherwise the
	/// link is cleared and a wish delay producer starts. Other producers go to the base handling.
	/// </summary>
	internal override void OnProducerClaimed(CRProducerBase aProducer)
	{
		int num = -1;
		int num2 = -1;
		if (aProducer is CBuildingActionProducer)
		{
			int userDataId = (aProducer as CBuildingActionProducer).GetUserDataId();
			bool flag = false;
			bool flag2 = false;
			CWishLink wishlinkByUID = CCharacterManager.Instance.GetWishlinkByUID(userDataId);
			if (wishlinkByUID == null)
			{
				CDralaviaDebug.LogError("Action Producer Finished but WishLink not found with linkUID: " + userDataId + " !!!");
				// A missing link aborts before any slot or character is touched.
				return;
			}
			CCharacterManager.Instance.FreeWishLink(wishlinkByUID);
			CEntityHuman cEntityHuman = null;
			CEntityHorse cEntityHorse = null;
			if (wishlinkByUID.CharId >= 0)
			{
				cEntityHuman = CEntityManager.Instance.GetEntityByUIDOrNull(wishlinkByUID.CharId) as CEntityHuman;
				if (cEntityHuman == null)
				{
					CDralaviaDebug.LogError("ActionProducer WishLink [" + userDataId + "] linked human with uid [" + wishlinkByUID.CharId + "] was not found!");
				}
			}
			if (wishlinkByUID.HorseId >= 0)
			{
				cEntityHorse = CEntityManager.Instance.GetEntityByUIDOrNull(wishlinkByUID.HorseId) as CEntityHorse;
				if (cEntityHorse == null)
				{
					CDralaviaDebug.LogError("ActionProducer WishLink [" + userDataId + "] linked horse with uid [" + wishlinkByUID.HorseId + "] was not found!");
				}
			}
			if (cEntityHuman != null)
			{
				if (this is CEntityStationaryWithSlots)
				{
					CSlotEntityBase cSlotEntityBase = GetSlotManager().GetSlotUsing(cEntityHuman.GetActionSlotType(), cEntityHuman.uid) as CSlotEntityBase;
					if (cSlotEntityBase != null)
					{
						cSlotEntityBase.Entity = null;
						num2 = cSlotEntityBase.UID;
					}
				}
				cEntityHuman.ResetHirarchyToBaseCharacter();
				cEntityHuman.PlayDefaultIdleSet();
				cEntityHuman.SnapToGrid(CTerrain.TileMap, CCharacterManager.Instance.FindNearestValidGridPos(GridPosition));
				if (cEntityHuman.GridMover != null)
				{
					cEntityHuman.GridMover.StartWay(true);
				}
				cEntityHuman.EncountWish(true);
				flag = cEntityHuman.ProcessWishSpecials(wishlinkByUID);
				if (!flag)
				{
					cEntityHuman.WishLinkUID = -1;
				}
				cEntityHuman.dirty = true;
			}
			if (cEntityHorse != null)
			{
				if (this is CEntityStationaryWithSlots)
				{
					CSlotEntityBase cSlotEntityBase2 = GetSlotManager().GetSlotUsing(cEntityHorse.GetActionSlotType(), cEntityHorse.uid) as CSlotEntityBase;
					if (cSlotEntityBase2 != null)
					{
						cSlotEntityBase2.Entity = null;
						num = cSlotEntityBase2.UID;
					}
					// A horse in a sleep slot is released as well; the sleep slot's UID then wins
					// as the reported horse slot index.
					CSlotEntityBase cSlotEntityBase3 = GetSlotManager().GetSlotUsing(CRTypes.ESlotType.ACTIONHORSESLEEP, cEntityHorse.uid) as CSlotEntityBase;
					if (cSlotEntityBase3 != null)
					{
						cSlotEntityBase3.Entity = null;
						num = cSlotEntityBase3.UID;
					}
				}
				// The horse's LinkedEntity must be a building with slots, or a GameConfigException
				// is thrown mid-claim after the link and slots were already freed.
				CEntityStationaryWithSlots cEntityStationaryWithSlots = cEntityHorse.LinkedEntity as CEntityStationaryWithSlots;
				if (cEntityStationaryWithSlots == null)
				{
					throw new GameConfigException("Invalid Parent from Horse");
				}
				CSlotEntityBase cSlotEntityBase4 = cEntityStationaryWithSlots.GetSlotManager().GetSlotUsing(cEntityHorse.GetSlotType(), cEntityHorse.uid) as CSlotEntityBase;
				if (cSlotEntityBase4 == null)
				{
					CDralaviaDebug.LogError("Hose is Unlinked");
				}
				else
				{
					cEntityStationaryWithSlots.PlaceCharToVisititPosition(cEntityHorse, cSlotEntityBase4.VisitId);
				}
				// With a guest present, only the guest encounters the wish; a lone horse
				// encounters its own.
				if (cEntityHuman == null)
				{
					cEntityHorse.EncountWish(true);
				}
				flag2 = cEntityHorse.ProcessWishSpecials(wishlinkByUID);
				if (Visual != null && this is CEntityTraining)
				{
					m_iUpdateClainActionProducerTrainingDelay = 2;
				}
				if (!flag2)
				{
					cEntityHorse.WishLinkUID = -1;
				}
				cEntityHorse.dirty = true;
			}
			if (cEntityHuman != null)
			{
				cEntityHuman.OnBuildingWishActionClaimed(aProducer as CBuildingActionProducer);
				if (!flag)
				{
					cEntityHuman.StartWishDelayProducer();
				}
			}
			if (cEntityHorse != null)
			{
				cEntityHorse.OnBuildingWishActionClaimed(aProducer as CBuildingActionProducer);
				if (!flag2)
				{
					cEntityHorse.StartWishDelayProducer();
				}
			}
			// Temporary characters not kept in the save game are destroyed immediately once the
			// action ends.
			if (cEntityHuman != null && cEntityHuman.TmpLinkedNonSaveGameChar != null)
			{
				Object.DestroyImmediate(cEntityHuman.TmpLinkedNonSaveGameChar.gameObject);
				cEntityHuman.TmpLinkedNonSaveGameChar = null;
			}
			if (cEntityHorse != null && cEntityHorse.TmpLinkedNonSaveGameChar != null)
			{
				Object.DestroyImmediate(cEntityHorse.TmpLinkedNonSaveGameChar.gameObject);
				cEntityHorse.TmpLinkedNonSaveGameChar = null;
			}
			TryUpdateSlotVisibility();
			CWishActionKPI wishActionKPI = new CWishActionKPI(EKPIType.WISH_ACTION_CLAIMED);
			if (cEntityHorse != null)
			{
				wishActionKPI.HorseUID = cEntityHorse.uid;
				wishActionKPI.HorseSlotIdx = num;
			}
			if (cEntityHuman != null)
			{
				wishActionKPI.GuestUID = cEntityHuman.uid;
				wishActionKPI.GuestSlotIdx = num2;
			}
			wishActionKPI.BuildingID = EntityId;
			wishActionKPI.BuildingUID = uid;
			wishActionKPI.WishLinkUID = userDataId;
			wishActionKPI.ProducerUID = aProducer.uid;
			CKPIManager.Instance.AddKPI(wishActionKPI);
			dirty = true;
		}
		else
		{
			base.OnProducerClaimed(aProducer);
		}
	}

	/// <summary>
	/// Counts m_iUpdateClainActionProducerTrainingDelay down once per update in training buildings.
	/// On the update that reaches 0, only the first claimable producer re-inits its finished-state
	/// visuals.
	/// </summary>
	public override void OnUpdate()
	{
		base.OnUpdate();
		if (m_iUpdateClainActionProducerTrainingDelay > 0 && this is CEntityTraining)
		{
			m_iUpdateClainActionProducerTrainingDelay--;
			if (m_iUpdateClainActionProducerTrainingDelay == 0)
			{
				List<CBuildingActionProducer> producers = GetProducers<CBuildingActionProducer>();
				if (producers == null)
				{
					return;
				}
				List<CBuildingActionProducer> list = new List<CBuildingActionProducer>();
				foreach (CBuildingActionProducer item in producers)
				{
					if (item.IsClaimable())
					{
						list.Add(item);
					}
				}
				if (list.Count >= 1)
				{
					list[0].ReinitVisualsForFinishedState();
				}
			}
		}
	}

	/// <summary>
	/// The claim button claims only the first claimable producer and skips the base handler. If
	/// none is claimable, the base handler still runs; if there are no producers at all, it returns
	/// without calling it.
	/// </summary>
	public override void OnOverheadButtonPressed(string _elementId, Selectable _button)
	{
		if (_elementId == "claim_actionProducer")
		{
			List<CBuildingActionProducer> producers = GetProducers<CBuildingActionProducer>();
			if (producers == null)
			{
				return;
			}
			foreach (CBuildingActionProducer item in producers)
			{
				if (item.IsClaimable())
				{
					item.TryClaim();
					return;
				}
			}
		}
		base.OnOverheadButtonPressed(_elementId, _button);
	}

	/// <summary>
	/// Empty only when none of the six checked slot types (HUMAN, HORSE, ACTIONHUMAN, ACTIONHORSE,
	/// EXHIBITION, STAFF) has a used slot.
	/// </summary>
	public override bool IsStationaryEmpty()
	{
		if (NumUsedSlots(CRTypes.ESlotType.HUMAN) != 0)
		{
			return false;
		}
		if (NumUsedSlots(CRTypes.ESlotType.HORSE) != 0)
		{
			return false;
		}
		if (NumUsedSlots(CRTypes.ESlotType.ACTIONHUMAN) != 0)
		{
			return false;
		}
		if (NumUsedSlots(CRTypes.ESlotType.ACTIONHORSE) != 0)
		{
			return false;
		}
		if (NumUsedSlots(CRTypes.ESlotType.EXHIBITION) != 0)
		{
			return false;
		}
		if (NumUsedSlots(CRTypes.ESlotType.STAFF) != 0)
		{
			return false;
		}
		return true;
	}

	public override void OnPosChanged()
	{
		ReorganizeCharPositions();
	}

	/// <summary>
	/// Re-places characters after a move or load. Characters in action and other entity slots are
	/// always placed. A character in a human or horse slot is placed when it is linked to another
	/// entity. When linked to this building, it is placed only if this is a lodge whose wish link
	/// points here, or a stable or breedhouse with no wish link. Characters in exhibition slots are
	/// hidden instead.
	/// </summary>
	public void ReorganizeCharPositions()
	{
		m_SlotManager.ForeachSlot(delegate(CSlotBase slot)
		{
			if (slot is CSlotEntityBase)
			{
				CSlotEntityBase cSlotEntityBase = slot as CSlotEntityBase;
				CEntityCharacter cEntityCharacter = cSlotEntityBase.Entity as CEntityCharacter;
				if (cEntityCharacter != null)
				{
					bool flag = true;
					if (slot is CSlotHuman || slot is CSlotHorse)
					{
						CEntity linkedEntity = cEntityCharacter.LinkedEntity;
						if (linkedEntity == this)
						{
							flag = false;
							if (linkedEntity is CEntityLodge && cEntityCharacter.WishLinkUID != -1)
							{
								CWishLink wishlinkByUID = CCharacterManager.Instance.GetWishlinkByUID(cEntityCharacter.WishLinkUID);
								if (wishlinkByUID != null && wishlinkByUID.BuildingId == uid)
								{
									flag = true;
								}
							}
							if (linkedEntity is CEntityStable && cEntityCharacter.WishLinkUID == -1)
							{
								flag = true;
							}
							if (linkedEntity is CEntityBreedhouse && cEntityCharacter.WishLinkUID == -1)
							{
								flag = true;
							}
						}
					}
					else if (slot is CSlotExhibition)
					{
						// Assumes the exhibited character is a horse for the log message.
						CDralaviaDebug.LogError("Hide char: " + (cEntityCharacter as CEntityHorse).GetName());
						cEntityCharacter.VisualCharacter.gameObject.SetActive(false);
						flag = false;
					}
					if (flag)
					{
						PlaceCharToVisititPosition(cEntityCharacter, cSlotEntityBase.VisitId);
					}
				}
			}
		});
	}

	/// <summary>
	/// Returns the highest level among characters in used slots, or -1 when none is found. Resident
	/// HUMAN slots are skipped for main buildings and breedhouses. ACTIONHORSE slots count only
	/// when no ACTIONHUMAN slot is defined at all, used or not. For example, used HORSE slots at
	/// levels 2 and 4 plus a used ACTIONHUMAN slot at level 3 give 4.
	/// </summary>
	public virtual int FetchRequiredMinLevelCharacter()
	{
		int result = -1;
		int b = -1;
		CSlotManager slotManager = GetSlotManager();
		if (slotManager == null)
		{
			return result;
		}
		List<CSlotBase> list = null;
		if (!(this is CEntityMainBuilding) && !(this is CEntityBreedhouse))
		{
			list = slotManager.GetSlots(CRTypes.ESlotType.HUMAN);
			foreach (CSlotBase item in list)
			{
				if (item.IsUsed)
				{
					b = (item as CSlotHuman).Entity.Level;
					if (b > result)
					{
						result = b;
					}
				}
			}
		}
		list = slotManager.GetSlots(CRTypes.ESlotType.HORSE);
		foreach (CSlotBase item2 in list)
		{
			if (item2.IsUsed)
			{
				b = (item2 as CSlotHorse).Entity.Level;
				if (b > result)
				{
					result = b;
				}
			}
		}
		bool flag = false;
		list = slotManager.GetSlots(CRTypes.ESlotType.ACTIONHUMAN);
		foreach (CSlotBase item3 in list)
		{
			flag = true;
			if (item3.IsUsed)
			{
				b = (item3 as CSlotHuman).Entity.Level;
				if (b > result)
				{
					result = b;
				}
			}
		}
		if (!flag)
		{
			list = slotManager.GetSlots(CRTypes.ESlotType.ACTIONHORSE);
			foreach (CSlotBase item4 in list)
			{
				flag = true;
				if (item4.IsUsed)
				{
					b = (item4 as CSlotHorse).Entity.Level;
					if (b > result)
					{
						result = b;
					}
				}
			}
		}
		return result;
	}

	/// <summary>
	/// Default production requirement of -1, which never raises the result of
	/// FetchRequiredMinLevel.
	/// </summary>
	public virtual int FetchRequiredMinLevelProduction()
	{
		return -1;
	}

	/// <summary>
	/// The building needs at least the larger of the character and production requirements; -1 from
	/// both means no requirement.
	/// </summary>
	public virtual int FetchRequiredMinLevel()
	{
		return System.Math.Max(FetchRequiredMinLevelCharacter(), FetchRequiredMinLevelProduction());
	}
}
