/*
 * Drives a fade position from its current value toward a target, stepping by CUtils.DeltaTime
 * times m_fFadeSpeed each frame and handing every new value to the subclass's FadeDirect. FadeTo
 * sets the target, or with bDirect snaps to it at once.
 */
using UnityEngine;
using System.Reflection;

[Obfuscation( Exclude = true)]
public abstract class CFadeInComponentBase : MonoBehaviour
{
	public float m_fFadeSpeed = 1.0f;

	float m_FadeTo;
	float m_FadeCurrent;

	void Start()
	{
		OnStart();
	}

	public abstract void OnStart();
	public abstract void FadeDirect(float _fPos);

	void Update()
	{
		if (!Mathf.Approximately(m_FadeCurrent, m_FadeTo))
		{
			float fFadeDelta = CUtils.DeltaTime * m_fFadeSpeed;

			if (m_FadeCurrent < m_FadeTo)
			{
				float fDistance = m_FadeTo - m_FadeCurrent;
				// The step is capped by the remaining distance so the value lands exactly on the
				// target: at speed 1 and delta 0.1, a fade from 0 to 1 takes ten updates.
				m_FadeCurrent += Mathf.Min(fFadeDelta, fDistance);
			}
			else if (m_FadeCurrent > m_FadeTo)
			{
				float fDistance = m_FadeCurrent - m_FadeTo;
				m_FadeCurrent -= Mathf.Min(fFadeDelta, fDistance);
			}

			FadeDirect(m_FadeCurrent);
		}
	}

	public void FadeTo(float _fPos)
	{
		FadeTo(_fPos, false);
	}

	public void FadeTo(float _fPos, bool bDirect)
	{
		if (!bDirect)
		{
			m_FadeTo = _fPos;
		}
		else
		{
			m_FadeCurrent = _fPos;
			m_FadeTo = _fPos;

			FadeDirect(_fPos);
		}
	}

	public bool IsFading()
	{
		return !Mathf.Approximately(m_FadeTo, m_FadeCurrent);
	}

	public bool IsFadedIn()
	{
		return Mathf.Approximately(1.0f, m_FadeCurrent) && !IsFading();
	}

	public bool IsFadedOut()
	{
		return Mathf.Approximately(0.0f, m_FadeCurrent) && !IsFading();
	}
}
