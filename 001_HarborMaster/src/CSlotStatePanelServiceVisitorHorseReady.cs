/*
 * Shows a visiting guest together with their horse while the guest's building action runs.
 * Initialization takes the guest from the parent slot's data and the horse from the parent slot's
 * associated horse slot. It sets both portraits by prefab name and caches the time label and the
 * action producer found through the guest's WishLinkUID. Each update refreshes the remaining time
 * and handles a pending quicklink request once. Skipping acts on the guest, not the horse.
 */
using UnityEngine.UI;
using UnityEngine;

public class CSlotStatePanelServiceVisitorHorseReady : CSlotStatePanelBase
{
    private CBuildingActionProducer m_buildingActionProducer;
    private Text m_timeText;
    private Button m_skipButton;

    public CSlotStatePanelServiceVisitorHorseReady()
    {
    }

    protected override void OnInitGuiElements()
    {
        base.OnInitGuiElements();

        CSlotActionHuman human = ParentGuiSlot.SlotData as CSlotActionHuman;
        CEntityHuman guest = human.Entity as CEntityHuman;
        // The cast requires the parent slot to be a CGuiSlotServiceVisitorHorse; any other slot
        // type throws here.
        CSlotActionHorse horseSlot = ((CGuiSlotServiceVisitorHorse)ParentGuiSlot).GetAssociatedHorseSlot();
        CEntityHorse horse = horseSlot.Entity as CEntityHorse;

        var guestImg = this.FindElement<Image>("img_Slot_Guest");
        guestImg.sprite = CPortraitSpriteInfo.Instance.GetSpriteByName(guest.DescriptionContainer.CharacterDescription.m_PrefabName);

        var guestHorseImg = this.FindElement<Image>("img_Slot_Horse");
        guestHorseImg.sprite = CPortraitSpriteInfo.Instance.GetSpriteByName(horse.DescriptionContainer.CharacterDescription.m_PrefabName);

        RectTransform timeIconRect = FindTransform("icon_TIME", true);
        m_timeText = timeIconRect.gameObject.FindScript<Text>("Text");

        // The countdown follows the guest's wish link only, so the horse's own wish link plays no
        // part in the time shown.
        m_buildingActionProducer = ParentGuiSlot.ParentComponent.building.FindActionProducer(guest.WishLinkUID);
        CDralaviaDebug.Assert(m_buildingActionProducer != null, "No BuildingActionProducer found for wishLinkUID " + guest.WishLinkUID);

        m_skipButton = this.FindElement<Button>("BtnRCskip");
        m_skipButton.onClick.AddListener(OnSkipButtonClicked);
    }

    public override void OnUpdate()
    {
        base.OnUpdate();

        m_timeText.text = m_buildingActionProducer.GetTimeRemain().GetTimeString();

        // The request flag is cleared after handling, which keeps the quicklink target from being
        // set up again on later frames.
        if (ParentGuiSlot.QuicklinkOverjumpAction)
        {
            if (m_skipButton != null)
            {
                CQuickLinkHandler.Instance.InitTarget(m_skipButton);
                CQuickLinkHandler.Instance.SetAutoHide(true);
            }
            ParentGuiSlot.QuicklinkOverjumpAction = false;
        }
    }

    private void OnSkipButtonClicked()
    {
        CSlotActionHuman human = ParentGuiSlot.SlotData as CSlotActionHuman;
        CEntityHuman guest = human.Entity as CEntityHuman;
        guest.HandleOverjumpWishOrFinishCurrentAction();
    }
}
