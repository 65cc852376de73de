/*
 * Sets up a resource producer that starts inactive, claims automatically after a one-second icon
 * time without a progress bar, and ignores overhead button presses.
 */
using UnityEngine.UI;

public class CPersonalActionDelayProducer : CResourceProducer
{

    public CPersonalActionDelayProducer()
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
