/*
 * A resource producer that starts automatically, shows a claim button over its entity instead of
 * auto-claiming, and runs again after each claim, beginning in its done state the first time it is
 * initialized.
 */
using UnityEngine;


public class CCashHorseProducer : CResourceProducer
{
    // constructors
    
    public CCashHorseProducer()
    : base()
    {
    }
    
    // CLogic overrides

    public override void Init( CEntity _Owner )
    {
        // The state is captured before base.Init runs, so only a producer that was still NONE is
        // marked done.
        bool wasNone = false;
        if (State == CRProducerBase.EState.NONE)
        {
            wasNone = true;
        }
        
        m_StartMode = CRProducerBase.EStartMode.AUTOSTART;
        m_bAutoClaim = false;
        m_fIconAutoClaimTime = 1f;
        m_bUseProgressBar = false;
        SetClaimButton("CashHorse", "OverheadUI/Overhead_CashHorse");
        
        base.Init( _Owner );

        if( wasNone )
        {
            // Cash Horse should be READY Start with READY State
            SetDone();
        }
    }
    
    public override void OnEntityOverheadButtonPressed( string _buttonId, UnityEngine.UI.Selectable _button )
    {   
        base.OnEntityOverheadButtonPressed( _buttonId, _button );
        
        if(_buttonId.StartsWith("CashHorse") )
        {
            // Restart comes after the claim so the producer cycles again.
            TryClaim();
            
            // Cash Horse needs to return to READY
            Restart();
        }
    }
}
