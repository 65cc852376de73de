using UnityEngine.UI;

//##################################################################
/// <summary>
/// \brief Slot state: Represents a free exhibition slot. A horse can enter an exhibition.
///
/// This state data is also shared by all alpha horse slots ...
/// ##################################################################
public class CSlotStatePanelExhibitionFree : CSlotStatePanelBase
{
    //##################################################################
    /// <summary>
    /// \brief Constructor.
    /// ##################################################################
    public CSlotStatePanelExhibitionFree()
    {
    }


    //##################################################################
    /// <summary>
    /// \brief Find the UI elements by their tag name and store references.
    /// ##################################################################
    protected override void OnInitGuiElements()
    {
        base.OnInitGuiElements();

        // Optional lookup; without a background button the slot has no click action.
        Button btnStart = FindElement<Button>("Background", false); // Background button is special.
        if(btnStart != null)
        {
            btnStart.onClick.AddListener(OnStartButtonClicked);
        }
    }



    //##################################################################
    /// <summary>
    /// \brief eventhandler for button-click event.
    ///
    /// Closes the building info menu and opens the exhibition menu
    /// for this building.
    /// ##################################################################
    void OnStartButtonClicked()
    {
        // The menu is closed without a callback, and the exhibition menu is added right after.
        ParentGuiSlot.ParentComponent.buildingInfoMenu.CloseSelf();

        // We know this to be true since this state means a click on a slot ...
        CEntityLoadingPoint building = (CEntityLoadingPoint)ParentGuiSlot.ParentComponent.building;
        
        // The exhibition menu opens for the building cast above. A building that is not a
        // CEntityLoadingPoint throws at that cast.
        var guiParams = new CExhibitionMenuParams(building);

        CLogicManager.Instance.AddLogic<CExhibitionMenu>(guiParams);
    }
}
