/*
 * Plays a shared animation for guests whose wish link names a horse character, shows a free-slot
 * overhead button, and exposes cleaning through a CLodgeDirtyProducer. The lodge needs cleaning
 * while that producer is claimable. NotifyCharLeaved restarts the producer when it is not
 * claimable, and DoClean claims it. Each update shows the free-slot overhead only while a human
 * slot is free, the game is not foreign, no cleaning is due and no construction or upgrade runs.
 * Pressing that overhead opens the reception.
 */
using HarborMaster.KPI;
using UnityEngine;
using UnityEngine.UI;

public class CEntityLodge : CEntityBuilding
{
	protected COverheadElement m_OverheadFreeSlot;

	public override void StartActionAnimation()
	{
		m_SlotManager.ForeachSlot(delegate(CSlotBase slot)
		{
			if (slot is CSlotActionHuman)
			{
				CEntityCharacter entityCharacter = (slot as CSlotActionHuman).Entity as CEntityCharacter;
				// Only characters with a non-negative WishLinkUID qualify. The link's HorseId is
				// looked up as a character, and both characters play the same single-play
				// animation set.
				if (!(entityCharacter == null) && entityCharacter.WishLinkUID >= 0)
				{
					CWishLink wishlinkByUID = CCharacterManager.Instance.GetWishlinkByUID(entityCharacter.WishLinkUID);
					if (wishlinkByUID != null)
					{
						CEntityCharacter character = CCharacterManager.Instance.GetCharacter(wishlinkByUID.HorseId);
						if (!(character == null))
						{
							CAnimSetDefinition cAnimSetDefinition = new CAnimSetDefinition();
							cAnimSetDefinition.m_sAnimList.Add("petting_work_lodge_1");
							cAnimSetDefinition.m_ePlayMode = CAnimSetDefinition.ANIM_PLAY_MODE.SINGLE;
							entityCharacter.VisualCharacter.PlayAnimationSet(cAnimSetDefinition);
							entityCharacter.ResetHirarchyToBaseCharacter();
							character.VisualCharacter.PlayAnimationSet(cAnimSetDefinition);
						}
					}
				}
			}
		});
	}

	public override void CreateVisualObject()
	{
		base.CreateVisualObject();
		m_OverheadFreeSlot = Visual.AddOverheadElement("lodgeFreeSlot", "OverheadUI/Overhead_LodgeFreeSlot");
		m_OverheadFreeSlot.gameObject.SetActive(false);
	}

	public override void OnVisualsChanged()
	{
		base.OnVisualsChanged();
		// The visuals were rebuilt, so the overhead element is added again and hidden, as in
		// CreateVisualObject.
		m_OverheadFreeSlot = Visual.AddOverheadElement("lodgeFreeSlot", "OverheadUI/Overhead_LodgeFreeSlot");
		m_OverheadFreeSlot.gameObject.SetActive(false);
	}

	public override string GetBuildingBonusTextForLevel(int _Level)
	{
		string empty = string.Empty;
		// This uses the same clamping as the loading point: below 0 becomes 0, and above
		// MaxSubLevel gives an empty text. The factor shown here is the human wish delay.
		if (_Level < 0)
		{
			_Level = 0;
		}
		if (_Level <= CStaticDataManager.Instance.GetInt("MaxSubLevel"))
		{
		    var table = CStaticDataManager.Instance.GetBuildingLevelTable();
		    float humanWishDelayFactor = table.GetHumanWishDelayFactor(_Level);
			empty = string.Format(CDralaviaLocaManager.GetInstance().Get(21014), GetPercentageStringFromFactor(humanWishDelayFactor));
		}
		return empty;
	}

	public void NotifyCharLeaved()
	{
        var lodgeDirtyProducer = GetProducerOrNull<CLodgeDirtyProducer>();
        if (lodgeDirtyProducer != null && !lodgeDirtyProducer.IsClaimable())
        {
            lodgeDirtyProducer.Restart();
        }
	}

	public bool HasToClean()
	{
        var lodgeDirtyProducer = GetProducerOrNull<CLodgeDirtyProducer>();
        if (lodgeDirtyProducer != null && lodgeDirtyProducer.IsClaimable())
        {
            return true;
        }
        return false;
	}

	public bool DoClean()
	{
        var lodgeDirtyProducer = GetProducerOrNull<CLodgeDirtyProducer>();
        if (lodgeDirtyProducer != null && lodgeDirtyProducer.IsClaimable())
        {
            lodgeDirtyProducer.TryClaim();
        }
        // The result is false in every case, and TryClaim's own result is not passed on.
        return false;
	}

	public override void OnOverheadButtonPressed(string _elementId, Selectable _button)
	{
		base.OnOverheadButtonPressed(_elementId, _button);
		if (_elementId == "CleanLodge")
		{
			CEntityPersonal.AbortTaskForEntity(this);
		}
		if (_elementId == "lodgeFreeSlot")
		{
			CCombinedGuiParams cCombinedGuiParams = new CCombinedGuiParams();
			cCombinedGuiParams.InitOpenReception();
			CCombinedGui.OpenCombinedGui(cCombinedGuiParams);
		}
	}

	public override void OnUpdate()
	{
		base.OnUpdate();
		UpdateOverheadSlotFree();
	}

	protected void UpdateOverheadSlotFree()
	{
		// Before CreateVisualObject has run there is no overhead, so the update is skipped.
		if (!(m_OverheadFreeSlot == null))
		{
			bool flag = GetFreeSlotOrNull(CRTypes.ESlotType.HUMAN) != null;
			flag &= !m_IsResidingInForeignGame;
			flag &= !HasToClean();
			flag &= !IsInConstructionOrUpgrading();
			// SetActive is called only when the wanted state differs, so the per-frame update
			// makes no redundant calls.
			if (m_OverheadFreeSlot.gameObject.activeSelf != flag)
			{
				m_OverheadFreeSlot.gameObject.SetActive(flag);
			}
		}
	}
}
