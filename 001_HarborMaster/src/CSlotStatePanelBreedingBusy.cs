using HarborMaster;
using UnityEngine.UI;

//##################################################################
/// <summary>
/// \brief Slot state: Represents a busy horse in breeding area.
/// ##################################################################
public class CSlotStatePanelBreedingBusy : CSlotStatePanelBase
{
    //##################################################################
    /// <summary>
    /// \brief Backreference to the updated producer.
    /// ##################################################################
    CHorseAgingProducer m_agingProducer = null;

    //##################################################################
    /// <summary>
    /// \brief The text to be updated for the remaining time.
    /// ##################################################################
    Text m_timeText = null;


    //##################################################################
    /// <summary>
    /// \brief RC skip dialog object member.
    /// ##################################################################
    private CRCBuyRequestDialog m_SkipRequestDialog = null;


    //##################################################################
    /// <summary>
    /// \brief Constructor.
    /// ##################################################################
    public CSlotStatePanelBreedingBusy()
    {
    }


    //##################################################################
    /// <summary>
    /// \brief Find the UI elements by their tag name and store references.
    /// ##################################################################
    protected override void OnInitGuiElements()
    {
        base.OnInitGuiElements();

        var slot = (CSlotEntityBase)ParentGuiSlot.SlotData;
        var horse = (CEntityHorse)slot.Entity;
        Image imgSlot = FindElement<Image>("img_Slot", true);
        imgSlot.sprite = horse.GetAndCacheRenderShot();

        var txtName = FindElement<Text>("txt_BLDNAME", true);
        txtName.text = horse.GetName();

        // The aging producer is required, because UpdateAgingTime and the overjump handler
        // dereference it.
        m_agingProducer = horse.GetProducer<CHorseAgingProducer>();
        CDralaviaDebug.Assert(m_agingProducer != null, "m_agingProducer should not be null");

        var timeRect = FindTransform("icon_TIME", true);

        // The time text is a child named "Text" under the icon_TIME transform.
        m_timeText = CUnityUtils.FindScript<Text>(timeRect.gameObject, "Text", true);

        // Called here as well as in OnUpdate, so the text is set at init.
        UpdateAgingTime();

        // Button to skip the wait time.
        {
            // Special: The next button is placed outside of the prefab to have a crisper rendering.
            Button btnBreeding = FindElement<Button>("BtnRCskip", true);
            btnBreeding.onClick.AddListener(OnSkipButtonClicked);
        }
    }


    //##################################################################
    /// <summary>
    /// \brief Update remaining time.
    /// ##################################################################
    public override void OnUpdate()
    {
        base.OnUpdate();
        UpdateAgingTime();
    }


    //##################################################################
    /// <summary>
    /// \brief Updates the time until the horse gets young again.
    /// ##################################################################
    private void UpdateAgingTime()
    {
        // The time text is hidden while the producer is not running, but its string is still
        // refreshed on every update.
        m_timeText.gameObject.SetActive(m_agingProducer.IsRunning);

        // Refresh remaining time of a factory.
        m_timeText.text = m_agingProducer.GetTimeRemain().GetTimeString();
    }


    //##################################################################
    /// <summary>
    /// \brief Eventhandler for skip button-click event.
    /// ##################################################################
    void OnSkipButtonClicked()
    {
        if (m_agingProducer != null)
        {
            STimeSpan remainingTime = m_agingProducer.GetTimeRemain();
            // The cost is computed once at click time from the remaining seconds and the
            // producer's globals key. The dialog keeps that price even while time passes.
            int skipTimeCost = CFormulas.GetSkipTimeRCCost(remainingTime.SecondsTotal,m_agingProducer.RCSkipGlobalsKey);


            // Main GUI buttons are set to the skip-dialog priority before the dialog opens.
            CMainGUI.Instance.SetMainGuiButtonsInteractable(ButtonBarPriority.SkipTimeDialogs);

            var param = new CRCBuyRequestDialogParams();
            param.identifier = "OverjumpExhibition";
            param.descLocaId = 10150;
            // The same cost is passed both as the description's format argument and as the rc
            // price.
            param.DescriptionLocaParams = new object[] { skipTimeCost };
            param.rc = skipTimeCost;
            param.wishId = 0;

            // Added exclusively; the returned dialog is kept so OnOverjumpRaising can remove it.
            m_SkipRequestDialog = CLogicManager.Instance.AddLogicExclusive<CRCBuyRequestDialog>(param);
            m_SkipRequestDialog.delegateDialogResult += OnOverjumpRaising;
        }
    }


    //##################################################################
    /// <summary>
    /// \brief Handle overjump dialog result...
    ///
    ///  * remove overjump dialog logic
    ///  * force aging of the producer to complete
    ///  * abort a potential exhibition
    /// ##################################################################
    protected void OnOverjumpRaising(CRCBuyRequestDialogResult _result)
    {
        // The dialog logic is removed for both yes and no, before the result is handled.
        CLogicManager.Instance.RemoveLogic(m_SkipRequestDialog);
        m_SkipRequestDialog = null;

        if (_result.yesPressed)
        {
            var slot = (CSlotEntityBase)ParentGuiSlot.SlotData;
            var horse = (CEntityHorse)slot.Entity;

            // Force aging to complete.
            m_agingProducer.SetDone();
            // Running OnUpdate with the current time right after SetDone lets the producer process
            // completion now, not on its next scheduled update.
            m_agingProducer.OnUpdate(SDateTime.Now());

            // Abort potential exhibition.
            horse.AbortCurrentWishProducer(true);
        }
    }
}
