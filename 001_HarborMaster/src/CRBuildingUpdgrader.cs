/*
 * Runs an entity's upgrade as a timed producer that leads to stage m_TargetStage. While the
 * producer is RUNNING it shows a construction particle on the owner and puts the owner's other
 * producers into their inactive state. When it leaves RUNNING it sends those producers back to
 * their default state. Claiming happens through the "claimUpgrade" overhead button, or
 * automatically for decorations. A claim tells a building owner the upgrade is ready, logs a KPI,
 * hands out the stage rewards, may start a reward quest, and finally sets this producer inactive.
 * The target stage survives save and load in the userdata2 field.
 */
using System.Collections.Generic;
using UnityEngine;
using HarborMaster;
using HarborMaster.KPI;

[System.Reflection.ObfuscationAttribute(Exclude = true)]
public class CRBuildingUpdgrader : CRProducerBase
{
    /// <summary>
    /// The stage this upgrade leads to. It picks the reward table and reward quest, goes into the
    /// upgrade KPI, is saved as userdata2, and a value of 1 plays the main build-finish sound.
    /// </summary>
    private int m_TargetStage;
    private GameObject m_BuildingParticles;
    
    public CRBuildingUpdgrader()
    {
        // The id "claimUpgrade" must match the id that HandleButtonPressed checks, or the overhead
        // button will not claim.
        SetClaimButton("claimUpgrade", "OverheadUI/Overhead_Finished");
    }
    public override void Init(CEntity _Target)
    {
        // Reward icons created in SpawnReward auto-claim after this many seconds. Ordinary
        // entities wait for a manual claim, but skipping the timer claims automatically. The
        // producer starts in READY, and RC skips use the "RCSkipBuild" globals key.
        m_fIconAutoClaimTime = 1f;

        m_bAutoClaim = false;
        m_bAutoClaimOnSkip = true;
        m_StartMode = CRProducerBase.EStartMode.READY;
        m_bUseProgressBar = true;
        m_rcSkipGlobalsKey = "RCSkipBuild";

        // Decorations are the only owners that claim automatically without the button.
        if (_Target is CEntityDecoration)
        {
            m_bAutoClaim = true;
        }

        base.Init(_Target);
    }
    public override void DeInit()
    {
        base.DeInit();
    }

    public int TargetStage
    {
        get { return m_TargetStage; }
        set { m_TargetStage = value; }
    }

	protected override void OnStarted ()
	{
		base.OnStarted ();
		
		// Rubbles
	    CAudioManager.Instance.Play("sfx_build_main_start");
	}

	protected override void OnFinished()
    {
        base.OnFinished();

        // Building
        if (m_TargetStage == 1)
        {
            // Because m_bAutoClaimOnSkip is set true in Init, a skipped stage-1 upgrade plays no
            // sound here. OnClaim also plays this sound for stage 1.
            if (!m_bAutoClaimOnSkip || !m_bWasSkipped)
            {
                CAudioManager.Instance.Play("sfx_build_main_fin");
            }
        }
    }

    protected override void OnStateChanged(CRProducerBase.EState _stateLeft, CRProducerBase.EState _stateEntered)
    {
        base.OnStateChanged(_stateLeft, _stateEntered);

        // Leaving RUNNING and entering RUNNING are checked separately, so a single transition can
        // undo one set of effects and apply the other. The particle key "aufbau" must be the same
        // in both cases so the removal finds the particle that was added.
        switch (_stateLeft)
        {
            case EState.RUNNING:
                OwnerVisual.RemoveParticle("aufbau");
                Owner.ForEachProducer(_ReActivateProducer);
                break;
        }

        switch (_stateEntered)
        {
            case EState.RUNNING:
                OwnerVisual.AddParticle("aufbau", "Effects/Aufbau", CVisual.EAttachPosition.PARTICLE_POSITION);
                Owner.ForEachProducer(_DeActivateProducer);
                break;
        }
    }

    /// <summary>
    /// Both of these are callbacks for Owner.ForEachProducer. They skip this instance so the
    /// upgrader never deactivates or resets itself while it toggles its siblings.
    /// </summary>
    private void _DeActivateProducer(CRProducerBase _producer)
    {
        if (_producer == this)
        {
            return;
        }
        _producer.SetInactive();
    }
    private void _ReActivateProducer(CRProducerBase _producer)
    {
        if (_producer == this)
        {
            return;
        }
        _producer.EnterDefaultState();
    }

    protected override void OnClaim()
    {
        base.OnClaim();

        // Only building owners get OnUpgradeReady and the KPI. The rewards and the stage-1 sound
        // below apply to any owner.
        CEntityBuilding building = m_Owner as CEntityBuilding;
        if (building != null)
        {
			if(building != null)
				CQuickLinkHandler.Instance.ClearTargetIfEntityTypeMatch(building.GetType());

            building.OnUpgradeReady(this);

            // The KPI records the building's uid and entity id together with the stage just
            // reached.
            CEntityKPI kpi = new CEntityKPI(EKPIType.BUILDING_UPGRADED, building.uid,
                building.EntityId);
            kpi.stage = this.TargetStage;

            CKPIManager.Instance.AddKPI(kpi);
        }
        
        //Spawn shit
        SpawnReward();

        // Building
        if (m_TargetStage == 1)
        {
            CAudioManager.Instance.Play("sfx_build_main_fin");
        }

		// The state is set to INACTIVE only after the rewards have been spawned.
		State = EState.INACTIVE;
    }

    public override CSerializedProducer Serialize()
    {
        CSerializedProducer serialProd = base.Serialize();

        // Serialize and OnDeSerialize must use the same userdata2 slot. Here it is written as an
        // int and cast back to int on load.
        serialProd.userdata2 = m_TargetStage;
                        
        return serialProd;
    }
    public override void OnDeSerialize(CSerializedProducer _serialData)
    {
        base.OnDeSerialize(_serialData);

        m_TargetStage = (int)_serialData.userdata2;
    }

    public override void OnEntityOverheadButtonPressed(string _elementId, UnityEngine.UI.Selectable _button)
    {
        base.OnEntityOverheadButtonPressed(_elementId, _button);

        HandleButtonPressed(_elementId, _button);
    }
    /// <summary>
    /// This is virtual so subclasses can handle more element ids. Here only "claimUpgrade" leads to
    /// Claim().
    /// </summary>
    public virtual void HandleButtonPressed(string _elementId, UnityEngine.UI.Selectable _button)
    {
        if (_elementId == "claimUpgrade")
        {
            Claim();
        }
    }

    private void SpawnReward()
    {
        // Each generated item is credited to the player with an upgrade KPI reason. It then gets a
        // claim icon at the visual's claim position, or at the world origin when the owner has no
        // visual.
        CResourceTable reward = Owner.DescriptionContainer.StationaryDescription.GetStageReward(TargetStage);
        if (reward != null)
        {
            List<CResourceItemData> list = reward.GenerateResourceItems();
            for (int i = 0; i < list.Count; i++)
            {
                CResourceItemData itemData = list[i];
                CPlayerManager.Instance.AdjustResourceAmount(itemData.type, itemData.amount, false, new CResourceKPI(EKPIReason.REASON_UPGRADE, uid, Owner.EntityId));

                Vector3 pos = Vector3.zero;
                if (OwnerVisual != null)
                {
                    pos = OwnerVisual.GetClaimPosition();
                }
                else
                {
                    CDralaviaDebug.LogError("OwnerVisual is null !!!!!!!!!!!!!!!!!!!!");
                }

                CClaimIcon2 icon = CMainGUI.Instance.CreateClaimIcon(itemData, pos, Owner);
                icon.SetIconClaimTime(m_fIconAutoClaimTime);
            }
        }
        // The quest is created only when it is neither completed nor active, so claiming again
        // does not duplicate it.
        string questName = Owner.DescriptionContainer.StationaryDescription.GetStageRewardQuestId(TargetStage);
        if (questName != null)
        {
            CDralaviaDebug.Log("Trying to start stage upgrade reward quest.");
            var questManager = CQuestManager.Instance;
            int id = questManager.GetQuestId(questName);
            if (!questManager.IsQuestCompleted(id)
                && questManager.GetActiveQuestOrNull(id) == null)
            {
                CQuestManager.Instance.CreateAndAddQuest(questName, true);
            }
        }

    }

    /// <summary>
    /// This empty override ignores position changes.
    /// </summary>
    public override void OnPosChanged(SGridPos _NewPos)
    {

    }
}
