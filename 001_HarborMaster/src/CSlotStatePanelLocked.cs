using UnityEngine.UI;

//##################################################################
/// <summary>
/// \brief Slot state: Represents a locked slot. 
///
/// It can't be used yet.
/// ##################################################################
public class CSlotStatePanelLocked : CSlotStatePanelBase
{
    //##################################################################
    /// <summary>
    /// \brief Constructor.
    /// ##################################################################
    public CSlotStatePanelLocked()
    {
    }


    //##################################################################
    /// <summary>
    /// \brief Find the UI elements by their tag name and store references.
    /// ##################################################################
    protected override void OnInitGuiElements()
    {
        base.OnInitGuiElements();

        // Specific hack to show the required level on the slot.
        var levelRect = FindTransform("LevelIcon", true);

        // The level text is a "Txt" child of the LevelIcon transform. It shows the slot level as a
        // plain number, so level 12 shows "12".
        Text txtLevel = CUnityUtils.FindScript<Text>(levelRect.gameObject, "Txt", true);
        txtLevel.text = ParentGuiSlot.SlotData.Level.ToString();
    }
}
