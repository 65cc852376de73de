/*
 * Shows a single visiting guest's service slot while the guest's building action runs.
 * Initialization sets the guest's portrait from the prefab name, caches the time label and the
 * action producer linked by the guest's WishLinkUID, and hooks up the skip button. Each update
 * rewrites the remaining time from that producer. When the parent slot requests a quicklink jump,
 * the update points the quicklink handler at the skip button with auto-hide and clears the
 * request.
 */
using UnityEngine.UI;
using UnityEngine;

public class CSlotStatePanelServiceVisitorReady : CSlotStatePanelBase
{
    private CBuildingActionProducer m_buildingActionProducer;
    private Text m_timeText;
    private Button m_skipButton;

    public CSlotStatePanelServiceVisitorReady()
    {
    }

    protected override void OnInitGuiElements()
    {
        base.OnInitGuiElements();

        CSlotEntityBase guestSlot = ParentGuiSlot.SlotData as CSlotEntityBase;
        CEntityHuman guest = guestSlot.Entity as CEntityHuman;

        Image i = this.FindElement<Image>("img_Slot");
        i.sprite = CPortraitSpriteInfo.Instance.GetSpriteByName(guest.DescriptionContainer.CharacterDescription.m_PrefabName);

        RectTransform timeIconRect = FindTransform("icon_TIME", true);
        m_timeText = timeIconRect.gameObject.FindScript<Text>("Text");

        m_buildingActionProducer = ParentGuiSlot.ParentComponent.building.FindActionProducer(guest.WishLinkUID);
        CDralaviaDebug.Assert(m_buildingActionProducer != null, "No BuildingActionProducer found for wishLinkUID " + guest.WishLinkUID);

        m_skipButton = this.FindElement<Button>("BtnRCskip");
        m_skipButton.onClick.AddListener(OnSkipButtonClicked);
    }

    public override void OnUpdate()
    {
        base.OnUpdate();

        m_timeText.text = m_buildingActionProducer.GetTimeRemain().GetTimeString();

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

    /// <summary>
    /// The guest is read again from the slot at click time instead of being cached during
    /// initialization, so the call goes to whichever entity the slot holds at that moment.
    /// </summary>
    private void OnSkipButtonClicked()
    {
        CSlotEntityBase guestSlot = ParentGuiSlot.SlotData as CSlotEntityBase;
        CEntityHuman guest = guestSlot.Entity as CEntityHuman;
        guest.HandleOverjumpWishOrFinishCurrentAction();
    }
}
