/*
 * Drives a staff character through a repeating work cycle and handles what happens when its
 * lifetime runs out. In the idle state a delay producer runs while the character wanders. When
 * that producer finishes, the character picks a target through the overridable
 * FetchRandomDestinationEntity, walks to a tile next to it, and runs a do producer there. When
 * that finishes, it goes back to idle. Producer completions are only recorded in OnProducerClaimed
 * and applied on the next OnUpdate. Characters marked to go leave the cycle and compete through
 * shared static fields for the one rebuy popup. Rebuy cost is scaled by how much lifetime has been
 * used. Subclasses get helpers that pick wish buildings and horses.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using HarborMaster;
using HarborMaster.KPI;

public class CEntityPersonal : CEntityCharacterSpecial
{
    /// <summary>
    /// Top-level state. Invalid is the state until PostInit chooses one. StateIdle runs the delay
    /// producer. StateDoTask runs the task sub-states. MarkToGo stops all work and makes OnUpdate
    /// drive the rebuy popup instead.
    /// </summary>
    protected enum ePersonalState
    {
        Invalid = -1,

        StateIdle = 0,
        StateDoTask,

        MarkToGo
    }

    /// <summary>
    /// Written by OnDeSerialize and read once in PostInit to decide whether the character resumes
    /// as MarkToGo.
    /// </summary>
    private ePersonalState m_ePostInitState = ePersonalState.Invalid;
    private ePersonalState m_ePersonalState = ePersonalState.Invalid;
    /// <summary>
    /// The state whose producer just finished. It is set in OnProducerClaimed, and OnUpdate moves
    /// to the other state and resets this field to Invalid, so the transition runs in the update
    /// rather than inside the producer callback.
    /// </summary>
    private ePersonalState m_ProducerFinishedDelay = ePersonalState.Invalid;

    /// <summary>
    /// Sub-states used only inside StateDoTask. TraceDestination chooses a target. WalkToTask waits
    /// for the grid mover to arrive. DoTask runs the do producer at the target. Nothing is used
    /// whenever no task is active.
    /// </summary>
    protected enum ePersonalTaskState
    {
        Nothing = 0,
        TraceDestination,
        WalkToTask,
        DoTask,
    }

    /// <summary>
    /// Static, so one switch covers every staff character at once.
    /// </summary>
    private static bool s_bDisableTaskHandling = false;

    public static bool DisableTaskHandling
    {
        get
        {
            return s_bDisableTaskHandling;
        }
        set
        {
            // Only the change from false to true does extra work. Every staff character with a
            // destination entity or destination parent gets AbortTask. If a character owns the
            // pending rebuy request, that request is cleared so it can be claimed again once
            // handling is re-enabled. Setting false, or setting true while already true, only
            // stores the value.
            if (value == true && s_bDisableTaskHandling == false)
            {
                s_bDisableTaskHandling = value;
                List<CEntityPersonal> allPersonals = CEntityManager.Instance.GetAllEntitiesOfType<CEntityPersonal>();
                for (int i = 0; i < allPersonals.Count; ++i)
                {
                    CEntityGridObject destinationHorse = allPersonals[i].DestinationEntity;
                    CEntityGridObject destinationStableParent = allPersonals[i].DestinationEntityParent;

                    if (destinationHorse != null || destinationStableParent != null)
                    {
                        allPersonals[i].AbortTask();
                    }
                    if (s_CurOpenRebuyReyuest == allPersonals[i])
                    {
                        ResetOpenRebuyRequest();
                    }
                }
            }
            else
            {
                s_bDisableTaskHandling = value;
            }
        }
    }

    private ePersonalTaskState m_ePersonalTaskState = ePersonalTaskState.Nothing;

    private CPersonalActionDelayProducer m_ActionDelayProducer = null;
    private CPersonalActionDoProducer m_ActionDoProducer = null;

    private CEntityGridObject m_DestinationEntity = null;
    private SGridPos m_DestinationEntityGridPos = SGridPos.Invalid;

    private SGridPos m_DestinationPosition = SGridPos.Invalid;

    private CEntityGridObject m_DestinationParentEntity = null;
    private SGridPos m_DestinationParentEntityGridPos = SGridPos.Invalid;

    /// <summary>
    /// Exposed so the static abort helpers can compare each character's target against a given
    /// object.
    /// </summary>
    public CEntityGridObject DestinationEntity
    {
        get { return m_DestinationEntity; }
    }
    public CEntityGridObject DestinationEntityParent
    {
        get { return m_DestinationParentEntity; }
    }
    /// <summary>
    /// Subclasses return true to enable the idle and task cycle; with the base value false,
    /// PostInit disables both producers and the character only wanders.
    /// </summary>
    public virtual bool DebugLogicImplemented
    {
        get { return false; }
    }

    /// <summary>
    /// Only the top-level state is saved, as its enum name under the "PS" key. Task sub-state and
    /// destination are not saved, so after loading PostInit decides the state again.
    /// </summary>
    public override CSerializedEntity Serialize()
    {
        CSerializedCharacter data = (CSerializedCharacter) base.Serialize();
        if (!data.destroyed)
        {
            data.m_UserData.SetUserData("PS", m_ePersonalState.ToString());
        }

        return data;
    }

    public override void OnDeSerialize(CSerializedCharacter _data)
    {
        base.OnDeSerialize(_data);
        if (!_data.destroyed)
        {
            // A missing key defaults to MarkToGo, so such a save resumes as MarkToGo. Any other
            // stored name leaves m_ePostInitState as Invalid, and PostInit then starts the normal
            // path.
            string personalStateData = _data.m_UserData.GetUserData("PS", ePersonalState.MarkToGo.ToString());
            if (personalStateData == ePersonalState.MarkToGo.ToString())
            {
                m_ePostInitState = ePersonalState.MarkToGo;
            }
        }
        else
        {
            // Destroyed data also resumes as MarkToGo.
            m_ePostInitState = ePersonalState.MarkToGo;
        }
    }

    public override CRTypes.ESlotType GetSlotType()
    {
        return CRTypes.ESlotType.STAFF; // Entity Type
    }
    public override CRTypes.ESlotType GetActionSlotType()
    {
        return CRTypes.ESlotType.STAFF;
    }

    /// <summary>
    /// Resets the walk speed to 0.65 on every start, overriding whatever speed the mover had
    /// before.
    /// </summary>
    protected void StartGridMover(bool bImmediatley)
    {
        if (this.GridMover != null)
        {
            this.GridMover.m_fMoveSpeed = 0.65f;
            this.GridMover.StartWay(bImmediatley);
        }
    }
    protected void StopGridMover()
    {
        if (this.GridMover != null)
        {
            this.GridMover.StopWay();
        }
    }

    public override void PostInit()
    {
        base.PostInit();

        // Producers are cached after base.PostInit, and every later state change relies on these
        // two fields.
        m_ActionDelayProducer = this.GetProducerOrNull<CPersonalActionDelayProducer>();
        m_ActionDoProducer = this.GetProducerOrNull<CPersonalActionDoProducer>();

        // From Invalid, the MarkToGo transition also calls NotifyPosReached(false). The arrival
        // delegate is subscribed only on this branch and the task branch below, so a wander-only
        // character never reacts to fixed positions.
        if (m_ePostInitState == ePersonalState.MarkToGo)
        {
            this.ChangeState(ePersonalState.MarkToGo);
            if (this.GridMover != null)
            {
                this.GridMover.delegateFixedPosReached += OnFixedPosReached;
            }
        }
        else
        {
            CPersonalLifetimeProducer lifetimeProducer = this.GetProducerOrNull<CPersonalLifetimeProducer>();
            // Restarts the lifetime timer only when the producer reports it is in an inactive core
            // state, so a running lifetime keeps its progress.
            if (lifetimeProducer != null && lifetimeProducer.IsInactiveCore)
            {
                lifetimeProducer.Restart();
            }

            if (m_ActionDelayProducer != null && m_ActionDoProducer != null && DebugLogicImplemented == true)
            {
                this.ChangeState(ePersonalState.StateIdle);
                if (this.GridMover != null)
                {
                    this.GridMover.delegateFixedPosReached += OnFixedPosReached;
                }
            }
            else
            {
                // Wander-only path: both producers are stopped so no completion ever reaches
                // OnProducerClaimed, and the character walks immediately.
                if (m_ActionDelayProducer != null)
                {
                    m_ActionDelayProducer.SetInactive();
                }

                if (m_ActionDoProducer != null)
                {
                    m_ActionDoProducer.SetInactive();
                }

                this.StartGridMover(true);
            }
        }
    }

    public override void CreateVisualObject()
    {
        base.CreateVisualObject();
    }

    public override void OnDeInit()
    {
        base.OnDeInit();
    }
    public override void OnPostDeserializedGameDoneChilds()
    {
        base.OnPostDeserializedGameDoneChilds();
    }
    public override bool IsCurrentlyClickable()
    {
        return false;
    }
    public override bool IsCurrentlyDraggable()
    {
        return false;
    }
    public override void OnClickUp()
    {
        base.OnClickUp();
    }
    public override void PlayDefaultIdleSet()
    {
        // A random loop over a single clip, used whenever the character is not walking.
        CAnimSetDefinition newSetClone = new CAnimSetDefinition();
        newSetClone.m_sAnimList.Add("idle_1");
        newSetClone.m_ePlayMode = CAnimSetDefinition.ANIM_PLAY_MODE.RANDOM_LOOP;
        this.VisualCharacter.PlayAnimationSet(newSetClone);
    }

    protected override void OnEmptyClick(CEntity _entity)
    {
        // A click that hit no entity resumes wandering.
        if (_entity == null && this.GridMover != null)
        {
            this.GridMover.StartWay();
        }
    }

    public override void OnDragStart()
    {
        if (GridMover != null)
        {
            GridMover.StopWay();
        }

        // Moving from shop mode into drag-buy mode lets ProcessDropOn accept the drop later.
        if (CGuiHandler.Instance.Mode == CGuiHandler.MODE.PERSONAL_SHOP)
        {
            CGuiHandler.Instance.ChangeMode(CGuiHandler.MODE.DRAG_BUY_PERSONAL);
        }

        base.OnDragStart();
    }
    public override bool TestDropValid(CEntity _dstEntity)
    {
        // Only staff buildings accept this character as a drop.
        if (_dstEntity is CEntityPersonalBuilding)
            return true;

        return false;
    }

    public override void OnDragTraceEnd(SGridPos gridPos)
    {
        base.OnDragTraceEnd(gridPos);
    }

    public override void ProcessDropOn(CEntityStationary _dropOn, bool _bFromManager)
    {
        bool bPlaceDone = false;

        // Placement requires shop or drag-buy mode and a staff building. The character is then
        // snapped to the valid tile nearest the building's grid position, walks again, and is
        // marked dirty.
        if (CGuiHandler.Instance.Mode == CGuiHandler.MODE.PERSONAL_SHOP ||
            CGuiHandler.Instance.Mode == CGuiHandler.MODE.DRAG_BUY_PERSONAL)
        {
            if (TestDropValid(_dropOn))
            {
                SGridPos nearestGridPos = CCharacterManager.Instance.FindNearestValidGridPos(_dropOn.GridPosition);
                SnapToGrid(CTerrain.TileMap, nearestGridPos);
                if (this.GridMover != null)
                {
                    GridMover.StartWay(true);
                }
                this.dirty = true;
                bPlaceDone = true;
            }
        }

        // The GUI callback and the drop sound also run for failed drops; bPlaceDone tells them
        // whether placement happened.
        if (CCombinedGui.CurrentInstance != null)
        {
            CCombinedGui.CurrentInstance.OnDropPersonal(this, _dropOn as CEntityPersonalBuilding, bPlaceDone);
        }

        if (bPlaceDone)
        {
            CGameLogic.currentInstance.PlayDropParticleOnEntity(_dropOn);
        }
        PlayDropSound(bPlaceDone);
    }
    public override string ToStringDetailed() 
    { 
        return base.ToStringDetailed() + " State: " + m_ePersonalState + " TaskState: " + m_ePersonalTaskState + " TaskDisabled: " + DisableTaskHandling;    
    }

    /// <summary>
    /// Returns the result of FindNearestSurroundingPos for the entity, measured from this
    /// character's current visual grid position. A null entity gives Invalid, which
    /// TraceDestination treats as "no task".
    /// </summary>
    private SGridPos FetchRandomPositionArroundEntity(CEntity _entity)
    {
        if (_entity == null) 
            return SGridPos.Invalid;

        SGridPos sGridPosArroundEntity = CCharacterManager.Instance.FindNearestSurroundingPos(VisualCharacter.GridPosition, _entity);

        return sGridPosArroundEntity;
    }

    /// <summary>
    /// Aborts every staff task whose target or target parent is the given object. A null object
    /// does nothing.
    /// </summary>
    public static void AbortTaskForEntity(CEntityGridObject _obj)
    {
        if (_obj == null)
            return;

        List<CEntityPersonal> allPersonals = CEntityManager.Instance.GetAllEntitiesOfType<CEntityPersonal>();
        for (int i = 0; i < allPersonals.Count; ++i)
        { 
            CEntityGridObject destinationHorse = allPersonals[i].DestinationEntity;
            CEntityGridObject destinationStableParent = allPersonals[i].DestinationEntityParent;

            if (destinationHorse == _obj || destinationStableParent == _obj)
            {
                allPersonals[i].AbortTask();
            }
        }
    }

    protected void AbortTask()
    {
        // Invalid and MarkToGo are skipped, so an uninitialised or leaving character is never
        // pulled back into the idle cycle.
        if (m_ePersonalState == ePersonalState.Invalid ||
            m_ePersonalState == ePersonalState.MarkToGo)
        {
            return;
        }

        // Subclasses are told the task failed before StateIdle clears the destination fields.
        NotifyPosReached(false);
        ChangeState(ePersonalState.StateIdle);
    }

    /// <summary>
    /// Turns the character toward the destination's FlipObjectPosition. The y component is zeroed
    /// so only the horizontal heading changes. A zero-length vector is skipped because LookRotation
    /// needs a non-zero direction.
    /// </summary>
    private void ApplyTaskDirection()
    {
        if (m_DestinationEntity.Visual is CVisualGridObject && m_Visual != null)
        {
            CVisualGridObject visualDestination = m_DestinationEntity.Visual as CVisualGridObject;
            Vector3 lookDirection = visualDestination.FlipObjectPosition;
            Vector3 curPos = m_Visual.transform.position;
            Vector3 dir = lookDirection - curPos;
            dir.y = 0;
            if (dir.sqrMagnitude != 0)
            {
                dir.Normalize();
                m_Visual.transform.rotation = Quaternion.LookRotation(dir);
            }
        }
    }
    
    /// <summary>
    /// Run on arrival to check that the task is still valid. The target and stand tile must still
    /// exist. The anchor, meaning the parent if there is one and otherwise the target, must still
    /// sit on the grid position recorded in TraceDestination; for example, a stable recorded at
    /// (3,4) that now sits at (5,4) fails. The stand tile is passed by ref to TestGridValid, so
    /// that call can rewrite m_DestinationPosition.
    /// </summary>
    private bool ValidateDestinationReached()
    {
        // Post Check while traveling
        if (m_DestinationEntity == null)
        { 
            return false;
        }
        if (m_DestinationPosition == SGridPos.Invalid)
        {
            return false;
        }

        if (m_DestinationParentEntity != null)
        {
            if (m_DestinationParentEntity.GridPosition == SGridPos.Invalid)
            {
                return false;
            }
            if (m_DestinationParentEntity.GridPosition != m_DestinationParentEntityGridPos)
            {
                return false;
            }
        }
        else
        {
            if (m_DestinationEntity.GridPosition == SGridPos.Invalid)
            {
                return false;
            }
            if (m_DestinationEntity.GridPosition != m_DestinationEntityGridPos)
            {
                return false;
            }
        }

        if (CCharacterManager.Instance.TestGridValid(ref m_DestinationPosition) == false)
        {
            return false;
        }
        
        return true;
    }

    internal override void OnProducerClaimed(CRProducerBase aProducer)
    {
        base.OnProducerClaimed(aProducer);

        if (aProducer == null)
        {
            return;
        }

        // While MarkToGo, finished producers are ignored so they cannot restart the work cycle.
        // Otherwise only the phase is recorded here, and OnUpdate performs the transition.
        if (m_ePersonalState != ePersonalState.MarkToGo)
        {
            if (aProducer == m_ActionDelayProducer)
            {
                m_ProducerFinishedDelay = ePersonalState.StateIdle;
            }
            else if (aProducer == m_ActionDoProducer)
            {
                m_ProducerFinishedDelay = ePersonalState.StateDoTask;
            }
        }
    }

    public override void OnUpdate()
    {
        base.OnUpdate();
        if (!m_bIsInitialized)
        {
            return;
        }

        // While task handling is disabled, a pending completion drops the character to idle
        // (unless it is MarkToGo) and is then discarded, so a finished delay never starts a task.
        if (DisableTaskHandling)
        {
            if (m_ProducerFinishedDelay != ePersonalState.Invalid)
            {
                if (m_ePersonalState != ePersonalState.MarkToGo)
                {
                    ChangeState(ePersonalState.StateIdle);
                }
                m_ProducerFinishedDelay = ePersonalState.Invalid;
            }

            return;
        }

        if (m_ePersonalState != ePersonalState.MarkToGo)
        {
            // Swaps phases. A finished delay starts a task, and a finished task returns the
            // character to idle, which restarts the delay.
            switch (m_ProducerFinishedDelay)
            {
                case ePersonalState.StateIdle:
                    ChangeState(ePersonalState.StateDoTask);
                    m_ProducerFinishedDelay = ePersonalState.Invalid;
                    break;
                case ePersonalState.StateDoTask:
                    ChangeState(ePersonalState.StateIdle);
                    m_ProducerFinishedDelay = ePersonalState.Invalid;
                    break;
                default:
                    break;
            }
        }
        else
        {
            // Every MarkToGo character calls this each frame, and the shared static fields decide
            // which one owns the popup.
            HandleOpenRebuyRequest(this);
        }
    }

    /// <summary>
    /// Shared by all staff: the countdown in seconds before the popup opens, its reset value, the
    /// character that owns the pending request, and the open popup logic.
    /// </summary>
    private static float s_OpenDelay = 1f;
    private static float s_OpenDelayInitialVal = 1f;
    private static CEntityPersonal s_CurOpenRebuyReyuest = null;
    private static CPersonalRebuyPopupDialog s_OpendPopup = null;

    private static void HandleOpenRebuyRequest(CEntityPersonal _entity)
    {
        // While handling is disabled and no popup is open, the countdown is held at its full
        // value.
        if (s_bDisableTaskHandling && s_OpendPopup == null)
        {
            s_OpenDelay = s_OpenDelayInitialVal;
        }

        if (s_bDisableTaskHandling == false && _entity != null)
        {
            // The first MarkToGo character to call this claims the request. Others do nothing
            // until ResetOpenRebuyRequest clears it, so only one popup can be pending or open at a
            // time.
            if (s_CurOpenRebuyReyuest == null || s_CurOpenRebuyReyuest == _entity)
            {
                if (s_OpendPopup == null)
                {
                    s_CurOpenRebuyReyuest = _entity;
                    // The countdown only runs while no other popup logic is active. At 60 frames
                    // per second, one second takes about 60 such frames.
                    if (CLogicQueueManager.Instance.IsAnyPopupLogicActive() == false)
                    {
                        s_OpenDelay -= Time.deltaTime;
                        if (s_OpenDelay <= 0f)
                        {
                            s_OpenDelay = 0f;

                            CPersonalRebuyPopupDialogParam param = new CPersonalRebuyPopupDialogParam("PersonalRebuyPopup");
                            param.m_bAllowExit = true;
                            param.m_bCloseOnOk = true;
                            param.TitleLocaId = 803050;
                            param.DescriptionLocaId = 803051;
                            param.m_PersonalEntity = _entity;
                            param.m_RebuyData = _entity.GetRebuyData(true);
                            // Storing the popup stops this method from opening a second one.
                            // Nothing in this method clears it; ResetOpenRebuyRequest does.
                            s_OpendPopup = CLogicManager.Instance.AddLogicExclusive<CPersonalRebuyPopupDialog>(param);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Frees the shared request so the next MarkToGo character to update can claim it, starting
    /// again from the full delay.
    /// </summary>
    public static void ResetOpenRebuyRequest()
    {
        s_OpendPopup = null;
        s_CurOpenRebuyReyuest = null;
        s_OpenDelay = s_OpenDelayInitialVal;
    }

    protected override void OnGridMoverStateChanged(CCharacterGridMover.eSTATE _newState)
    {
        // Only MOVE_WAY plays the walk clip; every other mover state falls back to the idle set.
        if (_newState == CCharacterGridMover.eSTATE.MOVE_WAY)
        {
            CAnimSetDefinition newSetClone = new CAnimSetDefinition();
            newSetClone.m_sAnimList.Add("walk");
            newSetClone.m_ePlayMode = CAnimSetDefinition.ANIM_PLAY_MODE.SINGLE;

            VisualCharacter.PlayAnimationSet(newSetClone);
        }
        else
        {
            PlayDefaultIdleSet();
        }
    }

    protected virtual void OnFixedPosReached(bool _bSuccess)
    {
        // Acts only while walking to a task. Arrival moves to DoTask, which checks validity again;
        // a failed walk aborts to idle. Other reports, such as from plain wandering, are ignored.
        if (m_ePersonalTaskState == ePersonalTaskState.WalkToTask)
        {
            if (_bSuccess)
            {
                ChangeTaskState(ePersonalTaskState.DoTask);
            }
            else
            {
                AbortTask();
            }
        }
    }

    protected virtual void ChangeState(ePersonalState _state)
    {
        ePersonalState previousState = m_ePersonalState;

        // The state is assigned before the switch, so nested calls such as TraceDestination
        // already see the new state.
        m_ePersonalState = _state;
        switch (_state)
        {
            case ePersonalState.MarkToGo:
                {
                    m_ActionDoProducer.SetInactive();
                    m_ActionDelayProducer.SetInactive();

                    // The extra notify happens only when this is the first state set, which is the
                    // PostInit path.
                    if (previousState == ePersonalState.Invalid)
                    {
                        NotifyPosReached(false);
                    }

                    m_ePersonalTaskState = ePersonalTaskState.Nothing;
                    m_ProducerFinishedDelay = ePersonalState.Invalid;

                    ClearDestination();
                    StopGridMover();
                    PlayDefaultIdleSet();
                    break;
                }

            case ePersonalState.StateIdle:
                {
                    // Clearing the task stops the mover. StartGridMover below then resumes
                    // wandering, so the character walks while the delay runs.
                    ChangeTaskState(ePersonalTaskState.Nothing);

                    m_ProducerFinishedDelay = ePersonalState.Invalid;

                    m_ActionDoProducer.SetInactive();   

                    StartActionDelayProducer();

                    StartGridMover(true);
                    break;
                }
            case ePersonalState.StateDoTask:
                {
                    m_ActionDelayProducer.SetInactive();
                    m_ActionDoProducer.SetInactive();

                    // The mover stops before tracing. TraceDestination either starts a path or
                    // falls back to StateIdle through a nested ChangeState.
                    StopGridMover();

                    ChangeTaskState(ePersonalTaskState.TraceDestination);
                    break;
                }
        }

        // Every state change marks the entity dirty, whether or not it is saved.
        dirty = true;
    }

    /// <summary>
    /// Sets the idle delay by scaling the configured duration with the level factor of the first
    /// staff building found, using 1 if there is none.
    /// </summary>
    private void StartActionDelayProducer()
    {
        if (m_ActionDelayProducer == null)
        {
            return;
        }

        CEntityPersonalBuilding personalBuilding = CEntityManager.Instance.GetFirstEntityOfType<CEntityPersonalBuilding>();
        float fFactor = 1f;
        if (personalBuilding != null)
        {
            fFactor = CStaticDataManager.Instance.GetBuildingLevelTable().GetPersonalDelayFactor(personalBuilding.Level);
        }

        int intSeconds = m_ActionDelayProducer.DescriptionTimeSpan.SecondsTotal;
        int secsModified = intSeconds;

        // The addition simply yields the scaled value. It is rounded up for factors above 1 and
        // down otherwise: 30 s × 1.25 = 37.5 → 38, and 30 s × 0.5 = 15.
        if (fFactor > 1f)
        {
            secsModified += Mathf.CeilToInt(intSeconds * fFactor) - intSeconds;
        }
        else
        {
            secsModified += Mathf.FloorToInt(intSeconds * fFactor) - intSeconds;
        }
        // Rounding down can reach zero, for example 1 s × 0.4 → 0, so the duration is forced to at
        // least 1 second.
        if (secsModified < 1)
        {
            secsModified = 1;
        }

        // Deactivating and readying before Start makes the producer run the full new duration even
        // if it was already running.
        m_ActionDelayProducer.SetInactive();
        m_ActionDelayProducer.SetReadyForProduction();
        m_ActionDelayProducer.Start(new STimeSpan(secsModified));
    }

    protected virtual void ChangeTaskState(ePersonalTaskState _state)
    {
        m_ePersonalTaskState = _state;

        switch (_state)
        {
            case ePersonalTaskState.Nothing:
                {
                    ClearDestination();
                    StopGridMover();
                    // Stops the do producer so a task left unfinished cannot complete later.
                    m_ActionDoProducer.SetInactive();

                    PlayDefaultIdleSet();
                    break;
                }
            case ePersonalTaskState.TraceDestination:
                {
                    TraceDestination(false);
                    break;
                }
            case ePersonalTaskState.WalkToTask:
                {
                    // This only records the state; progress comes from OnFixedPosReached.
                    break;
                }
            case ePersonalTaskState.DoTask:
                {
                    // On a valid arrival: stop, face the target, restart the do producer, and
                    // notify the subclass. When the do producer finishes, OnProducerClaimed and
                    // OnUpdate return the character to idle.
                    if (ValidateDestinationReached())
                    {
                        StopGridMover();
                        ApplyTaskDirection();
                        m_ActionDoProducer.Restart();
                        NotifyPosReached(true);
                    }
                    else
                    {
                        AbortTask();
                    }
                    break;
                }
        }
    }

    /// <summary>
    /// bDoBeamTo true teleports to the stand tile instead of walking. Every failure path falls back
    /// to StateIdle, which restarts the delay, so a character with nothing to do tries again after
    /// the next delay.
    /// </summary>
    private void TraceDestination(bool bDoBeamTo)
    {
        if (DisableTaskHandling)
        {
            if (m_ePersonalState != ePersonalState.MarkToGo)
            {
                ChangeState(ePersonalState.StateIdle);
            }
            return;
        }
        if (m_ePersonalState == ePersonalState.MarkToGo)
        {
            return;
        }

        // Old destination data is cleared first, so a failed pick leaves no stale anchor behind.
        m_DestinationPosition = SGridPos.Invalid;
        m_DestinationEntityGridPos = SGridPos.Invalid;
        m_DestinationParentEntityGridPos = SGridPos.Invalid;
        m_DestinationParentEntity = null;

        m_DestinationEntity = FetchRandomDestinationEntity();

        if (m_DestinationEntity == null)
        {
            // Found none possible Task for Personal
            ChangeState(ePersonalState.StateIdle);
        }
        else
        {
            CEntityStable linkedStable;
            CEntityBreedhouse linkedBreedhouse;
            CEntityMainBuilding mainBuilding;

            // A horse in a stable or breedhouse, or a human linked to the main building, is served
            // from a tile around the linked building. That building becomes the parent, and its
            // grid position is the anchor checked on arrival.
            if (m_DestinationEntity is CEntityHorse && m_DestinationEntity.LinkedEntity is CEntityStable)
            {
                linkedStable = m_DestinationEntity.LinkedEntity as CEntityStable;

                // The grid positions recorded now are compared later in ValidateDestinationReached
                // to detect moved targets.
                m_DestinationEntityGridPos = new SGridPos(m_DestinationEntity.GridPosition);

                m_DestinationParentEntityGridPos = new SGridPos(linkedStable.GridPosition);
                m_DestinationParentEntity = linkedStable;

                m_DestinationPosition = FetchRandomPositionArroundEntity(linkedStable);
            }
            else if (m_DestinationEntity is CEntityHorse && m_DestinationEntity.LinkedEntity is CEntityBreedhouse)
            {
                linkedBreedhouse = m_DestinationEntity.LinkedEntity as CEntityBreedhouse;

                m_DestinationEntityGridPos = new SGridPos(m_DestinationEntity.GridPosition);

                m_DestinationParentEntityGridPos = new SGridPos(linkedBreedhouse.GridPosition);
                m_DestinationParentEntity = linkedBreedhouse;

                m_DestinationPosition = FetchRandomPositionArroundEntity(linkedBreedhouse);
            }
            else if (m_DestinationEntity is CEntityHuman && m_DestinationEntity.LinkedEntity is CEntityMainBuilding)
            {
                mainBuilding = m_DestinationEntity.LinkedEntity as CEntityMainBuilding;

                m_DestinationEntityGridPos = new SGridPos(m_DestinationEntity.GridPosition);

                m_DestinationParentEntityGridPos = new SGridPos(mainBuilding.GridPosition);
                m_DestinationParentEntity = mainBuilding;

                m_DestinationPosition = FetchRandomPositionArroundEntity(mainBuilding);
            }
            else
            {
                m_DestinationEntityGridPos = new SGridPos(m_DestinationEntity.GridPosition);
                m_DestinationPosition = FetchRandomPositionArroundEntity(m_DestinationEntity);
            }

            bool bEntityValid = false;
            if (m_DestinationParentEntity != null)
            {
                bEntityValid = m_DestinationParentEntityGridPos != SGridPos.Invalid;
            }
            else
            {
                bEntityValid = m_DestinationEntityGridPos != SGridPos.Invalid;
            }

            // A task starts only when both a stand tile and an anchor position exist.
            if (m_DestinationPosition != SGridPos.Invalid && bEntityValid != false)
            {
                if (bDoBeamTo)
                {
                    if (CCharacterManager.Instance.TestGridValid(ref m_DestinationPosition))
                    {
                        SnapToGrid(CTerrainManager.Instance.Terrain.Grid.TileMap, m_DestinationPosition);
                        // The state is set directly rather than through ChangeState, so the
                        // producers stay as DebugTraceActionAndBeamTo left them and dirty is set
                        // by hand.
                        m_ePersonalState = ePersonalState.StateDoTask;
                        ChangeTaskState(ePersonalTaskState.DoTask);
                        dirty = true;
                    }
                    else
                    {
                        ChangeState(ePersonalState.StateIdle);
                    }
                }
                else
                {
                    PlayDefaultIdleSet();

                    if (m_GridMover != null)
                    {
                        // A path that cannot be started returns the character to idle. A started
                        // path waits in WalkToTask for OnFixedPosReached.
                        if (!m_GridMover.StartWayToDestination(m_DestinationPosition))
                        {
                            ChangeState(ePersonalState.StateIdle);
                        }
                        else
                        {
                            ChangeTaskState(ePersonalTaskState.WalkToTask);
                        }
                    }       
                    else
                    {
                        ChangeState(ePersonalState.StateIdle);
                    }
                }
            }
            else
            {
                ChangeState(ePersonalState.StateIdle);
            }
        }
    }
    
    /// <summary>
    /// Debug entry point that only acts from StateIdle. It halts movement and both producers, then
    /// traces a target and teleports there.
    /// </summary>
    public virtual void DebugTraceActionAndBeamTo()
    {
        if (DisableTaskHandling)
            return;

        if (m_ePersonalState == ePersonalState.StateIdle)
        {
            CDralaviaDebug.LogError("Process DebugTraceActionAndBeamTo");

            StopGridMover();
            m_ActionDoProducer.SetInactive();
            m_ActionDelayProducer.SetInactive();

            PlayDefaultIdleSet();

            TraceDestination(true);
        }
        else
        {
            CDralaviaDebug.LogError("Ignore DebugTraceActionAndBeamTo while Action is currently Running or is Invalid!!!");
        }
    }

    /// <summary>
    /// The base returns null, so a staff type that does not override this always goes straight back
    /// to idle.
    /// </summary>
    protected virtual CEntityGridObject FetchRandomDestinationEntity()
    {
        return null;
    }
    /// <summary>
    /// Hook for subclasses. It receives true when work starts at the target, and false on abort or
    /// when entering MarkToGo from Invalid.
    /// </summary>
    protected virtual void NotifyPosReached(bool _bPosReachedValid)
    { 
    
    }
    protected void ClearDestination()
    {
        m_DestinationPosition = SGridPos.Invalid;
        m_DestinationEntityGridPos = SGridPos.Invalid;
        m_DestinationParentEntityGridPos = SGridPos.Invalid;
        m_DestinationParentEntity = null;
        m_DestinationEntity = null;
    }

    /// <summary>
    /// Throws if the character has no lifetime producer. With one second or less remaining, the
    /// full price applies: a clone of the construction cost and the full lifetime duration.
    /// </summary>
    public CPersonalRebuyData GetRebuyData(bool _bComplete)
    {
        CPersonalRebuyData data = new CPersonalRebuyData();

        CPersonalLifetimeProducer producer = this.GetProducerOrNull<CPersonalLifetimeProducer>();
        if (producer == null)
        {
            throw new GameConfigException("GetRebuyData => CPersonalLifetimeProducer is null.");
        }
        int expireSeconds = producer.GetTimeRemain().SecondsTotal;
        if (expireSeconds <= 1)
        {
            _bComplete = true;
        }

        if (_bComplete)
        {
            data.m_Cost = DescriptionContainer.CharacterDescription.m_ConstructionDesc.resourceCosts.Clone();
            data.m_Time = new STimeSpan(producer.DescriptionTimeSpan.SecondsTotal);
        }
        else
        {
            CResourceTable total = DescriptionContainer.CharacterDescription.m_ConstructionDesc.resourceCosts;

            // The partial price is proportional to the lifetime used. With 3600 s total and 900 s
            // remaining, the ratio is 0.75, which gives 2700 s and turns an RC cost of 10 into
            // 7.5.
            float missingRatio = 1f - Mathf.Clamp((float)expireSeconds / (float)producer.DescriptionTimeSpan.SecondsTotal, 0f, 1f);
            // With a full lifetime remaining the ratio is 0, and no cost row or time is set here.
            if (missingRatio > 0f)
            {
                float fTimeMissing = missingRatio * producer.DescriptionTimeSpan.SecondsTotal;
                int iTimePrice = Mathf.CeilToInt(fTimeMissing);
                float fResourceRCPrice = missingRatio * total.GetRowValueByTypeOrNull(CRTypes.EResourceType.RC);
                float fResourceVCPrice = missingRatio * total.GetRowValueByTypeOrNull(CRTypes.EResourceType.VC);

                int iResourceRCPrice = Mathf.FloorToInt(fResourceRCPrice);
                int iResourceVCPrice = Mathf.FloorToInt(fResourceVCPrice);
                // A row is added only if the rounded-down value is positive, but it is charged
                // rounded up. In the example, 7.5 passes the check and is charged as 8.
                if (iResourceRCPrice > 0)
                {
                    data.m_Cost.AddRow(new CResourceTable.CTableRow(CRTypes.EResourceType.RC, Mathf.CeilToInt(fResourceRCPrice)));
                }
                if (iResourceVCPrice > 0)
                {
                    data.m_Cost.AddRow(new CResourceTable.CTableRow(CRTypes.EResourceType.VC, Mathf.CeilToInt(fResourceVCPrice)));
                }
                data.m_Time = new STimeSpan(iTimePrice);
            }
        }

        return data;
    }

    public bool TryRebuyPersonal(bool _bComplete)
    {
        return TryRebuyPersonal(GetRebuyData(_bComplete));
    }

    /// <summary>
    /// Rejects missing data, a time under 1 second, and a combined RC plus VC cost of zero or less,
    /// logging an error and returning false for each.
    /// </summary>
    public bool TryRebuyPersonal(CPersonalRebuyData _data)
    {
        if (_data == null)
        {
            CDralaviaDebug.LogError("TryRebuyPersonal => data is NULL.");
            return false;
        }
        if (_data.m_Time.SecondsTotal < 1)
        {
            CDralaviaDebug.LogError("TryRebuyPersonal => Invalid Time set.");
            return false;
        }
        if (_data.m_Cost.GetRowValueByTypeOrNull(CRTypes.EResourceType.RC) + _data.m_Cost.GetRowValueByTypeOrNull(CRTypes.EResourceType.VC) <= 0)
        {
            CDralaviaDebug.LogError("TryRebuyPersonal => Invalid Cost set.");
            return false;
        }

        // Returning true only means the buy chain started without a pre-ask. The purchase takes
        // effect in BuyChainResultCallback.
        CDialogHelper.HandleBuyChain(CDialogHelper.eBUYCHAIN_PREASK_METHOD.NO_ASK, 803118, -1, _data.m_Cost, null, BuyChainResultCallback);

        return true;
    }
    public void BuyChainResultCallback(CDialogResult result)
    {
        // Nothing happens on cancel or when no lifetime producer exists.
        if (result.m_bOk)
        {
            CPersonalLifetimeProducer producer = this.GetProducerOrNull<CPersonalLifetimeProducer>();
            if (producer != null)
            {
                producer.Restart();

                CResourceKPI KPI_ResourceSpend = new CResourceKPI(EKPIReason.REASON_PERSONAL_BOUGHT, -1, uid);
                // Resources are spent only after the dialog confirms, using the cost table carried
                // by the dialog parameters and tagged with the staff-purchase reason.
                CPlayerManager.Instance.ConsumeResources((result.m_DialogParams as CBuyDialogParams).m_CostTable, KPI_ResourceSpend);

                // Leaving MarkToGo for StateIdle restarts the work cycle.
                ChangeState(ePersonalState.StateIdle);
            }
        }
    }
    public void MarkToGo()
    {
        ChangeState(ePersonalState.MarkToGo);
        this.dirty = true;
    }

    /// <summary>
    /// Finds a building for a character's wish. The wish must be grantable and be a building wish,
    /// and the character must be a human or a horse, which sets the slot type. A special lodge home
    /// wish limits the candidates to the character's linked entity.
    /// </summary>
    protected CEntityBuilding FetchBuildingForAction(CEntityCharacter _entity)
    {
        if (_entity == null)
        { 
            return null;
        }
        if (!_entity.IsCurrentWishGrantable() || !_entity.IsWishBuilding)
        {
            return null;
        }

        bool bEntityHuman = _entity is CEntityHuman;
        bool bEntityHorse = _entity is CEntityHorse;

        if (bEntityHorse == false && bEntityHuman == false)
        {
            return null;
        }

        CRTypes.ESlotType slotType = bEntityHuman ? CRTypes.ESlotType.HUMAN : CRTypes.ESlotType.HORSE;
        int targetWishId = _entity.WishId;

        System.Type targetBuildingType = CCharacterWishManager.Instance.GetBuildingTypeForWish(targetWishId);
        if (targetBuildingType == null)
        {
            return null;
        }

        List<CEntityBuilding> matchingBuildings = new List<CEntityBuilding>();
        List<CEntity> specificBuildingEntities = new List<CEntity>();

        if (_entity.CheckIsSpecialLodgeHomeWish)
        {
            if (_entity.LinkedEntity != null)
            {
                specificBuildingEntities.Add(_entity.LinkedEntity);
            }
        }
        else
        {
            specificBuildingEntities = CEntityManager.Instance.GetAllEntitiesOfType(targetBuildingType);
        }

        foreach (CEntity entity in specificBuildingEntities)
        {
            if (entity is CEntityBuilding)
            {
                CEntityBuilding building = (entity as CEntityBuilding);
                // Candidates must not be under construction or upgrading, must have a free slot of
                // the right type, and must be at least the wish level.
                if (!building.IsInConstructionOrUpgrading() && building.HasFreeSlot(slotType) && building.Level >= _entity.WishLevel)
                {
                    matchingBuildings.Add(building);
                }
            }
        }

        CEntityBuilding resultBuilding = null;
        foreach (CEntityBuilding building in matchingBuildings)
        {
            // The lowest level wins, and ties keep the earliest candidate. With levels 3, 2, 2 and
            // wish level 2, the first level-2 building is chosen.
            if (resultBuilding == null)
            {
                resultBuilding = building;
            }
            else if (building.Level < resultBuilding.Level)
            {
                resultBuilding = building;
            }
        }

        return resultBuilding;
    }

    /// <summary>
    /// Finds a horse for a human whose building wish also needs one. The result is null for any
    /// other kind of character or wish.
    /// </summary>
    protected CEntityHorse FetchHorseForAction(CEntityCharacter _entity)
    {
        if (_entity == null)
        {
            return null;
        }
        if (!_entity.IsCurrentWishGrantable() || !_entity.IsWishBuilding)
        {
            return null;
        }
        if (_entity is CEntityHuman == false)
        {
            return null;
        }
        if (_entity.IsWishSpecialHumanWithHorse == false)
        {
            return null;
        }

        CEntityHuman human = _entity as CEntityHuman;

        List<CEntityHorse> matchingHorses = new List<CEntityHorse>();

        CCharacterManager.Instance.ForeachCharacter<CEntityHorse>(delegate(CEntityHorse horse)
        {
            // A horse qualifies only if it is not a foal, not a pensioneer, has its own wish
            // inactive, and has a negative WishLinkUID.
            if (horse.CheckPropertyFlag(CRTypes.EHorseProperty.IS_FOAL) == false &&
                horse.CheckPropertyFlag(CRTypes.EHorseProperty.IS_PENSIONEER) == false &&
                horse.WishInactive == true && horse.WishLinkUID < 0)
            {
                // Lodge wishes use the human's preferred-horse match. Stroke meadow wishes need a
                // pony at or above the wish level. All other wishes need only that level.
                if (_entity.CheckIsSpecialLodgeHomeWish)
                {
                    if (human.CheckPreferedHorseMatch(horse, false).IsSuccessed)
                    {
                        matchingHorses.Add(horse);
                    }
                }
                else if (_entity.IsStrokeMeadowWish)
                {
                    if (horse.CheckPropertyFlag(CRTypes.EHorseProperty.IS_PONY) &&
                        horse.Level >= human.GetCharWishClone.WishLevel)
                    {
                        matchingHorses.Add(horse);
                    }
                }
                else if (horse.Level >= human.GetCharWishClone.WishLevel)
                {
                    matchingHorses.Add(horse);
                }
            }
        });

        CEntityHorse resultHorse = null;
        // As with buildings, the lowest level wins and the first found keeps ties.
        foreach (CEntityHorse horse in matchingHorses)
        {
            if (resultHorse == null)
            {
                resultHorse = horse;
            }
            else if (horse.Level < resultHorse.Level)
            {
                resultHorse = horse;
            }
        }

        return resultHorse;
    }


    /// <summary>
    /// Links a character to its wish building, plus a horse when the wish needs one, and stops its
    /// walking on success. Each missing piece or failed link returns false.
    /// </summary>
    protected virtual bool ProcessBuildingAction(CEntityCharacter _entity)
    {
        CEntityBuilding buildingEntity = FetchBuildingForAction(_entity);
        CEntityHorse horseEntity = null;

        bool bEntityHuman = _entity is CEntityHuman;
        bool bEntityHorse = _entity is CEntityHorse;

        if (bEntityHorse == false && bEntityHuman == false)
        {
            return false;
        }

        if (buildingEntity == null)
        {
            return false;
        }

        // While building info is shown, the action goes ahead only when that menu's helper points
        // to a different building than the chosen one.
        if (CGuiHandler.Instance.Mode == CGuiHandler.MODE.SHOW_BUILDINGINFO)
        {
            if (CBuildingInfoMenu.CheckForPersonalOpenOnBuildingHelper == null)
            {
                return false;
            }

            if (CBuildingInfoMenu.CheckForPersonalOpenOnBuildingHelper == buildingEntity)
            {
                return false;
            }
        }

        if (_entity.IsWishSpecialHumanWithHorse)
        {
            // A lodge wish must resolve to the building the character is already linked to.
            if (_entity.CheckIsSpecialLodgeHomeWish && _entity.LinkedEntity != buildingEntity)
            {
                return false;
            }

            CDralaviaDebug.LogError("Try Fetch Matching Horse");
            horseEntity = FetchHorseForAction(_entity);

            if (horseEntity == null)
            {
                return false;
            }
        }

        if (buildingEntity != null)
        {
            // A human link carries the character, the building and an optional horse. A horse link
            // carries only the horse's id.
            if (bEntityHuman)
            {
                CWishLink data = new CWishLink();
                data.CharId = _entity.uid;
                data.BuildingId = buildingEntity.uid;

                if (horseEntity != null)
                {
                    data.HorseId = horseEntity.uid;
                }

                if (!buildingEntity.LinkBuildingWishAction(data))
                {
                    return false;
                }
            }
            else
            {
                CWishLink data = new CWishLink();
                data.HorseId = _entity.uid;

                if (!buildingEntity.LinkBuildingWishAction(data))
                {
                    return false;
                }
            }
        }

        if (_entity.GridMover != null)
        {
            _entity.GridMover.StopWay();
        }

        return true;
    }

    /// <summary>
    /// The offline description is looked up by player level and runtime type, so each subclass gets
    /// its own entry. If none exists, the result is an empty table.
    /// </summary>
    public override CResourceTable CalculateOfflineProgress(int _time)
    {
        COfflineCalculationPersonalDesc offlineDesc = CStaticDataManager.Instance.GetOfflineCalculationPersonal(CPlayerManager.Instance.Level, this.GetType());
        if (offlineDesc != null)
        {
            return CalculateOfflineProgress(_time, offlineDesc);
        }

        return new CResourceTable();
    }
    /// <summary>
    /// The base produces an empty table; subclasses override it to return their offline results.
    /// </summary>
    protected virtual CResourceTable CalculateOfflineProgress(int _time, COfflineCalculationPersonalDesc _desc)
    {
        CResourceTable calculatedCostTableSummerized = new CResourceTable();

        CDralaviaDebug.LogError("Process Offline BASE-Manager: " + calculatedCostTableSummerized);
        return calculatedCostTableSummerized;
    }
}
