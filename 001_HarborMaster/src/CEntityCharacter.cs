/*
 * Adds a wish lifecycle to the core character entity. OnUpdate advances a CCharacterWishProducer
 * from ready to running to finished each frame: after a restart delay it generates or reuses a
 * CCharacterWish, starts the producer, and shows a pooled overhead element while the wish runs.
 * Fulfilled and dismissed counters and the UID linking the character to a building action are
 * saved as user data. Skipping an exhibition, a linked building action or a plain wish opens an RC
 * purchase dialog. Its result handler checks funds, pays, completes or resets the work, and
 * reports to the caller's stored delegate. Drops onto full buildings can buy a slot and retry the
 * drop, and a small drag dialog switches the GUI into assign modes until it is destroyed.
 */
using HarborMaster;
using HarborMaster.KPI;
using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

[Obfuscation(Exclude = true)]
public abstract class CEntityCharacter : CEntityCharacterCore
{
    /// <summary>
    /// Fired from NotifyWishChanged with a clone of the current wish, and only when the delegate
    /// exists and reports Valid. The two building-action delegates below follow the same rule
    /// through OnBuildingWishActionStarted and OnBuildingWishActionClaimed.
    /// </summary>
    public CDralaviaGenericDelegate<Action<CCharacterWish>> m_OnWishChanged;
    public CDralaviaGenericDelegate<Action<CBuildingActionProducer>> m_OnBuildingWishActionStarted;
    public CDralaviaGenericDelegate<Action<CBuildingActionProducer>> m_OnBuildingWishActionClaimed;

    /// <summary>
    /// Caller's callback from HandleOverjumpWishOrFinishCurrentAction, kept so the asynchronous
    /// dialog handlers can report true or false later. Every call overwrites it, and a call without
    /// a callback stores null.
    /// </summary>
    private Action<bool> m_DelegateForwardOverjump;

    /// <summary>
    /// Non-null only while a wish bubble is shown. OnUpdate takes it from the pool and
    /// AbortCurrentWishProducer returns it. While it is null, IsCurrentWishGrantable returns false
    /// and GetInsceneWishIngameError returns UNKNOWN.
    /// </summary>
    protected COverheadElement m_OverheadWishElement;
    /// <summary>
    /// Set by InitSmallDragDialog and cleared by DestroySmallDragDialog. OnUpdate reads it to
    /// decide whether camera scroll prevention is cleared.
    /// </summary>
    protected CSmallDragDialog m_SmallDragDialog;

    /// <summary>
    /// The live wish. It is changed in place through InitWish and ClearWish, and outside callers
    /// receive only the result of Clone.
    /// </summary>
    protected CCharacterWish m_CharWish;
    /// <summary>
    /// Changed only by EncountWish, the skip-wish handler and OnDeSerialize. Saved under the key
    /// WF, and m_iWishesDismissed under WD.
    /// </summary>
    private int m_iWishesFullfilled;
    private int m_iWishesDismissed;
    /// <summary>
    /// When false, OnUpdate outside assign mode soft-aborts the wish producer on every frame, so no
    /// new wish is generated.
    /// </summary>
    private bool m_bWishProducerAllowed;

    /// <summary>
    /// Holds the dialog opened by the last skip request. The handlers remove it early when the
    /// player lacks RC.
    /// </summary>
    private CRCBuyRequestDialog m_SkipRequestDialog;
    /// <summary>
    /// Countdown in seconds, reduced by Time.deltaTime while the producer is ready. With the
    /// initial value 1.0, a generation attempt happens about once per second of game time, for
    /// example after about 60 frames at 60 fps. After each attempt and on abort it is reset to
    /// m_fInitialWishRestartDelay.
    /// </summary>
    private float m_fInitialWishRestartDelay = 1.0f;
    private float m_fWishRestartDelay = 1.0f;
    private float m_fWishShowDelay = 5.0f;

    /// <summary>
    /// -1 means no building action is linked, and any value of 0 or more makes
    /// BuildingWishProducingActive true. The value is saved under the key WP.
    /// </summary>
    private int m_iWishLinkUID = -1;

    /// <summary>
    /// Starts with an empty wish and marks the entity dirty. OnDeSerialize clears dirty again for
    /// characters restored from a save.
    /// </summary>
    public CEntityCharacter()
    {
        m_CharWish = new CCharacterWish(this);
        dirty = true;
    }

    /// <summary>
    /// Read-only views of the counters. The pair further down returns the same two fields.
    /// </summary>
    public int WishFullfilled { get { return m_iWishesFullfilled; } }
    public int WishDismissed { get { return m_iWishesDismissed; } }

    public override void PostInit()
    {
        base.PostInit();
    }

    public override void OnPostDeserializedGameDone()
    {
        base.OnPostDeserializedGameDone();
    }

    /// <summary>
    /// Returns whatever Clone yields instead of the live m_CharWish reference. The members below
    /// all forward directly to m_CharWish, so they always describe the wish this character
    /// currently holds.
    /// </summary>
    public CCharacterWish GetCharWishClone { get { return m_CharWish.Clone(); } }
    public bool WishActive { get { return m_CharWish.WishActive; } }
    public bool WishInactive { get { return m_CharWish.WishInactive; } }
    public int WishId { get { return m_CharWish.WishId; } }
    public int WishLevel { get { return m_CharWish.WishLevel; } }
    public bool IsWishValid { get { return m_CharWish.IsWishValid; } }
    public bool IsWishInvalid { get { return m_CharWish.IsWishInvalid; } }
    public bool IsWishSpecialHumanWithHorse { get { return m_CharWish.IsWishSpecialHumanWithHorse; } }
    public bool IsWishAutorefreshAllowed { get { return m_CharWish.IsWishAutorefreshAllowed; } }
    public bool IsWishDepature { get { return m_CharWish.IsWishDepature; } }
    public bool IsWishDepatured { get { return m_CharWish.IsWishDepatured; } }
    public bool IsWishProduction { get { return m_CharWish.IsWishProduction; } }
    public bool IsWishBuilding { get { return m_CharWish.IsWishBuilding; } }
    public bool IsWishProductionCore { get { return m_CharWish.IsWishProductionCore; } }
    public bool IsWishBuildingCore { get { return m_CharWish.IsWishBuildingCore; } }
    public bool IsVirtualBirthdayWish { get { return m_CharWish.IsVirtualBirthdayWish; } }
    public bool IsStrokeMeadowWish { get { return m_CharWish.IsStrokeMeadowWish; } }
    public bool CheckIsSpecialLodgeHomeWish { get { return m_CharWish.CheckIsSpecialLodgeHomeWish; } }
    public bool CheckIsSpecialStableHomeWish { get { return m_CharWish.CheckIsSpecialStableHomeWish; } }
    public bool CheckEntityTypeMatchBuildingWish(CEntity _entity) { return m_CharWish.CheckEntityTypeMatchBuildingWish(_entity); }
    public string GetIconNameCore { get { return m_CharWish.GetIconNameCore; } }
    public CResourceTable GetWishReward(int _bldLevel) { return m_CharWish.GetWishReward(_bldLevel); }

    /// <summary>
    /// True only when a CExhibitionProducer is attached and running. A missing producer or one that
    /// is not running gives false. HandleOverjumpWishOrFinishCurrentAction checks this before any
    /// other skip target.
    /// </summary>
    public bool IsCurrentlyOnExhibition
    {
        get
        {
            CExhibitionProducer producer = this.GetProducerOrNull<CExhibitionProducer>();
            if (null != producer && producer.IsRunning)
            {
                return true;
            }
            return false;
        }
    }

    /// <summary>
    /// Any UID of 0 or more counts as an active building action. While it is active, OnUpdate keeps
    /// soft-aborting the character's own wish producer.
    /// </summary>
    public bool BuildingWishProducingActive { get { return m_iWishLinkUID >= 0; } }
    /// <summary>
    /// The setter clamps negative values to -1. Setting -5 stores -1, while 0 is kept as a valid
    /// UID that activates the link.
    /// </summary>
    public int WishLinkUID
    {
        get
        {
            return m_iWishLinkUID;
        }
        set
        {
            m_iWishLinkUID = value;
            if (m_iWishLinkUID < -1)
            {
                m_iWishLinkUID = -1;
            }
        }
    }

    public int WishesFullfilled { get { return m_iWishesFullfilled; } }
    public int WishesDismissed { get { return m_iWishesDismissed; } }

    /// <summary>
    /// Exactly one counter rises per call. Starting from F/D 2/1, EncountWish(true) gives 3/1 and
    /// EncountWish(false) gives 2/2. Either way the entity is marked dirty.
    /// </summary>
    public void EncountWish(bool bFullfilled)
    {
        if (bFullfilled)
        {
            m_iWishesFullfilled++;
        }
        else
        {
            m_iWishesDismissed++;
        }
        dirty = true;
    }

    /// <summary>
    /// Checked by OnUpdate only outside assign mode. Assign mode ignores this flag.
    /// </summary>
    public bool WishProducerAllowed
    {
        get { return m_bWishProducerAllowed; }
        set { m_bWishProducerAllowed = value; }
    }

    /// <summary>
    /// Virtual so a derived character can supply its own wish. OnUpdate uses it for autorefresh,
    /// and StartWishDelayProducer uses it to test for a departure wish.
    /// </summary>
    protected virtual CCharacterWish GenerateWish() { return new CCharacterWish(this); }

    /// <summary>
    /// Grantability is known only while the overhead bubble exists. With an inactive wish, a
    /// missing element or a missing CGuiInsceneWishes component the answer is false. Otherwise the
    /// UI component decides.
    /// </summary>
    public virtual bool IsCurrentWishGrantable()
    {
        if (WishInactive || null == m_OverheadWishElement)
        {
            return false;
        }           

        CGuiInsceneWishes wishes = m_OverheadWishElement.GetComponent<CGuiInsceneWishes>();
        if (null == wishes)
        {
            return false;
        }

        return wishes.IsCurrentWishGrantable;
    }

    /// <summary>
    /// Falls back to an UNKNOWN error when the overhead element or its CGuiInsceneWishes component
    /// is missing. Otherwise the component supplies the error.
    /// </summary>
    public CIngameError GetInsceneWishIngameError()
    {
        if (null == m_OverheadWishElement)
        {
            return new CIngameError(EIngameError.UNKNOWN);
        }

        CGuiInsceneWishes wishes = m_OverheadWishElement.GetComponent<CGuiInsceneWishes>();
        if (null == wishes)
        {
            return new CIngameError(EIngameError.UNKNOWN);
        }

        return wishes.GetIngameError();
    }

    public override void CreateVisualObject()
    {
        base.CreateVisualObject();
    }

    protected override void OnInit()
    {
        base.OnInit();
    }

    /// <summary>
    /// Wish data is written only for characters that are not destroyed. The link UID, fulfilled
    /// count and dismissed count go to the keys WP, WF and WD.
    /// </summary>
    public override CSerializedEntity Serialize()
    {
        CSerializedCharacter save = (CSerializedCharacter)base.Serialize();
        if (!save.destroyed)
        {
            save.m_UserData.SetUserData("WP", m_iWishLinkUID);
            save.m_UserData.SetUserData("WF", m_iWishesFullfilled);
            save.m_UserData.SetUserData("WD", m_iWishesDismissed);
        }
        return save;
    }

    /// <summary>
    /// The defaults -1, 0 and 0 make a save without these keys load as unlinked with zero counts.
    /// Dirty is cleared afterwards because the fields now match the saved data.
    /// </summary>
    public override void OnDeSerialize(CSerializedCharacter _data)
    {
        base.OnDeSerialize(_data);
        m_iWishLinkUID = _data.m_UserData.GetUserDataInt("WP", -1);
        m_iWishesFullfilled = _data.m_UserData.GetUserDataInt("WF", 0);
        m_iWishesDismissed = _data.m_UserData.GetUserDataInt("WD", 0);
        dirty = false;
    }

    public override string ToString()
    {
        return base.ToString();
    }

    /// <summary>
    /// Appends counters, wish id/level and link UID. For example, 3 fulfilled, 1 dismissed, wish 12
    /// at level 2 and no link give " F/D: 3/1 w/l: 12/2 wlnk: -1".
    /// </summary>
    public override string ToStringDetailed()
    {
        CEntityDescriptionCharacter desc = DescriptionContainer.CharacterDescription;
        return base.ToStringDetailed() + " F/D: " + m_iWishesFullfilled + "/" + m_iWishesDismissed + " w/l: " + WishId + "/" + WishLevel + " wlnk: " + m_iWishLinkUID;
    }

    /// <summary>
    /// A soft abort (false) does nothing unless the wish allows autorefresh, so a fixed wish
    /// survives the frame-by-frame aborts in OnUpdate. A hard abort (true) always proceeds. It
    /// counts a real wish as dismissed, deactivates the producer, pools the bubble and clears the
    /// wish.
    /// </summary>
    public void AbortCurrentWishProducer(bool bHardResetWish = false)
    {
        if (!bHardResetWish && !IsWishAutorefreshAllowed)
        {
            return;
        }

        // -1 marks the absence of a wish, so only a real wish aborts the character's tasks and
        // adds to the dismissed counter.
        if (WishId != -1)
        {
            CEntityPersonal.AbortTaskForEntity(this);
            EncountWish(false);
        }
        CCharacterWishProducer wishProducer = this.GetProducerOrNull<CCharacterWishProducer>();
        if (null != wishProducer)
        {
            wishProducer.SetInactive();
        }
        // Both delays are reset so the next wish starts with full timings. The element is detached
        // from the visual before it goes back to the pool, and the field is then nulled so
        // OnUpdate can attach a fresh one.
        if (m_OverheadWishElement != null)
        {
            m_fWishRestartDelay = m_fInitialWishRestartDelay;
            m_fWishShowDelay = 5f;
            m_Visual.RemoveOverheadElement("claimWish", m_OverheadWishElement);
            CGuiInsceneWishes.RePoolInsceneWishOverhead = m_OverheadWishElement;
            m_OverheadWishElement = null;
        }
        m_CharWish.ClearWish(true);
    }

    /// <summary>
    /// Always hard-resets first, so any current wish is dismissed and the producer is left
    /// inactive. A human whose freshly generated wish would be a departure returns here with no
    /// producer started. That wish object is only tested and then discarded.
    /// </summary>
    public void StartWishDelayProducer()
    {
        AbortCurrentWishProducer(true);
        if (this is CEntityHuman && GenerateWish().IsWishDepature)
        {
            return;
        }

        CCharacterWishProducer wishProducer = this.GetProducerOrNull<CCharacterWishProducer>();
        if (null != wishProducer)
        {
            // The delay factor stays 1.0 unless a human lives in a lodge or a horse in a stable.
            // In those cases the building level's factor replaces it, so a horse in a lodge keeps
            // 1.0.
            float fDelayFactor = 1.0f;

            CEntityStationary building = LinkedEntity as CEntityStationary;
            if (null != building)
            {
                if (building is CEntityLodge && this is CEntityHuman)
                {
                    fDelayFactor = CStaticDataManager.Instance.GetBuildingLevelTable().GetHumanWishDelayFactor(building.Level);
                }
                if (building is CEntityStable && this is CEntityHorse)
                {
                    fDelayFactor = CStaticDataManager.Instance.GetBuildingLevelTable().GetHorseWishDelayFactor(building.Level);
                }
            }
                
            // The duration comes from the XP table for the player's level and character kind,
            // scaled by the factor. When this delay run ends, OnUpdate sees the producer finished
            // and moves it to ready, which starts wish generation.
            wishProducer.Start(CStaticDataManager.Instance.GetXPLevelTable().GetWishDelayTimeForLevel(CPlayerManager.Instance.Level, this is CEntityHuman, fDelayFactor));
        }
    }

    /// <summary>
    /// Does nothing until the entity is initialised. During assign mode the producer is forced
    /// ready and restarted with the wish time while the current wish stays valid, keeping it alive
    /// without generating a new one. Otherwise the producer is driven through its states below.
    /// </summary>
    public override void OnUpdate()
    {
        base.OnUpdate();

        if (!m_bIsInitialized)
        {
            return;
        }
        
        CCharacterWishProducer wishProducer = this.GetProducerOrNull<CCharacterWishProducer>();

        if (null != wishProducer)
        {
            if (CGuiHandler.Instance.IsAssignInProgress())
            {
                if (wishProducer.IsInactiveCore || wishProducer.IsFinished || wishProducer.IsClaimed)
                {
                    wishProducer.SetReadyForProduction();
                }

                if ( wishProducer.IsReadyForProduction && m_CharWish.IsWishValid )
                {
                    wishProducer.Start(CStaticDataManager.Instance.GetXPLevelTable().GetWishTimeForLevel(CPlayerManager.Instance.Level, this is CEntityHuman) );
                }
            }
            else
            {   
                // Disallowed generation or a linked building action soft-aborts the producer on
                // every frame, but fixed wishes survive because the soft abort returns early for
                // them.
                if (!WishProducerAllowed || BuildingWishProducingActive)
                {
                    AbortCurrentWishProducer(false);
                }
                else
                { 
                    // Abort has to come first, because it calls SetInactive on the producer.
                    // Setting ready afterwards lets the next frame enter the countdown branch.
                    if (wishProducer.IsInactiveCore || wishProducer.IsFinished || wishProducer.IsClaimed)
                    {
                        AbortCurrentWishProducer(false);
                        wishProducer.SetReadyForProduction();
                    }
                    else if (wishProducer.IsReadyForProduction)
                    {
                        m_fWishRestartDelay -= Time.deltaTime;
                        if (m_fWishRestartDelay <= 0.0f)
                        {
                            m_fWishRestartDelay = m_fInitialWishRestartDelay;

                            // Without autorefresh the current wish is re-initialised from its own
                            // clone, so a fixed wish restarts instead of being replaced. With
                            // autorefresh a new wish is generated, and a departure wish plays the
                            // reward sound.
                            CCharacterWish instance = m_CharWish.Clone();
                            if (IsWishAutorefreshAllowed)
                            {
                                instance = GenerateWish();
                                if (instance.IsWishDepature)
                                {
                                    CAudioManager.Instance.Play("sfx_reception_reward_icon");
                                }
                            }

                            // An invalid result clears the wish and leaves the producer ready, so
                            // another attempt follows after the next countdown. A valid one is
                            // installed and the producer runs for the wish time.
                            if (instance.IsWishInvalid)
                            {
                                m_CharWish.ClearWish(true);
                            }
                            else
                            {                                
                                m_CharWish.InitWish(instance, true);
                                wishProducer.Start(CStaticDataManager.Instance.GetXPLevelTable().GetWishTimeForLevel(CPlayerManager.Instance.Level, this is CEntityHuman));

                                // A stopped grid mover is restarted once a valid wish begins.
                                if (GridMover != null && !GridMover.IsWayEnabled)
                                {
                                    GridMover.StartWay();                              
                                }                                
                            }
                        }
                    }
                    else if (wishProducer.IsRunning && IsWishValid && null == m_OverheadWishElement && !IsWishDepatured)
                    {
                        m_OverheadWishElement = m_Visual.AddOverheadElement("claimWish", CGuiInsceneWishes.GetPooledInsceneWishOverhead);

                        if (m_OverheadWishElement != null)
                        {
                            CGuiInsceneWishes wishes = m_OverheadWishElement.GetComponent<CGuiInsceneWishes>();
                            if (null != wishes)
                            {
                                wishes.Init(m_CharWish);
                            }
                        }
                    }
                }
            }
        }
        if (m_SmallDragDialog != null || CGuiHandler.Instance.Mode == CGuiHandler.MODE.DRAG_ASSIGN_COMBINEDWISH_HORSE) //check if a small dragdialog or a combined wish is active
        {
            // Scroll prevention is cleared only while this character is selected and the pointer
            // is not over a UI object.
            if (CSelectionManager.Instance.SelectedEntity == this && !CSelectionManager.IsPointerOverGameObject())
            {
                CHorseFarmCamera.ClearScrollPrevented();
            }
        }
    }

    /// <summary>
    /// One clone is shared by the local listeners and the entity manager, so both receive identical
    /// wish data.
    /// </summary>
    public void NotifyWishChanged()
    {
        CCharacterWish instance = m_CharWish.Clone();
        if (null != m_OnWishChanged && m_OnWishChanged.Valid)
        {
            m_OnWishChanged.Invoke(instance);
        }
        CEntityManager.Instance.NotifyCharacterWishChanged(instance);   
    }

    /// <summary>
    /// These input overrides add no behaviour beyond the base call.
    /// </summary>
    public override void OnClickDown()
    {
        base.OnClickDown();
    }

    public override void OnClickUp()
    {
        base.OnClickUp();
    }

    public override void OnDragStart()
    {
        base.OnDragStart();
    }

    public override bool TestDropValid(CEntity _dstEntity)
    {
        return base.TestDropValid(_dstEntity);
    }

    public override void OnDragTraceEnd(SGridPos gridPos)
    {
        base.OnDragTraceEnd(gridPos);
    }

    public override void ProcessDropOn(CEntityStationary _dropOn, bool _bFromManager)
    {
        base.ProcessDropOn(_dropOn, _bFromManager);
    }

    /// <summary>
    /// Acts only on a NO_FREE_SLOT error, and an error for a building under construction returns
    /// false at once. If the building defines slots of the requested type and one can be bought,
    /// the drop target is stored and the purchase starts. The error is then replaced by the buy
    /// check's result. True means a purchase is under way and TryBuySlotResult will retry the drop.
    /// </summary>
    protected bool TryHandleDirektSlotBuy(CEntityStationary _dropOn, ref CIngameError _error)
    {
        if (_error.IsError(EIngameError.BLD_IN_CONSTRUCTION))
        {
            return false;
        }

        if (_error.IsError(EIngameError.NO_FREE_SLOT))
        {
            m_TempBuildingDrop = null;

            CEntityBuilding eBuilding = _dropOn as CEntityBuilding;
            if (null != eBuilding)
            {
                if (eBuilding.GetSlotManager().GetNumDefinedSlots(_error.SlotType) > 0)
                {
                    CIngameError slotBuyError = eBuilding.GetSlotManager().CheckHasBuyableSlot(_error.SlotType);
                    if (slotBuyError.IsSuccessed)
                    {
                        m_TempBuildingDrop = _dropOn;
                        eBuilding.TryBuySlotByType(_error.SlotType, TryBuySlotResult);
                    }
                    // The error is replaced whenever slots of that type are defined, even when
                    // buying fails. The failing buy result then decides the GUI mode below. A
                    // target that is not a CEntityBuilding, or one without such slots, keeps
                    // NO_FREE_SLOT and returns false.
                    _error.OverrideError(slotBuyError);
                }
            }

            if (!_error.IsSuccessed)
            {
                // In the foal-stable drag or assign modes, a failed buy because of construction
                // falls back to the default mode. Any other failure keeps the player in
                // ASSIGN_FOAL_STABLE.
                if (CGuiHandler.Instance.Mode == CGuiHandler.MODE.DRAG_FOAL_STABLE || CGuiHandler.Instance.Mode == CGuiHandler.MODE.ASSIGN_FOAL_STABLE)
                {
                    if (_error.IsError(EIngameError.BLD_IN_CONSTRUCTION))
                    {
                        CGuiHandler.Instance.Mode = CGuiHandler.MODE.DEFAULT;
                    }
                    else
                    {
                        CGuiHandler.Instance.Mode = CGuiHandler.MODE.ASSIGN_FOAL_STABLE;
                    }
                }

                return false;
            }
            else
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Purchase callback. On success the stored target gets the drop again, with _bFromManager
    /// false. A drag into a foal stable becomes an assign. On failure every open drop flow is
    /// notified with a null target so it can reset. The stored target is cleared at the end so a
    /// later callback cannot reuse it.
    /// </summary>
    protected void TryBuySlotResult(bool _bRes)
    {
        CDralaviaDebug.LogError("TRYBUYSLOTRESULT: " + _bRes + " in GuiState: " + CGuiHandler.Instance.Mode);
        if (_bRes && null != m_TempBuildingDrop)
        {
            this.ProcessDropOn(m_TempBuildingDrop, false);
        }

        if (CGuiHandler.Instance.Mode == CGuiHandler.MODE.DRAG_FOAL_STABLE)
        {
            CGuiHandler.Instance.Mode = CGuiHandler.MODE.ASSIGN_FOAL_STABLE;
        }

        if (!_bRes)
        {
            if (CCombinedGui.CurrentInstance != null)
            {
                CCombinedGui.CurrentInstance.OnReceptionCustomerDrop(_bRes, null);
            }

            if (CCombinedGui.CurrentInstance != null)
            {
                CCombinedGui.CurrentInstance.OnDropShopHorse(this, null, false);
            }

            // Only these assign and drag modes involve CAssignHorse and the combined GUI's horse
            // handlers. Each handler below is called only for its own subset of modes.
            if (CGuiHandler.Instance.Mode == CGuiHandler.MODE.ASSIGN_COMBINEDWISH_HORSE || CGuiHandler.Instance.Mode == CGuiHandler.MODE.DRAG_ASSIGN_COMBINEDWISH_HORSE
               || CGuiHandler.Instance.Mode == CGuiHandler.MODE.ASSIGN_HORSE_STABLE || CGuiHandler.Instance.Mode == CGuiHandler.MODE.DRAG_HORSE_STABLE
               || CGuiHandler.Instance.Mode == CGuiHandler.MODE.ASSIGN_TRAINING_OPEN || CGuiHandler.Instance.Mode == CGuiHandler.MODE.DRAG_ASSIGN_TRAINING_OPEN
               || CGuiHandler.Instance.Mode == CGuiHandler.MODE.ASSIGN_TRAINING_CLOSED || CGuiHandler.Instance.Mode == CGuiHandler.MODE.DRAG_ASSIGN_TRAINING_CLOSED)
            {
                CAssignHorse logicAssign = CLogicManager.Instance.GetLogic<CAssignHorse>();
                if (logicAssign != null)
                {
                    logicAssign.OnDropHorse(this, null, false);
                }

                if (CCombinedGui.CurrentInstance != null)
                {
                    if (CGuiHandler.Instance.Mode == CGuiHandler.MODE.ASSIGN_HORSE_STABLE || CGuiHandler.Instance.Mode == CGuiHandler.MODE.DRAG_HORSE_STABLE)
                    {
                        CCombinedGui.CurrentInstance.OnDropHorseStable(this, null, false);
                    }

                    if (CGuiHandler.Instance.Mode == CGuiHandler.MODE.ASSIGN_TRAINING_OPEN || CGuiHandler.Instance.Mode == CGuiHandler.MODE.DRAG_ASSIGN_TRAINING_OPEN
                        || CGuiHandler.Instance.Mode == CGuiHandler.MODE.ASSIGN_TRAINING_CLOSED || CGuiHandler.Instance.Mode == CGuiHandler.MODE.DRAG_ASSIGN_TRAINING_CLOSED)
                    {
                        CCombinedGui.CurrentInstance.OnDropHorseTraining(this, null, false);
                    }

                    if (CGuiHandler.Instance.Mode == CGuiHandler.MODE.ASSIGN_COMBINEDWISH_HORSE || CGuiHandler.Instance.Mode == CGuiHandler.MODE.DRAG_ASSIGN_COMBINEDWISH_HORSE)
                    {
                        CCombinedGui.CurrentInstance.OnDropHorseCombinedWish(this, null, false);
                    }
                }
            }
        }

        m_TempBuildingDrop = null;
    }

    /// <summary>
    /// Empty hook. Only the overrides of derived characters give these members behaviour.
    /// </summary>
    public virtual void RandomizeCharData()
    {
    }

    /// <summary>
    /// The default answers true at once. The skip flow calls this for a horse's birthday wish with
    /// the caller's delegate.
    /// </summary>
    public virtual void HandleBirthdayWish(Action<bool> _delegateHorseAviable)
    {
        if (_delegateHorseAviable != null)
        {
            _delegateHorseAviable(true);
        }
    }

    /// <summary>
    /// Called with false from the claimValidWish overhead button, and the next hook from
    /// claimInvalidWish. Both do nothing here.
    /// </summary>
    public virtual void HandleWishAvailable(bool bDoNotConsumeResources)
    {
        
    }

    public virtual void HandleWishNotAvailable()
    {
        
    }

    /// <summary>
    /// Same skip flow with no callback to notify.
    /// </summary>
    public void HandleOverjumpWishOrFinishCurrentAction()
    {
        HandleOverjumpWishOrFinishCurrentAction(null);
    }

    /// <summary>
    /// Resolves link UID to wish link, to building and then to the action producer registered under
    /// that same UID. Null comes back when no link is active or any step fails to resolve.
    /// </summary>
    public CBuildingActionProducer GetCurrentBuildingWishProducer()
    {
        if (BuildingWishProducingActive)
        {
            int WishLinkUid = WishLinkUID;
            CWishLink lnk = CCharacterManager.Instance.GetWishlinkByUID(WishLinkUid);
            if (null != lnk)
            {
                CEntityStationaryWithSlots buildingEntity = CEntityManager.Instance.GetEntityByUIDOrNull(lnk.BuildingId) as CEntityStationaryWithSlots;
                if (null != buildingEntity)
                {
                    return buildingEntity.FindActionProducer(WishLinkUid);
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Picks one skip target in priority order: a running exhibition, then a linked building
    /// action, then a plain wish. With none of them (WishId below 0) nothing happens and the
    /// delegate is never called. A producer that is already claimable is claimed directly without a
    /// dialog.
    /// </summary>
    public void HandleOverjumpWishOrFinishCurrentAction(Action<bool> _delegate)
    {
        CQuickLinkHandler.Instance.ClearTarget();

        m_DelegateForwardOverjump = _delegate;

        // Fallback RC price. It is replaced only by a time-based cost from a running producer or a
        // known wish time.
        int iRCPrice = 15;
        if (IsCurrentlyOnExhibition)
        {
            CExhibitionProducer producer = this.GetProducer<CExhibitionProducer>();
            if (null != producer && producer.IsClaimable())
            {
                // A claimable exhibition is claimed here without calling the delegate, whereas the
                // building branch below reports true.
                producer.TryClaim();
            }
            else
            {
                if (null != producer && producer.IsRunning)
                {
                    STimeSpan timeRemaining = producer.GetTimeRemain();
                    iRCPrice = CFormulas.GetSkipTimeRCCost(timeRemaining.SecondsTotal, producer.RCSkipGlobalsKey);
                }

                // Each dialog identifier must match the string that its result handler checks.
                // After a processed answer the handler calls this again with 0.
                CMainGUI.Instance.SetMainGuiButtonsInteractable(2);
                CRCBuyRequestDialogParams dialogParams = new CRCBuyRequestDialogParams();
                dialogParams.identifier = "OverjumpExhibition";
                dialogParams.descLocaId = 10150;
                dialogParams.DescriptionLocaParams = new object[] { iRCPrice };
                dialogParams.rc = iRCPrice;
                dialogParams.wishId = 25300;

                m_SkipRequestDialog = CLogicManager.Instance.AddLogicExclusive<CRCBuyRequestDialog>(dialogParams);
                m_SkipRequestDialog.delegateDialogResult += new Action<CRCBuyRequestDialogResult>(OnOverjumpExhibition);
            }
        }
        else if (BuildingWishProducingActive)
        {
            CBuildingActionProducer currentlyWishing = GetCurrentBuildingWishProducer();

            if (null != currentlyWishing && currentlyWishing.IsClaimable())
            {
                currentlyWishing.TryClaim();
                if (_delegate != null)
                {
                    _delegate(true);
                }
            }
            else
            {
                if (null != currentlyWishing && currentlyWishing.IsRunning)
                {
                    STimeSpan timeRemaining = currentlyWishing.GetTimeRemain();
                    iRCPrice = CFormulas.GetSkipTimeRCCost(timeRemaining.SecondsTotal, currentlyWishing.RCSkipGlobalsKey);
                }

                CMainGUI.Instance.SetMainGuiButtonsInteractable(2);
                CRCBuyRequestDialogParams dialogParams = new CRCBuyRequestDialogParams();
                dialogParams.identifier = "OverjumpAction";
                dialogParams.descLocaId = 10150;
                dialogParams.DescriptionLocaParams = new object[] { iRCPrice };
                dialogParams.rc = iRCPrice;

                // The dialog's wish id is derived from the linked building's description id. It
                // stays unset if the link or building cannot be found.
                CWishLink lnk = CCharacterManager.Instance.GetWishlinkByUID(WishLinkUID);
                if (null != lnk)
                {
                    CEntityBuilding building = CEntityManager.Instance.GetEntityByUID(lnk.BuildingId) as CEntityBuilding;
                    if (null != building)
                    {
                        dialogParams.wishId = CCharacterWishManager.Instance.CalcBuildingWishId(building.DescriptionContainer.Description.GetId());
                    }
                }

                m_SkipRequestDialog = CLogicManager.Instance.AddLogicExclusive<CRCBuyRequestDialog>(dialogParams);
                m_SkipRequestDialog.delegateDialogResult += new Action<CRCBuyRequestDialogResult>(OnOverjumpAction);
            }
        }
        else if (WishId >= 0)
        {
            // A horse's virtual birthday wish skips the RC dialog completely. The overjump
            // cooldown is blocked and the caller's delegate is passed to HandleBirthdayWish.
            if (IsVirtualBirthdayWish && this is CEntityHorse)
            {
                if (this is CEntityHorse)
                {
                    (this as CEntityHorse).SetBlockOverjumpCooldown();
                }

                HandleBirthdayWish(_delegate);
            }
            else
            {
                CMainGUI.Instance.SetMainGuiButtonsInteractable(2);
                CRCBuyRequestDialogParams dialogParams = new CRCBuyRequestDialogParams();
                // The cost is time-based only for building and production wishes with a known wish
                // time of 0 or more. Each type uses its own globals key, and other wishes keep the
                // price of 15.
                int iWishTime = CCharacterWishManager.Instance.GetWishTime(WishId);
                if (iWishTime >= 0)
                {
                    if (IsWishBuilding)
                    {
                        iRCPrice = CFormulas.GetSkipTimeRCCost(iWishTime, "RCSkipBuildingWish");
                    }
                    else if (IsWishProduction)
                    {
                        iRCPrice = CFormulas.GetSkipTimeRCCost(iWishTime, "RCSkipProductionWish");
                    }
                }

                dialogParams.identifier = "OverjumpWish";
                dialogParams.descLocaId = 10150;
                dialogParams.DescriptionLocaParams = new object[] { iRCPrice };
                dialogParams.rc = iRCPrice;
                dialogParams.wishId = WishId;

                // The reward table at level 1 travels with the dialog as userData and is spawned
                // only after payment succeeds in OnOverjumpWish.
                OverjumpWishParam wishParam = new OverjumpWishParam();
                wishParam.table = CCharacterWishManager.Instance.GetWishReward(WishId, 1);
                wishParam.efficencyXpVc = 1.0f;
                dialogParams.userData = wishParam;
                m_SkipRequestDialog = CLogicManager.Instance.AddLogicExclusive<CRCBuyRequestDialog>(dialogParams);
                m_SkipRequestDialog.delegateDialogResult += new Action<CRCBuyRequestDialogResult>(OnOverjumpWish);
            }
        }
    }

    /// <summary>
    /// Ignores results for other dialogs, and results that arrive after the link has ended. On yes,
    /// a claimable action is just claimed. A running action costs RC: lacking funds removes the
    /// dialog, shows the shortage, reports false and returns. Otherwise payment forces completion.
    /// The delegate gets true even if nothing could be resolved.
    /// </summary>
    protected void OnOverjumpAction(CRCBuyRequestDialogResult _result)
    {
        if (_result.identifier != "OverjumpAction" || WishLinkUID < 0)
        {
            return;
        }

        if (_result.yesPressed)
        {
            CWishLink lnk = CCharacterManager.Instance.GetWishlinkByUID(WishLinkUID);
            if (null != lnk)
            {
                CEntityStationaryWithSlots buildingEntity = CEntityManager.Instance.GetEntityByUIDOrNull(lnk.BuildingId) as CEntityStationaryWithSlots;
                if (null != buildingEntity)
                {
                    CBuildingActionProducer actionProducer = buildingEntity.FindActionProducer(WishLinkUID);
                    if (null != actionProducer)
                    {
                        if (actionProducer.IsClaimable())
                        {
                            actionProducer.TryClaim();
                        }
                        else if (actionProducer.IsRunning)
                        {
                            CResourceTable table = new CResourceTable();
                            table.AddRow(new CResourceTable.CTableRow(CRTypes.EResourceType.RC, _result.rcPrice));

                            CResourceTable res = CPlayerManager.Instance.CheckResources(table);
                            if (res.HasRows())
                            {
                                CLogicManager.Instance.RemoveLogic(m_SkipRequestDialog);
                                m_SkipRequestDialog = null;

                                CDialogHelper.ShowLackingResourcesDialog(res, table, null);
                                if (null != m_DelegateForwardOverjump)
                                {
                                    m_DelegateForwardOverjump(false);
                                }
                                return;
                            }

                            // The remaining seconds are read for the KPI before SetDone, so the
                            // record holds the time that was actually skipped.
                            CResourceKPI kpi = new CResourceKPI(EKPIReason.REASON_SHORTEN_PRODUCTION, this.uid, EntityId);
                            kpi.shortenedProducer = actionProducer.typeId;
                            kpi.shortenedSeconds = actionProducer.GetTimeRemain().SecondsTotal;
                            CPlayerManager.Instance.ConsumeResources(table, kpi);                                

                            // The horse's overjump cooldown is blocked only around the forced
                            // completion and reset right after the claim.
                            if (this is CEntityHorse)
                            {
                                (this as CEntityHorse).SetBlockOverjumpCooldown();
                            }

                            // The producer is marked done and updated with the current time before
                            // claiming, so TryClaim runs after one update in the done state.
                            actionProducer.SetDone();
                            actionProducer.OnUpdate(SDateTime.Now());
                            actionProducer.TryClaim();

                            if (this is CEntityHorse)
                            {
                                (this as CEntityHorse).ResetBlockOverjumpCooldown();
                            }
                        }
                    }
                }
            }

            if (null != m_DelegateForwardOverjump)
            {
                m_DelegateForwardOverjump(true);
            }
        }
        else
        {
            if (null != m_DelegateForwardOverjump)
            {
                m_DelegateForwardOverjump(false);
            }
        }

        CMainGUI.Instance.SetMainGuiButtonsInteractable(0);
    }

    /// <summary>
    /// Same payment flow as OnOverjumpAction for the exhibition. If the producer is no longer
    /// running when yes arrives, nothing is charged and the delegate still receives true.
    /// </summary>
    protected void OnOverjumpExhibition(CRCBuyRequestDialogResult _result)
    {
        if (_result.identifier != "OverjumpExhibition")
        {
            return;
        }

        if (_result.yesPressed)
        {
            CExhibitionProducer producer = this.GetProducer<CExhibitionProducer>();
            if (producer.IsRunning)
            {
                CResourceTable table = new CResourceTable();
                table.AddRow(new CResourceTable.CTableRow(CRTypes.EResourceType.RC, _result.rcPrice));

                CResourceTable res = CPlayerManager.Instance.CheckResources(table);
                if (res.HasRows())
                {
                    CLogicManager.Instance.RemoveLogic(m_SkipRequestDialog);
                    m_SkipRequestDialog = null;

                    CDialogHelper.ShowLackingResourcesDialog(res, table, null);
                    if (null != m_DelegateForwardOverjump)
                    {
                        m_DelegateForwardOverjump(false);
                    }
                    return;
                }

                CResourceKPI kpi = new CResourceKPI(EKPIReason.REASON_SHORTEN_PRODUCTION, this.uid, EntityId);
                kpi.shortenedProducer = producer.typeId;
                kpi.shortenedSeconds = producer.GetTimeRemain().SecondsTotal;
                CPlayerManager.Instance.ConsumeResources(table, kpi);   
                producer.SetDone();
                producer.OnUpdate(SDateTime.Now());
                producer.TryClaim();
            }
            if (null != m_DelegateForwardOverjump)
            {
                m_DelegateForwardOverjump(true);
            }
        }
        else
        {
            if (null != m_DelegateForwardOverjump)
            {
                m_DelegateForwardOverjump(false);
            }
        }

        CMainGUI.Instance.SetMainGuiButtonsInteractable(0);
    }

    /// <summary>
    /// WishId must still be 0 or more, so the hard reset inside StartWishDelayProducer does count a
    /// dismissal. For example F/D 2/0 becomes 2/1 after the reset, 2/0 after the decrement and 3/0
    /// after EncountWish(true). The reward is spawned first, then a new delay cycle starts.
    /// </summary>
    protected void OnOverjumpWish(CRCBuyRequestDialogResult _result)
    {
        if (_result.identifier != "OverjumpWish" || WishId < 0)
        {
            return;
        }

        if (_result.yesPressed)
        {
            CResourceTable table = new CResourceTable();
            table.AddRow(new CResourceTable.CTableRow(CRTypes.EResourceType.RC, _result.rcPrice));

            CResourceTable res = CPlayerManager.Instance.CheckResources(table);
            if (res.HasRows())
            {
                CLogicManager.Instance.RemoveLogic(m_SkipRequestDialog);
                m_SkipRequestDialog = null;

                CDialogHelper.ShowLackingResourcesDialog(res, table, null);
                if (null != m_DelegateForwardOverjump)
                {
                    m_DelegateForwardOverjump(false);
                }
                return;
            }

            CResourceKPI kpi = new CResourceKPI(EKPIReason.REASON_SHORTEN_WISH, this.uid, EntityId);
            CPlayerManager.Instance.ConsumeResources(table, kpi);                

            OverjumpWishParam wishParam = _result.userData as OverjumpWishParam;
            if (null != wishParam && wishParam.table.GetNumRows() > 0)
            {
                SpawnResources(wishParam.table, wishParam.efficencyXpVc);
            }

            StartWishDelayProducer();
            // The hard reset above counted this wish as dismissed; it ends as fulfilled instead.
            m_iWishesDismissed--;
            EncountWish(true);

            if (null != m_DelegateForwardOverjump)
            {
                m_DelegateForwardOverjump(true);
            }
        }
        else
        {
            if (null != m_DelegateForwardOverjump)
            {
                m_DelegateForwardOverjump(false);
            }
        }

        // The dialog reference is released here after either answer. The early return for lacking
        // RC has already cleared it.
        CMainGUI.Instance.SetMainGuiButtonsInteractable(0);
        m_SkipRequestDialog = null;
    }

    /// <summary>
    /// Only the two wish bubble buttons are handled here. Any other element id reaches only the
    /// base class.
    /// </summary>
    public override void OnOverheadButtonPressed(string _elementId, Selectable _button)
    {
        base.OnOverheadButtonPressed(_elementId, _button);

        if (_elementId == "claimValidWish")
        {
            HandleWishAvailable(false);
        }
        else if (_elementId == "claimInvalidWish")
        {
            HandleWishNotAvailable();
        }
    }

    /// <summary>
    /// A click on empty space closes the drag dialog and returns the GUI to default mode.
    /// </summary>
    protected override void OnEmptyClick(CEntity _entity)
    {
        DestroySmallDragDialog(false);
    }

    /// <summary>
    /// The slot type must be one of the four character types and must match the species. For
    /// example, a horse given HUMAN fails the second check and throws GameConfigException. A
    /// character that is neither horse nor human passes after the first switch.
    /// </summary>
    protected void InitSmallDragDialog(CRTypes.ESlotType _sourceType)
    {
        switch (_sourceType)
        {
            case CRTypes.ESlotType.HUMAN:
            case CRTypes.ESlotType.HORSE:
            case CRTypes.ESlotType.ACTIONHUMAN:
            case CRTypes.ESlotType.ACTIONHORSE:
                break;

            default:
                throw new GameConfigException("InitSmallDragDialog get invalid sourcetype: " + _sourceType);
        }
        if (this is CEntityHorse)
        {
            switch (_sourceType)
            {
                case CRTypes.ESlotType.HORSE:
                case CRTypes.ESlotType.ACTIONHORSE:
                    break;
                default:
                    throw new GameConfigException("InitSmallDragDialog get invalid sourcetype (is no for Horse): " + _sourceType);
            }
        }
        else if (this is CEntityHuman)
        {
            switch (_sourceType)
            {
                case CRTypes.ESlotType.HUMAN:
                case CRTypes.ESlotType.ACTIONHUMAN:
                    break;
                default:
                    throw new GameConfigException("InitSmallDragDialog get invalid sourcetype (is no for Human): " + _sourceType);
            }
        }

        CSmallDragDialogParams dialogParams = new CSmallDragDialogParams("SmallDrag");
        dialogParams.m_Char = this;
        dialogParams.m_Level = this.WishLevel;
        dialogParams.m_SourceType = _sourceType;
        dialogParams.callback = SmallDragDialogCallback;

        m_SmallDragDialog = CLogicManager.Instance.AddLogic<CSmallDragDialog>(dialogParams);
        // The selection manager's loop counter is set even if the dialog fails to load. Click
        // blocking and the empty-click subscription happen only on success, and
        // DestroySmallDragDialog undoes both.
        CSelectionManager.Instance.DisabledForLoops = 5;
        if (null != m_SmallDragDialog)
        {
            CSelectionManager.Instance.Deselect();
            CSelectionManager.Instance.DisableOnClick = true;
            CSelectionManager.Instance.onEmptyClick += OnEmptyClick;

            // The GUI mode follows the character's action slot type. A horse with a virtual
            // birthday wish goes to the foal-stable assign mode, and other horses go to the horse
            // wish mode.
            if (GetActionSlotType() == CRTypes.ESlotType.ACTIONHORSE)
            {
                if ((dialogParams.m_Char as CEntityHorse).IsVirtualBirthdayWish)
                {
                    CGuiHandler.Instance.ChangeMode(CGuiHandler.MODE.ASSIGN_FOAL_STABLE);
                }
                else
                {
                    CGuiHandler.Instance.ChangeMode(CGuiHandler.MODE.ASSIGN_WISH_HORSE);
                }
            }
            else if (GetActionSlotType() == CRTypes.ESlotType.ACTIONHUMAN)
            {
                CGuiHandler.Instance.ChangeMode(CGuiHandler.MODE.ASSIGN_WISH_HUMAN);
            }
        }
    }

    /// <summary>
    /// Acts only on an existing, loaded dialog. Unsubscribing OnEmptyClick prevents a later empty
    /// click from reaching a closed dialog. Passing true keeps the current GUI mode for callers
    /// that set the next mode themselves.
    /// </summary>
    protected void DestroySmallDragDialog(bool bDoNotSwitchBackToDefault)
    {
        if (null != m_SmallDragDialog && m_SmallDragDialog.Loaded)
        {
            CSelectionManager.Instance.Deselect();
            CSelectionManager.Instance.onEmptyClick -= OnEmptyClick;
            CSelectionManager.Instance.DisableOnClick = false;
            CMainGUI.Instance.RemoveAllBuildingHUDSlots();

            CLogicManager.Instance.RemoveLogic(m_SmallDragDialog);

            if (!bDoNotSwitchBackToDefault)
            {
                CGuiHandler.Instance.ChangeMode(CGuiHandler.MODE.DEFAULT);
            }
            m_SmallDragDialog = null;
            CQuickLinkHandler.Instance.ClearTarget();
        }
    }

    /// <summary>
    /// Close behaves exactly like an empty click. Select re-selects this character and starts a
    /// drag, so a drop can follow.
    /// </summary>
    protected virtual void SmallDragDialogCallback(CSmallDragDialog.ACTION action)
    {
        switch (action)
        {
            case CSmallDragDialog.ACTION.ACTION_CLOSE:
                this.OnEmptyClick(null);
                break;

            case CSmallDragDialog.ACTION.ACTION_SELECT:
                CSelectionManager.Instance.SelectEntity(this, true);
                CSelectionManager.Instance.BeginDrag(true);
                break;
        }
    }

    /// <summary>
    /// Relays a building action event to the registered delegate only when it exists and reports
    /// Valid, and the claimed variant below does the same.
    /// </summary>
    public void OnBuildingWishActionStarted(CBuildingActionProducer _producer)
    {
        if (null != m_OnBuildingWishActionStarted && m_OnBuildingWishActionStarted.Valid)
        {
            m_OnBuildingWishActionStarted.Invoke(_producer);
        }
    }

    public void OnBuildingWishActionClaimed(CBuildingActionProducer _producer)
    {
        if (null != m_OnBuildingWishActionClaimed && m_OnBuildingWishActionClaimed.Valid)
        {
            m_OnBuildingWishActionClaimed.Invoke(_producer);
        }
    }

    /// <summary>
    /// Default hook that handles no wish specials and returns false.
    /// </summary>
    public virtual bool ProcessWishSpecials(CWishLink lnk)
    {
        return false;
    }
}
