/*
 * Base for game entities on a terrain, holding level, XP, minimum level, a link to another entity
 * by uid, a slot manager and producers kept both in a list and in a dictionary by type id.
 * FromDescription creates and configures producers and slots. OnInit(CTerrain) then runs subclass
 * init, visual init and producer init, and only after that marks the entity initialized. PostInit
 * runs any queued callbacks, clears a link whose target cannot be found and hands over to the slot
 * manager. OnDeInit undoes producers and the visual. Serialize and OnDeSerialize copy state to and
 * from a CSerializedEntity and clear the dirty flags.
 */
using System.Collections.Generic;
using System.Reflection;
using System;
using UnityEngine;
using UnityEngine.UI;
using HarborMaster;

/////////////
// CEntity //
/////////////

[Obfuscation(Exclude=true)]
public abstract class CEntity : CFactoryItem
{
    /// <summary>
    /// True while this instance stands in for another entity during a drag; SetIsDragCopy keeps it
    /// in step with m_OrigEntity.
    /// </summary>
    private bool m_bIsDragEntity = false;
    private CEntity m_OrigEntity = null;

    /// <summary>
    /// Set only at the end of OnInit(CTerrain). DoAfterInitialize reads it to choose between
    /// running a callback at once and queueing it. OnDeInit reads it to skip producer DeInit when
    /// producers were never initialized.
    /// </summary>
    protected bool m_bEntityInitialized = false;

    protected CTerrain m_Terrain = null;
    protected CVisual m_Visual = null;

    /// <summary>
    /// -1 in m_iEntityLinkUID means no link. -1 in m_iEntityMinLevel means no minimum, because
    /// Level only applies a MinLevel of 0 or more.
    /// </summary>
    protected int m_iEntityLevel = 0;
    protected int m_iEntityLinkUID = -1;
    protected int m_iEntityXP = 0;
    protected int m_iEntityMinLevel = -1;

    #region Events
    /// <summary>
    /// The input methods below fire each of these only when it is non-null and Valid.
    /// </summary>
    public CDralaviaGenericDelegate<Action<CEntity>> m_OnClick;
    public CDralaviaGenericDelegate<Action<CEntity>> m_OnClickMouseDown;
    public CDralaviaGenericDelegate<Action<CEntity>> m_OnClickMouseUp;
    public CDralaviaGenericDelegate<Action<CEntity>> m_OnDrag;
    public CDralaviaGenericDelegate<Action<CEntity, SGridPos>> m_OnDrop;
    /// <summary>
    /// Holds callbacks queued by DoAfterInitialize before initialization; PostInit invokes them.
    /// </summary>
    public CDralaviaGenericDelegate<Action<CEntity>> m_DelegatePostInit;
    public CDralaviaGenericDelegate<Action<CRProducerBase>> m_OnProducerStarted;
    public CDralaviaGenericDelegate<Action<CRProducerBase>> m_OnProducerFinished;
    public CDralaviaGenericDelegate<Action<CRProducerBase>> m_OnProducerClaimed;
    #endregion

    protected CEntityDescriptionContainer m_DescriptionContainer;
    /// <summary>
    /// Both producer collections stay null until the first AddProducer call, which creates them
    /// together, so every reader checks for null first.
    /// </summary>
    protected List<CRProducerBase> m_Producers;
    protected Dictionary<int, CRProducerBase> m_ProducersByType;
    protected CSlotManager m_SlotManager;

    /// <summary>
    /// Set by OnDeInit; once set, OnSerializeEntityInto writes only the uid and the destroyed flag.
    /// </summary>
    protected bool m_bDestroyed;

    public bool m_IsResidingInForeignGame = false;

    #region Constructors

    public CEntity()
    {
        // Created in the constructor so FromDescription, OnDeSerialize and PostInit can use slots
        // before any initialization.
        m_SlotManager = new CSlotManager(this);
    }

    #endregion


    #region DragCopys
    /// <summary>
    /// Marking an entity as a drag copy requires the original and throws without it; clearing the
    /// mark drops the reference so OrigEntity returns this again.
    /// </summary>
    public void SetIsDragCopy(bool _bIsDrag, CEntity _entity)
    {
        m_bIsDragEntity = _bIsDrag;
        if(m_bIsDragEntity)
        {
            if (_entity == null)
            {
                throw new GameConfigException("Cant set as DragCopy without Link to Original Entity !!!");
            }
            m_OrigEntity = _entity;
        }
        else
        {
            m_OrigEntity = null;
        }

    }
    /// <summary>
    /// Falls back to this, so callers get the real entity from both drag copies and ordinary
    /// entities.
    /// </summary>
    public CEntity OrigEntity
    {
        get
        {
            if (m_OrigEntity == null)
            {
                return this;
            }
            else
            {
                return m_OrigEntity;
            }
        }

    }

    #endregion

    #region Serialization

    /// <summary>
    /// Subclasses add their own data by overriding OnSerializeEntityInto, which fills the object
    /// created here.
    /// </summary>
    public virtual CSerializedEntity Serialize()
    {
        CSerializedEntity _data = new CSerializedEntity();
        OnSerializeEntityInto(ref _data);
        return _data;
    }

    protected virtual void OnSerializeEntityInto(ref CSerializedEntity _data)
    {
        if (_data == null || _data is CSerializedEntity == false)
        {
            throw new GameConfigException("CEntity OnSerialize => Object is not of Type CSerializedEntity or NULL !");
        }

        // The uid is written even for destroyed entities so the record can still be matched to its
        // entity.
        _data.uid = uid;

        if (IsDestroyed)
        {
            _data.destroyed = IsDestroyed;
        }
        else
        {
            _data.id = m_DescriptionContainer.Id;
            _data.iLevel = m_iEntityLevel;
            _data.iMinLevel = m_iEntityMinLevel;
            _data.iXP = m_iEntityXP;
            _data.linkedToUid = m_iEntityLinkUID;
            // Slot data is written and the slot manager's Dirty flag is then cleared, marking the
            // slot state as saved.
            m_SlotManager.OnSerialize(_data.m_SlotData);
            m_SlotManager.Dirty = false;
        }
    }

    public virtual void OnDeSerialize(CSerializedEntity _data)
    {
        // The stored level is set before SetXP, so a subclass that derives level from XP overrides
        // it. Events are not dispatched while loading. Example: iLevel 3 and an XP value that
        // CalcLevelFromXP maps to 5 end at level 5, with no prestige notification, as long as 5 is
        // not above MaxSubLevel. dirty is cleared last because SetXP and SetLevel may set it.
        uid = _data.uid;
        m_iEntityLevel = _data.iLevel;
        SetXP(_data.iXP, false);
        m_iEntityMinLevel = _data.iMinLevel;
        m_iEntityLinkUID = _data.linkedToUid;
        m_SlotManager.OnDeSerialize(_data.m_SlotData);
        dirty = false;
    }

    #endregion

    #region Variable Getters/Setters

    public CVisual Visual
    {
        get { return m_Visual; }
    }

    public Transform VisualTransform
    {
        get { return m_Visual.transform; }
    }

    public bool IsDestroyed
    {
        get { return m_bDestroyed; }
    }

    public CEntityDescriptionContainer DescriptionContainer
    {
        get { return m_DescriptionContainer; }
    }

    public int EntityId
    {
        get { return m_DescriptionContainer.Id; }
    }

    /// <summary>
    /// Returns the larger of the stored level and a set minimum. Example: stored 2 with MinLevel 4
    /// gives 4; stored 2 with MinLevel -1 gives 2.
    /// </summary>
    public int Level
    {
        get 
        { 
            if(MinLevel >= 0 &&  MinLevel > m_iEntityLevel)
            {
                return MinLevel;
            }

            return m_iEntityLevel; 
        }
    }

    /////////////////////////////////////////////////////
    //get real level from XP if implemented else level //
    /////////////////////////////////////////////////////
    public int CoreLevel
    {
        // Ignores MinLevel. It uses the XP-derived level when a subclass provides one (a result of
        // 0 or more), else the stored level.
        get 
        {
            int _Core = CalcLevelFromXP();
            if (_Core >= 0)
            {
                return _Core;
            }
            return m_iEntityLevel; 
        }
    }

    public int MinLevel
    {
        get { return m_iEntityMinLevel;}
        set
        {
            // Accepts -1 (no minimum) up to MaxSubLevel from static data, inclusive. Any other
            // value is logged and ignored, and the old minimum stays.
            bool _bMinLevelWithinRange = (value >= -1 && value <= CStaticDataManager.Instance.GetInt("MaxSubLevel"));
            if (_bMinLevelWithinRange == true)
            {
                m_iEntityMinLevel = value;
            }
            else
            {
                CDralaviaDebug.LogError("Try to Set invalid MinLevel  -1 > x > MaxSubLevel => ignore new Level !!!");
            }
        }    
    }

    /// <summary>
    /// Does nothing when the level is unchanged. Values above MaxSubLevel are logged and dropped;
    /// there is no lower bound check. On a change it marks the entity dirty and, if asked, reports
    /// the old and new level to the entity manager.
    /// </summary>
    public void SetLevel(int value, bool _dispatchEvents)
    {
        if (m_iEntityLevel != value)
        {
            bool _MaxSubLevelNotExceeded = (value <= CStaticDataManager.Instance.GetInt("MaxSubLevel"));
            if (_MaxSubLevelNotExceeded == true)
            {
                int oldLevel = m_iEntityLevel;

                m_iEntityLevel = value;
                dirty = true;

                if(_dispatchEvents)
                {
                    CEntityManager.Instance.NotifyBuildingPrestigeLevelChanged(this, oldLevel, m_iEntityLevel);
                }
            }
            else
            {
                CDralaviaDebug.LogError("Try to Set Level > MaxSubLevel => ignore new Level !!!");
            }
        }
    }

    public int XP
    {
        get { return m_iEntityXP; }
    }
    /// <summary>
    /// dirty is set only when the value changes, but the value is assigned and the level recomputed
    /// on every call. The level changes only when CalcLevelFromXP returns 0 or more.
    /// </summary>
    public void SetXP(int value, bool _dispatchEvents)
    {
        if(m_iEntityXP != value)
        {
            dirty = true;
        }
        m_iEntityXP = value;

        int _Level = CalcLevelFromXP();
        if (_Level >= 0)
        {
            SetLevel(_Level, _dispatchEvents);        
        }
    }
    /// <summary>
    /// -1 means the entity has no XP-to-level mapping, so SetXP leaves the level alone and
    /// CoreLevel uses the stored level.
    /// </summary>
    protected virtual int CalcLevelFromXP()
    {
        return -1;
    }
    
    public List<CRProducerBase> Producers
    {
        get { return m_Producers; }
        set { m_Producers = value; }
    }

    public CTerrain Terrain
    {
        get { return m_Terrain; }
    }

    #endregion

    #region CurrentInteraction

    public virtual bool IsCurrentlySelectable()
    {
        return true;
    }

    public virtual bool IsCurrentlyClickable()
    {
        return true;
    }

    public virtual bool IsCurrentlyDraggable()
    {
        return true;
    }

    #endregion

    #region Initialization

    /// <summary>
    /// The terrain is stored first so subclass OnInit and the visual can use it. Producers are
    /// initialized after the visual. The flag is set last, so a DoAfterInitialize call made during
    /// these steps is queued for PostInit rather than run early.
    /// </summary>
    public void OnInit(CTerrain _Terrain)
    {
        m_Terrain = _Terrain;
        OnInit();
        if (m_Visual != null)
        {
            m_Visual.OnInit();
        }

        InitProducers();

        m_bEntityInitialized = true;
    }

    public virtual void CreateVisualObject()
    {
        
    }

    protected virtual void OnInit()
    {

    }

    internal void DoAfterInitialize(Action<CEntity> _Callback)
    {
        if (m_bEntityInitialized == true)
        {
            _Callback(this);
        }
        else
        {
            m_DelegatePostInit += _Callback;
        }
    }

    /// <summary>
    /// Invokes the callbacks queued before initialization. It then checks the link: a link uid of 0
    /// or more that the entity manager cannot resolve is logged and reset to -1. The slot manager's
    /// PostInit runs last.
    /// </summary>
    public virtual void PostInit()
    {
        if (m_DelegatePostInit != null && m_DelegatePostInit.Valid == true)
        {
            m_DelegatePostInit.Invoke(this);
        }

        bool _bIsToplyLinked = (m_iEntityLinkUID >= 0);
        bool _bIsBrokenLinked = _bIsToplyLinked && (CEntityManager.Instance.GetEntityByUIDOrNull(m_iEntityLinkUID) == null);
        if (_bIsBrokenLinked)
        {
            CDralaviaDebug.LogError("Entity is Linked to Invalid Entity => this: "+ uid + " linkedTo: " + m_iEntityLinkUID +" !");
            m_iEntityLinkUID = -1;
        }

        m_SlotManager.PostInit(this);
    }

    public virtual void OnPostDeserializedGameDone()
    {
    }

    public virtual void TryFixIllegalStates()
    {
    }

    public virtual void TryFixIllegalStates_Late()
    {
    }

    protected void LogFixedIllegalState(string _message)
    {
        // The message starts with the runtime type name and ToString. It is logged locally and
        // also sent through CGameServiceHelper.HTTPLogError.
        var message = GetType().Name + ": FIXED: " + ToString() + ": " + _message;
        CDralaviaDebug.LogError(message);
        CGameServiceHelper.HTTPLogError(message);
    }

    /// <summary>
    /// A null entity clears the link. Otherwise the uid is stored and the entity manager is
    /// notified on every call, even when the uid is unchanged. dirty is set only when the stored
    /// uid actually differs.
    /// </summary>
    public void LinkToEntity(CEntity _entity)
    {
        int oldLinkUID = m_iEntityLinkUID;

        if (_entity == null)
        {
            m_iEntityLinkUID = -1;
        }
        else
        {
            int newLinkUID = _entity.uid;
            m_iEntityLinkUID = newLinkUID;
            CEntityManager.Instance.NotifyEntityLinked(this, _entity);
        }

        bool _Changed = (oldLinkUID != m_iEntityLinkUID);
        if (_Changed)
        {
            dirty = true;
        }
    }

    public bool CheckLinkedToUID(int _uid)
    {
        return (_uid == m_iEntityLinkUID);
    }

    /// <summary>
    /// Resolves the uid through the entity manager on every read. Returns null when there is no
    /// link or the uid is not found.
    /// </summary>
    public CEntity LinkedEntity
    {
        get
        {
            if (m_iEntityLinkUID < 0)
            {
                return null;
            }
            return CEntityManager.Instance.GetEntityByUIDOrNull(m_iEntityLinkUID);
        }
    }

    public virtual void OnUpdate()
    {
        if (m_Visual != null)
        {
            m_Visual.OnUpdate();
        }
    }

    #endregion
    #region Data

    /// <summary>
    /// For each producer description, an existing producer with that type id is reused or a new one
    /// is created through the factory, then configured from that entry. Because of this, a repeated
    /// type id configures the same producer twice instead of throwing as AddProducer would. Slots
    /// are set up after the producers.
    /// </summary>
    public virtual void FromDescription(CEntityDescriptionContainer _Description)
    {
        m_DescriptionContainer = _Description;
        CEntityDescription _Desc = m_DescriptionContainer.Description;
        if (_Desc.Producers != null)
        {
            for (int i = 0; i < _Desc.Producers.Length; ++i)
            {
                CRProducerBase _Producer = GetOrCreateProducer(_Desc.Producers[i].m_TypeId);
                _Producer.FromDescription(_Desc.Producers[i]);
            }
        }
        m_SlotManager.SlotsFromDescription(_Description);
    }

    #endregion

    #region ProcessInput

    public virtual void OnClick()
    {
        if (m_OnClick != null && m_OnClick.Valid == true)
        {
            m_OnClick.fire(this);
        }
    }

    public virtual void OnClickDown()
    {
        if (m_OnClickMouseDown != null && m_OnClickMouseDown.Valid == true)
        {
            m_OnClickMouseDown.fire(this);
        }
    }

    public virtual void OnClickUp()
    {
        if (m_OnClickMouseUp != null && m_OnClickMouseUp.Valid == true)
        {
            m_OnClickMouseUp.fire(this);
        }
    }

    public virtual void OnDragStart()
    {
    }

    public virtual void OnDragEnd()
    {
    }

    public virtual void OnDragTraceStart()
    {
        if (m_OnDrag != null && m_OnDrag.Valid == true)
        {
            m_OnDrag.fire(this);
        }
    }

    public virtual void OnDragTraceEnd(SGridPos gridPos)
    {
        if (m_OnDrop != null && m_OnDrop.Valid == true)
        {
            m_OnDrop.fire(this, gridPos);
        }
    }

    public virtual void HandleDrop(CEntity entity)
    {

    }

    ///////////////
    // OnDeInit //
    /////////////
    public virtual void OnDeInit()
    {
        // Producers are de-initialized only if OnInit initialized them. The visual is deactivated
        // before Destroy because Unity defers Destroy to the end of the frame. Nulling m_Visual
        // makes OnUpdate and similar calls skip it from then on.
        if (m_bEntityInitialized == true)
        {
            DeInitProducers();
        }

        if (m_Visual != null)
        {
            m_Visual.gameObject.SetActive(false);
            GameObject.Destroy(m_Visual.gameObject);
            m_Visual = null;
        }

        // Set whether or not the entity was ever initialized.
        m_bDestroyed = true;
    }

    #endregion

    #region Producer

    /// <summary>
    /// A typeId of 0 is taken to mean the producer did not come from the factory. A second producer
    /// with the same typeId throws after the existing one is logged.
    /// </summary>
    public void AddProducer(CRProducerBase _Producer)
    {
        if (_Producer.typeId == 0)
        {
            throw new GameConfigException("A producer instance's typeId was not set. Did you not create it via EntityFactory?");
        }

        if (m_Producers == null)
        {
            m_Producers = new List<CRProducerBase>();
            m_ProducersByType = new Dictionary<int, CRProducerBase>();
        }
        else if (m_ProducersByType.ContainsKey(_Producer.typeId))
        {
            CDralaviaDebug.LogError("has producer: "+ GetProducerOrNull(_Producer.typeId));
            throw new GameConfigException("A producer of type "+ _Producer.GetType()+" (typeId: "+_Producer.typeId+") has already been added to entity "+ToString());
        }

        // The list and the dictionary are updated together, so lookups by type id and by generic
        // type see the same producers.
        m_ProducersByType[_Producer.typeId] = _Producer;
        m_Producers.Add(_Producer);
    }

    public T GetProducer<T>() where T : CRProducerBase
    {
        T _Producer = GetProducerOrNull<T>();

        if (_Producer == null)
        {
            throw new GameConfigException("Producer of type "+typeof(T)+" not registered with entity " + ToString());
        }

        return _Producer;
    }

    /// <summary>
    /// Scans in insertion order and returns the first producer assignable to T, so a base type T
    /// matches the first derived producer. Unlike the lookup by int, it also matches subclasses.
    /// Returns null when there are no producers.
    /// </summary>
    public T GetProducerOrNull<T>() where T : CRProducerBase
    {
        if(m_Producers != null)
        {
            for(int i = 0; i < m_Producers.Count; ++i)
            {
                T _Producer = m_Producers[i] as T;
                if (_Producer != null)
                {
                    return _Producer;
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Always returns a new list, which is empty when nothing matches.
    /// </summary>
    public List<T> GetProducers<T>() where T:CRProducerBase  
    {
        List<T> _ProducersListed = new List<T>();
        if(m_Producers != null)
        {
            for(int i = 0; i < m_Producers.Count; ++i)
            {
                T _Producer = m_Producers[i] as T;
                if (_Producer != null)
                {
                    _ProducersListed.Add(_Producer);
                }
            }
        }
        return _ProducersListed;
    }

    public CRProducerBase GetProducer(int _TypeId)
    {
        CRProducerBase _Producer = GetProducerOrNull(_TypeId);

        if (_Producer == null)
        {
            throw new GameConfigException("Producer of type "+CEntityFactory.Instance.DebugPrintType(_TypeId)+" not registered with entity " + ToString());
        }

        return _Producer;
    }

    /// <summary>
    /// Exact lookup by type id through the dictionary, with no inheritance. Null before any
    /// producer has been added.
    /// </summary>
    public CRProducerBase GetProducerOrNull(int _TypeId)
    {
        CRProducerBase _Producer = null;
        if (m_ProducersByType != null)
        {
            m_ProducersByType.TryGetValue(_TypeId, out _Producer);
        }
        return _Producer;
    }

    /// <summary>
    /// Maps T to its factory type id. The cast throws InvalidCastException if the producer stored
    /// under that id is not a T.
    /// </summary>
    public T GetOrCreateProducer<T>() where T : CRProducerBase
    {
        int _Type =CEntityFactory.GetTypeId(typeof(T));
        return (T)GetOrCreateProducer(_Type);
    }

    /// <summary>
    /// A producer created here is added but not Init'ed; InitProducers runs only from
    /// OnInit(CTerrain).
    /// </summary>
    public CRProducerBase GetOrCreateProducer(int _TypeId)
    {
        CRProducerBase _Producer = GetProducerOrNull(_TypeId);
        if (_Producer == null)
        {
            _Producer =  (CRProducerBase)CEntityFactory.Instance.CreateFactoryItem(_TypeId);
            AddProducer(_Producer);
        }
        return _Producer;
    }

    protected void InitProducers()
    {
        if (m_Producers != null)
        {
            for(int i = 0; i < m_Producers.Count; ++i)
            {
                m_Producers[i].Init(this);
            }
        }
    }

    private void DeInitProducers()
    {
        if (m_Producers != null)
        {
            for (int i = 0; i < m_Producers.Count; ++i)
            {
                m_Producers[i].DeInit();
            }
        }
    }

    public void ForEachProducer(Action<CRProducerBase> _Action)
    {
        if (m_Producers != null)
        {
            for(int i = 0; i < m_Producers.Count; ++i)
            {
                _Action(m_Producers[i]);
            }
        }

    }

    public void ForEachProducerOfType<T>(Action<T> _Action) where T:CRProducerBase
    {
        if (m_Producers != null)
        {
            for(int i = 0; i < m_Producers.Count; ++i)
            {
                T _TypedProducer = m_Producers[i] as T;
                if (_TypedProducer != null)
                {
                    _Action(_TypedProducer);
                }
            }
        }
    }

    public virtual bool IsUpgrading()
    {
        return false;
    }

    public virtual void OnOverheadButtonPressed(string _elementId, Selectable _button)
    {
        if (m_Producers != null)
        {
            for(int i = 0; i < m_Producers.Count; ++i)
            {
                m_Producers[i].OnEntityOverheadButtonPressed(_elementId, _button);
            }
        }

    }

    /// <summary>
    /// Fires the optional delegate, then sends the producer's runtime type name to quest triggers
    /// under the key "ProdClaim". The quest step is skipped when CQuestTriggers has no instance.
    /// OnProducerStarted and OnProducerFinished follow the same pattern with their own keys.
    /// </summary>
    internal virtual void OnProducerClaimed(CRProducerBase aProducer)
    {
        if (m_OnProducerClaimed != null && m_OnProducerClaimed.Valid == true)
        {
            m_OnProducerClaimed.Invoke(aProducer);
        }

        if (CQuestTriggers.Instance != null)
        {
            CQuestTriggers.Instance.Trigger("ProdClaim", aProducer.GetType().ToString());
        }
    }

    internal virtual void OnProducerReadyForProduction(CRProducerBase aProducer)
    {
        if (CQuestTriggers.Instance != null)
        {
            CQuestTriggers.Instance.Trigger("ProdReady", aProducer.GetType().ToString());
        }
    }

    internal virtual void 	OnProducerStateChanged(CRProducerBase aProducer, CRProducerBase.EState _stateLeft, CRProducerBase.EState _stateEntered)
    {
    }

    internal virtual void OnProducerStarted(CRProducerBase aProducer)
    {
        if (m_OnProducerStarted != null && m_OnProducerStarted.Valid == true)
        {
            m_OnProducerStarted.Invoke(aProducer);
        }

        if (CQuestTriggers.Instance != null)
        {
            CQuestTriggers.Instance.Trigger("ProdStart", aProducer.GetType().ToString());
        }
    }

    internal virtual void OnProducerFinished(CRProducerBase aProducer)
    {
        if (m_OnProducerFinished != null && m_OnProducerFinished.Valid == true)
        {
            m_OnProducerFinished.Invoke(aProducer);
        }

        if (CQuestTriggers.Instance != null)
        {
            CQuestTriggers.Instance.Trigger("ProdFin", aProducer.GetType().ToString());
        }
    }

    #endregion

    #region DebugMethods

    /// <summary>
    /// Reads the description container, so FromDescription must have run first.
    /// </summary>
    public override string ToString()
    {
        CEntityDescription _Desc = DescriptionContainer.Description;
        return _Desc.m_Name +" uid:"+uid;
    }

    public virtual string ToStringDetailed()
    {
        return ToString() + " lvl: " + Level+ m_SlotManager.ToStringDetailed();
    }

    #endregion

    #region Raycasts

    internal virtual void OnHitReleased(ref RaycastHit _HitInfo)
    {
    }
    #endregion

    /////////////////////////////////////////
    //get cost to insta finish production //
    /////////////////////////////////////////
    public int GetSkipProductionCostsRC<T>() where T : CRProducerBase
    {
        // Returns 0 when no producer of T exists, when it is not running, or when no seconds
        // remain. Otherwise CFormulas prices the remaining total seconds using the producer's
        // RCSkipGlobalsKey.
        STimeSpan _timeRemain = this.GetProducingTimeRemain<T>();
        if (_timeRemain.SecondsTotal > 0)
        {
            T _Producer = this.GetProducerOrNull<T>();
            if (_Producer != null)
            {
                int _iCostRc = CFormulas.GetSkipTimeRCCost(_timeRemain.SecondsTotal, _Producer.RCSkipGlobalsKey);
                return _iCostRc;
            }
        }
        return 0;
    }

    /// <summary>
    /// STimeSpan.Zero stands for both a missing producer and one that is not running.
    /// </summary>
    public STimeSpan GetProducingTimeRemain<T>() where T : CRProducerBase
    {
        T _Producer = this.GetProducerOrNull<T>();
        if (_Producer != null && _Producer.IsRunning == true)
        {
            return _Producer.GetTimeRemain();
        }

        return STimeSpan.Zero;
    }

    public bool TryBuyEntity()
    {
        // Checks stage 1 only. Only NotEnoughResources blocks the purchase; any other result buys
        // the stage and returns true.
        CanConstructResultInfo info = DescriptionContainer.StationaryDescription.CanConstructStage(1);
        if (info.result != CanConstructResult.NotEnoughResources)
        {
            DescriptionContainer.StationaryDescription.BuyStage(1);
            return true;
        }
        else
        {
            CDralaviaDebug.LogError("TryBuyEntity not successful!!!");
            return false;
        }
    }

    /// <summary>
    /// _stage indexes m_Stages directly. Only a null StationaryDescription is checked for, and it
    /// is logged.
    /// </summary>
    public void SetPremiumBuyOption(int _rcValue, int _stage)
    {
        if(DescriptionContainer.StationaryDescription != null)
        {
            DescriptionContainer.StationaryDescription.m_Stages[_stage].m_ConstructionDesc.SetPremiumBuyOption(_rcValue);
        }
        else
        {
            CDralaviaDebug.LogError("SetPremiumBuyOption Error!");
        }
    }

    public void ResetPremiumBuyOption(int _stage)
    {
        if (DescriptionContainer.StationaryDescription != null)
        {
            DescriptionContainer.StationaryDescription.m_Stages[_stage].m_ConstructionDesc.ResetPremiumBuyOption();
        }
        else
        {
            CDralaviaDebug.LogError("ResetPremiumBuyOption Error!");
        }        
    }
    #region AUDIO

    /// <summary>
    /// The event id is mapped to a sound name through the description; the audio manager then plays
    /// or fades that name.
    /// </summary>
    internal void PlayAudio(string _EventId)
    {
        string _sound = DescriptionContainer.Description.GetAudio(_EventId);
        CAudioManager.Instance.Play(_sound);
    }

    internal void PlayAudio(string _EventId, PlayType _PlayType)
    {
        string _sound = DescriptionContainer.Description.GetAudio(_EventId);
        CAudioManager.Instance.Play(_sound, _PlayType);
    }

    internal void FadeAudio(string _EventId, float _Duration, FadeType _FadeType)
    {
        string _sound = DescriptionContainer.Description.GetAudio(_EventId);
        CAudioManager.Instance.Fade(_sound, _Duration, _FadeType);
    }
    #endregion
}
