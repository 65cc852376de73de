/*
 * Abstract building producer for single products whose claim button id is the runtime type's full
 * name, so each concrete subclass, such as the A, B and C types below, gets its own id. A press on
 * that id claims. A progress-bar skip press is passed to the base only when the progress bar is
 * used and the button belongs to it, while all other presses pass through unchanged.
 */
using UnityEngine.Events;
using UnityEngine.UI;




public abstract class CBuildingResourceProductProducer : CBuildingResourceProducer
{
    public CBuildingResourceProductProducer()
    {
        // For CBuildingResourceProductProducerA the id is "CBuildingResourceProductProducerA",
        // because the type has no namespace.
        SetClaimButton(GetType().FullName, "OverheadUI/Overhead_Finished");
        m_FinishedSfxId = "sfx_farm_universal_item_popup";
        m_ClaimSfxId = "sfx_farm_universal_item_farm";
    }

    #region Override

    #region constructors
    public override void Init(CEntity _Owner)
    {
        m_fIconAutoClaimTime = 1f;
        m_bAutoClaim = false;
        m_bAutoClaimOnSkip = true;
        base.Init(_Owner);
    }
    #endregion

    //Claim button on production building has separate functionality to the button able to claim single products
    protected override void HandleButtonPressed(string _elementId, Selectable _button)
    {
        if (_elementId == GetType().FullName)
        {
            Claim();
        }
    }

    public override void OnEntityOverheadButtonPressed(string _elementId, Selectable _button)
    {
        // A skip press, matched by id or by button name, that fails the inner check is dropped.
        if (m_Owner != null && (_elementId == "BtnRCskip" || (_button != null && _button.name == "BtnRCskip")))
        {
            if (m_bUseProgressBar && IsProgressBarRCSkipButton(_button))
            {
                base.OnEntityOverheadButtonPressed(_elementId, _button);
            }
        }
        else
        {
            base.OnEntityOverheadButtonPressed(_elementId, _button);
        }
    }

    /// <summary>
    /// Empty, so the overhead element is left as it was created.
    /// </summary>
    protected override void ModifyOverheadObject(COverheadElement element)
    {
    }
    #endregion
}

internal class CBuildingResourceProductProducerA : CBuildingResourceProductProducer
{

}

internal class CBuildingResourceProductProducerB : CBuildingResourceProductProducer
{

}

internal class CBuildingResourceProductProducerC : CBuildingResourceProductProducer
{

}
