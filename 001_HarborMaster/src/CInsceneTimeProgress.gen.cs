/*
 * Base overhead element for a time-based progress display. It finds the remaining-time text, an
 * icon and a skip button under its own object and fades them in after a short delay. Start runs
 * OnStart only while the text reference is still null. OnAddToGui calls Start so the lookups exist
 * before it registers the child Buttons with the screen. SetPercentage and SetMainButtonVisible
 * are empty here, for subclasses to override.
 */
using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

[System.Reflection.ObfuscationAttribute(Exclude = true)]
public class CInsceneTimeProgress : COverheadElement
{
	private Button m_RcSkipButton;
	private Text m_RemainingTimeText;
	protected Image m_ProgressBarImage;
	protected Image m_IconImage;

	float m_fShowTextAndIconDelay = 0;
	
	public CInsceneTimeProgress()
	{
	}

	public void Start()
	{
		if (m_RemainingTimeText == null)
		{
			OnStart();
		}
	}

	public virtual void OnStart()
	{
		// A non-null m_RemainingTimeText is what marks OnStart as done for Start.
		m_RemainingTimeText = CUnityUtils.FindScript<Text>(this.gameObject, "TimeRemain");
		CDralaviaDebug.Assert(m_RemainingTimeText != null);
		m_RemainingTimeText.gameObject.SetActive(true);
		m_RemainingTimeText.text = String.Empty;

		m_IconImage = CUnityUtils.FindScript<Image>(this.gameObject, "Overhead_icon");
		m_RcSkipButton = CUnityUtils.FindScript<Button> (gameObject, "BtnRCskip", false);
		SetTextAndBarInitialHided();
	}

	/// <summary>
	/// A null button never matches, even when no skip button was found.
	/// </summary>
	public virtual bool IsRCSkipButton(Selectable _button)
	{
		if (_button == null)
		{
			return false;
		}
		return _button == m_RcSkipButton;
	}


	public virtual void SetRemainingTimeText(STimeSpan _RemainingTime)
	{
		if (m_RemainingTimeText == null)
			return;

		m_RemainingTimeText.text = _RemainingTime.GetTimeString();
	}

	public virtual void SetMainButtonVisible(bool _Visible)
	{

	}

	public virtual void SetPercentage(float _Percentage, bool _bImmediatley)
	{

	}

	public virtual void SetIconImage(Sprite _sprite)
	{
		if (m_IconImage == null)
		{
			return;
		}

		// A null sprite hides the icon's GameObject instead of clearing its sprite.
		if (_sprite == null)
		{
			m_IconImage.gameObject.SetActive(false);
		}
		else
		{
			m_IconImage.gameObject.SetActive(true);
			m_IconImage.sprite = _sprite;
		}
	}

	public override void OnAddToGui(CUGuiScreen _Screen)
	{
		Start();

		Button[] buttons = GetComponentsInChildren<Button>();
		for (int i = 0; i < buttons.Length; i++)
		{
			_Screen.SetupCallbackReceiver(buttons[i]);
		}
	}

	/// <summary>
	/// Makes the text, icon and progress image transparent at once and arms a 0.5 s timer that
	/// OnUpdate counts down before fading them in.
	/// </summary>
	protected void SetTextAndBarInitialHided()
	{

		if (m_RemainingTimeText != null)
		{
			// A duration of 0 applies the alpha at once; the last argument makes the fade ignore
			// time scale.
			m_RemainingTimeText.CrossFadeAlpha(0, 0, true);
		}
		
		if (m_IconImage != null)
		{
			m_IconImage.CrossFadeAlpha(0, 0, true);
		}
		if (m_ProgressBarImage != null)
		{
			m_ProgressBarImage.CrossFadeAlpha(0, 0, true);
		}
		// To have some delay
		m_fShowTextAndIconDelay = 0.5f;

	}

	public override void OnUpdate()
	{
		base.OnUpdate();
		if (m_fShowTextAndIconDelay > 0)
		{
			// Counted with Time.deltaTime, so at 60 fps the 0.5 s delay ends after about 30
			// frames, and then the three elements fade to full alpha over 0.25 s.
			m_fShowTextAndIconDelay -= Time.deltaTime;
			if (m_fShowTextAndIconDelay <= 0)
			{
				m_fShowTextAndIconDelay = 0;
				if (m_RemainingTimeText != null)
				{
					m_RemainingTimeText.CrossFadeAlpha(1, 0.25f, true);
				}
				if (m_IconImage != null)
				{
					m_IconImage.CrossFadeAlpha(1, 0.25f, true);
				}
				if (m_ProgressBarImage != null)
				{
					m_ProgressBarImage.CrossFadeAlpha(1, 0.25f, true);
				}
			}
		}
	}
}
