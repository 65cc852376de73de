/*
 * Drives the reception panel of a combined GUI. On init it pairs each human slot of the main
 * building with a list element and adds HUD slots to lodges. Activation registers a selection
 * filter and an empty-click handler, and deactivation removes them and drops the HUD slots.
 * InitGuestList rebuilds the guest list four OnUpdate calls after activation, and again after a
 * slot purchase or a successful drop. The SelectedHuman setter keeps the chosen guest in step with
 * the list selection and the HUD slot destinations. Dragging a customer entry half-opens the panel
 * and starts a selection drag, and OnReceptionCustomerDrop resolves the panel state afterwards.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using HarborMaster;

public class CCombinedGuiReceptionComponent : CGuiLogicComponent
{
    /// <summary>
    /// Found once in OnInitGuiElements, which throws if it is missing; the methods below use it
    /// without null checks.
    /// </summary>
    private CEntityMainBuilding     m_MainBuilding;
    private CEntityHuman            m_SelectedHuman;
    /// <summary>
    /// First slot that is bought but unused, found by the last InitGuestList; its list entry shows
    /// the countdown to the next guest.
    /// </summary>
    private CSlotElem               m_WaitingSlot;
    /// <summary>
    /// Counts slots that are both bought and in use, tallied by InitGuestList; a successful drop
    /// while this is zero closes the panel.
    /// </summary>
    private int                     m_iNumWaitingSlots;
    /// <summary>
    /// Set to null on deactivation; OnActivate treats null as the signal to rebuild it.
    /// </summary>
    private List<CBuildingHUDSlots> m_HudSlots = new List<CBuildingHUDSlots>();
    /// <summary>
    /// Number of OnUpdate calls left before the first guest list build; InitGuestList returns early
    /// while this is above zero.
    /// </summary>
    private int                     m_InitialDelay = 4;
    private List<CSlotElem>         m_Elements = new List<CSlotElem>();
    /// <summary>
    /// True while the waiting slot's entry still needs the full next-arrival layout rather than a
    /// time-only update.
    /// </summary>
    private bool                    m_bInitWaitingSlot = true;
    /// <summary>
    /// Registered only while active; its m_objFilter holds the dragged entity and is cleared when
    /// the panel reopens.
    /// </summary>
    private CReceptionSelectionFilter m_SelectionFilter = new CReceptionSelectionFilter();
    /// <summary>
    /// Screen position of the last press on a customer entry, used on release to tell a click from
    /// a drag.
    /// </summary>
    private Vector3 m_vPointerDownPos = Vector3.zero;
    

    public CCombinedGui ParentLogic
    {
        get
        {
            // Null if the owning logic is not a CCombinedGui; everything below dereferences it
            // directly.
            return GuiLogic as CCombinedGui;
        }
    }

    public CCombinedGuiParams Params
    {
        get
        {
            return ParentLogic.Params;
        }
    }

    ///////////////////////////////////////////////////////////////////// 

    protected override void OnInitGuiElements()
    {
        m_MainBuilding = CEntityManager.Instance.GetFirstEntityOfType<CEntityMainBuilding>();
        if (m_MainBuilding == null)
        {
            throw new GameConfigException("Cant Init Reception cause no MainBuilding is Present!");
        }

        // Only CSlotHuman entries get an element, in slot-list order; button identifiers are later
        // parsed into indices into m_Elements.
        List<CSlotBase> slots = m_MainBuilding.GetSlots(CRTypes.ESlotType.HUMAN);

        foreach (CSlotBase entry in slots)
        {
            if (entry is CSlotHuman)
            {
                CSlotElem elem = new CSlotElem();
                elem.humanSlot = entry as CSlotHuman;

                m_Elements.Add(elem);
            }
        }

        // Shortcut to close GUI:
        CGuiLogicBase.AddToQuicklinkCloseable(ParentLogic);

        // Add Specialbuttons to unoccupied Residences:
        CEntityManager.Instance.ForEachEntityOfType<CEntityStationaryWithSlots>(OnAddHudSlotOnLodges);

        base.OnInitGuiElements();
    }

    protected override void OnDeinitGuiElements()
    {
        // Remove close-shortcut
        CGuiLogicBase.RemoveFromQuicklinkCloseable(ParentLogic);

        base.OnDeinitGuiElements();
    }
    
    ///////////////////////////////////////////////////////////////////// 

    protected override void OnActivate()
    {
        base.OnActivate();

        CAudioManager.Instance.Play("sfx_reception_enter");
        CGuiHandler.Instance.ChangeMode(CGuiHandler.MODE.SHOW_RECEPTION);

        CSelectionManager.Instance.AddSelectionFilter(m_SelectionFilter);
        // Added here and removed in OnDeactivate, so activations and deactivations must alternate
        // or the handler runs twice.
        CSelectionManager.Instance.onEmptyClick += OnEmptyClick;

        // Recreate the HUD slots on lodges that were removed on deactivation
        if (m_HudSlots == null)
        {
            m_HudSlots = new List<CBuildingHUDSlots>();
            CEntityManager.Instance.ForEachEntityOfType<CEntityStationaryWithSlots>(OnAddHudSlotOnLodges);
        }

        // Disable reception handling in personal manager
        CEntityPersonalManager.DisableReceptionHandling = true;


        // Initialize all GUI-elements
        InitGuiObjects();

        // Init Res-Exchange
        CQuickLinkHandler.Instance.InitTargets(typeof(CEntityLodge), true);

        ParentLogic.AnimHelper.ChangeState(CCombinedAnimHelper.eANIM_STATE.STATE_OPEN);
        // Restarts the countdown so the list is rebuilt four OnUpdate calls later; change
        // notifications in that window are ignored.
        m_InitialDelay = 4;
    }

    protected override void OnDeactivate()
    {
        CSelectionManager.Instance.RemoveSelectionFilter(m_SelectionFilter);
        CSelectionManager.Instance.onEmptyClick -= OnEmptyClick;

        CMainGUI.Instance.RemoveAllBuildingHUDSlots();
        // The list is gone after deactivation; OnActivate recreates and fills it again.
        m_HudSlots = null;

        CGuiHandler.Instance.ChangeMode(CGuiHandler.MODE.DEFAULT);

        base.OnDeactivate();
    }

    // ####################################################################################

    public void NotifyReceptionChange()
    {
        // Dropped while the initial countdown runs, since the countdown's expiry builds the list
        // anyway.
        InitGuestList();
    }

     
    public void OnEmptyClick(CEntity _entity)
    {
        // Only a click on empty ground (null entity) while fully open starts closing; clicks on
        // entities or during drag states do nothing.
        if (ParentLogic.AnimHelper.CurState == CCombinedAnimHelper.eANIM_STATE.STATE_OPEN
            && _entity == null)
        {
            ParentLogic.AnimHelper.ChangeState(CCombinedAnimHelper.eANIM_STATE.STATE_CLOSING);
        }
    }
    
    ///////////////////////////////////////////////////////////////////// 

    private void OnSlotBuyCalback(bool success)
    {
        if (success)
        {
            InitGuestList();
        }
    }

    public void OnReceptionCustomerDrop(bool bIsApplied, CEntityStationary _station)
    {
        if (bIsApplied && _station != null)
        {
            // On a successful drop, every HUD slot aimed at the receiving station plays its ring
            // animation.
            for(int i = 0; i < m_HudSlots.Count; ++i)
            {
                if (m_HudSlots[i].DestinationBuilding == _station)
                {
                    m_HudSlots[i].PlayRingFadeAnim();
                }
            }
        }

        // force update display, if we failed to assign
        if (!bIsApplied && _station as CEntityLodge != null)
        {
            // A failed drop on a lodge refreshes the quicklink state of the matching HUD slots so
            // the display is not left stale.
            for (int i = 0; i < m_HudSlots.Count; ++i)
            {
                if (m_HudSlots[i].DestinationBuilding == _station)
                {
                    m_HudSlots[i].TryInitHasToCleanQuicklink();
                }
            }
        }

        if (bIsApplied)
        {
            InitGuestList();
        }

        // Resolves the half-open state entered when a customer drag begins. Example: dropping the
        // last guest succeeds, InitGuestList sets the occupied count to 0, and the panel closes;
        // any failure reopens it.
        if (ParentLogic.AnimHelper.CurState == CCombinedAnimHelper.eANIM_STATE.STATE_HALF_OPEN)
        {
            if (bIsApplied)
            {
                if (m_iNumWaitingSlots == 0)
                {
                    ParentLogic.AnimHelper.ChangeState(CCombinedAnimHelper.eANIM_STATE.STATE_CLOSING);
                }
                else
                {
                    ParentLogic.AnimHelper.ChangeState(CCombinedAnimHelper.eANIM_STATE.STATE_OPEN);
                }
            }
            else
            {
                ParentLogic.AnimHelper.ChangeState(CCombinedAnimHelper.eANIM_STATE.STATE_OPEN);
            }
        }               
    }

    private void OnAddHudSlotOnLodges(CEntity _entity)
    {
        // ForEachEntityOfType hands over every stationary entity with slots; only lodges get a HUD
        // slot.
        if( !(_entity is CEntityStationaryWithSlots) ||
            !(_entity is CEntityLodge))
        {
            return;
        }

        CBuildingHUDSlotsParam hudparams = new CBuildingHUDSlotsParam();
        hudparams.m_SourceType  = CRTypes.ESlotType.HUMAN;
        // No character is set yet; the SelectedHuman setter later sets the destination character
        // on every tracked HUD slot.
        hudparams.m_SourceCharacter     = null;
        hudparams.m_DestinationBuilding = _entity as CEntityStationaryWithSlots;

        CBuildingHUDSlots slot = CMainGUI.Instance.AddBuildingHUDSlots(hudparams);
        // A null result is not tracked, so that lodge never receives selection updates.
        if (slot != null)
        {
            m_HudSlots.Add(slot);
        }
    }
    
    ///////////////////////////////////////////////////////////////////// 

    private void InitGuiObjects()
    {
    }

    ///////////////////////////////////////////////////////////////////// 

    private void InitGuestList()
    {
        if (m_InitialDelay > 0)
        {
            return;
        }

        // The list and waiting-slot state are reset together so no entry from the previous build
        // is referenced.
        ParentLogic.ListComponent.ClearList();
        m_WaitingSlot = null;
        m_bInitWaitingSlot = true;
        m_iNumWaitingSlots = 0;

        CTerrainManager.Instance.Terrain.GridRenderer.SelectMapFlags(CGrid.EMapFlags.None);


        foreach(CSlotElem elem in m_Elements)
        {
            // Set up GuiEntry
            CCombinedCharListEntryParam param = new CCombinedCharListEntryParam();

            // Each rebuild creates a fresh entry and replaces the element's listEntry.
            param.InitCustomerEntry(elem.humanSlot, elem.humanSlot.UID);
            elem.listEntry = ParentLogic.ListComponent.AddListElement<CCombinedCharListEntry>(param) as CCombinedCharListEntry;

            // Example: slots [bought+used, bought+free, bought+free, not bought] give waiting slot
            // index 1 and an occupied count of 1.
            if(m_WaitingSlot == null
               && elem.humanSlot.Bought == true
               && elem.humanSlot.IsUsed == false)
            {
                m_WaitingSlot = elem;
            }

            if (elem.humanSlot.Bought == true
                && elem.humanSlot.IsUsed == true)
            {
                m_iNumWaitingSlots++;
            }
        }


        ParentLogic.ListComponent.LayoutList();

        // update HUD
        HandleSelectionUpdate();
    }

   
    ///////////////////////////////////////////////////////////////////// 
    
    public override void OnUpdate()
    {
        // Counting down from 4, the fourth call reaches zero and builds the list; afterwards the
        // value stays at zero.
        if (m_InitialDelay > 0)
        {
            --m_InitialDelay;
            if (m_InitialDelay <= 0)
            {
                m_InitialDelay = 0;
                InitGuestList();
            }
        }

        base.OnUpdate();

        // default-state-stuff
        switch (ParentLogic.AnimHelper.CurState)
        {
            case CCombinedAnimHelper.eANIM_STATE.STATE_CLOSING:
                {
                    break;
                }
            case CCombinedAnimHelper.eANIM_STATE.STATE_OPEN:
                {
                    // The arrival countdown text refreshes only while the panel is fully open.
                    UpdateWaitingSlotDisplay();
                    break;
                }

            default:
                {
                    break;
                }

        }
    }

    private void UpdateWaitingSlotDisplay()
    {
        if( m_WaitingSlot == null)
        {
            return;
        }

        // While the main building produces, the entry shows the producer's remaining time, or an
        // empty string if no guest producer exists.
        if(m_MainBuilding.IsProducingResources())
        {
            string sTimeString = String.Empty;

            CBuildingGuestProducer producer = m_MainBuilding.GetProducer<CBuildingGuestProducer>();
            if (producer != null)
            {
                sTimeString = producer.GetTimeRemain().GetTimeString();
            }

            // The first tick after a rebuild or after an empty phase sets the full layout; later
            // ticks update only the time text.
            if (m_bInitWaitingSlot)
            {
                m_bInitWaitingSlot = false;
                m_WaitingSlot.listEntry.UpdateCustomerSpecialNextArrive(sTimeString);
            }
            else
            {
                m_WaitingSlot.listEntry.UpdateCustomerSpecialNextArriveTimeValueOnly(sTimeString);
            }
        }
        else
        {
            m_WaitingSlot.listEntry.UpdateCustomerEmptySlot();
            // Re-arms the full layout for the next producing phase.
            m_bInitWaitingSlot = true;
        }
    }

    ///////////////////////////////////////////////////////////////////// 

    // Updates the selected human by list-index, only do it if item is changed
    private void ChangeSelectedHuman(int _slotIdx)
    {
        // An out-of-range index or a slot with no human falls back to HandleSelectionUpdate.
        if (_slotIdx < m_Elements.Count)
        {
            CEntityHuman human = m_Elements[_slotIdx].humanSlot.Entity as CEntityHuman;
            if( human != null)
            {
                if(human == SelectedHuman)
                {
                    return;
                }

                SelectedHuman = human;
                ParentLogic.ListComponent.SetSelected(m_Elements[_slotIdx].listEntry);
                return;
            }
        }

        // basically: if nothing can be found, we get into "update" mode
        HandleSelectionUpdate();
    }
    
    // make sure we always have a selected human
    private void HandleSelectionUpdate()
    {
        // Keeps the current human selected if it still occupies a slot; otherwise selects the
        // first occupied slot's human, or null with the list selection cleared. Example: the
        // selected guest is dismissed and slot 2 holds the first human, so slot 2 becomes
        // selected.
        bool selFound = false;
        CEntityHuman firstHuman = null;
        CSlotElem firstElem = null;
        CSlotElem selElem = null;
        for (int i = 0; i < m_Elements.Count; ++i)
        {
            CEntityHuman human = m_Elements[i].humanSlot.Entity as CEntityHuman;
            if (human != null)
            {
                if (human == SelectedHuman)
                {
                    selFound = true;
                    selElem = m_Elements[i];
                }

                if (firstHuman == null)
                {
                    firstHuman = human;
                    firstElem = m_Elements[i];
                }
            }
        }


        if (!selFound)
        {
            SelectedHuman = firstHuman;
            if(firstElem != null)
                ParentLogic.ListComponent.SetSelected(firstElem.listEntry);
            else
                ParentLogic.ListComponent.ClearSelection();
        }
        else
        {
            if(selElem != null)
                ParentLogic.ListComponent.SetSelected(selElem.listEntry);
            else
                ParentLogic.ListComponent.ClearSelection();
        }
    }

    /// <summary>
    /// Assigning the same value does nothing; a new value goes to every tracked HUD slot, skipped
    /// while the list is null after deactivation.
    /// </summary>
    private CEntityHuman SelectedHuman
    {
        get
        {
            return m_SelectedHuman;
        }
        set
        {
            if (m_SelectedHuman == value)
            {
                return;
            }

            m_SelectedHuman = value;

            // update hudslot-> dest
            if (m_HudSlots != null)
            {
                foreach (CBuildingHUDSlots hudslot in m_HudSlots)
                {
                    hudslot.ChangeDestinationChar(m_SelectedHuman);
                }
            }
        }
    }

    ///////////////////////////////////////////////////////////////////// 

    // UGui-Event: Button pressed
    public override void OnUGuiButtonPressed(Selectable _Button, string _EventIdentifier)
    {
        base.OnUGuiButtonPressed(_Button, _EventIdentifier);

        if(_EventIdentifier.StartsWith(CCombinedCharListEntry.CustomerPrefix))
        {
            // Only customer entries record the press position; other buttons act on release
            // regardless of movement.
            m_vPointerDownPos = Input.mousePosition;
        }
    }

    // UGui-Event: Button released
    public override void OnUGuiButtonReleased(Selectable _Button, string _EventIdentifier)
    {
        base.OnUGuiButtonReleased(_Button, _EventIdentifier);

        if (_EventIdentifier.StartsWith(CCombinedCharListEntry.CustomerPrefix))
        {
            // A release more than 10 pixels from the press counts as a drag, so selection is not
            // changed. Example: press at (100,200), release at (106,208) is exactly 10 away and
            // still counts as a click.
            if((Input.mousePosition - m_vPointerDownPos).magnitude > 10f)
            {
                return;
            }
        }

        HandleButtonInput(_Button,_EventIdentifier);
    }

    public override void OnUGuiButtonEvent(EventTriggerType _EventType, Selectable _Button, string _EventIdentifier)
    {
        base.OnUGuiButtonEvent(_EventType, _Button, _EventIdentifier);

        switch (_EventType)
        {
            case EventTriggerType.BeginDrag:
            {
                if(_EventIdentifier.StartsWith(CCombinedCharListEntry.CustomerPrefix)
                    && ParentLogic.AnimHelper.CurState == CCombinedAnimHelper.eANIM_STATE.STATE_OPEN
                    )
                {
                    // Identifiers are split on '_' and the third token is the slot index, so
                    // "btn_dismiss_3" gives 3; a non-numeric token makes Convert.ToInt32 throw.
                    int iSlot = Convert.ToInt32(_EventIdentifier.Split('_')[2]);
                    if (iSlot >= m_Elements.Count)
                    {
                        return;
                    }

                    CEntity entity = m_Elements[iSlot].humanSlot.Entity;
                    if (entity == null)
                    {
                        return;
                    }

                    // Selects the guest and sets the filter before half-opening and starting the
                    // drag; the drop result comes back through OnReceptionCustomerDrop.
                    CSelectionManager.Instance.SelectEntity(entity, true);
                    m_SelectionFilter.m_objFilter = entity;

                    CHorseFarmCamera.ClearScrollPrevented();
                    ParentLogic.AnimHelper.ChangeState(CCombinedAnimHelper.eANIM_STATE.STATE_HALF_OPEN);
                    CSelectionManager.Instance.BeginDrag(true);
                }
                break;
            }
        }
    }

    private void HandleButtonInput(Selectable _Button, string _EventIdentifier)
    {
        // All four actions require the panel to be fully open, so presses during closing or
        // dragging are ignored.
        if (_EventIdentifier.StartsWith("btn_dismiss_")
            && ParentLogic.AnimHelper.CurState == CCombinedAnimHelper.eANIM_STATE.STATE_OPEN)
        {
            int iSlot = Convert.ToInt32(_EventIdentifier.Split('_')[2]);
            m_MainBuilding.DismissGuest(iSlot);
            return;
        }
        else if (_EventIdentifier.StartsWith("btn_time_")
                 && ParentLogic.AnimHelper.CurState == CCombinedAnimHelper.eANIM_STATE.STATE_OPEN)
        {
            foreach (CRProducerBase producer in m_MainBuilding.Producers)
            {
                // Matches the exact runtime type, so subclasses of CBuildingGuestProducer do not
                // receive the skip.
                if (producer.GetType() == typeof(CBuildingGuestProducer))
                {
                    producer.OnEntityOverheadButtonPressed("BtnRCskip_Reception", null);
                }
            }
            return;
        }
        else if (_EventIdentifier.StartsWith("btn_buyslot_")
                 && ParentLogic.AnimHelper.CurState == CCombinedAnimHelper.eANIM_STATE.STATE_OPEN)
        {
            int iSlot = Convert.ToInt32(_EventIdentifier.Split('_')[2]);
            // The result arrives in OnSlotBuyCalback, which rebuilds the list only on success.
            m_MainBuilding.TryBuySlot(iSlot, OnSlotBuyCalback);

        }
        else if (_EventIdentifier.StartsWith(CCombinedCharListEntry.CustomerPrefix)
                 && ParentLogic.AnimHelper.CurState == CCombinedAnimHelper.eANIM_STATE.STATE_OPEN)
        {
            int iSlot = Convert.ToInt32(_EventIdentifier.Split('_')[2]);
            ChangeSelectedHuman(iSlot);
        }
    }
 

    /// ////////////////////////////////////////////////////////
    public void NotifyAnimStateChange(CCombinedAnimHelper.eANIM_STATE _newState)
    {
        // Closing clears the quicklink target, closed re-enables the personal manager's reception
        // handling disabled in OnActivate, and open restores the reception mode and clears the
        // drag filter.
        switch (_newState)
        {
            case CCombinedAnimHelper.eANIM_STATE.STATE_CLOSING:
            {
                CQuickLinkHandler.Instance.ClearTarget();
                break;
            }

            case CCombinedAnimHelper.eANIM_STATE.STATE_CLOSED:
            {
                CEntityPersonalManager.DisableReceptionHandling = false;
                break;
            }

            case CCombinedAnimHelper.eANIM_STATE.STATE_OPEN:
            {
                CGuiHandler.Instance.ChangeMode(CGuiHandler.MODE.SHOW_RECEPTION);
                m_SelectionFilter.m_objFilter = null;
                break;
            }

            default:
            {
                break;
            }
        }
    }

    /// <summary>
    /// Pairs a human slot with the list entry created for it by the latest InitGuestList.
    /// </summary>
    private class CSlotElem
    {
        public CSlotHuman               humanSlot;
        public CCombinedCharListEntry   listEntry;
    }
}
