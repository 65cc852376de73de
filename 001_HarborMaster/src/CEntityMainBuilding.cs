/*
 * Turns free human slots of this building into reception guests. OnUpdate restarts the
 * CBuildingGuestProducer after a one-second delay whenever it is ready and a human slot is free.
 * When the producer is claimed, GenerateCustomer spawns a random human description, and
 * OnCharCreateSuccess slots the character or removes it. ReorganizeGuestSlots then shifts guests
 * into earlier bought slots and places them at visit positions. In a foreign game no reception
 * overhead exists.
 */
using System;
using HarborMaster.KPI;
using UnityEngine;
using UnityEngine.UI;

[System.Reflection.Obfuscation(Exclude = true)]
public class CEntityMainBuilding : CEntityUnmoveable
{
    public CEntityMainBuilding()
    {
	}

	private COverheadElement m_ReceptionOverhead;
	/// <summary>
	/// Seconds left before the guest producer restarts. It counts down only while the producer is
	/// ready and a slot is free, and resets to 1 after each restart.
	/// </summary>
	private float m_GuestProducerRestartDelay = 1f;
	
	public override void CreateVisualObject()
	{
		base.CreateVisualObject();
		if (CEntityManager.Instance.isForeignGameLoaded)
		{
			m_ReceptionOverhead = null;
		}
		else
		{
			m_ReceptionOverhead = Visual.AddOverheadElement("goToReception", "OverheadUI/Overhead_Reception");
			m_ReceptionOverhead.gameObject.SetActive(false);
		}
	}

	protected override void OnBuildingRadialMenu(CBuildingHUDMainParam _params)
	{
		base.OnBuildingRadialMenu(_params);
		_params.AddButton(EBuildingRadialButton.RECEPTION);
	}

	protected override void OnNewStage(int _CurrentStage)
	{
		base.OnNewStage(_CurrentStage);
		// The stage is one ahead of the harbor level, so stage 3 reports a level-up KPI for level
		// 2.
		int aHarborLevel = _CurrentStage - 1;
		CKPI _kpi = new CHarborLevelupKPI(aHarborLevel);
		CKPIManager.Instance.AddKPI(_kpi);
	}

	protected override void OnInit()
	{
		base.OnInit();
	}

    public override void OnPostDeserializedGameDone()
    {
        ReorganizeGuestSlots();
    }

	public override void OnUpdate()
	{
		base.OnUpdate();

		CBuildingGuestProducer producer = GetProducer<CBuildingGuestProducer>();

		if (producer.IsReadyForProduction == true && CheckCanProduceCustomer())
		{
			m_GuestProducerRestartDelay -= Time.deltaTime;
			if (m_GuestProducerRestartDelay <= 0f)
			{
				// The table's generation time is truncated by the int cast, so 12.8 becomes 12.
				producer.Start(new STimeSpan((int) CStaticDataManager.Instance.GetGuestGenerationTable().GetGuestGenerationTime()));
				m_GuestProducerRestartDelay = 1f;
				if (CCombinedGui.CurrentInstance != null)
				{
					CCombinedGui.CurrentInstance.NotifyReceptionChange();
				}
			}
		}
        if(!CEntityManager.Instance.isForeignGameLoaded)
		{
			// The overhead should be visible exactly while at least one human slot is used, and it
			// is toggled only on a mismatch.
			if (m_ReceptionOverhead.gameObject.activeSelf != (NumUsedSlots(CRTypes.ESlotType.HUMAN) > 0))
			{
				m_ReceptionOverhead.gameObject.SetActive(!m_ReceptionOverhead.gameObject.activeSelf);
			}
		}
	}

	public override void OnOverheadButtonPressed(string _elementId, Selectable _button)
	{
		base.OnOverheadButtonPressed(_elementId, _button);
		if (_elementId == "goToReception")
		{
			CCombinedGuiParams cCombinedGuiParams = new CCombinedGuiParams();
			cCombinedGuiParams.InitOpenReception();
			CCombinedGui.OpenCombinedGui(cCombinedGuiParams);
		}
	}

	internal override void OnProducerClaimed(CRProducerBase aProducer)
	{
		if (aProducer is CBuildingGuestProducer)
		{
			GenerateCustomer();
		}
	}
	
	public bool CheckCanProduceCustomer()
	{
		return HasFreeSlot(CRTypes.ESlotType.HUMAN);
	}

	public int GetNumPossibleCustomerSlots()
	{
		return GetNumDefinedSlots(CRTypes.ESlotType.HUMAN);
	}
	
	public bool GenerateCustomer()
	{
		if (!CheckCanProduceCustomer())
		{
			return false;
		}
		var descs = CDescriptionRegistry.Instance.HumanDescriptions;
		if (descs.Count <= 0)
		{
			return false;
		}
		// With int bounds the upper bound is excluded, so rndx lies in 0..Count-1.
		var rndx = UnityEngine.Random.Range(0, descs.Count);

		// Placement happens in OnCharCreateSuccess, so a return of true only means creation was
		// requested.
		CEntityFactory.Instance.CreateAndSpawnCharacter(descs[rndx], OnCharCreateSuccess);
		CCombinedGui harborGui = CCombinedGui.CurrentInstance;
		if (harborGui != null)
		{
			harborGui.NotifyReceptionChange();
		}
		return true;
	}

	private void OnCharCreateSuccess(CEntityCharacterCore _char)
	{
		CSlotEntityBase aFree;
		if (AddEntity(_char, out aFree))
		{
			if (_char is CEntityCharacter)
			{
				(_char as CEntityCharacter).RandomizeCharData();
				(_char as CEntityCharacter).LinkToEntity(this);
			}
			ReorganizeGuestSlots();
		}
		else
		{
			// A character no slot accepts is removed again, so no unplaced guest stays in the
			// world.
			CEntityManager.Instance.RemoveEntity(_char);
		}
	}
	
	public void DismissGuest(int id)
	{
		CDralaviaDebug.LogError("TRY DISMISS_GUEST: " + id);

		var aSlot = (GetSlotById(id)) as CSlotHuman;
		if(aSlot != null)
		{
			var human = aSlot.Entity as CEntityHuman;
			if(human != null)
			{
				RemoveEntityFromSlot(human);
				CEntityManager.Instance.RemoveEntity(human);
				ReorganizeGuestSlots();
			}	
		}
	}
	
	public void ReorganizeGuestSlots()
	{
		var slotsHuman = GetSlots(CRTypes.ESlotType.HUMAN);
		int numGuests = 0;
		// A used slot moves back one position only if the previous slot is free and bought. For
		// example, with slots [bought empty, used], the guest moves to slot 0. numGuests numbers
		// the used slots in order, so guests get visit positions 0, 1, 2 and so on.
		for (int i = 0; i < slotsHuman.Count; ++i)
		{
			if (slotsHuman[i].IsUsed)
			{
				if (i > 0
					&& !slotsHuman[i - 1].IsUsed
					&& slotsHuman[i - 1].Bought)
				{
					(slotsHuman[i - 1] as CSlotHuman).Entity = (slotsHuman[i] as CSlotHuman).Entity;
					(slotsHuman[i] as CSlotHuman).Entity = null;
					PlaceCharToVisititPosition((slotsHuman[i - 1] as CSlotHuman).Entity as CEntityCharacter, numGuests);
				}
				else
				{
					PlaceCharToVisititPosition((slotsHuman[i] as CSlotHuman).Entity as CEntityCharacter, numGuests);
				}
				numGuests += 1;
			}
		}
		CCombinedGui harborGui = CCombinedGui.CurrentInstance;
		if (harborGui != null)
		{
			harborGui.NotifyReceptionChange();
		}
		// The building is marked dirty after every call, even when no guest moved.
		dirty = true;
	}	
}
