/*
 * Slot tab for exhibition slots on a loading point, plus an event button that closes the building
 * menu and opens the exhibition menu for that loading point.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class CBuildingInfoComponentSlotsExhibition : CBuildingInfoComponentSlotsBase
{
  public override string categorySpriteId { get { return "Slots_Events"; } }
  public override Type GuiSlotType { get { return typeof(CGuiSlotExhibition); } }

  protected override void OnInitGuiElements()
  {
    CEntityLoadingPoint entityLoadingPoint = (CEntityLoadingPoint)building;

    // Exhibition slots are validated before the base init reads the slot manager, so the rows
    // reflect the validated set.
    entityLoadingPoint.ValidateExhibitionSlots();

    base.OnInitGuiElements();

    Button btnEvent = FindElement<Button>("btn_Event");
    btnEvent.onClick.AddListener(OnEventButtonClicked);
  }

  private void OnEventButtonClicked()
  {
    buildingInfoMenu.CloseSelf();
    CEntityLoadingPoint entityLoadingPoint = (CEntityLoadingPoint)building;
    CExhibitionMenuParams exhibentionMenuParams = new CExhibitionMenuParams(entityLoadingPoint);
    CLogicManager.Instance.AddLogic<CExhibitionMenu>(exhibentionMenuParams);
  }
}
