/*
 * Shows the loading scene and moves its progress bar toward a target value each frame. Other code
 * sets TargetProgress, and may also set Progress directly. While the screen is enabled, the bar
 * catches up at one unit per second of unscaled time. The static currentInstance is set in OnStart
 * and cleared in OnEnd, and CLogicQueueManager checks it together with Enabled to hold back queued
 * logics while loading shows.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

// Logic for the loading screen with its progress bar.
//
public class CLoadingScreen : CLogicUGui
{
    /// <summary>
    /// Null before any loading screen logic has started and after it has ended.
    /// </summary>
    public static CLoadingScreen currentInstance;

    CUGuiProgressBarBase m_loadingBar;

    float m_fProgress;
    float m_fProgressBarMaxWidth;

    bool                m_bEnabled = true;

    float                m_fTargetProgress = 1.0f;
    float                m_fProgressBarMinWidth = 55;


    string m_progressDebugText = string.Empty;
    string m_progressDebugTextAdditional = string.Empty;
    Text m_ProgressDebugTextfield;

    public CLoadingScreen()
    {
        Scene = "LoadingScreen";
    }

    public bool Enabled { get { return m_bEnabled; } }

    public float TargetProgress
    {
        get { return m_fTargetProgress; }
        set { m_fTargetProgress = value; }
    }

    public float Progress
    {
        get { return m_fProgress; }
        set { m_fProgress = value; }
    }

    public void Show()
    {
        GuiScreens[0].gameObject.SetActive( true );

        m_bEnabled = true;
    }

    public void Hide()
    {
        GuiScreens[0].gameObject.SetActive( false );
        // While hidden, OnUpdate skips the bar, so progress stops advancing until Show is called.
        m_bEnabled = false;
    }

    public void SetLoadingBarVisible(bool _bVisible)
    {
        m_loadingBar.GetRootElement().gameObject.SetActive(_bVisible);
    }

    //----------------------------------------------------------------------------

    public override void OnStart()
    {
        base.OnStart();

        Image barImage = FindElement<Image>( "ProgressBar", true );
        RectTransform barBgTransform = FindTransform( "ProgressBarBg", true );
        m_loadingBar = new CUGuiProgressBarBase( barImage, null, barBgTransform, null );

        Canvas debugCanvas = FindTransform( "LoadingScreen" ).gameObject.GetComponent<Canvas>();

        m_ProgressDebugTextfield = FindElement<Text>("Alvario", false);

        currentInstance = this;
    }

    public override void OnEnd()
    {
        base.OnEnd();
        currentInstance = null;
    }

    public override void OnUpdate()
    {
        base.OnUpdate();

        if( m_bEnabled )
        {
            UpdateLoadingBar();
        }
    }

    private void UpdateLoadingBar()
    {
        // Progress only rises; a target lower than the current value leaves it unchanged. Example:
        // progress 0.4, target 1 and a 0.1 s frame give 0.5; at 0.95 the same frame would reach
        // 1.05 and is clamped to 1.
        if( m_fProgress < m_fTargetProgress )
        {
            m_fProgress += CUtils.DeltaTimeUnaffected;

            if( m_fProgress > m_fTargetProgress )
            {
                m_fProgress = m_fTargetProgress;
            }
        }
        m_loadingBar.SetProgress( m_fProgress );
    }

    public void ClearProgressDebugText()
    {
        m_progressDebugText = string.Empty;
        m_progressDebugTextAdditional = string.Empty;
        UpdateProgressDebugTextfield();
    }

    public void SetProgressDebugText( string _text )
    {
        m_progressDebugText = _text;
        UpdateProgressDebugTextfield();
    }

    public void SetProgressDebugTextAdditional( string _text )
    {
        // Appends, unlike SetProgressDebugText, which replaces; ClearProgressDebugText resets
        // both.
        m_progressDebugTextAdditional+= _text;
        UpdateProgressDebugTextfield();
    }


    private void UpdateProgressDebugTextfield()
    {
    }
}
