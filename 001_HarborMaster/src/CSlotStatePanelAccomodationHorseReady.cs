using UnityEngine.UI;

//##################################################################
/// <summary>
/// \brief Slot state: Represents a ready horse in the accommodation.
/// ##################################################################
public class CSlotStatePanelAccomodationHorseReady : CSlotStatePanelBase
{
    //##################################################################
    /// <summary>
    /// \brief Constructor.
    /// ##################################################################
    public CSlotStatePanelAccomodationHorseReady()
    {
    }


    //##################################################################
    /// <summary>
    /// \brief Find the UI elements by their tag name and store references.
    /// ##################################################################
    protected override void OnInitGuiElements()
    {
        base.OnInitGuiElements();
        
        // The casts expect a horse slot holding a horse; any other slot data or entity throws
        // InvalidCastException here.
        var slot = (CSlotHorse)ParentGuiSlot.SlotData;
        var horse = (CEntityHorse)slot.Entity;
        Image imgSlot = FindElement<Image>("img_Slot", true);
        // The picture is the horse's render shot, not a sprite looked up by name.
        imgSlot.sprite = horse.GetAndCacheRenderShot();
        Text txtName = FindElement<Text>("txt_BLDNAME", true);
        txtName.text = horse.GetName();
    }
}
