/*
 * Drives UI Image bars from progress values. The base class maps a 0..1 progress to a sliced bar's
 * width or a filled bar's fillAmount and writes a text label. CUGuiProgressBarTweened animates
 * that change with HOTween. CUGuiProgressBarRangesTweened takes absolute values against an
 * ascending array of range boundaries and shows the position inside the current range. When a
 * target lies beyond the current range, it tweens to the boundary, resets the bar and continues
 * into the next range, reporting level up or down through OnAnimStepFinished.
 */
using UnityEngine;
using UnityEngine.UI;
using Holoville.HOTween;
using System;
using Dralavia;
using Dralavia.Utils;

public class CUGuiProgressBarBase
{
    protected RectTransform m_BG;
    protected Text m_Text;
    protected Image m_Bar;
    protected float m_Progress;
    protected Func<float,string> m_OnTextChanged;
    protected Vector2 m_MaxRect = new Vector2();
    /// <summary>
    /// Stores the bar's width and height at construction as the full-size rect; sliced bars later
    /// scale only the width from this, so the bar must be at full size when the instance is
    /// created.
    /// </summary>
    internal CUGuiProgressBarBase(Image _Bar, Text _Text, RectTransform _Background, Func<float,string> _OnTextChanged = null)
    {
        m_Bar = _Bar;
        m_BG = _Background;
        m_Text = _Text;
        this.m_OnTextChanged = _OnTextChanged;
        if(m_Bar)
        {
            RectTransform rt = m_Bar.transform as RectTransform;
            m_MaxRect.x = rt.rect.width;
            m_MaxRect.y = rt.rect.height;
        }
    }

    public RectTransform GetRootElement() { return m_BG; }

    public Text GetTextField() { return m_Text; }

    /// <summary>
    /// The label comes from the supplied formatter if there is one, otherwise from
    /// OnTextChangedDefault; the bar itself is then updated by OnProgressChanged, which subclasses
    /// override.
    /// </summary>
    internal virtual void SetProgress(float _Progress)
    {
        m_Progress = _Progress;
        if(m_Text != null)
        {
            if(m_OnTextChanged != null)
            {
                m_Text.text = m_OnTextChanged(m_Progress);
            }
            else
            {
                m_Text.text = OnTextChangedDefault(m_Progress);
            }

        }
        OnProgressChanged(_Progress);

    }
    internal float GetProgress() { return m_Progress; }

    /// <summary>
    /// Example: a sliced bar 200 wide at progress 0.25 gets width 50 and keeps its full height.
    /// Image types other than Sliced and Filled are left unchanged.
    /// </summary>
    internal virtual void OnProgressChanged(float _Progress)
    {
        switch(m_Bar.type)
        {
        case Image.Type.Sliced:
            {
                RectTransform rt = m_Bar.transform as RectTransform;
                Vector2 newSize = m_MaxRect;
                newSize.x *= _Progress;
                rt.sizeDelta = newSize;
            }
            break;
        case Image.Type.Filled:
            {
                m_Bar.fillAmount = _Progress;
            }break;
        }
    }

    internal virtual string OnTextChangedDefault( float _Progress )
    {
        // The cast truncates toward zero, so 0.456 shows as "45%".
        return (((int)(_Progress * 100.0f))).ToString ()+"%";
    }
}



// ------------------- class animated version ---------------------------------
// progress bar should be universivelly used an re-usable
// but it has to be custom changed in order to fit into range based value logic
// therefore implicit constraint for component user > use it only for LevelBar
public class CUGuiProgressBarRangesTweened : CUGuiProgressBarBase, ITweenedGuiValue
{
    /// <summary>
    /// The tween currently moving the bar; each InitTween replaces it.
    /// </summary>
    protected Tweener m_Tweener;

    private CDralaviaGenericDelegate<Action<ITweenedGuiValue>> m_delegateTweeningComplete;

    /// <summary>
    /// Raised with an absolute value and LEVEL_UP, LEVEL_DOWN or FINISHED when an animation step
    /// ends.
    /// </summary>
    public CDralaviaGenericDelegate<Action<double, eNotify>> OnAnimStepFinished;

    private Func<double,string> m_OnTextChangedAbs;

    /// <summary>
    /// m_fCurVal is the value the bar currently shows and m_fDstVal the requested final value.
    /// m_fStepDstVal is the end of the current step, which is either m_fDstVal or the boundary of
    /// the current range when the target lies beyond it.
    /// </summary>
    private double m_fCurVal;
    private double m_fDstVal;
    private double m_fStepDstVal;
    private double m_fFixedRangeMinValue;
    /// <summary>
    /// While true, the next SetValue applies immediately without animation.
    /// </summary>
    private bool m_bFirstChange;

    private bool m_bFixedRangeSet;

    protected float m_TweenDuration = 1.0f; 

    public enum eNotify
    {
        NOTHING,
        FINISHED,
        LEVEL_UP,
        LEVEL_DOWN
    }

    //--- Init
    private double[] m_Ranges = new double[] { 0.0d , 1.0d };

    internal CUGuiProgressBarRangesTweened( Image _Bar, Text _Text, RectTransform _Background, Func<double,string> _OnTextChangedAbs ) 
    : base( _Bar, _Text, _Background, null )
    {
        m_fCurVal = 0.0d;
        m_fDstVal = 0.0d;
        m_fStepDstVal = 0.0d;
        m_fFixedRangeMinValue = 0.0d;

        m_bFirstChange = true;
        m_bFixedRangeSet = false;

        if (_OnTextChangedAbs == null)
        {
            m_OnTextChangedAbs = this.OnTextChangedAbsDefault;
        }
        else
        {
            m_OnTextChangedAbs = _OnTextChangedAbs;
        }
        // Starts a zero-length tween to an empty bar, so the bar and m_Tweener begin in a known
        // state.
        InitTween( 0.0f, true, false );
    }

    public float TweenDuration
    {
        get { return m_TweenDuration; }
        set { m_TweenDuration = value;}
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

    /// <summary>
    /// True if the tween is still running on any of its targets.
    /// </summary>
    public bool IsTweening()
    {
        if(m_Tweener == null)
        {
            return false;
        }

        var targets = m_Tweener.GetTweenTargets();
        bool r = false;
        foreach (var target in targets)
        {
            if(m_Tweener.IsTweening(target))
            {
                r = true;
            }
        }
        return r;
    }

    public void StopTweening()
    {
        if(m_Tweener != null)
        {
            // The completion callback is first swapped for an empty one, so forcing the tween to
            // its end here does not run TweenCallback again.
            m_Tweener.ApplyCallback(CallbackType.OnComplete, this.IgnoredTweenCallback);
            m_Tweener.Complete();
            m_Tweener.Kill();
            m_Tweener = null;
        }
    }

    /// <summary>
    /// The tween has zero duration when _bImmediately is set or before the first value change. With
    /// _bRegisterCallback, TweenCallback runs when the tween ends, or straight away for an
    /// immediate tween.
    /// </summary>
    private void InitTween(float _fPercentage, bool _bImmediately, bool _bRegisterCallback)
    {
        StopTweening();
        switch(m_Bar.type)
        {
        case Image.Type.Sliced:
            {
                RectTransform rt = m_Bar.transform as RectTransform;
                Vector2 newSize = m_MaxRect;
                newSize.x *= _fPercentage;
                m_Tweener = HOTween.To(rt, (!_bImmediately && !m_bFirstChange) ? m_TweenDuration : 0.0f, "sizeDelta", newSize, false, EaseType.Linear, 0.0f);
                if (_bRegisterCallback && !_bImmediately)
                {
                    m_Tweener.ApplyCallback(CallbackType.OnComplete, TweenCallback);
                }
                else if(_bRegisterCallback)
                {
                    this.TweenCallback();
                }
            }break;
        case Image.Type.Filled:
            {
                m_Tweener = HOTween.To( m_Bar, (!_bImmediately && !m_bFirstChange) ? m_TweenDuration : 0.0f, "fillAmount", _fPercentage, false, EaseType.Linear, 0.0f );
                if (_bRegisterCallback && !_bImmediately)
                {
                    m_Tweener.ApplyCallback(CallbackType.OnComplete, TweenCallback);
                }
                else if(_bRegisterCallback)
                {
                    this.TweenCallback();
                }
            }break;

        }
    }

    public void SetRanges(double[] _arry)
    {
        // Boundaries must have at least two entries and must never decrease; equal neighbours are
        // accepted.
        if (_arry.Length < 2)
        {
            throw new GameConfigException("Invalid Range Array in CUGuiProgressBarRangesTweened->SetRanges array length is < 2");
        }

        double _fTest = 0.0d;
        for (int idx = 0; idx < _arry.Length; idx++)
        {
            if(idx == 0)
            {
                _fTest = _arry[idx];
            }
            else
            {
                if(_arry[idx] < _fTest )
                {
                    throw new GameConfigException("Invalid Range Array in CUGuiProgressBarRangesTweened->SetRanges (idx+1 <= idx): idx: "+idx +" value: "+_arry[idx]+" last: "+_fTest);
                }
                _fTest = _arry[idx];
            }
        }

        this.m_Ranges = _arry;
        // integrity check
        if(m_Progress < m_Ranges[0])
        {
            m_fCurVal = m_Ranges[0];
            m_fDstVal = m_Ranges[0];
            m_fStepDstVal = m_Ranges[0];
            m_Progress = 0.0f;
            InitTween(m_Progress,true,false);
        }

        if(m_Progress > m_Ranges[m_Ranges.Length-1])
        {
            m_fCurVal = m_Ranges[0];
            m_fDstVal = m_Ranges[0];
            m_fStepDstVal = m_Ranges[0];
            m_Progress = 1.0f;
            InitTween(m_Progress,true,false);
        }
    }

    // value forced to be ranged within fixed bounds (no change below this value)
    // always resulting to full range ( after fixed min, previous, current and next level range )
    public void SetFixedRangeMinValue(double _fAbsValue)
    {
        // The value is clamped to the outer boundaries before it is stored.
        this.m_fFixedRangeMinValue = ClampedValue(_fAbsValue);
        m_bFixedRangeSet = true;
    }


    private string OnTextChangedAbsDefault( double _fAbsValue )
    {
        SRange<double> curRange = GetRange(_fAbsValue);
        // Example: 130 in range {100,250} shows "30/150".
        int progress =  (int)Math.Floor(_fAbsValue - curRange.min);
        int total = (int)Math.Floor(curRange.max - curRange.min);
        return progress.ToString()+"/"+total.ToString();

    }

   // returned range is encapsulated ( first range from 0 is collapsed into upper range )
    protected SRange<double> GetRange( double _fAbsValue )
    {
        // Ranges that start at or below the fixed minimum are merged into one range, from the
        // first boundary up to the end of the range containing the fixed minimum. Example: with
        // boundaries {0,100,250,450} and fixed minimum 150, values 50 and 200 both get {0,250},
        // while 300 keeps {250,450}.
        var r = GetRangeInternal(_fAbsValue);
        if (m_bFixedRangeSet && r.min <= m_fFixedRangeMinValue)
        {
            r = GetRangeInternal(m_fFixedRangeMinValue);
            r.min = m_Ranges[0];
        }
        return r;
    }

    public bool IsRangeMinValue()
    {
        SRange<double> _range = GetRange(m_fCurVal);

        // True when the shown value sits exactly on the lower end of its range.
        return m_fCurVal == _range.min;
    }

    /// <summary>
    /// A boundary equal to the value counts as the lower end, so the value belongs to the range
    /// that starts there. Example with boundaries {0,100,250,450}: 80 gives {0,100} and 100 gives
    /// {100,250}.
    /// </summary>
    internal SRange<double> GetRangeInternal( double _fAbsValue )
    {
        SRange<double> r = new SRange<double>(0.0d, 1.0d);

        for (int idx = 0; idx < m_Ranges.Length; idx++)
        {
            // Scanning upward, min ends as the largest boundary at or below the value, or as the
            // first boundary if there is none.
            if (idx == 0 || m_Ranges[idx] <= _fAbsValue)
            {
                r.min = m_Ranges[idx];
            }
            // Scanning downward from the top, max ends as the smallest boundary above the value,
            // or as the last boundary if there is none.
            if (idx == 0 || m_Ranges[m_Ranges.Length - 1 - idx] > _fAbsValue)
            {
                r.max  = m_Ranges[m_Ranges.Length-1-idx];
            }
        }

        // collapse into upper range ( no 0'th range present )
        if(r.max == m_Ranges[0])
        {
            // A value below the first boundary would get a max equal to ranges[0]; this widens it
            // to the first real range, so with {0,100,...} the value -5 gives {0,100}.
            r.max = m_Ranges[1];
        }
        if(r.min == m_Ranges[m_Ranges.Length-1])
        {
            // A value at or above the last boundary is placed in the topmost range, so 450 gives
            // {250,450}.
            r.min = m_Ranges[m_Ranges.Length-2];
        }

        return r;
    }

    private string SRangeToString( SRange<double> _range )
    {
        return "SRange Min: "+_range.min.ToString()+" Max: "+_range.max.ToString();
    }
    /// <summary>
    /// Clamps the value to the outer boundaries, then either jumps straight there or starts an
    /// animated step toward it. A step ends at the current range's boundary when the target lies
    /// outside that range, and TweenCallback then covers the remaining distance.
    /// </summary>
    internal void SetValue( double _Value, bool _bImmediate )
    {
        double _fTcVal = ClampedValue( _Value );
        // First and immediate changes set the bar directly from the target's own range, with no
        // level steps and a FINISHED notification.
        if(m_bFirstChange || _bImmediate)
        {
            m_fDstVal = _fTcVal;
            SRange<double> _rTemp = GetRange( m_fDstVal );

            // Fraction of the target's range, clamped to 0..1; outside the range the step
            // destination snaps to the matching boundary.
            double _fFactor = (m_fDstVal - _rTemp.min)/(_rTemp.max - _rTemp.min);
            if (_fFactor >= 1.0f)
            {
                m_fStepDstVal = _rTemp.max;
                _fFactor = 1.0f;
            }
            else if (_fFactor <= 0.0f)
            {
                m_fStepDstVal = _rTemp.min;
                _fFactor = 0.0f;
            }
            else
            {
                m_fStepDstVal = m_fDstVal;
            }

            m_fCurVal = m_fDstVal;
            // The first change is always immediate.
            InitTween((float)_fFactor, m_bFirstChange ? true : _bImmediate, false );
            if (OnAnimStepFinished != null && OnAnimStepFinished.Valid)
            {
                OnAnimStepFinished.Invoke(m_fDstVal, eNotify.FINISHED);
            }

            UpdateTextfield(m_fDstVal);

            m_bFirstChange = false;
        }
        else 
        {
            // Repeating the current target does nothing, so a running animation is not restarted.
            if (ClampedValue(m_fDstVal) != _fTcVal)
            {
                m_fDstVal = _fTcVal;
                // Animated changes measure the target against the range of the currently shown
                // value, not the target's own range. Example with {0,100,250,450}: at 80, target
                // 130 gives factor (130-0)/100 = 1.3, so this step fills the bar up to 100 and the
                // rest follows in TweenCallback.
                SRange<double> _rTemp = GetRange(m_fCurVal);

                double _fFactor = (m_fDstVal - _rTemp.min) / (_rTemp.max - _rTemp.min);

                if (_fFactor >= 1.0f)
                {
                    m_fStepDstVal = _rTemp.max;
                    _fFactor = 1.0f;
                }
                else if(_fFactor <= 0.0f)
                {
                    m_fStepDstVal = _rTemp.min;
                    _fFactor = 0.0f;
                }
                else
                {
                    m_fStepDstVal = m_fDstVal;
                }

                InitTween((float)_fFactor, false, true );
            }
        }
    }

    //--- setter on bar version------------------------------
    public void AdjustValue( double _value, bool _bIsRelativeValue, bool _bImmediate = false )
    {
        // Relative changes add to the last requested value, not to the value currently shown.
        double _fTemp;
        if(_bIsRelativeValue)
        {
            _fTemp = m_fDstVal + _value;
        }
        else
        {
            _fTemp = _value;
        }

        SetValue( _fTemp, _bImmediate );
    }

    /// <summary>
    /// Example: with {0,100,250,450}, 500 becomes 450 and -5 becomes 0.
    /// </summary>
    internal double ClampedValue( double _fAbsValue )
    {
        return MathUtils.Clamp( _fAbsValue, m_Ranges[0], m_Ranges[m_Ranges.Length-1] );
    }

    private void IgnoredTweenCallback()
    {
    }

    /// <summary>
    /// Runs at the end of each animated step. If the step stopped at a boundary short of the
    /// target, it resets the bar to the other end and starts the next step with SetValue. Otherwise
    /// it reports FINISHED and raises DelegateTweeningComplete.
    /// </summary>
    private void TweenCallback()
    {
        StopTweening();

        double _fOld = m_fCurVal;
        m_fCurVal = m_fStepDstVal;
        UpdateTextfield(ClampedValue(m_fStepDstVal));
        eNotify notify = eNotify.NOTHING;

        if (m_fStepDstVal != ClampedValue(m_fDstVal))
        {
            if (m_fStepDstVal < m_fDstVal)
            {
                // LEVEL UP
                InitTween( 0.0f, true, false );
                // Continuing the example, the step ended at 100, so the bar empties and the shown
                // value moves just past the boundary.
                m_fCurVal = m_fStepDstVal+0.0001f;
                notify = eNotify.LEVEL_UP;
            }
            else
            {
                InitTween( 1.0f, true, false );
                // After a step down to a lower boundary, the bar is filled and the shown value
                // moves just below it. A boundary value belongs to the upper range, so without
                // this offset GetRange would return the same range again and the next step would
                // not advance.
                m_fCurVal = m_fStepDstVal-0.0001f;
                notify = eNotify.LEVEL_DOWN;
            }
            double _swap = m_fDstVal;
            // m_fDstVal is set to the boundary so that the "target unchanged" check in SetValue
            // does not skip the call below.
            m_fDstVal = m_fStepDstVal;
            UpdateTextfield(_swap);
            
            // Starts the next step toward the saved target: from 100.0001 in range {100,250}, a
            // target of 130 gives factor 0.2 and a tween to 130. The LEVEL_UP notification is
            // raised after this new step has started.
            SetValue(_swap, false);
            if (OnAnimStepFinished != null && OnAnimStepFinished.Valid)
            {
                OnAnimStepFinished.Invoke(m_fCurVal, notify);
            }
        }
        else
        {
            // LEVEL UP at least
            SRange<double> _rTemp = GetRange(m_fCurVal);
            // A step that ends exactly on its range's lower end empties the bar; LEVEL_UP is
            // reported only if the value rose.
            if (m_fCurVal == _rTemp.min)
            {
                InitTween(0.0f, true, false);
                if (_fOld < m_fCurVal)    // level up
                {
                    if (OnAnimStepFinished != null && OnAnimStepFinished.Valid)
                    {
                        OnAnimStepFinished.Invoke(m_fCurVal, eNotify.LEVEL_UP);
                    }
                }
            }
        
            if (OnAnimStepFinished != null && OnAnimStepFinished.Valid)
            {
                OnAnimStepFinished.Invoke(m_fCurVal, eNotify.FINISHED);
            }

            if (m_delegateTweeningComplete != null && m_delegateTweeningComplete.Valid)
            {
                m_delegateTweeningComplete.Invoke(this);
            }
        }
    }

    // with this methode the bar has to be updated on Update to have smooth animation between internal value progress changes
    public void Update()
    {
        if(IsTweening())
        {
            // Interpolates the shown number using the tween's elapsed seconds as the factor; with
            // the default one-second duration this matches the bar's progress.
            double _fProgressAbs = MathUtils.Lerp( m_fCurVal, m_fStepDstVal, m_Tweener.elapsed );
            UpdateTextfield(_fProgressAbs);
        }
    }

    private void UpdateTextfield( double _fProgressAbs )
    {
        if (m_Text != null)
        {
            m_Text.text = m_OnTextChangedAbs(_fProgressAbs);
        }

    }

    /// <summary>
    /// Explicit interface implementation that forwards to the base class method.
    /// </summary>
    RectTransform ITweenedGuiValue.GetRootElement ()
    {
        return this.GetRootElement();
    }
}
// ---------------------------- class animated version ---------------------------------
public class CUGuiProgressBarTweened : CUGuiProgressBarBase
{
    protected Tweener m_Tweener;

    /// <summary>
    /// When set, bar changes apply at once regardless of TweenDuration.
    /// </summary>
    private bool m_Immeditiate;
    protected float m_TweenDuration = 1.0f; 
    internal CUGuiProgressBarTweened(Image _Bar, Text _Text, RectTransform _Background, Func<float,string> _OnTextChanged)
        : base(_Bar,_Text,_Background,_OnTextChanged)
    {
    }

    public float TweenDuration
    {
        get { return m_TweenDuration; }
        set { m_TweenDuration = value;}
    }

    public bool Immeditiate
    {
        get
        {
            return m_Immeditiate;
        }
        set
        {
            m_Immeditiate = value;
        }
    }

    /// <summary>
    /// Sets the duration to zero only for this one change, so it is applied without animation, and
    /// restores the previous duration afterwards.
    /// </summary>
    internal virtual void SetProgressNoTween(float _Value)
    {
        float bck = m_TweenDuration;
        m_TweenDuration = 0.0f;
        this.SetProgress(_Value);
        m_TweenDuration = bck;
    }


    /// <summary>
    /// Replaces the base class's instant update with a tween of the width or fillAmount over
    /// TweenDuration.
    /// </summary>
    internal override void OnProgressChanged(float _Progress)
    {
        switch(m_Bar.type)
        {
        case Image.Type.Sliced:
            {
                RectTransform rt = m_Bar.transform as RectTransform;
                Vector2 newSize = m_MaxRect;
                newSize.x *= _Progress;
                m_Tweener = HOTween.To(rt, !Immeditiate ? m_TweenDuration : 0.0f, "sizeDelta", newSize, false, EaseType.Linear, 0.0f );
            }break;
        case Image.Type.Filled:
            {
                m_Tweener = HOTween.To(m_Bar, !Immeditiate ? m_TweenDuration : 0.0f, "fillAmount", _Progress, false, EaseType.Linear, 0.0f );
            }break;

        }
    }

    public bool IsTweening()
    {
        if(m_Tweener == null)
        {
            return false;
        }

        var targets = m_Tweener.GetTweenTargets();
        bool r = false;
        foreach (var target in targets)
        {
            if(m_Tweener.IsTweening(target))
            {
                r = true;
            }
        }
        return r;
    }

    public void StopTweening()
    {
        if(m_Tweener != null)
        {
            m_Tweener.Kill();
            m_Tweener = null;
        }
    }
}
