/*
 * Runs a timed building action whose caller-supplied integer id is kept in the production-amount
 * field and read back through GetUserDataId. Init chooses between a claim button and auto-claim
 * before base initialisation. StartActionProducer resets the counters, marks the producer running,
 * notifies the owning entity and resets the progress bar; SetDone finishes it. Update holds back
 * the base update while a running producer with produced value coincides with an assignment or
 * drag GUI mode. The four concrete subclasses add nothing beyond a public constructor.
 */
using System;
using UnityEngine;


public abstract class CBuildingActionProducer : CRProducerBase
{
    protected CBuildingActionProducer() { }

    public override void Init(CEntity _Owner)
    {
        m_bAutoClaim = Description.m_bAutoClaim;
                
        if (!m_bAutoClaim)
        {
            SetClaimButton("claim_actionProducer", "OverheadUI/Overhead_Training");
        }
        else
        {
            m_fIconAutoClaimTime = 1.0f;
        }

        m_fIconAutoClaimTime = (m_bAutoClaim) ? 1.0f : 0.0f;
        m_bAutoClaimOnSkip = true;

        // Base initialisation runs last, once the claim settings above are in place.
        base.Init(_Owner);
    }


    /// <summary>
    /// Stores the duration first, so the overload below starts with it.
    /// </summary>
    public void StartActionProducer(int userDataId, STimeSpan _ProductionTime)
    {
        m_TimeSpan = _ProductionTime;
        StartActionProducer(userDataId);
    }


    public void StartActionProducer(int userDataId)
    {
        // Returns without touching the counters or the state when IsAvailable is false.
        if (!this.IsAvailable()) return;
        m_ProducedValue = 0;
        m_ProducedValueClaimed = 0;
        m_ProductionBegin = CProductionManager.Instance.CurrentFrameTime;
        // The id is stored in the amount field and the dataset is zeroed; GetUserDataId returns
        // this value.
        m_iProductionAmount = userDataId;
        m_iProductionDataset = 0;

        CDralaviaDebug.Log("StartActionProducer uid: " + uid);

        State = EState.RUNNING;
        OnStarted();
        
        // Need to notify the owning entity that this producer started!
        m_Owner.OnProducerStarted(this);
        // Refreshes the bar for the new start. When a bar is in use, it is then set with -1 and
        // the cached percentage is reset to 0.
        UpdateProgressBar(SDateTime.Now());
        
        if (m_bUseProgressBar)
        {
            SetProgressBarPercentage(-1.0f, true);
            m_ProgressBarPercentage = 0f;
        }
    }
    
    public int GetUserDataId()
    {
        return m_iProductionAmount;
    }
    
    public override void SetDone()
    {
        if (!this.IsAvailable()) return;
        // Base completion runs before Finish, and both are skipped when the producer is not
        // available.
        base.SetDone();
        Finish();
    }
    

    protected override void Update(SDateTime _Now)
    {
        // Blocking applies only to a running producer whose produced value has reached 1. In every
        // other case, or in any GUI mode outside the list, base.Update runs as usual.
        if (State == EState.RUNNING && m_ProducedValue >= 1)
        {
            if (CGuiHandler.Instance.Mode == CGuiHandler.MODE.ASSIGN_WISH_HUMAN || CGuiHandler.Instance.Mode == CGuiHandler.MODE.ASSIGN_WISH_HORSE ||
                CGuiHandler.Instance.Mode == CGuiHandler.MODE.DRAG_WISH_HUMAN    || CGuiHandler.Instance.Mode == CGuiHandler.MODE.DRAG_WISH_HORSE ||
                CGuiHandler.Instance.Mode == CGuiHandler.MODE.ASSIGN_COMBINEDWISH_HORSE || CGuiHandler.Instance.Mode == CGuiHandler.MODE.DRAG_ASSIGN_COMBINEDWISH_HORSE ||
                CGuiHandler.Instance.Mode == CGuiHandler.MODE.ASSIGN_HORSE_STABLE || CGuiHandler.Instance.Mode == CGuiHandler.MODE.DRAG_HORSE_STABLE ||
                CGuiHandler.Instance.Mode == CGuiHandler.MODE.ASSIGN_FOAL_STABLE || CGuiHandler.Instance.Mode == CGuiHandler.MODE.DRAG_FOAL_STABLE ||
                CGuiHandler.Instance.Mode == CGuiHandler.MODE.ASSIGN_TRAINING_OPEN || CGuiHandler.Instance.Mode == CGuiHandler.MODE.DRAG_ASSIGN_TRAINING_OPEN ||
                CGuiHandler.Instance.Mode == CGuiHandler.MODE.ASSIGN_TRAINING_CLOSED || CGuiHandler.Instance.Mode == CGuiHandler.MODE.DRAG_ASSIGN_TRAINING_CLOSED ||
                CGuiHandler.Instance.Mode == CGuiHandler.MODE.ASSIGN_BREEDING_HORSES || CGuiHandler.Instance.Mode == CGuiHandler.MODE.DRAG_BREEDING_HORSE ||
                CGuiHandler.Instance.Mode == CGuiHandler.MODE.BUYSELL_BREEDING_HORSE ||
                CGuiHandler.Instance.Mode == CGuiHandler.MODE.ASSIGN_EVENT_HORSES || CGuiHandler.Instance.Mode == CGuiHandler.MODE.DRAG_EVENT_HORSE)
                // Action-producer tracker is in conflict with the assignment and drag handling.
                // Temp workaround: Do not finish this producer while the assignment or drag system is in use!!!
            {
                CDralaviaDebug.LogError("TEMP BLOCKING FINISH ACTION-PRODUCER WHILE ASSIGN OR DRAG IN PROGRESS.");
                return;
            }
        }

        base.Update(_Now);
    }
}

public class CBuildingActionProducerA : CBuildingActionProducer
{
    public CBuildingActionProducerA() { }
}

public class CBuildingActionProducerB : CBuildingActionProducer
{
    public CBuildingActionProducerB() { }
}

public class CBuildingActionProducerC : CBuildingActionProducer
{
    public CBuildingActionProducerC() { }
}

public class CBuildingActionProducerD : CBuildingActionProducer
{
    public CBuildingActionProducerD() { }
}
