using UnityEngine.UI;

//##################################################################
/// <summary>
/// \brief Slot state: Represents a free slot in breeding area.
/// ##################################################################
public class CSlotStatePanelBreedingFree : CSlotStatePanelBase
{
    //##################################################################
    /// <summary>
    /// \brief Constructor.
    /// ##################################################################
    public CSlotStatePanelBreedingFree()
    {
    }


    //##################################################################
    /// <summary>
    /// \brief Find the UI elements by their tag name and store references.
    /// ##################################################################
    protected override void OnInitGuiElements()
    {
        base.OnInitGuiElements();

        // Button represents start breeding.
        Button btnStart = FindElement<Button>("btn_Breeding", true);
        btnStart.onClick.AddListener(OnStartButtonClicked);
    }



    //##################################################################
    /// <summary>
    /// \brief Eventhandler for start breeding button-click event.
    /// ##################################################################
    void OnStartButtonClicked()
    {
        // The breeding logic is added only after the building info menu has closed.
        ParentGuiSlot.ParentComponent.buildingInfoMenu.CloseSelf(AfterCloseHandleShowBreeding);
    }

    void AfterCloseHandleShowBreeding()
    {
        CAssignHorseParam param = new CAssignHorseParam();
        // ASSIGN_BREEDING mode with this component's building as the destination ties the breeding
        // flow to this building.
        param.m_eMode = CAssignHorseParam.EMODE.ASSIGN_BREEDING;
        param.m_DestinationBuilding = ParentGuiSlot.ParentComponent.building;
        CLogicManager.Instance.AddLogic<CBreeding>(param);
    }
}
