/*
 * Drives the Animator of a CCombinedGui through triggers, tracking a logical open or close state
 * and reporting each accepted change to the parent. ChangeState is the entry point. OnUpdate must
 * be called every frame to finish CLOSING into CLOSED, and REOPEN into WAITREOPEN, once layer 0
 * reaches the "ShopOut" state outside a transition. While a reopen is pending, requests to close
 * leave the state unchanged, so the reopen is kept.
 */
using UnityEngine;

public class CCombinedAnimHelper
{

    private Animator m_Animation;

    private CCombinedGui m_Parent;

    /// <summary>
    /// Starts CLOSED, so an initial ChangeState(STATE_CLOSED) is ignored as a repeat.
    /// </summary>
    private eANIM_STATE m_CurrentState = eANIM_STATE.STATE_CLOSED;

    public enum eANIM_STATE
    {
        STATE_CLOSED = 0,
        STATE_OPEN = 1,
        STATE_HALF_OPEN = 2,
        STATE_STREET_OPEN = 3,
        STATE_CLOSING = 4,
        STATE_REOPEN = 5,
        STATE_WAITREOPEN = 6,
        STATE_INTERNAL_STATE_1 = 7

    }

    public CCombinedAnimHelper(CCombinedGui _parent, Animator _animator)
    {
        m_Parent = _parent;
        m_Animation = _animator;
    }

    public eANIM_STATE CurState
    {
        get
        {
            return m_CurrentState;
        }
    }

    public void ChangeState(eANIM_STATE _newState)
    {
        SetNewTriggerState(_newState, false);
    }

    public void ChangeStateImmediately(eANIM_STATE _newState)
    {
    }

    private void SetNewTriggerState(eANIM_STATE _newState, bool _bForce)
    {
        // Ignore useless calls
        if (_newState == m_CurrentState && !_bForce)
        {
            return;
        }

        // Triggers stay set until the Animator consumes them, so all four are cleared first;
        // otherwise a trigger from an earlier request could fire after the new one.
        m_Animation.ResetTrigger("OnIdle");
        m_Animation.ResetTrigger("OnBuyBuilding");
        m_Animation.ResetTrigger("OnOpenStreet");
        m_Animation.ResetTrigger("OnClose");

        switch (_newState)
        {
            case eANIM_STATE.STATE_CLOSED:
                break;
            case eANIM_STATE.STATE_CLOSING:
                m_Animation.SetTrigger("OnClose");
                break;
            case eANIM_STATE.STATE_OPEN:
                m_Animation.SetTrigger("OnIdle");

                break;
            case eANIM_STATE.STATE_HALF_OPEN:
                m_Animation.SetTrigger("OnBuyBuilding");

                break;
            case eANIM_STATE.STATE_STREET_OPEN:
                m_Animation.SetTrigger("OnOpenStreet");

                break;
            case eANIM_STATE.STATE_REOPEN:
                // REOPEN plays the close animation only if the form is not already closing or
                // closed; OnUpdate then waits for "ShopOut".
                if (m_CurrentState != eANIM_STATE.STATE_CLOSING && m_CurrentState != eANIM_STATE.STATE_CLOSED)
                {
                    m_Animation.SetTrigger("OnClose");
                }
                break;
            case eANIM_STATE.STATE_WAITREOPEN:
                //nothing to do here, the remaining animtions just opens the form again
                break;
        }


        // In REOPEN or WAITREOPEN, a move to CLOSING or CLOSED keeps the current state and sends
        // no notification, although the triggers above were already reset.
        if ((_newState == eANIM_STATE.STATE_CLOSING || _newState == eANIM_STATE.STATE_CLOSED)
            && (m_CurrentState == eANIM_STATE.STATE_REOPEN || m_CurrentState == eANIM_STATE.STATE_WAITREOPEN))
        {
            //do no reset state we want to reopen
        }
        else
        {
            // Reaching CLOSED without passing through CLOSING sends a CLOSING notification first,
            // so the parent always sees CLOSING before CLOSED.
            if (_newState == eANIM_STATE.STATE_CLOSED && m_CurrentState != eANIM_STATE.STATE_CLOSING)
            {
                m_Parent.NotifyAnimStateChange(eANIM_STATE.STATE_CLOSING);
            }

            m_CurrentState = _newState;
            m_Parent.NotifyAnimStateChange(m_CurrentState);
        }
    }



    public void OnUpdate()
    {
        switch (m_CurrentState)
        {
            case eANIM_STATE.STATE_CLOSING:
                // Example: after ChangeState(STATE_CLOSING) from OPEN, this waits until no
                // transition runs and "ShopOut" plays, then forces CLOSED; since the state was
                // CLOSING, the parent only gets CLOSED.
                if (!m_Animation.IsInTransition(0))
                {
                    AnimatorStateInfo asi = m_Animation.GetCurrentAnimatorStateInfo(0);
                    if (asi.IsName("ShopOut")) //goal reached
                    {
                        SetNewTriggerState(eANIM_STATE.STATE_CLOSED, true);
                    }
                }
                break;
            case eANIM_STATE.STATE_REOPEN:
                if (!m_Animation.IsInTransition(0))
                {

                    AnimatorStateInfo asi = m_Animation.GetCurrentAnimatorStateInfo(0);
                    if (asi.IsName("ShopOut")) //goal reached
                    {
                        SetNewTriggerState(eANIM_STATE.STATE_WAITREOPEN, true);
                    }
                }
                break;
            case eANIM_STATE.STATE_CLOSED:
                break;
            case eANIM_STATE.STATE_OPEN:
                break;
            case eANIM_STATE.STATE_HALF_OPEN:
                break;
            case eANIM_STATE.STATE_STREET_OPEN:
                break;
        }
    }


}
