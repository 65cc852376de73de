/*
 * Short-lived message popup built on the fade state machine of CRPopupObjectBase. The target
 * object is the message string, which is written to the text box when a fade-in starts. The root
 * is scaled by the fade value. The popup deactivates itself once more than three seconds have
 * passed since Activate.
 */
using UnityEngine;
using UnityEngine.UI;

class CRMessagePopup : CRPopupObjectBase
{
    private CGuiTextBox m_Message;
    private float m_UpdateTimeElapsed;

	#region Constructor & Overrides

    public CRMessagePopup(CGuiElement _PopupRoot)
        : base(_PopupRoot)
	{
        m_Message = CUnityUtils.FindScript<CGuiTextBox>(m_PopupRoot.gameObject, "GuiTextBox_Message");
	}

    public string GetTargetObject()
    {
        // The as cast gives null when the target is not a string.
        return m_TargetObject as string;
    }

    public override void SetTargetObject(object _Object)
    {
        base.SetTargetObject(_Object);
    }

    protected override void OnUpdateAnim(float _fFadeValue)
    {
        base.OnUpdateAnim(_fFadeValue);

        if (m_PopupRoot != null)
        {
            // x and y scale follow the fade value from 0 to 1, so the popup grows out of nothing
            // as it fades in.
            m_PopupRoot.transform.localScale = new Vector3(_fFadeValue, _fFadeValue, 1.0f);
        }

    }

    public override void Activate(object _Object)
    {
        base.Activate(_Object);
        m_UpdateTimeElapsed = 0.0f;
    }

    public override void Update(float _fTimeElapsed)
    {
        base.Update(_fTimeElapsed);

        // The counter also runs during the fades, so the fade time is part of the three seconds.
        m_UpdateTimeElapsed += _fTimeElapsed;

        if (m_UpdateTimeElapsed > 3.0f)
        {
            Deactivate();
        }
    }

    protected override void OnFadeInStart()
    {
        UpdateMessageText();
    }

    protected override void OnFadeInEnd()
    {
        base.OnFadeInEnd();
    }

    protected override void OnFadeOutDone()
    {
        base.OnFadeOutDone();
    }

    private void UpdateMessageText()
    {
        m_Message.Text = GetTargetObject();
    }

    public override void CleanUp()
    {
        base.CleanUp();
    }

	#endregion Constructor & Overrides
}
