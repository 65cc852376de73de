/*
 * Turns a lodge's dirty state into a producer that never claims by itself: the player cleans the
 * lodge with an overhead button, which starts the claim and plays a cleaning sound.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Producer for a dirty lodge that is cleaned by claiming via its overhead button.
/// </summary>
public class CLodgeDirtyProducer : CResourceProducer
{
    //--------------------------------------------------------------------------------
    public CLodgeDirtyProducer()
    {

    }

    // Functions
    /////////////////////////////////////////////////////////

    public override void Init( CEntity _Owner )
    {
        // Initialize producer basics.

        m_StartMode                 = EStartMode.INACTIVE;
        // These fields are set before base.Init, so base.Init runs with them already in place.
        m_bAutoClaim                = false;
        m_fIconAutoClaimTime        = 1.0f;
        m_bUseProgressBar           = false;

        SetClaimButton("CleanLodge", "OverheadUI/Overhead_LodgeClean");

        base.Init(_Owner);
    }

    public override void OnEntityOverheadButtonPressed( string _buttonId, Selectable _button )
    {
        base.OnEntityOverheadButtonPressed( _buttonId, _button );

        // Prefix match, so any button ID that begins with CleanLodge triggers the claim.
        if( _buttonId.StartsWith( "CleanLodge" ) )
        {
            TryClaim();
        }
    }

    protected override void OnClaim()
    {
        CAudioManager.Instance.Play( "sfx_farm_action_lodge" );
        base.OnClaim();
    }
}
