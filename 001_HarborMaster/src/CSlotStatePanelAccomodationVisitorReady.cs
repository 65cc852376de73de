/*
 * Fills the panel of a visitor in the accommodation with a portrait and a departure progress bar.
 * The portrait comes from the character's prefab name. The bar and its optional label are set only
 * in OnInitGuiElements.
 */
using UnityEngine.UI;

//##################################################################
/// <summary>
/// \brief Slot state: Represents a ready visitor in the accommodation.
/// ##################################################################
public class CSlotStatePanelAccomodationVisitorReady : CSlotStatePanelBase
{
    //##################################################################
    /// <summary>
    /// \brief Constructor.
    /// ##################################################################
    public CSlotStatePanelAccomodationVisitorReady()
    {
    }


    //##################################################################
    /// <summary>
    /// \brief Find the UI elements by their tag name and store references.
    /// ##################################################################
    protected override void OnInitGuiElements()
    {
        base.OnInitGuiElements();
        
        // The cast throws if the slot data is not a CSlotHuman.
        var slot = (CSlotHuman)ParentGuiSlot.SlotData;
        var human = (CEntityHuman)slot.Entity;
        Image imgSlot = FindElement<Image>("img_Slot", true);
        imgSlot.sprite = CPortraitSpriteInfo.Instance.GetSpriteByName(human.DescriptionContainer.CharacterDescription.m_PrefabName);

        Image imgGuest = this.FindElement<Image>("Fill", true);
        var barRect = this.FindTransform("Bar", true);

        // The label is optional, so a null result is handled below.
        Text txt = FindElement<Text>("Text", false);

        var bar = new CUGuiProgressBarBase(imgGuest, null, barRect, null);
        // The bar is inverted: a DepatureFactor of 0.25 gives a bar filled to 0.75.
        float progress = 1.0f - human.DepatureFactor;
        bar.SetProgress(progress);

        if (txt != null)
        {
            txt.text = human.DepatureString;
        }
    }
}
