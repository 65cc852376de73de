/*
 * Resource producer owned by a building that shows a claim button and a progress bar in the
 * overhead UI and does not claim on its own. Overhead button presses go to the base class first
 * and then to HandleButtonPressed, which does nothing here and is overridden by subclasses.
 */
using UnityEngine.Events;
using UnityEngine.UI;

public class CBuildingResourceProducer : CResourceProducer
{
    public CBuildingResourceProducer()
    {
        SetClaimButton("claimRessource", "OverheadUI/OverheadButtonBuildingProduction");
    }

    public CEntityBuilding building
    {
        // Null when the owner is not a CEntityBuilding.
        get { return m_Owner as CEntityBuilding; }
    }

    #region Override

    #region constructors
    public override void Init(CEntity _Owner)
    {
        // Both flags are set before base.Init, so they already hold when it runs.
        m_bAutoClaim = false;
        m_bUseProgressBar = true;
        base.Init(_Owner);
    }
    #endregion

    //Claim button on production building has separate functionality to the button able to claim single products
    public override void OnEntityOverheadButtonPressed(string _elementId, Selectable _button)
    {
        base.OnEntityOverheadButtonPressed(_elementId, _button);
        HandleButtonPressed(_elementId, _button);
    }

    protected virtual void HandleButtonPressed(string _elementId, Selectable _button)
    {
        
    }
    #endregion
}
