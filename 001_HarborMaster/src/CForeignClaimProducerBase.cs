/*
 * A foreign-game producer that installs a claim button under the id friendAction and sets m_bOnce
 * before base initialisation. Pressing any overhead button whose id starts with friendAction tries
 * a claim. Entering a new state triggers no action here.
 */
using UnityEngine;
using UnityEngine.UI;
using Dralavia;

public class CForeignClaimProducerBase : CForeignGameProducer {
    public override void Init(CEntity _Owner) {
        SetClaimButton("friendAction", Description.m_readyOverheadBtnPrefab);
        m_bOnce = true;
        base.Init(_Owner);
    }

    protected override void OnStateChanged(EState _stateLeft, EState _stateEntered) {
        switch(_stateEntered) {
            case EState.CLAIMED:
                break;
            default:
                break;
        }
    }
    
    public override void OnEntityOverheadButtonPressed(string _buttonId, Selectable _button) {
        base.OnEntityOverheadButtonPressed(_buttonId, _button);
        if (_buttonId.StartsWith("friendAction")) {
            TryClaim();
        }
    }
}
