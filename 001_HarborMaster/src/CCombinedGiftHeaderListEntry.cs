/*
 * Shows a pooled header row in the combined list, made of a localised info text and a payment
 * button. Rows start with the text hidden and the button non-interactable. Configure enables both
 * only for a CCombinedGiftHeaderParam whose loca id is zero or more. Releasing the payment button
 * tells the parent logic to close the animated view, then asks the external interface manager to
 * open payment.
 */
using HarborMaster;
using UnityEngine;
using UnityEngine.UI;

public class CCombinedGiftHeaderListEntry : CCombinedBaseListEntry
{
    private Text m_InfoText;
    private Button m_BtnPayment;

    protected override void OnInitGuiElements()
    {
        base.OnInitGuiElements();
        this.m_InfoText = base.FindElement<Text>("TxtInfo", true);
        this.m_BtnPayment = base.FindElement<Button>("btn_payment", true);
        this.HideAllElements();
    }

    /// <summary>
    /// A null screen registers nothing; only the payment button is hooked up for release events.
    /// </summary>
    public override void RegisterButtons(CUGuiScreen _screen)
    {
        if (_screen == null)
        {
            return;
        }
        _screen.SetupCallbackReceiver(this.m_BtnPayment);
        _screen.AddTriggerEvents(this.m_BtnPayment, EUGuiEvents.EB_RELEASED);
    }

    /// <summary>
    /// The button stays active but non-interactable, so an unconfigured header still shows it but
    /// ignores presses.
    /// </summary>
    private void HideAllElements()
    {
        this.m_InfoText.gameObject.active = false;
        this.m_InfoText.text = string.Empty;
        this.m_BtnPayment.interactable = false;
        this.m_BtnPayment.gameObject.SetActive(true);
    }

    protected override void OnDeinitGuiElements()
    {
        base.OnDeinitGuiElements();
    }

    public override void NotifyPoolGet(object _Param)
    {
        this.HideAllElements();
        base.RootElement.gameObject.name = "Used_GiftHeader";
        base.NotifyPoolGet(_Param);
    }

    public override void NotifyRepool()
    {
        base.RootElement.gameObject.name = "Unused_GiftHeader";
        base.NotifyRepool();
    }

    /// <summary>
    /// A null or wrong-typed param, or the default id -1, returns early and leaves the row in its
    /// hidden state.
    /// </summary>
    protected override void Configure(object _Param)
    {
        CCombinedGiftHeaderParam cCombinedGiftHeaderParam = _Param as CCombinedGiftHeaderParam;
        if (cCombinedGiftHeaderParam == null || cCombinedGiftHeaderParam.m_iLocaId < 0)
        {
            return;
        }
        this.m_InfoText.gameObject.active = true;
        this.m_InfoText.text = CDralaviaLocaManager.GetInstance().Get((_Param as CCombinedGiftHeaderParam).m_iLocaId);
        this.m_BtnPayment.interactable = true;
        this.m_BtnPayment.gameObject.SetActive(true);
    }

    public override void OnUpdate()
    {
        base.OnUpdate();
    }

    public override float GetElementHeight()
    {
        return base.RootElement.sizeDelta.y;
    }

    /// <summary>
    /// Matches on the event identifier string, not on the button reference. The close notification
    /// reaches the parent logic before payment is opened.
    /// </summary>
    public override void OnUGuiButtonReleased(Selectable _Button, string _EventIdentifier)
    {
        base.OnUGuiButtonReleased(_Button, _EventIdentifier);
        if (_EventIdentifier == "btn_payment")
        {
            base.ParentComponent.ParentLogic.NotifyAnimStateChange(CCombinedAnimHelper.eANIM_STATE.STATE_CLOSED);
            CExternalInterfaceManager.Instance.OpenPayment();
        }
    }
}
