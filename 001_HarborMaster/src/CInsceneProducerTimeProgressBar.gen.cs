/*
 * Producer progress bar that drives its fill either through a CUGuiProgressBarTweened wrapper or
 * by writing the fill image directly. OnStart finds the image under BG, named Fill or else Bar. It
 * builds the tweened wrapper only when that image is not of type Filled, and otherwise fillAmount
 * is written directly. SetPercentage clamps negatives to zero and jumps the tween on the first
 * change or on an immediate request.
 */
using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

[System.Reflection.ObfuscationAttribute(Exclude = true)]
public class CInsceneProducerTimeProgressBar : CInsceneProducerProgress
{
	private CUGuiProgressBarBase m_ProgressBar;

	public CInsceneProducerTimeProgressBar()
	{
	}

	protected CUGuiProgressBarBase GuiProgressBar 
	{ 
		get { return m_ProgressBar;  } 
	}

	protected Image ProgressBar
	{ 
		get { return m_ProgressBarImage;  } 
	}

	private CUGuiProgressBarBase SetupBar(RectTransform rootElem, Func<float, string> _GetText)
	{
		CDralaviaDebug.Assert(rootElem != null);
		Image fillArea = CUnityUtils.FindScript<Image>(rootElem.gameObject, "Fill");
		CDralaviaDebug.Assert(fillArea != null); // le ugly

		// The Txt label is looked up only when a text callback is given; OnStart passes null, so
		// this bar gets no text.
		if (_GetText != null)
		{
			Text text = CUnityUtils.FindScript<Text>(rootElem.gameObject, "Txt");
			CDralaviaDebug.Assert(text != null); // le ugly
			return new CUGuiProgressBarTweened(fillArea, text, rootElem, _GetText);
		}
		else
		{
			return new CUGuiProgressBarTweened(fillArea, null, rootElem, _GetText);
		}

	}


	public override void OnStart()
	{
		base.OnStart();

		Image bg = CUnityUtils.FindScript<Image>(gameObject, "BG");
		CDralaviaDebug.Assert(bg != null); // le ugly

		// Fills the protected field of CInsceneTimeProgress, which also lets the base class fade
		// this image in after its delay.
		m_ProgressBarImage = CUnityUtils.FindScript<Image>(bg.gameObject, "Fill");
		if (m_ProgressBarImage == null)
		{
			// Not horizontal
			m_ProgressBarImage = CUnityUtils.FindScript<Image>(bg.gameObject, "Bar"); // le ugly
		}
		CDralaviaDebug.Assert(m_ProgressBarImage != null); // le ugly



		// A Filled image can show progress through fillAmount itself, so the tweened wrapper is
		// built only for other image types.
		if (m_ProgressBarImage.type != Image.Type.Filled)
		{
			m_ProgressBar = SetupBar(gameObject.transform as RectTransform, null);
		}

		m_bFirstValueChange = true;
		if (m_ProgressBar != null)
		{
			m_ProgressBar.SetProgress(0);
		}
		else
		{
			m_ProgressBarImage.fillAmount = 0;
		}
		m_bFirstValueChange = true;
	}

	// "tween" 
	public override void SetPercentage(float _Percentage, bool _bImmediatley)
	{
		base.SetPercentage(_Percentage, _bImmediatley);
		float percentage = _Percentage;

		if (percentage < 0)
			percentage = 0;

		if (m_bFirstValueChange || _bImmediatley)
		{
			// The jump applies only to the tweened wrapper; a direct fillAmount write has no tween
			// to skip.
			if (GuiProgressBar is CUGuiProgressBarTweened)
			{
				CUGuiProgressBarTweened tweenedBar = GuiProgressBar as CUGuiProgressBarTweened;
				tweenedBar.SetProgressNoTween(_Percentage);
			}
		}

		if (GuiProgressBar != null)
		{
			GuiProgressBar.SetProgress(percentage);
		}
		else if (ProgressBar != null)
		{
			ProgressBar.fillAmount = percentage;
		}

		// The flag stays set only for an immediate call with a negative value. For example, (-1,
		// true) keeps it, so the next real value still jumps.
		if (!_bImmediatley
			|| (_bImmediatley && _Percentage >= 0) )
		{
			m_bFirstValueChange = false;
		}
	}
}
