/*
 * Animates a number shown in a UI Text from its current value to a target. AdjustValue sets the
 * target and starts a HOTween on the TweenProgress property. On each step the setter interpolates
 * between start and target and rewrites the text through a formatter. When the tween completes,
 * the optional delegate is invoked.
 */
using UnityEngine.UI;
using Dralavia;
using Holoville.HOTween;
using Holoville.HOTween.Core;
using System;
using UnityEngine;
using Dralavia.Utils;

public class CTweenedTextfield : ITweenedGuiValue
{
    private CDralaviaGenericDelegate<Action<ITweenedGuiValue>> m_delegateTweeningComplete;
    /// <summary>
    /// Runs from 0 to 1 during a tween; m_CurrentValue is derived from it.
    /// </summary>
    private float        m_TweenProgress;
    private double       m_StartValue;
    private double       m_TargetValue;
    private double       m_CurrentValue;
    private Holoville.HOTween.Tweener m_Tweener;
    private Text m_Text;

    /// <summary>
    /// Formats the current value for display; it defaults to the floored integer.
    /// </summary>
    private Func<double,string> m_OnTextChangedAbs;

    public CTweenedTextfield( Text _text, Func<double,string> _OnTextChangedAbs = null)
    {
        this.m_Text = _text;
        if (_OnTextChangedAbs == null)
        {
            m_OnTextChangedAbs = this.OnTextChangedAbsDefault;
        }
        else
        {
            m_OnTextChangedAbs = _OnTextChangedAbs;
        }
    }

    public Text TextElement
    {
        get
        {
            return m_Text;
        }
    }

    public CDralaviaGenericDelegate<Action<ITweenedGuiValue>> DelegateTweeningComplete
    {
        get
        {
            return m_delegateTweeningComplete;
        }
        set
        {
            m_delegateTweeningComplete = value;
        }
    }

    public RectTransform GetRootElement()
    {
        return m_Text.GetComponent<RectTransform>();
    }

    public bool IsTweening()
    {
        return this.m_Tweener != null;
    }

    public void StopTweening()
    {
        if(m_Tweener != null)
        {
            HOTween.Kill(m_Tweener);
            m_Tweener = null;
        }
    }

    //--- setter on bar version------------------------------
    public void AdjustValue( double _value, bool _bIsRelativeValue, bool _bImmediate)
    {
        // A running tween is killed first, so the new tween starts from wherever the number
        // currently stands.
        if(m_Tweener != null)
        {
            HOTween.Kill(m_Tweener);
            m_Tweener = null;
        }

        if(_bIsRelativeValue)
        {
            // Relative values add to the previous target, not to the displayed value: with target
            // 10 and the display at 7 mid-tween, AdjustValue(5, true, false) tweens from 7 to 15.
            this.m_TargetValue += _value;
        }
        else
        {
            this.m_TargetValue = _value;
        }
        m_StartValue = m_CurrentValue;

        double diff = m_TargetValue - m_CurrentValue;
        // Returning here also skips the text update, so the text keeps its current content.
        if(diff == 0) // prevent div/0
        {
            return; // no need to change value
        }

        if(_bImmediate)
        {
            // The setter snaps to the target and writes the text at once; no tween exists, so the
            // completion delegate is not invoked on this path.
            this.TweenProgress = 1; 
        }
        else
        {
            m_TweenProgress = 0;
            // Tweens TweenProgress by name to 1 over 1.5 seconds after a 0.5 second delay with
            // ease-out, so the number moves quickly at first and settles slowly.
            this.m_Tweener = HOTween.To(this, 1.5f, "TweenProgress", 1f, false, EaseType.EaseOutExpo, 0.5f);
            this.m_Tweener.ApplyCallback(CallbackType.OnComplete, OnTweenComplete);
        }
    }

    public void Update()
    {
    }

    public float TweenProgress
    {
        get {  return this.m_TweenProgress;  }
        set
        {
            this.m_TweenProgress = value;
            // Example: start 10, target 20 and progress 0.25 give 12.5, which the default
            // formatter shows as "12".
            this.m_CurrentValue = MathUtils.Lerp(m_StartValue,m_TargetValue, m_TweenProgress);
            m_Text.text = m_OnTextChangedAbs(m_CurrentValue);
        }
    }

    // -----------------------------------------------------
    private string OnTextChangedAbsDefault( double _AbsProgress ) 
    { 
        // Math.Floor rounds toward negative infinity, so -0.5 shows as "-1".
        return ((int)Math.Floor(_AbsProgress)).ToString(); 
    }

    private void OnTweenComplete()
    {
        this.m_Tweener = null;
        this.m_CurrentValue = m_TargetValue;
        if (m_delegateTweeningComplete != null && m_delegateTweeningComplete.Valid)
        {
            m_delegateTweeningComplete.Invoke(this);
        }
    }
}
