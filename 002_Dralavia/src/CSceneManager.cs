/*
 * Measures how fast the device renders, scales scene particle effects to match, and picks a Unity
 * quality level from the screen size. StartDeviceQualityTest starts a five-second frame count that
 * OnUpdateManager drives each frame. The resulting frames per second, divided by 30, becomes
 * CalcPerformanceIndex. CustomPerformanceIndex is kept at or below that measured value. A change
 * to it first undoes the old index's emission scaling on the current SceneControl and then applies
 * the new one, and swapping SceneControl uses the same undo-then-apply order, so the multipliers
 * stay paired on each control. The live manager is published through Instance between OnAddManager
 * and OnRemoveManager.
 */
using System;
using UnityEngine;


public class CSceneManager : CDralaviaManagerBase
{
    /// <summary>
    /// Set by OnAddManager and cleared by OnRemoveManager, so Instance returns null outside that
    /// window.
    /// </summary>
    static private CSceneManager instance;   
    private CSceneControl m_sceneControl;          

    /// <summary>
    /// Index derived from the last finished FPS test; it stays at PerformanceIndexRef until a test
    /// has completed.
    /// </summary>
    private float m_CalcPerformanceIndex = CGameGlobals.PerformanceIndexRef;
    internal float CalcPerformanceIndex
    {
        get
        {
            return m_CalcPerformanceIndex;
        }
        set // value is normalized to 1
        {
            // Clamps to the range 0 to PerformanceIndexRef before storing. Lowering the measured
            // index below the custom one pulls the custom index down through its own setter, so
            // the effect scaling follows; raising it leaves the custom index where it is.
            if (value != m_CalcPerformanceIndex)
            {
                if (value > CGameGlobals.PerformanceIndexRef)
                {
                    value = CGameGlobals.PerformanceIndexRef;
                }
                if (value < 0.0f)
                {
                    value = 0.0f;
                }

                m_CalcPerformanceIndex = value;
                if (CustomPerformanceIndex > m_CalcPerformanceIndex)
                {
                    // if there is a custom performance index value set manually and 
                    // we get a worse performance from the device than set custom one, 
                    // we must override it
                    CustomPerformanceIndex = m_CalcPerformanceIndex;
                }
            }
        }
    }

    /// <summary>
    /// The index the effect scaling actually follows; it starts at PerformanceIndexRef and the
    /// setter never lets it exceed CalcPerformanceIndex.
    /// </summary>
    private float m_CustomPerformanceIndex = CGameGlobals.PerformanceIndexRef; 
    public float CustomPerformanceIndex
    {
        get
        {
            return m_CustomPerformanceIndex;
        }
        set // value is normalized to 1
        {
            if (value != m_CustomPerformanceIndex)
            {
                if (value > CGameGlobals.PerformanceIndexRef)
                {
                    value = CGameGlobals.PerformanceIndexRef;
                }
                if (value < 0.0f)
                {
                    value = 0.0f;
                }
                // Caps the request at the measured index, e.g. asking for more than a measured 0.6
                // stores 0.6.
                if (value > CalcPerformanceIndex)
                {
                    value = CalcPerformanceIndex;
                }
                // The old value is passed before the field is overwritten because the reset step
                // needs it to undo the previous emission multipliers.
                EvaluatePerformaceIndex(value, m_CustomPerformanceIndex);
                m_CustomPerformanceIndex = value;
            }
        }
    }

    public CSceneControl SceneControl
    {
        get
        {
            return m_sceneControl;
        }
        set
        {
            if (m_sceneControl != value)
            {                
                // ResetSceneEffectQuality works on SceneControl, so it must run while the outgoing
                // control is still stored; the incoming control then gets the same index applied
                // fresh.
                ResetSceneEffectQuality(CustomPerformanceIndex);
                m_sceneControl = value;
                SetSceneEffectQuality(CustomPerformanceIndex);
            }
        }
    }
    
    static public CSceneManager Instance
    {
        get
        {                        
            return(instance);
        }
    }

    protected override void OnRemoveManager()
    {
        base.OnRemoveManager();
        instance = null;
    }

    protected override void OnAddManager()
    {
        instance = this;
    }

    /// <summary>
    /// aTimeElapsed is not used here; FpsUpdate reads Time.deltaTime itself.
    /// </summary>
    protected override void OnUpdateManager(float aTimeElapsed)
    {
        if (m_bFpsCheckActive)
        {
            FpsUpdate();
        }     
    }

    /// <summary>
    /// Restarts the counters from zero even if a test is already running.
    /// </summary>
    public void StartDeviceQualityTest()
    {
        StartFpsCheck();
    }

    /// <summary>
    /// Equal indices are skipped so a no-op change does not reset and reapply the multipliers.
    /// </summary>
    private void EvaluatePerformaceIndex(float _newPerformanceIdx, float _oldPerforamceIdx)
    {
        if (_newPerformanceIdx != _oldPerforamceIdx)
        {
            ChangeSceneEffectQuality(_oldPerforamceIdx, _newPerformanceIdx);
        }
    }

   
    /// <summary>
    /// The low check runs first because any screen that meets the low limits also meets the middle
    /// ones. If neither applies, the Unity quality level is left as it is and only "Full Res" is
    /// reported.
    /// </summary>
    public void AdjustTextureQuality()
    {                           
        string level = "Full Res";

        if (CheckLowScreenResolution())
        {                                
            SetUnityQualityLevel("MobileFast");
            level = "Quarter Res";
        }
        else if (CheckMiddleScreenResolution())
        {            
            SetUnityQualityLevel("MobileSimple");
            level = "Half Res";
        }        
        
        if (CDevManager.Instance != null)
        {
            CDevManager.Instance.ShowOutputText(level);        
        }

        CDralaviaDebug.Log("Quality Setting: " + level);
    }        

    /// <summary>
    /// Returns true when either side of the screen is at or below its limit, comparing _ResX with
    /// the longer side and _ResY with the shorter side in either orientation. Example: 1280x800 and
    /// 800x1280 both fail the 480x320 test and pass the 1400x1100 test because 800 &lt;= 1100.
    /// </summary>
    private bool CheckScreenResolution(float _ResX, float _ResY)
    {
        float resY, resX;

        Resolution res = Screen.currentResolution;        
        resY = res.height;

        res = Screen.currentResolution;
        resX = res.width;
                
        // current resolution are not necessarily swapped, so let's be sure about that first
        bool _normalscreen = true;
        if (resY > resX)
        {
            _normalscreen = false;
        }

        if ((_normalscreen && (resY <= _ResY || resX <= _ResX))
            || (!_normalscreen && (resX <= _ResY || resY <= _ResX))
        )
        {
            return true;
        }

        return false;
    }

    private bool CheckMiddleScreenResolution()
    {
        if (CheckScreenResolution(1400.0f, 1100.0f))
        {            
            return true;
        }

        return false;
    }

    private bool CheckLowScreenResolution()
    {
        if (CheckScreenResolution(480.0f, 320.0f))
        {
            return true;
        }
        
        return false;
    }

    /// <summary>
    /// Looks the level up by name; an unknown name changes nothing, and if a name appears more than
    /// once the last match is the one that sticks.
    /// </summary>
    internal void SetUnityQualityLevel(string _level)
    {
        for (int i = 0; i < QualitySettings.names.Length; i++)
        {
            if (QualitySettings.names[i] == _level)
            {
                QualitySettings.SetQualityLevel(i);
            }
        }
    }
    


    /// <summary>
    /// Frames per second from the most recent finished test.
    /// </summary>
    private float m_FpsLastTestValue = 0.0f; 

    // test methods ------------------------------------------------    
    private void FpsUpdate()
    {
        if (m_bFpsCheckActive)
        {
            // Counts frames until at least five seconds of frame time have built up, then stops
            // the test; e.g. 150 frames over 5.0 s gives 30 fps.
            m_FpsTimer += Time.deltaTime;
            m_FpsCount++;
            if (m_FpsTimer >= 5.0f)
            {
                m_bFpsCheckActive = false;
                m_FpsLastTestValue = m_FpsCount / m_FpsTimer;
                EvaluateFps(m_FpsLastTestValue);
            }
        }
    }

    /// <summary>
    /// Set by StartFpsCheck and cleared by FpsUpdate when the sample window ends.
    /// </summary>
    private bool m_bFpsCheckActive = false;
    private float m_FpsTimer = 0.0f;
    private int m_FpsCount = 0;
    private void StartFpsCheck()
    {
        m_bFpsCheckActive = true;
        m_FpsTimer = 0.0f;
        m_FpsCount = 0;                
    }

    private void EvaluateFps(float _calcFps)
    {
        // 30 fps maps to an index of 1.0 and 15 fps to 0.5; the CalcPerformanceIndex setter then
        // clamps the result to 0 through PerformanceIndexRef.
        CalcPerformanceIndex = _calcFps / 30.0f;
    }

    /// <summary>
    /// Maps the index to an emission multiplier for each priority. At or below PerformanceIndexMin,
    /// low-priority effects get 0, which switches them off, normal ones get 0.33 and high ones 0.5.
    /// Above PerformanceIndexRef all get 1. In between, each rises linearly with the index, e.g. at
    /// 0.5: low 0.5, normal 0.67*0.5+0.33 = 0.665, high 0.75.
    /// </summary>
    private float GetSceneEffectQualityValue(float _performanceIndex, ScenePrioLevel _prioLevel)
    {
        float qual = 1.0f;
        switch (_prioLevel)
        {         
            case ScenePrioLevel.Low:
                if (_performanceIndex <= CGameGlobals.PerformanceIndexMin)
                {
                    qual = 0.0f;                    
                }
                else if (_performanceIndex > CGameGlobals.PerformanceIndexRef)
                {
                    qual = 1.0f;
                }
                else
                {
                    qual = 1.0f * _performanceIndex;
                }
                break;

            case ScenePrioLevel.Normal:
                if (_performanceIndex <= CGameGlobals.PerformanceIndexMin)
                {
                    qual = 0.33f;
                }
                else if (_performanceIndex > CGameGlobals.PerformanceIndexRef)
                {
                    qual = 1.0f;
                }
                else
                {
                    qual = (1.0f - 0.33f) * _performanceIndex + 0.33f;
                }
                break;

            case ScenePrioLevel.High:
                if (_performanceIndex <= CGameGlobals.PerformanceIndexMin)
                {
                    qual = 0.5f;
                }
                else if (_performanceIndex > CGameGlobals.PerformanceIndexRef)
                {
                    qual = 1.0f;
                }
                else
                {
                    qual = 0.5f * _performanceIndex + 0.5f;
                }
                break;
        }

        CDralaviaDebug.Log(qual.ToString());
        return qual;    
    }

    /// <summary>
    /// The reset must come first: it multiplies by the reciprocals of the old multipliers, so the
    /// new ones land on the unscaled emission values.
    /// </summary>
    private void ChangeSceneEffectQuality(float _oldPerformanceIndex, float _newPerformanceIndex)
    {
        ResetSceneEffectQuality(_oldPerformanceIndex);
        SetSceneEffectQuality(_newPerformanceIndex);
    }

    private void SetSceneEffectQuality(float _PerformanceIndex)
    {
        // An index of exactly 1.0 is treated as unscaled and skipped, matching the same check in
        // ResetSceneEffectQuality so the two passes stay paired.
        if (SceneControl != null && _PerformanceIndex != 1.0f)
        {
            // same scene control, only different quality settings for effects
            float qual = GetSceneEffectQualityValue(_PerformanceIndex, ScenePrioLevel.Low);
            SetScenePrioGroupEffectQuality(SceneControl.LowPrioEffects, qual);

            qual = GetSceneEffectQualityValue(_PerformanceIndex, ScenePrioLevel.Normal);
            SetScenePrioGroupEffectQuality(SceneControl.NormalPrioEffects, qual);

            qual = GetSceneEffectQualityValue(_PerformanceIndex, ScenePrioLevel.High);
            SetScenePrioGroupEffectQuality(SceneControl.HighPrioEffects, qual);
        }
    }

    /// <summary>
    /// Undoes SetSceneEffectQuality for the same index by scaling each group with the reciprocal of
    /// its multiplier. A multiplier of 0 is passed on as 0 so the group's active state is flipped
    /// back.
    /// </summary>
    private void ResetSceneEffectQuality(float _oldPerformanceIndex)
    {
        if (SceneControl != null && _oldPerformanceIndex != 1.0f)
        {
            float qual = GetSceneEffectQualityValue(_oldPerformanceIndex, ScenePrioLevel.Low);            
            float qual2;
            if (qual <= 0.0f)
            {
                qual2 = 0.0f;
            }
            else
            {
                qual2 = 1.0f / qual;   
            }
            SetScenePrioGroupEffectQuality(SceneControl.LowPrioEffects, qual2);

            qual = GetSceneEffectQualityValue(_oldPerformanceIndex, ScenePrioLevel.Normal);
            if (qual <= 0.0f)
            {
                qual2 = 0.0f;
            }
            else
            {
                qual2 = 1.0f / qual;  
            }
            SetScenePrioGroupEffectQuality(SceneControl.NormalPrioEffects, qual2);

            qual = GetSceneEffectQualityValue(_oldPerformanceIndex, ScenePrioLevel.Normal);
            if (qual <= 0.0f)
            {
                qual2 = 0.0f;
            }
            else
            {
                qual2 = 1.0f / qual;
            }

            qual2 = 1.0f / GetSceneEffectQualityValue(_oldPerformanceIndex, ScenePrioLevel.High);
            SetScenePrioGroupEffectQuality(SceneControl.HighPrioEffects, qual2);
        }
    }

    /// <summary>
    /// Scales the emission of every ParticleSystem and ParticleEmitter on the group's objects. A
    /// value of 0 or less flips each object's active state instead of scaling it, so a set pass and
    /// a reset pass that both see 0 switch an effect off and back on.
    /// </summary>
    private void SetScenePrioGroupEffectQuality(GameObject[] _group, float _qualityValue)
    {
        for (int i = 0; i < _group.Length; i++)
        {
            ParticleSystem ps = _group[i].GetComponent<ParticleSystem>();
            if (ps != null)
            {
                if (_qualityValue > 0.0f)
                { 
                    ps.emissionRate *= _qualityValue;
                }
                else
                { 
                    // if qualityValue <= 0, disable effect completely
                    bool isactive = ps.gameObject.active;
                    if (isactive == true)
                    {
                        ps.gameObject.active = false;
                    }
                    else
                    {
                        ps.gameObject.active = true;
                    }
                }
            }

            ParticleEmitter pe = _group[i].GetComponent<ParticleEmitter>();
            if (pe != null)
            {
                if (_qualityValue > 0.0f)
                { 
                    pe.minEmission *= _qualityValue;
                    pe.maxEmission *= _qualityValue;
                }
                else
                { 
                    // if qualityValue <= 0, disable effect completely
                    bool isactive = pe.gameObject.active;
                    if (isactive == true)
                    {
                        pe.gameObject.active = false;
                    }
                    else
                    {
                        pe.gameObject.active = true;
                    }
                }
            }
        }
    }

}
