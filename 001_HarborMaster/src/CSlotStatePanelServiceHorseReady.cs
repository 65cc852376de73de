/*
 * Shows a horse's service slot while its building action runs. Initialization reads the horse from
 * the parent slot, fills in its render shot and name, and caches the time label plus the building
 * action producer linked by the horse's WishLinkUID. Every update rewrites the remaining-time
 * label from that producer and handles a one-shot quicklink request. The skip button forwards to
 * the horse's own overjump-or-finish handling.
 */
using UnityEngine.UI;
using UnityEngine;

public class CSlotStatePanelServiceHorseReady : CSlotStatePanelBase
{
    private CBuildingActionProducer m_buildingActionProducer;
    private Text m_timeText;
    private Button m_skipButton;

    public CSlotStatePanelServiceHorseReady()
    {
    }

    protected override void OnInitGuiElements()
    {
        base.OnInitGuiElements();

        CSlotEntityBase horseSlot = ParentGuiSlot.SlotData as CSlotEntityBase;
        CEntityHorse horse = horseSlot.Entity as CEntityHorse;

        Image i = this.FindElement<Image>("img_Slot");
        i.sprite = horse.GetAndCacheRenderShot();
        Text t = this.FindElement<Text>("txt_BLDNAME");
        t.text = horse.GetName();

        RectTransform timeIconRect = FindTransform("icon_TIME", true);
        m_timeText = timeIconRect.gameObject.FindScript<Text>("Text");

        // The producer is resolved once here and reused on every update, so it has to exist before
        // the first OnUpdate; the assert only reports a missing one.
        m_buildingActionProducer = ParentGuiSlot.ParentComponent.building.FindActionProducer(horse.WishLinkUID);
        CDralaviaDebug.Assert(m_buildingActionProducer != null, "No BuildingActionProducer found for wishLinkUID " + horse.WishLinkUID);

        m_skipButton = this.FindElement<Button>("BtnRCskip");
        m_skipButton.onClick.AddListener(OnSkipButtonClicked);
    }

    public override void OnUpdate()
    {
        base.OnUpdate();

        m_timeText.text = m_buildingActionProducer.GetTimeRemain().GetTimeString();

        // The flag is cleared even when there is no skip button, so each quicklink request is
        // handled at most once.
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
        CSlotEntityBase horseSlot = ParentGuiSlot.SlotData as CSlotEntityBase;
        CEntityHorse horse = horseSlot.Entity as CEntityHorse;
        horse.HandleOverjumpWishOrFinishCurrentAction();
    }
}
