/*
 * Sets up a resource producer that starts inactive and auto-claims after one second without a
 * progress bar. After each claim, an owner of type CEntityPersonal is marked to go.
 */
using UnityEngine.UI;

public class CPersonalLifetimeProducer : CResourceProducer
{
    public CPersonalLifetimeProducer()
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

    protected override void OnClaim()
    {
        base.OnClaim();

        // go, Personal! Personal, go!
        if (m_Owner != null && m_Owner is CEntityPersonal)
        {
            (m_Owner as CEntityPersonal).MarkToGo();
        }
    }
}
