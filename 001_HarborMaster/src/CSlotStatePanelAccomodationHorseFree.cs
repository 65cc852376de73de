/*
 * Turns a click on an empty accommodation slot into opening the horse shop. OnInitGuiElements
 * attaches the click handler to the slot's background button, and only if the prefab has one. A
 * click closes the building info menu, and the close callback then decides what happens next. If
 * the quest trigger "ShowGUI\\FirstBreed" is set, the player gets a three-second error message box
 * instead of the shop.
 */
using UnityEngine.UI;

//##################################################################
/// <summary>
/// \brief Slot state: Represents a free slot of the accommodation.
/// ##################################################################
public class CSlotStatePanelAccomodationHorseFree : CSlotStatePanelBase
{
    //##################################################################
    /// <summary>
    /// \brief Constructor.
    /// ##################################################################
    public CSlotStatePanelAccomodationHorseFree()
    {
    }


    //##################################################################
    /// <summary>
    /// \brief Find the UI elements by their tag name and store references.
    /// ##################################################################
    protected override void OnInitGuiElements()
    {
        // Runs first so the base panel's info and move-horse buttons are wired as well.
        base.OnInitGuiElements();

        Button buttonBackground = FindElement<Button>("Background", false); // Background button is special.
        if(buttonBackground != null)
        {
            buttonBackground.onClick.AddListener(OnStartButtonClicked);
        }
    }



    //##################################################################
    /// <summary>
    /// \brief eventhandler for button-click event.
    /// ##################################################################
    void OnStartButtonClicked()
    {
        // The shop is not opened here; AfterCloseHandleShowShop is handed to CloseSelf as its
        // callback.
        ParentGuiSlot.ParentComponent.buildingInfoMenu.CloseSelf(AfterCloseHandleShowShop);
    }
    
    void AfterCloseHandleShowShop()
    {
        // When this trigger is set the shop stays closed.
        if(CQuestTriggers.Instance.CheckTriggered("ShowGUI\\FirstBreed"))
        {
            var param = new CMessageHUDObject();
            param.Style = MessageHUDStyle.MessageBoxError;
            param.Type = MessageHUDType.INSTANT;
            param.DisplayTime = 3.0f;
            // Message text is localisation id 40105.
            param.Message = CDralaviaLocaManager.GetInstance().Get(40105);
            CMessageHUD.Instance.DisplayMessage(param);
        }
        else
        {
            var guiParams = new CCombinedGuiParams();
            guiParams.InitOpenHorseShop(false);
            CCombinedGui.OpenCombinedGui(guiParams);
        }
    }
}
