using UnityEngine.UI;

//##################################################################
/// <summary>
/// \brief Slot state: Represents a free horse slot in a factory.
/// 
/// This state data is also used by all EMode slots ...
/// ##################################################################
public class CSlotStatePanelFree : CSlotStatePanelBase
{
    //##################################################################
    /// <summary>
    /// \brief Constructor.
    /// ##################################################################
    public CSlotStatePanelFree()
    {
    }


    //##################################################################
    /// <summary>
    /// \brief Find the UI elements by their tag name and store references.
    /// ##################################################################
    protected override void OnInitGuiElements()
    {
        // No elements of its own; only the shared info and sell buttons from the base are wired.
        base.OnInitGuiElements();
    }
}
