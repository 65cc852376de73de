using UnityEngine.UI;

//##################################################################
/// <summary>
/// \brief Slot state: Represents a purchasable slot. 
/// ##################################################################
public class CSlotStatePanelBuy : CSlotStatePanelBase
{
    //##################################################################
    /// <summary>
    /// \brief Buy button member.
    /// ##################################################################
    private Button m_BuyButton = null;

    //##################################################################
    /// <summary>
    /// \brief Constructor.
    /// ##################################################################
    public CSlotStatePanelBuy()
    {
    }


    //##################################################################
    /// <summary>
    /// \brief Find the UI elements by their tag name and store references.
    /// ##################################################################
    protected override void OnInitGuiElements()
    {
        base.OnInitGuiElements();

        Text txtName = FindElement<Text>("txt_BLDNAME", true);
        // The slot title is a fixed loca text, not per-slot data.
        txtName.text = CDralaviaLocaManager.GetInstance().Get(21000);
        
        m_BuyButton = FindElement<Button>("btn_Slot", true);
        m_BuyButton.onClick.AddListener(OnBuyButtonClicked);
    }

    //##################################################################
    /// <summary>
    /// \brief Buy-Button-Click-Event-Handler.
    /// ##################################################################
    void OnBuyButtonClicked()
    {
        // The purchase is keyed by the slot's UID. The result callback is empty, so the panel does
        // not react to success or failure.
        ParentGuiSlot.ParentComponent.building.TryBuySlot(ParentGuiSlot.SlotData.UID, OnSlotBuyComplete);
    }

    //##################################################################
    /// <summary>
    /// \brief The Callback for slot buy try. 
    /// 
    /// Hm, no work to do here ... at least at the moment.
    /// ##################################################################
    void OnSlotBuyComplete(bool _success)
    {
    }

    //##################################################################
    /// <summary>
    ///  * Continue any open quicklink
    /// ##################################################################
    public override void OnUpdate()
    {
        base.OnUpdate();

        // The quicklink flag is used once: the buy button becomes the quicklink target with auto
        // hide, then the flag is cleared. The flag is cleared even when the button is missing.
        if (ParentGuiSlot.QuicklinkBuySlot)
        {
            if (m_BuyButton != null)
            {
                CQuickLinkHandler.Instance.InitTarget(m_BuyButton);
                CQuickLinkHandler.Instance.SetAutoHide(true);
            }
            ParentGuiSlot.QuicklinkBuySlot = false;
        }

    }
}
