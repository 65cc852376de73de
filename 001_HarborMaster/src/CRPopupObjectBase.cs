/*
 * Base class for popups that fade in and out, driven by a small state machine that Update
 * advances. Activate and Deactivate only set the state. Each Update then moves m_fFadeValue
 * between 0 and 1 at five units per second, enables and shows the root when a fade-in starts, and
 * hides it when a fade-out finishes. Along the way it calls virtual hooks that subclasses override
 * for animation and content. Activating with a different target object first fades out, then
 * reopens with the new data.
 */
using UnityEngine;

public class CRPopupObjectBase
{
    protected CGuiElement m_PopupRoot;
    protected object m_TargetObject = null;
    public float m_fFadeValue = 0.0f;

    public enum EState
    {
        FADE_IN_START,
        FADE_IN,
        FADED_IN,
        FADE_OUT,
        FADED_OUT,
        REOPEN,
        EOL
    }

    public EState m_eState = EState.FADED_OUT;
    public bool m_PlayFadeInSound = true;

    #region Constructor & Overrides

    /// <summary>
    /// OnInit and OnUpdateAnim run from this constructor before any subclass constructor body runs,
    /// so their overrides must not rely on fields that body sets. The popup then starts hidden in
    /// FADED_OUT with fade value 0.
    /// </summary>
    protected CRPopupObjectBase(CGuiElement _PopupRoot)
    {
        m_PopupRoot = _PopupRoot;

        OnInit();

        OnUpdateAnim(m_fFadeValue);

        m_PopupRoot.Enabled = false;
        m_PopupRoot.RenderActive = false;
    }

    public CGuiElement PopupRoot
    {
        get { return m_PopupRoot; }
    }

    public virtual void SetTargetObject(object _Object)
    {
        m_TargetObject = _Object;
    }

    protected virtual void OnInit()
    {
    }

    public virtual void Update(float _fTimeElapsed)
    {
        // At 5 per second a full fade takes 0.2 s. For example, two frames of 0.1 s take the value
        // from 0 to 1.
        float fTime = _fTimeElapsed * 5.0f;
        switch (m_eState)
        {
            case EState.FADE_IN_START:
                OnFadeInStart();
                m_PopupRoot.Enabled = true;
                m_PopupRoot.RenderActive = true;
                m_eState = EState.FADE_IN;
                OnUpdateAnim(m_fFadeValue);
                break;
            case EState.FADE_IN:
                m_fFadeValue += fTime;
                if (m_fFadeValue >= 1.0f)
                {
                    m_fFadeValue = 1.0f;
                    m_eState = EState.FADED_IN;
                    OnFadeInEnd();
                }
                OnUpdateAnim(m_fFadeValue);
                break;
            case EState.FADED_IN:
                break;
            case EState.FADE_OUT:
            case EState.REOPEN:
                m_fFadeValue -= fTime;
                if (m_fFadeValue <= 0.0f)
                {
                    m_fFadeValue = 0.0f;
                    m_PopupRoot.Enabled = false;
                    m_PopupRoot.RenderActive = false;
                    OnFadeOutDone();
                    // REOPEN leads to FADE_IN_START, so the next Update fades back in with the
                    // target that Activate stored.
                    if (m_eState == EState.REOPEN)
                    {
                        m_eState = EState.FADE_IN_START;
                    }
                    else
                    {
                        m_eState = EState.FADED_OUT;
                    }
                }
                OnUpdateAnim(m_fFadeValue);
                break;
            case EState.FADED_OUT:
                break;
        }
    }    

    public virtual void Activate(object _Object)
    {
        if (m_TargetObject != _Object)
        {
            // Fade out first and then reopen with new data
            m_eState = EState.REOPEN;
            OnFadeOutStart();
        }

        SetTargetObject(_Object);

        // Activating an already faded-in popup with the same target restarts nothing. In REOPEN
        // the fade-out has to finish before the fade-in begins.
        if (m_eState != EState.FADED_IN && m_eState != EState.REOPEN)
        {
            m_eState = EState.FADE_IN_START;
        }
    }

    public void Deactivate()
    {
        if (m_eState != EState.FADED_OUT)
        {
            m_eState = EState.FADE_OUT;
            OnFadeOutStart();
        }
    }

    protected virtual void OnUpdateAnim(float _fFadeValue)
    {
    }
    
    protected virtual void OnFadeInStart()
    {
    }

    protected virtual void OnFadeOutStart()
    {
    }

    protected virtual void OnFadeOutDone()
    {
    }

    public bool IsActive()
    {
        return m_eState != EState.FADED_OUT;
    }

    public virtual void CleanUp()
    {
    }

    protected virtual void OnFadeInEnd()
    {
    }

	#endregion Constructor & Overrides
}
