/*
 * A foreign-game producer that is claimed through the friendAction overhead button. Entering the
 * CLAIMED state removes the owning entity from the entity manager. When TryClaim returns false
 * after such a press, the producer is set inactive instead.
 */
using UnityEngine;

using UnityEngine.UI;

class CForeignExcavationProducer : CForeignGameProducer
{
    public override void Init(CEntity _Owner)
    {
        SetClaimButton("friendAction", Description.m_readyOverheadBtnPrefab);
        m_bOnce = true;
        base.Init(_Owner);
    }

    protected override void OnStateChanged(EState _stateLeft, EState _stateEntered) {
        switch(_stateEntered) {
            case EState.CLAIMED:
                CEntityManager.Instance.RemoveEntity(m_Owner);
                break;
            default:
                break;
        }
    }
    
    public override void OnEntityOverheadButtonPressed(string _buttonId, Selectable _button)
    {
        base.OnEntityOverheadButtonPressed(_buttonId, _button);
        if (_buttonId.StartsWith("friendAction"))
        {
            if (!TryClaim())
            {
                SetInactive();
            }
        }
    }
}
