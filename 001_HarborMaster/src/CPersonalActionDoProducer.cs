/*
 * Configures a resource producer that begins inactive, auto-claims after a one-second icon time
 * with no progress bar, and ignores overhead buttons.
 */
using UnityEngine.UI;

public class CPersonalActionDoProducer : CResourceProducer
{

    public CPersonalActionDoProducer()
        : base()
    { }

    public override void Init(CEntity _Owner)
    {
        m_StartMode = EStartMode.INACTIVE;
        m_bAutoClaim = true;
        m_fIconAutoClaimTime = 1f;

        m_bUseProgressBar = false;
        base.Init(_Owner);
    }

    public override void OnEntityOverheadButtonPressed(string _buttonId, Selectable _button)
    {
    }
}
