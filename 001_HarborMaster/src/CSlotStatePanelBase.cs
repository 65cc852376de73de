using HarborMaster.KPI;
using UnityEngine.UI;

//##################################################################
/// <summary>
/// \brief Slot state: Represents a slot in the slots overview. 
/// 
/// This shows a state info panel for a specific slot state.
/// ##################################################################
public class CSlotStatePanelBase : CGuiLogicComponent
{
    // ##################################################################
    /// <summary>
    /// \brief Parent GuiSlot object.
    /// 
    /// Mostly you need it. It's easier to type than (CGuiSlot)Parent ...
    /// Maybe caching wouldn't be a bad idea but performance wise this
    /// would not make a difference.
    /// ##################################################################
    public CGuiSlotBase ParentGuiSlot
    {
        get
        {
            // Returns null when the parent is not a CGuiSlotBase. The panels dereference this
            // without a check, so they must sit under a GuiSlot.
            return Parent as CGuiSlotBase;
        }
    }

    /// <summary>
    /// Set on each sell click and read by the dialog callback, so the resources granted are those
    /// computed when the dialog opened.
    /// </summary>
    private CanSellHorseResultInfo m_canSellResultInfo;


    //##################################################################
    /// <summary>
    /// \brief Constructor.
    /// ##################################################################
    public CSlotStatePanelBase()
    {
		
	}

    
    //##################################################################
    /// <summary>
    /// \brief Find the UI elements by their tag name and store references.
    /// ##################################################################
    protected override void OnInitGuiElements()
    {
        base.OnInitGuiElements();

        // Optional lookup; the button is wired only when the prefab has it.
        Button btnInfo = FindElement<Button>("btn_info", false); // Some buildings don't have this button ...
        if (btnInfo != null)
        {
            btnInfo.onClick.AddListener(OnInfoButtonClicked);
        }

        Button btnMoveHorse = FindElement<Button>("btn_MoveHorse", false); // Some buildings don't have this button ...
        if (btnMoveHorse != null)
        {
            btnMoveHorse.onClick.AddListener(OnSellHorseButtonClicked);
        }
    }


    //##################################################################
    /// <summary>
    /// \brief Event-handler for sell horse button
    ///
    /// As you can see this method will handle the SellButton-ClickEvent for buildings.
    /// Currently the Sell-Functionality ist set to the Accomodation-Building. Maybe we'll
    /// need Sell-Functionality for other building as well so we'll need to update this
    /// Event-Handler aswell.
    /// ##################################################################
    private void OnSellHorseButtonClicked()
    {
        // While this quest trigger is set, selling is blocked and an error message shows for 3
        // seconds.
        if (CQuestTriggers.Instance.CheckTriggered("ShowGUI\\DisableHorseSell"))
        {
            var param = new CMessageHUDObject();
            param.Style = MessageHUDStyle.MessageBoxError;
            param.Type = MessageHUDType.INSTANT;
            param.DisplayTime = 3.0f;
            param.Message = CDralaviaLocaManager.GetInstance().Get(40105);
            CMessageHUD.Instance.DisplayMessage(param);
            return;
        }

        // A click on a slot that is not a horse slot is ignored without feedback.
        CSlotHorse slot = ParentGuiSlot.SlotData as CSlotHorse;

        if (slot == null)
            return;

        CEntityHorse horse = (CEntityHorse)slot.Entity;

        // The sell dialog opens only for an OK result; every other result shows the cannot-sell
        // dialog.
        m_canSellResultInfo = horse.CanSell();
        if (m_canSellResultInfo.result == CanSellHorseResult.OK)
        {
            CDialogHelper.ShowSellDialog(m_canSellResultInfo.gainedResources, OnSellRequestDialogResult);
        }
        else
        {
            CDialogParams dialogParams = new CDialogParams("cannotSellHorse", 10000, 10116);
            CLogicManager.Instance.AddLogic<CDialog>(dialogParams);
        }
    }

    private void OnSellRequestDialogResult(CDialogResult _result)
    {
        // Cancel does nothing, and the cached result stays as it is.
        if (_result.m_bOk)
        {
            CSlotHorse slot = (CSlotHorse)ParentGuiSlot.SlotData;
            CEntityHorse horse = (CEntityHorse)slot.Entity;

            CPlayerManager.Instance.GainResources(m_canSellResultInfo.gainedResources, new CResourceKPI(EKPIReason.REASON_SELL_HORSE, horse.uid, horse.EntityId));

            CKPI kpi = new CEntityKPI(EKPIType.HORSE_SOLD, horse.uid, horse.EntityId);
            CKPIManager.Instance.AddKPI(kpi);
            
            // The local horse reference is still used after removal, for the sold notification and
            // for the refresh by uid.
            ParentGuiSlot.ParentComponent.building.RemoveEntityFromSlot(horse);
            CEntityManager.Instance.RemoveEntity(horse);
            CEntityManager.Instance.NotifyHorseSold(horse, m_canSellResultInfo.gainedResources);

            
            // only update it works for the right building!
            if ( ParentGuiSlot.ParentComponent as CBuildingInfoComponentSlotsOverviewHorse != null)
            {
                // Only the horse overview component is refreshed by uid; other parent components
                // are not refreshed here.
                CBuildingInfoComponentSlotsOverviewHorse parentComponent = ParentGuiSlot.ParentComponent as CBuildingInfoComponentSlotsOverviewHorse;
                parentComponent.RefreshGuiElements(horse.uid);
            }
        }
    }


    //##################################################################
    /// <summary>
    /// \brief Event-handler for info button
    ///
    /// Shows the horse info if the slot holds a horse.
    /// ##################################################################
    private void OnInfoButtonClicked()
    {
        // Info shows only for a horse slot whose entity is a horse; otherwise the click does
        // nothing.
        CSlotHorse slot = ParentGuiSlot.SlotData as CSlotHorse;
        if (slot != null)
        {
            CEntityHorse horse = slot.Entity as CEntityHorse;
            if (horse != null)
            {
                ParentGuiSlot.ParentComponent.buildingInfoMenu.ShowHorseInfo(horse);
            }
        }
    }
}
