using UnityEngine.UI;

//##################################################################
/// <summary>
/// \brief Slot state: Represents a horse in a service building, which is claimable.
/// ##################################################################
public class CSlotStatePanelServiceHorseClaimable : CSlotStatePanelBase
{
    //##################################################################
    /// <summary>
    /// \brief Backreference to the action producer.
    /// ##################################################################
    CBuildingActionProducer m_buildingActionProducer = null;
  

    //##################################################################
    /// <summary>
    /// \brief Constructor.
    /// ##################################################################
    public CSlotStatePanelServiceHorseClaimable()
    {
    }


    //##################################################################
    /// <summary>
    /// \brief Find the UI elements by their tag name and store references.
    /// ##################################################################
    protected override void OnInitGuiElements()
    {
        base.OnInitGuiElements();

        CSlotEntityBase slot = (CSlotEntityBase)ParentGuiSlot.SlotData;
        var horse = (CEntityHorse)slot.Entity;
        
        Image imgSlot = FindElement<Image>("img_Slot", true);
        imgSlot.sprite = horse.GetAndCacheRenderShot();
        var txtName = FindElement<Text>("txt_BLDNAME", true);
        txtName.text = horse.GetName();

        // The horse has a wish link to its producer ...
        m_buildingActionProducer = ParentGuiSlot.ParentComponent.building.FindActionProducer(horse.WishLinkUID);
        // The producer is looked up on the building by the horse's wish link uid. The assert only
        // reports a miss and does not stop init.
        CDralaviaDebug.Assert(m_buildingActionProducer != null, "No BuildingActionProducer found for wishLinkUID " + horse.WishLinkUID);

        // The claim button is always required here (true).
        Button btn = FindElement<Button>("btn_claim", true);
        btn.onClick.AddListener(OnClaimButtonClicked);
    }


    //##################################################################
    /// <summary>
    /// \brief Nothing to do here.
    /// ##################################################################
    public override void OnUpdate()
    {
        // Only the base update runs; this panel shows no timer.
        base.OnUpdate();
    }

    //##################################################################
    /// <summary>
    /// \brief Eventhandler for button-click event.
    /// ##################################################################
    void OnClaimButtonClicked()
    {
        CSlotEntityBase slot = (CSlotEntityBase)ParentGuiSlot.SlotData;
        CEntityHorse horse = (CEntityHorse)slot.Entity;
        // Claiming is delegated to the horse's overjump-or-finish handling, not to the producer
        // found at init.
        horse.HandleOverjumpWishOrFinishCurrentAction();
    }
}
