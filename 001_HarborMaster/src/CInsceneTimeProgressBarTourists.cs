/*
 * Inverted progress bar that shows 1 minus the given fraction, clamped to 0..1, so 0.25 is drawn
 * as 0.75. It repeats the parent's jump and first-change logic but does not call
 * base.SetPercentage.
 */
using UnityEngine;
using UnityEngine.UI;

public class CInsceneTimeProgressBarTourists : CInsceneProducerTimeProgressBar
{
    public CInsceneTimeProgressBarTourists()
    {
    }

    public override void SetPercentage(float _Percentage, bool _bImmediatley)
    {
        float percentage = _Percentage;

        if (percentage < 0)
            percentage = 0;


        // The jump uses the raw, uninverted value, while SetProgress below receives the inverted
        // one.
        if (m_bFirstValueChange || _bImmediatley)
        {
            if (GuiProgressBar is CUGuiProgressBarTweened)
            {
                CUGuiProgressBarTweened tweenedBar = GuiProgressBar as CUGuiProgressBarTweened;
                tweenedBar.SetProgressNoTween(_Percentage);
            }
        }

        if (GuiProgressBar != null)
        {
            GuiProgressBar.SetProgress(Mathf.Clamp(1.0f - percentage, 0, 1));
        }
        else if (ProgressBar != null)
        {
            ProgressBar.fillAmount = Mathf.Clamp(1.0f - percentage, 0, 1);
        }

        if (!_bImmediatley
            || (_bImmediatley && _Percentage >= 0) )
        {
            m_bFirstValueChange = false;
        }
    }
}
