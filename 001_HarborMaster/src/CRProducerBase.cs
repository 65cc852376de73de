/*
 * Runs one timed production job for an owning entity as a small state machine (INACTIVE, READY,
 * RUNNING, FINISHED, CLAIMED) and keeps the overhead visuals and progress bar in step with it.
 * Init picks a default state from the start mode and either enters it or replays a state loaded
 * from save data. While RUNNING, each update turns the elapsed time into a 0..1 produced value. At
 * 1 it calls Finish, which either claims at once or waits in FINISHED for TryClaim. Claim then
 * goes back to the default state, or to CLAIMED for one-shot producers. Most state changes pass
 * through the State setter, which swaps visuals and notifies the owner and listeners; progress
 * bars come from static pools shared by all producers.
 */
using System;
using System.Collections.Generic;
using Holoville.HOTween;
using UnityEngine;

[System.Reflection.ObfuscationAttribute ( Exclude = true )]
public class CRProducerBase : CFactoryItem
{
    /// <summary>
    /// Chooses the default state in Init: INACTIVE maps to INACTIVE, READY to READY, and AUTOSTART
    /// to RUNNING, which makes the producer restart itself after every claim.
    /// </summary>
    public enum EStartMode
    {
        INACTIVE,
        READY,
        AUTOSTART
    }

    public enum EState
    {
        /// <summary>
        /// NONE means no state has been set or loaded yet; Init uses it to tell a fresh producer
        /// from one restored from save data.
        /// </summary>
        NONE = -1,

        INACTIVE = 0,
        READY = 1,
        RUNNING = 2,
        FINISHED = 3,
        CLAIMED = 4
    }

    /// <summary>
    /// Invoked by the State setter only when the state really changes and the delegate reports
    /// Valid.
    /// </summary>
    public CDralaviaGenericDelegate<Action<CRProducerBase>> delegateStateChanged;

    /// <summary>
    /// Start clamps the amount to at least 1 and the dataset to at least 0; both are serialized and
    /// reused by Restart.
    /// </summary>
    protected int m_iProductionAmount = 1;
    protected int m_iProductionDataset;

    /// <summary>
    /// Set by Init from m_StartMode; IsActive and IsInDefaultState compare against it.
    /// </summary>
    EState m_DefaultState = EState.NONE;
    EState m_State = EState.NONE;
    protected EStartMode m_StartMode = EStartMode.READY;

    protected bool m_bAutoClaim = true;
    protected CEntity m_Owner;

    /// <summary>
    /// m_ProducedValue is the progress fraction from 0 to 1; Claim moves it into
    /// m_ProducedValueClaimed and resets it to 0.
    /// </summary>
    protected float m_Amount;
    protected float m_ProducedValue;
    protected float m_ProducedValueClaimed;
    protected float m_fIconAutoClaimTime = float.MaxValue;

    /// <summary>
    /// m_bAutoClaimOnSkip makes a paid skip claim at once; m_bWasSkipped lets OnFinished drop the
    /// finish sound in that case.
    /// </summary>
    protected bool m_bAutoClaimOnSkip;
    protected bool m_bWasSkipped;
    protected bool m_bUseProgressBar;

    /// <summary>
    /// These flags are checked by IsAvailable and the State setter. m_bOnce makes Claim end in
    /// CLAIMED instead of the default state.
    /// </summary>
    protected bool m_bAvailableInOwnGame = true;
    protected bool m_bAvailableInForeignGame;
    protected bool m_bAvailableInTutorial = true;
    protected bool m_bOnce;

    /// <summary>
    /// A null id means that element is not shown; the ids are set through the three Set... helpers.
    /// </summary>
    private string m_ReadyParticleId;
    private string m_ReadyParticlePrefab;
    private string m_ReadyButtonId;
    private string m_ReadyButtonPrefab;
    private string m_ClaimButtonId;
    private string m_ClaimButtonPrefab;
    protected string m_StartSfxId;
    protected string m_FinishedSfxId;
    protected string m_ClaimSfxId;

    /// <summary>
    /// Makes the first running update snap the progress bar to the current value.
    /// </summary>
    private bool m_FirstUpdate = true;        
    protected STimeSpan m_TimeSpan = STimeSpan.Zero;
    protected STimeSpan m_DescriptionTimeSpan = STimeSpan.Zero;
    /// <summary>
    /// Passed to the skip cost formula when the player shortens production.
    /// </summary>
    protected string m_rcSkipGlobalsKey = "RCSkipProduction";

    protected float m_ProgressBarPercentage;
    protected SDateTime m_ProductionBegin;
    /// <summary>
    /// Time of the last progress bar update; UpdateProgressBar compares it with now to pick the
    /// tween length.
    /// </summary>
    private SDateTime m_LastUpdate = SDateTime.Invalid;

    private CProducerDescription m_Desc;
    protected COverheadElement m_FinishdClaimOverhead;

    private CVisual m_Visual;
    /// <summary>
    /// Borrowed from the static pool. Every path that drops it calls ReturnProgressBar first and
    /// then sets it to null.
    /// </summary>
    private CInsceneProducerProgress m_ProgressBar;
    
    public string RCSkipGlobalsKey
    {
        get { return m_rcSkipGlobalsKey; }
        set { m_rcSkipGlobalsKey = value; }
    }

    public COverheadElement       QuicklinkGetFinishedClaimOverhead() { return m_FinishdClaimOverhead; }
    public CInsceneProducerProgress QuicklinkGetProgressBar() { return m_ProgressBar; }
    
    // accessors
    public CEntity Owner { get { return m_Owner; } }
    public CVisual OwnerVisual { get { CheckVisual(); return m_Visual; } }
    public CProducerDescription Description { get { return m_Desc; } }
    public int ProductionDataset { get { return m_iProductionDataset; } }

    // helpers
    public void SetClaimButton(string _buttonId, string _prefab)
    {
        m_ClaimButtonId = _buttonId;
        m_ClaimButtonPrefab = _prefab;
    }

    public void SetReadyForProductionParticle(string _particleId, string _prefab)
    {
        m_ReadyParticleId = _particleId;
        m_ReadyParticlePrefab = _prefab;
    }

    public void SetReadyForProductionButton(string _buttonId, string _prefab)
    {
        m_ReadyButtonId = _buttonId;
        m_ReadyButtonPrefab = _prefab;
    }

    public bool IsAutoStart { get { return m_StartMode == EStartMode.AUTOSTART; }}
    public bool IsAutoClaim { get { return m_bAutoClaim; }}
    public float Amount { get { return m_Amount; } }
    /// <summary>
    /// Scales the amount to one minute of production. For example, 10 units over 120 seconds gives
    /// 10 / 120 * 60 = 5. With a zero duration the raw amount is returned.
    /// </summary>
    public float AmountPerMinute {  get { if (m_TimeSpan.SecondsTotal != 0) { return (m_Amount / m_TimeSpan.SecondsTotal) * 60f; } return m_Amount; } }
    public STimeSpan TimeSpan { get { return m_TimeSpan; } }
    public STimeSpan DescriptionTimeSpan { get { return m_DescriptionTimeSpan; } }
    public int SecondsForProduction { get { return m_TimeSpan.SecondsTotal; } }
    public SDateTime ProductionBegin { get { return m_ProductionBegin; } }
    public bool IsInDefaultState { get { return m_State == m_DefaultState; } }
    public bool IsOnce { get { return m_bOnce; } }

    public bool IsReadyForProduction { get { return m_State == EState.READY; } }
    public virtual bool IsInactiveCore { get { return m_State == EState.INACTIVE; } }
    public virtual bool IsRunning { get { return m_State == EState.RUNNING; } }
    public virtual bool IsFinished { get { return m_State == EState.FINISHED; } }
    public virtual bool IsClaimed { get { return m_State == EState.CLAIMED; } }


    /// <summary>
    /// INACTIVE is never active and RUNNING always is. Any other state counts as active only when
    /// it differs from the default. So a READY-start producer sitting in FINISHED is active, but
    /// one sitting in READY is not.
    /// </summary>
    public bool IsActive { get {
            if (m_State == EState.INACTIVE) { return false; }
            if (m_State == EState.RUNNING) { return true; }
            return m_State != m_DefaultState;
        } }

    /// <summary>
    /// Unlike TryClaim, this also needs a positive produced value.
    /// </summary>
    public bool IsClaimable() { return m_State == EState.FINISHED && m_ProducedValue > 0f; }

    /// <summary>
    /// Reads the owner's foreign-game flag, so Owner must already be set by Init. In the tutorial,
    /// producers without m_bAvailableInTutorial stay unavailable.
    /// </summary>
    public virtual bool IsAvailable()
    {
        if (Owner.m_IsResidingInForeignGame && !m_bAvailableInForeignGame)
            return false;

        if (!Owner.m_IsResidingInForeignGame && !m_bAvailableInOwnGame)
            return false;

        if (!m_bAvailableInTutorial && !CQuestManager.Instance.IsTutorialCompleted())
            return false;

        return true;
    }

    // let the BuildingFactory guide you through!
    public virtual void Init(CEntity _Owner)
    {
        m_Owner = _Owner;
        m_Visual = GetVisual();

        // An unavailable producer is forced to the INACTIVE start mode, so its default state is
        // INACTIVE. The State setter always accepts that value.
        if (!IsAvailable())
        {
            m_StartMode = EStartMode.INACTIVE;
        }

        // set up the default state
        switch (m_StartMode)
        {
            case EStartMode.INACTIVE:         m_DefaultState = EState.INACTIVE; break;
            case EStartMode.READY:            m_DefaultState = EState.READY; break;
            case EStartMode.AUTOSTART:        m_DefaultState = EState.RUNNING; break;
        }

        // if the current state of the building producer is NONE, then it means
        // nothing has been loaded from save game. use a default state
        if (m_State == EState.NONE)
        {
            EnterDefaultState();
            // After entering the default state, IsActive is false unless the state is RUNNING, so
            // only an autostarting producer is marked for saving here.
            dirty = IsActive;
        }
        else // use initial state from maprepo / save game
        {
            String debugStr;

            if (m_State == EState.RUNNING)
            {
                if (m_ProductionBegin > SDateTime.Now())
                {
                    debugStr = "FIXED: Producer " + GetType().Name + " " + uid + " starts in the future: " + m_ProductionBegin + " - Reseting to Now()";
                    CDralaviaDebug.LogError(debugStr);
                    HarborMaster.CGameServiceHelper.HTTPLogError(debugStr);
                    m_ProductionBegin = SDateTime.Now();
                    dirty = true;
                }

                // Progress is recomputed from the wall clock, so a producer loaded mid-production
                // resumes at the right fraction. With a zero duration the value stays as it is,
                // and Update later sets it to 1.
                STimeSpan producedTime = SDateTime.Now() - m_ProductionBegin;
                if (m_TimeSpan != STimeSpan.Zero)
                {
                    m_ProducedValue = CalcProducedValue(producedTime);
                }
            }
            else if(m_State == EState.FINISHED)
            {
                // A loaded FINISHED producer gets a full value so that IsClaimable holds.
                m_ProducedValue = 1.0f;
            }

            // m_State was written directly by deserialization. Stepping through NONE makes the
            // setter tear down and rebuild visuals for the loaded state and send change
            // notifications. The dirty flag is restored so this replay alone does not mark the
            // producer for saving. If the setter rejects the state for the current game mode, both
            // assignments do nothing.
            bool wasDirty = dirty;
            
            EState cachedState = m_State;
            State = EState.NONE;
            State = cachedState;

            dirty = wasDirty;
        }
    }

    // can be overridden by derived classes
    protected virtual CVisual GetVisual()
    {
        return m_Owner.Visual;
    }

    // used to reset back to the default state without telling the produced value
    public void EnterDefaultState()
    {
        switch (m_StartMode)
        {
            case EStartMode.INACTIVE:     SetInactive(); break;
            case EStartMode.READY:        SetReadyForProduction(); break;
            case EStartMode.AUTOSTART:    Restart(); break;
        }
    }


    public virtual void DeInit()
    {
        EState cachedState = m_State;
        // Written directly, bypassing the setter, so no visuals are removed and no state-change
        // callbacks fire.
        m_State = EState.INACTIVE;

        if(m_State != cachedState)
        {
            dirty = true;
        }


        if (m_ProgressBar != null) // cannot get it again since they are destroyed for inactive buildings
        {
            ReturnProgressBar(m_ProgressBar);
            m_ProgressBar = null;
        }
    }

    void Start()
    {
        Start(0, 1);
    }

    /// <summary>
    /// Core start used by the public overloads, which set m_ProductionBegin and m_TimeSpan
    /// beforehand. Example: Amount 0 becomes 1 and subProduct -2 becomes 0.
    /// </summary>
    void Start(int subProduct, int Amount)
    {
        if (!IsAvailable())
            return;

        this.m_iProductionAmount    = Mathf.Max(1, Amount);
        this.m_iProductionDataset   = Mathf.Max(0, subProduct);

        // Entering RUNNING makes the setter build the running visuals, including a pooled bar when
        // m_bUseProgressBar is set.
        State = EState.RUNNING;

        m_bWasSkipped = false;

        OnStarted();
        m_Owner.OnProducerStarted(this);

        UpdateProgressBar(SDateTime.Now());

        // The bar is reset at once and the cached percentage zeroed, so later tweens start from 0.
        if (m_bUseProgressBar)
        {
            SetProgressBarPercentage(-1f, true);
            m_ProgressBarPercentage = 0f;
        }
        else
        {
            SetHasProgressBarVisible(false);
        }

        // Durations under one second finish at once; an autostarting producer with auto claim is
        // only marked done here and finishes on the next update.
        if (m_TimeSpan.SecondsTotal < 1)
        {
            SetDone();
            // With a zero duration under auto claim and autostart, calling Finish here would run
            // Claim, EnterDefaultState and Restart and come straight back into this method.
            // Update's Finish breaks that chain.
            if (!(m_bAutoClaim && IsAutoStart))
            {
                Finish();
            }
        }
    }

    public void Start(STimeSpan _ProductionTime)
    {
        Start(_ProductionTime, 0, 1);
    }

    /// <summary>
    /// Resets both produced values and takes the start time from the production manager's frame
    /// time, not the wall clock.
    /// </summary>
    public void Start(STimeSpan _ProductionTime, int subProduct, int Amount)
    {
        if (!IsAvailable())
            return;

        m_ProducedValue      = 0f;
        m_ProducedValueClaimed     = 0f;

        this.m_ProductionBegin = CProductionManager.Instance.CurrentFrameTime;
        this.m_TimeSpan        = _ProductionTime;
        Start(subProduct, Amount); 
    }

    /// <summary>
    /// Reuses the current m_TimeSpan, dataset and amount. It always marks the producer dirty, even
    /// when Start had nothing to change.
    /// </summary>
    public void Restart()
    {
        if (!IsAvailable())
            return;

        m_ProducedValue      = 0f;
        m_ProducedValueClaimed     = 0f;

        this.m_ProductionBegin = CProductionManager.Instance.CurrentFrameTime;
        UpdateProgressBar(SDateTime.Now());
        Start(m_iProductionDataset, m_iProductionAmount);
        dirty = true;
    }

    public void SetInactive()
    {
        State = EState.INACTIVE;
    }

    public void SetClaimed()
    {
        if (!IsAvailable())
            return;

        State = EState.CLAIMED;
    }

    /// <summary>
    /// Acts only on CForeignGameProducer instances. It switches the start mode to INACTIVE for
    /// good, so later EnterDefaultState calls keep the producer inactive. Visuals of every state
    /// are removed because the setter only tears down the state it leaves.
    /// </summary>
    public void SetHelpInactive()
    {
        if (!IsAvailable()) { return;}
        if (!(this is CForeignGameProducer)) { return; }

        if (m_Owner is HarborMaster.CEntityExacavatable)
        {
            (m_Owner as HarborMaster.CEntityExacavatable).HelpProducerDisabled = true;
        }

        m_StartMode = EStartMode.INACTIVE;

        SetInactive();
        DeInitVisualsForState(EState.RUNNING);
        DeInitVisualsForState(EState.READY);
        DeInitVisualsForState(EState.FINISHED);
        DeInitVisualsForState(EState.CLAIMED);
    }

    public void SetReadyForProduction()
    {
        if (!IsAvailable())
            return;

        State = EState.READY;
        OnReadyForProduction();
        m_Owner.OnProducerReadyForProduction(this);
    }

    /// <summary>
    /// Both paths notify the owner of the finish first. With auto claim the producer never enters
    /// FINISHED; Claim moves it straight to its default state or to CLAIMED.
    /// </summary>
    protected void Finish()
    {
        if (m_bAutoClaim)
        {
            OnFinished();
            m_Owner.OnProducerFinished(this);
            Claim();
        }
        else
        {
            State = EState.FINISHED;
            OnFinished();
            m_Owner.OnProducerFinished(this);
        }
    }

    // AutoClaim normally calls this function immediately, 
    // if not AutoCLaim it is can be called from outside.
    public bool TryClaim()
    {
        if (!IsAvailable())
            return false;

        if (m_State == EState.FINISHED)
        {
            Claim();
            return true;
        }

        return false;
    }

    protected void Claim()
    {
        CDralaviaDebug.Log("Claim: " + GetType().Name);
        // The claimed amount is stored before OnClaim and the owner callback run, so they can read
        // it from m_ProducedValueClaimed.
        m_ProducedValueClaimed = m_ProducedValue;
        m_ProducedValue = 0.0f;

        OnClaim();
        m_Owner.OnProducerClaimed(this);

        if (IsOnce)
        {
            SetClaimed();
        }
        else
        {
            EnterDefaultState();
        }
    }

    /// <summary>
    /// Any value other than INACTIVE is silently dropped when the producer is not allowed in the
    /// current game mode; this check uses the entity manager's flag, not the owner's. Visuals are
    /// always rebuilt, even when the state does not change. Dirty marking and notifications happen
    /// only on a real change.
    /// </summary>
    public EState State
    {
        get { return m_State; }
        protected set
        {
            if (value != EState.INACTIVE)
            {
                if (CEntityManager.Instance.isForeignGameLoaded)
                {
                    if (!m_bAvailableInForeignGame)
                        return;
                }
                else if (!m_bAvailableInOwnGame)
                {
                    return;
                }
            }
        
            // OwnerVisual fetches the visual lazily through CheckVisual.
            if (OwnerVisual != null)
            {
                DeInitVisualsForState(m_State);
            }

            EState old = m_State;
            m_State = value;

            if (OwnerVisual != null)
            {
                InitVisualsForState(m_State);
            }

            if (m_State != old)
            {
                dirty = true;
                OnStateChanged(old, m_State);
                m_Owner.OnProducerStateChanged(this, old, m_State);

                if (delegateStateChanged != null && delegateStateChanged.Valid)
                {
                    delegateStateChanged.Invoke(this);
                }
            }
        }
    }

    // Progress Bar Helper Functions
    protected void SetHasProgressBarVisible(bool _Visible)
    {
        if (_Visible)
        {
            if (m_ProgressBar == null)
                m_ProgressBar = GetProgressBar();
        }
        else
        {
            if (m_ProgressBar != null)
            {
                ReturnProgressBar(m_ProgressBar);
                m_ProgressBar = null;
            }
        }

        OwnerVisual.SetHasProgressBarVisible(_Visible);
    }

    /// <summary>
    /// m_ProgressBar must already exist; InitVisualsForState calls this only right after making the
    /// bar visible.
    /// </summary>
    void SetProgressBarMainButtonVisible(bool _Visible)
    {
        m_ProgressBar.SetMainButtonVisible(_Visible);
        OwnerVisual.OverheadUIDirty = true;
    }
    /// <summary>
    /// Adds the claim element again without removing the existing one first.
    /// </summary>
    public void ReinitVisualsForFinishedState()
    {
        if (m_State == EState.FINISHED)
        {
            InitVisualsForState(m_State);
        }
    }

    /// <summary>
    /// Only RUNNING, READY and FINISHED have visuals. For RUNNING the main bar button appears only
    /// for durations over 20 seconds, so 30 seconds shows it and 20 does not.
    /// </summary>
    void InitVisualsForState(EState _state)
    {
        CVisual visual = OwnerVisual;

        switch (_state)
        {
            case EState.RUNNING:
                if (m_bUseProgressBar)
                {
                    SetHasProgressBarVisible(true);
                    SetProgressBarPercentage(-1f, true);
                    SetProgressBarMainButtonVisible(m_TimeSpan.SecondsTotal > 20);
                }
                else
                {
                    SetHasProgressBarVisible(false);
                }
                break;

            case EState.READY:
                if (m_ReadyButtonId != null)
                {
                    visual.AddOverheadElement(m_ReadyButtonId, m_ReadyButtonPrefab);
                }

                if (m_ReadyParticleId != null)
                {
                    visual.AddParticle(m_ReadyParticleId, m_ReadyParticlePrefab, CVisual.EAttachPosition.CLAIM_POSITION);
                }
                break;

            case EState.FINISHED:
                if (m_ClaimButtonId != null)
                {
                    // Kept so QuicklinkGetFinishedClaimOverhead can return it; subclasses may
                    // adjust it through ModifyOverheadObject.
                    m_FinishdClaimOverhead = visual.AddOverheadElement(m_ClaimButtonId, m_ClaimButtonPrefab);
                    ModifyOverheadObject(m_FinishdClaimOverhead);
                }
                break;
        }
    }

    protected virtual void ModifyOverheadObject(COverheadElement element)
    {
        //base implementation has nothing to do here, can be overwritten somewhere else
    }

    /// <summary>
    /// Mirrors InitVisualsForState. RUNNING without a progress bar has nothing to remove.
    /// </summary>
    void DeInitVisualsForState(EState _state)
    {
        switch (_state)
        {
            case EState.RUNNING:
                if (m_bUseProgressBar)
                {
                    SetHasProgressBarVisible(false);
                }
                break;

            case EState.READY:
                if (m_ReadyButtonId != null)
                {
                    OwnerVisual.RemoveOverheadElement(m_ReadyButtonId);
                }

                if (m_ReadyParticleId != null)
                {
                    OwnerVisual.RemoveParticle(m_ReadyParticleId);
                }
                break;

            case EState.FINISHED:
                if (m_ClaimButtonId != null)
                {
                    OwnerVisual.RemoveOverheadElement(m_ClaimButtonId);
                }
                break;
        }
    }

    public float GetPercentage()
    {
        return m_ProducedValue;
    }

    /// <summary>
    /// Start plus duration minus the frame time, which goes negative once overdue. Example: begin
    /// 100, span 60, now 130 gives 30.
    /// </summary>
    public STimeSpan GetTimeRemain()
    {
        return (m_ProductionBegin + m_TimeSpan) - CProductionManager.Instance.CurrentFrameTime;
    }

    public void SetTimeRemain(STimeSpan _timeRemain)
    {
        // The inverse of GetTimeRemain. With now 130, span 60 and remain 10, the begin becomes 80,
        // and GetTimeRemain then yields 10 again.
        m_ProductionBegin = CProductionManager.Instance.CurrentFrameTime - m_TimeSpan + _timeRemain;
        dirty = true;
    }

    /// <summary>
    /// Only fills the produced value; the next Update of a RUNNING producer sees 1 and calls
    /// Finish.
    /// </summary>
    public virtual void SetDone()
    {
        if (!IsAvailable())
            return;

        m_ProducedValue = 1f;
    }

    public void OnUpdate(SDateTime _Now)
    {
        CheckVisual();
        Update(_Now);
    }

    /// <summary>
    /// Finishing lags by one update: the update that raises the value to 1 only stores it, and the
    /// following one calls Finish. A zero duration counts as done at once.
    /// </summary>
    protected virtual void Update(SDateTime _Now)
    {
        if (State == EState.RUNNING)
        {
            if (m_ProducedValue >= 1.0f)
            {
                Finish();
            }
            else
            {
                STimeSpan producedTime = _Now - m_ProductionBegin;
                if (m_TimeSpan != STimeSpan.Zero)
                {
                    m_ProducedValue = CalcProducedValue(producedTime);
                }
                else
                {
                    m_ProducedValue = 1.0f;
                }
            }

            if (m_FirstUpdate)
            {
                m_FirstUpdate = false;
                ProgressBarPercentage = GetPercentage();
            }

            UpdateProgressBar(_Now);
        }
    }

    protected bool IsProgressBarRCSkipButton(UnityEngine.UI.Selectable _button)
    {
        if (m_ProgressBar == null || _button == null) { return false; }
        return m_ProgressBar.IsRCSkipButton(_button);
    }

    /// <summary>
    /// If more than 3 seconds have passed since the last update, the bar jumps through a
    /// zero-length tween; otherwise it tweens linearly over one second. HOTween finds the
    /// ProgressBarPercentage property by its name string, so renaming the property breaks the
    /// tween.
    /// </summary>
    protected virtual void UpdateProgressBar(SDateTime _Now)
    {
        if (m_bUseProgressBar)
        {
            float TargetValue = GetPercentage();

            if (m_LastUpdate.Seconds < _Now.Seconds - 3)
                HOTween.To(this, 0f, "ProgressBarPercentage", TargetValue, false, EaseType.Linear, 0f);
            else
                HOTween.To(this, 1f, "ProgressBarPercentage", TargetValue, false, EaseType.Linear, 0f);

            STimeSpan TimeRemain = (m_ProductionBegin + m_TimeSpan) - _Now;
            SetProgressBarRemainingTime(TimeRemain);

            m_LastUpdate = _Now;
        }
    }

    public void SetProgressBarPercentage(float _Pct, bool _bImmediately)
    {
        if (m_ProgressBar != null)
        {
            m_ProgressBar.SetPercentage(_Pct, _bImmediately);
        }
    }

    public void SetProgressBarRemainingTime(STimeSpan _Time)
    {
        if (m_ProgressBar != null)
        {
            m_ProgressBar.SetRemainingTimeText(_Time);
        }
    }

    public float ProgressBarPercentage
    {
        get { return m_ProgressBarPercentage; }

        // Ignored while there is no owner or visual, so the cached percentage then keeps its old
        // value.
        set
        {
            if (m_Owner != null && OwnerVisual != null)
            {
                SetProgressBarPercentage(value, false);
                m_ProgressBarPercentage = value;
            }
        }
    }

    protected virtual float CalcProducedValue(STimeSpan timeProduced)
    {
        // clamps 
        int basetime = Mathf.Clamp(m_TimeSpan.SecondsTotal - 1, 1, Int32.MaxValue); // make sure it is not set to 0 => Division by zero
        return Mathf.Clamp((timeProduced.SecondsTotal / (float)basetime), 0, 1);    // clamp =>  0 <= x <= 1
    }

    protected virtual void OnReadyForProduction()
    {
    }

    protected virtual void OnStarted()
    {
        if (m_StartSfxId != null)
        {
            CAudioManager.Instance.Play(m_StartSfxId);
        }
    }

    protected virtual void OnFinished()
    {
        if (m_FinishedSfxId != null)
        {
            // The finish sound is skipped only when a claim sound exists, the producer was skipped
            // and auto claim on skip is on, so the claim sound plays alone.
            if (m_ClaimSfxId == null || m_bAutoClaimOnSkip == false || m_bWasSkipped == false) // skip: autoclaim causes claim sfx instead of finish sfx
            {
                CAudioManager.Instance.Play(m_FinishedSfxId);
            }
        }
    }

    protected virtual void OnClaim()
    {
        if (m_ClaimSfxId != null)
        {
            CAudioManager.Instance.Play(m_ClaimSfxId);
        }
    }

    protected virtual void OnStateChanged(EState _stateLeft, EState _stateEntered)
    {
    }

    public virtual void OnEntityOverheadButtonPressed(string _elementId, UnityEngine.UI.Selectable _button)
    {
        // Acts only while running with a progress bar. The RC price comes from the remaining
        // seconds, and the dialog's answer is handled by OnShortenProductionWithRCDialogResult.
        if (_elementId == "BtnRCskip" || _elementId == "BtnRCskipBldInfo" || (_button != null && _button.name == "BtnRCskip"))
        {
            if (m_Owner != null) { CQuickLinkHandler.Instance.ClearTargetIfEntityTypeMatch(m_Owner.GetType()); }

            if (m_bUseProgressBar && IsRunning)
            {
                int rcPrice;
                STimeSpan timeSpan = GetTimeRemain();

                rcPrice = HarborMaster.CFormulas.GetSkipTimeRCCost(timeSpan.SecondsTotal, m_rcSkipGlobalsKey);

                CRCBuyRequestDialogParams diagParams = new CRCBuyRequestDialogParams();
                diagParams.identifier = "ShortenProductionWithRCDialog";
                diagParams.descLocaId = 10150;
                diagParams.DescriptionLocaParams = new object[] { rcPrice };
                diagParams.rc = rcPrice;
                CRCBuyRequestDialog diag = CLogicManager.Instance.AddLogicExclusive<CRCBuyRequestDialog>(diagParams);
                diag.delegateDialogResult += OnShortenProductionWithRCDialogResult;
            }
        }
    }

    protected void OnShortenProductionWithRCDialogResult(CRCBuyRequestDialogResult _result)
    {
        if (_result.identifier == "ShortenProductionWithRCDialog")
        {
            // Protection if the user clicks twice on the yes button or clicks yes as soon as it was finished
            if ( ! IsRunning) { return; }

            if (_result.yesPressed)
            {
                CResourceTable requiredResources = new CResourceTable();
                requiredResources.AddRow(new CResourceTable.CTableRow(CRTypes.EResourceType.RC, _result.rcPrice));
                CResourceTable missingResources = CPlayerManager.Instance.CheckResources(requiredResources);

                // When the player lacks RC, the lacking-resources dialog is shown and nothing is
                // consumed.
                if (missingResources.HasRows())
                {
                    CDialogHelper.ShowLackingResourcesDialog(missingResources, requiredResources);
                }
                else
                {
                    HarborMaster.KPI.CResourceKPI kpi = new HarborMaster.KPI.CResourceKPI(
                        HarborMaster.KPI.EKPIReason.REASON_SHORTEN_PRODUCTION,
                        uid,                            // _sourceID
                        m_Owner.EntityId                // _castleModelId
                        );
                    kpi.shortenedProducer = typeId;
                    // Recorded before SetDone, while the remaining time still reflects the
                    // unskipped production.
                    kpi.shortenedSeconds = GetTimeRemain().SecondsTotal;

                    CPlayerManager.Instance.ConsumeResources(requiredResources, kpi);

                    m_bWasSkipped = true;
                    SetDone();
                    // With auto claim, the immediate update finishes and claims, and TryClaim then
                    // returns false. Without auto claim, Finish leaves FINISHED and TryClaim
                    // claims it.
                    if (m_bAutoClaimOnSkip)
                    {
                        // instant progress bar update and producer claim.
                        OnUpdate(SDateTime.Now());
                        TryClaim();
                    }
                }
            }
        }
    }

    public virtual CSerializedProducer Serialize()
    {
        CSerializedProducer serialData = new CSerializedProducer();
        serialData.uid = uid;
        // A producer that is not active is flagged as destroyed. The produced value is not saved;
        // Init recomputes it from the begin time.
        if (!IsActive) { serialData.destroyed = true; }

        serialData.typeId = typeId;
        serialData.ownerUid = m_Owner.uid;
        serialData.state = m_State;
        serialData.beginTime = m_ProductionBegin.Seconds;
        serialData.duration = m_TimeSpan.SecondsTotal;
        serialData.dataset = m_iProductionDataset;
        serialData.amount = m_iProductionAmount;

        return serialData;
    }

    /// <summary>
    /// Fields are written directly without the setter. Init then sees a state other than NONE and
    /// replays it through the setter.
    /// </summary>
    public virtual void OnDeSerialize(CSerializedProducer _serialData)
    {
        uid = _serialData.uid;
        m_State = _serialData.state;
        m_ProductionBegin = new SDateTime(_serialData.beginTime);
        m_TimeSpan = new STimeSpan(_serialData.duration);
        m_iProductionDataset = _serialData.dataset;
        m_iProductionAmount = _serialData.amount;

        dirty = false;
    }

    public void DeSerializeStateOnly(EState _state)
    {
        // Bypasses the setter the same way OnDeSerialize does.
        m_State = _state;
    }

    public virtual void FromDescription(CProducerDescription _Desc)
    {
        m_Desc = _Desc;
        // The description time is truncated to whole seconds. Sound ids are only overwritten when
        // non-null, so existing values survive a null entry.
        m_TimeSpan = new STimeSpan((int)_Desc.m_Time);

        m_DescriptionTimeSpan = new STimeSpan((int)_Desc.m_Time);

        m_Amount = _Desc.m_Amount;

        if (_Desc.m_startSfxId != null)
        {
            m_StartSfxId = _Desc.m_startSfxId;
        }

        if (_Desc.m_finishedSfxId != null)
        {
            m_FinishedSfxId = _Desc.m_finishedSfxId;
        }

        if (_Desc.m_claimSfxId != null)
        {
            m_ClaimSfxId = _Desc.m_claimSfxId;
        }
    }

    public virtual void OnPosChanged(SGridPos _NewPos)
    {
    }

    public virtual void OnVisualsChanged()
    {
        // Clearing the cached visual makes the next OwnerVisual fetch the new one. Visuals are
        // rebuilt without a teardown because they belonged to the old visual.
        m_Visual = null;

        if (m_ProgressBar != null)
        {
            ReturnProgressBar(m_ProgressBar);
            m_ProgressBar = null;
        }

        InitVisualsForState(m_State);
    }

    //
    // ProgressBar Pool

    private static Dictionary<int, CItemPool<CInsceneProducerProgress>> s_PooledBars = new Dictionary<int, CItemPool<CInsceneProducerProgress>>();

    /// <summary>
    /// Call only when no producer holds a bar, because ReturnProgressBar throws once the key has no
    /// pool.
    /// </summary>
    public static void ClearProgressBarPools()
    {
        foreach(int key in s_PooledBars.Keys)
        {
            CItemPool<CInsceneProducerProgress> pool = s_PooledBars[key];
            pool.ClearPool();
        }

        s_PooledBars = new Dictionary<int, CItemPool<CInsceneProducerProgress>>();
    }

    /// <summary>
    /// Subclasses can override this to use a separate pool.
    /// </summary>
    protected virtual int GetProgressBarKey()
    {
        return 0;
    }

    int _GetProgressBarKey()
    {
        // The subclass key is multiplied by 10, so key 3 uses pool 30.
        int key = GetProgressBarKey();
        key *= 10;
        return key;
    }

    /// <summary>
    /// Default creator for new pool entries; the field is protected so subclasses can replace it.
    /// </summary>
    protected Func<object, CInsceneProducerProgress> m_ProgressBarCreator = ProgressBarCreator;
    static CInsceneProducerProgress ProgressBarCreator(object _Parameter)
    {
        CRProducerBase producer = _Parameter as CRProducerBase;
        CInsceneProducerProgress bar = CMainGUI.Instance.CreateOverheadTimeProgress("OverheadUI/OverheadTimeProgressBar", producer.OwnerVisual) as CInsceneProducerProgress;
        bar.Owner = _Parameter as CRProducerBase;
        return bar;

    }

    /// <summary>
    /// The pool for this key is created on first use with capacity 16. The bar is synced to
    /// GetSyncTarget's position and given an icon based on the owner's type: the first product type
    /// for a resource product producer, the description id for a building or excavatable owner, and
    /// no icon otherwise.
    /// </summary>
    public virtual CInsceneProducerProgress GetProgressBar()
    {
        int key = _GetProgressBarKey();
        CItemPool<CInsceneProducerProgress> barPool;

        if (!s_PooledBars.TryGetValue(key, out barPool))
        {
            barPool = new CItemPool<CInsceneProducerProgress>(16, m_ProgressBarCreator);
            s_PooledBars[key] = barPool;
        }

        CInsceneProducerProgress bar = barPool.GetOrCreate(this);
        bar.Owner = this;

        CIsoPositionSyncer syncer = bar.GetComponent<CIsoPositionSyncer>();

        syncer.SyncToVisual = GetSyncTarget();
        syncer.Sync();

        if (m_Owner != null)
        {
            if (this is CBuildingResourceProductProducer)
            {
                CDralaviaDebug.LogError("TRY SetIcon by CBuildingResourceProductProducer ");

                CBuildingResourceProductProducer cBRPP = this as CBuildingResourceProductProducer;

                CRTypes.EResourceType type = cBRPP.FetchFirstProductType();

                if (type != CRTypes.EResourceType.NONE)
                {
                    int wishid = CCharacterWishManager.Instance.CalcProductId((m_Owner as CEntityBuilding).DescriptionContainer.Id, type);
                    String iconName = CCharacterWishManager.Instance.GetIconNameCore(wishid);

                    bar.SetIconImage(CWishSpriteInfo.Instance.GetSpriteByName(iconName));

                }
                else
                {
                    bar.SetIconImage(null);

                }
            }
            else
            {
                if (m_Owner is CEntityBuilding)
                {
                    CDralaviaDebug.LogError("TRY SetIcon by CEntityBuilding ");

                    int buildingWishId = CCharacterWishManager.Instance.CalcBuildingWishId((m_Owner as CEntityBuilding).DescriptionContainer.Id);

                    String iconName = CCharacterWishManager.Instance.GetIconNameCore(buildingWishId);

                    bar.SetIconImage(CWishSpriteInfo.Instance.GetSpriteByName(iconName));

                }
                else if (m_Owner is HarborMaster.CEntityExacavatable)
                {
                    CDralaviaDebug.LogError("TRY SetIcon by CEntityExacavatable ");

                    int buildingWishId = CCharacterWishManager.Instance.CalcBuildingWishId((m_Owner as HarborMaster.CEntityExacavatable).DescriptionContainer.Id);

                    String iconName = CCharacterWishManager.Instance.GetIconNameCore(buildingWishId);

                    bar.SetIconImage(CWishSpriteInfo.Instance.GetSpriteByName(iconName));
                }
                else
                {
                    bar.SetIconImage(null);
                }
            }
        }
        else
        {
            bar.SetIconImage(null);
        }

        return bar;
    }

    internal virtual ISyncTarget GetSyncTarget()
    {
        return m_Owner.Visual;
    }

    /// <summary>
    /// Must find the same key GetProgressBar used, so GetProgressBarKey has to stay constant while
    /// a bar is held.
    /// </summary>
    public virtual void ReturnProgressBar(CInsceneProducerProgress _Bar)
    {
        int key = _GetProgressBarKey();
        CItemPool<CInsceneProducerProgress> barPool;

        bool foundPool = s_PooledBars.TryGetValue(key, out barPool);

        if (foundPool)
        {
            barPool.RePool(_Bar);
        }
        else
        {
            throw new Exception("Bar is not pooled!");
        }
    }
        
    // debug
    public override string ToString()
    {
        return ("[" + uid + "] " + GetType());
    }

    public virtual string ToStringDetailed()
    {
        // The owner id is shown as -1 when there is no owner.
        int ownerId = m_Owner == null ? -1 : m_Owner.uid;
        return ("[" + uid + "] [" + ownerId + "] " + GetType() + " State:" + m_State + " Begin:" + m_ProductionBegin.ToSystemDateTime() + " Duration: " + m_TimeSpan + " ProducedValue:" + m_ProducedValue);
    }

    protected void CheckVisual()
    {
        if (m_Visual == null)
            m_Visual = GetVisual();
    }
}
