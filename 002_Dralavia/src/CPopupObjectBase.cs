/*
 * Drives a popup's fade in and out as a state machine stepped by Update, with virtual hooks for
 * subclasses to animate and react. Activate and Deactivate only change the state; showing or
 * hiding the root and moving the fade value happen in later Update calls.
 */
using UnityEngine;

public class CPopupObjectBase
{
	public float m_fFadeValue;
	protected CGuiElement m_PopupRoot;
	protected object m_TargetObject;
	public EState m_eState = EState.FADED_OUT;
	public bool m_PlayFadeInSound = true;



	protected CPopupObjectBase(CGuiElement _PopupRoot)
	{
		m_PopupRoot = _PopupRoot;
	}

	public CGuiElement PopupRoot
	{
		get{ return m_PopupRoot; }
	}

	public virtual void SetTargetObject(object _Object)
	{
		m_TargetObject = _Object;
	}

	public void Update(float _fTimeElapsed)
	{
		// The fade value moves 5 per second, so a full fade takes 0.2 s: with 0.05 s frames it
		// goes 0, 0.25, 0.5, 0.75, 1.
		float fFadeStep = _fTimeElapsed * 5f;
		switch( m_eState )
		{
		case EState.FADE_IN_START:
			{ 
				OnFadeInStart();
				m_PopupRoot.Enabled = true;
				m_PopupRoot.RenderActive = true;
				m_eState = EState.FADE_IN; 
			}
			break;
		case EState.FADE_IN:
			{
				m_fFadeValue += fFadeStep;

				if( m_fFadeValue >= 1 )
				{
					m_fFadeValue = 1;
					m_eState = EState.FADED_IN;
					OnFadeInEnd();
				}

			}
			break;
		case EState.FADED_IN:
			// Nothing
			break;
		case EState.FADE_OUT:
		case EState.REOPEN:
			{
				m_fFadeValue -= fFadeStep;
				if(m_fFadeValue <= 0f)
				{
					m_fFadeValue = 0f;
					m_PopupRoot.Enabled = false;
					m_PopupRoot.RenderActive = false;
					OnFadeOutDone();
					if(m_eState == EState.REOPEN)
					{
						m_eState = EState.FADE_IN_START;
					}
					else
					{
						m_eState = EState.FADED_OUT;
					}
				}
			}
			break;
		case EState.FADED_OUT:
			// nothing
			break;
		}

		OnUpdateAnim(m_fFadeValue);
	}

	public void Activate(object _Object)
	{
		// A new target, including the first one while m_TargetObject is still null, triggers
		// REOPEN: fade out fully, then fade in again. From FADED_OUT the fade-out ends on the
		// first Update, since the value is already 0.
		if(m_TargetObject != _Object)
		{
			m_eState = EState.REOPEN;
			OnFadeOutStart();
		}
		SetTargetObject(_Object);
		if(m_eState != EState.FADED_IN && m_eState != EState.REOPEN)
		{
			m_eState = EState.FADE_IN_START;
		}
	}

	public void Deactivate()
	{
		if(m_eState != EState.FADED_OUT)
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
}
