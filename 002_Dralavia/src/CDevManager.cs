/*
 * Shows developer text on screen: an optional frame-rate readout in a CGuiTextBox, plus an error
 * GUIText and an output GUIText. When added as a manager it builds these objects, makes them
 * visible and publishes itself as the static Instance, which is cleared again on removal. Each
 * manager update repeats the lazy creation, refreshes the frame-rate figure and, when the input
 * manager reports scrolling, starts the scene manager's device quality test.
 */
using UnityEngine;

public class CDevManager : CDralaviaManagerBase
{
	protected bool		bGUI				= false;

	/// <summary>
	/// Ring buffer of the last 60 frame durations; m_TimerIdx is the next slot to write.
	/// </summary>
	private float[]	m_FrameTimes		= new float[60];
	protected float		FPSTimer			= 0.0f;
	protected GameObject fpsTextObj;
	protected CGuiTextBox	fpsText			= null;
	protected int		fpsCount			= 0;

	protected GameObject errorTextObj;
	/// <summary>
	/// Static so other code can write errors without holding this manager; it is created in
	/// TextInit.
	/// </summary>
	public static GUIText	errorText			= null;

	protected GameObject outputTextObj;
	protected GUIText outputText			= null;
	protected float m_fOutputTimer			= 0.0f;
    protected float m_fOutputTimerDefaultValue = 10.0f;

	private int m_TimerIdx = 0;

    private string m_InfoText = string.Empty;

    private bool m_bEnableFpsText = false;

    public string InfoText
    {
        get { return m_InfoText; }
        set { m_InfoText = value; }
    }

    private static CDevManager s_Instance = null;
    public static CDevManager Instance
    {
        get { return s_Instance; }
    }

	public bool GUIActive 
	{ 
		get
		{ 
			return bGUI;
		}
		set
		{
			bGUI = value;

			if( bGUI == true )
			{
                if (fpsText != null)
                {
                    fpsText.enabled = true;
                }
				errorText.enabled	= true;
				outputText.enabled	= true;
			}
			else
			{
                if (fpsText != null)
                {
                    fpsText.enabled = true;
                }
				errorText.enabled	= false;
				outputText.enabled	= false;
			}
		}
	}

    public bool EnableFpsText
    {
        get { return m_bEnableFpsText; }
        set { m_bEnableFpsText = value; }
    }

    protected override void OnAddManager()
    {
        // TextInit must run first because the GUIActive setter dereferences errorText and
        // outputText without a null check.
        this.TextInit();
        this.GUIActive = true;
        s_Instance = this;
    }

    protected override void OnRemoveManager()
    {
        s_Instance = null;
        base.OnRemoveManager();
    }

    protected override void OnUpdateManager(float aTimeElapsed)
    {
        // Runs every update so the frame-rate box appears once EnableFpsText is turned on and
        // destroyed text objects are rebuilt; once everything exists it only retries the font.
        TextInit();

        CalcFPS(aTimeElapsed);

        // The cast to object makes this a plain reference check rather than Unity's overloaded
        // null test.
        if ((object)CInputManager.Instance != null && CInputManager.Instance.ActivatedScrolling)
        {
            CSceneManager.Instance.StartDeviceQualityTest();
        }
    }

    /// <summary>
    /// Desktop 등의 환경에서는 Output Text 가
    /// CGuiTextBox와 GUIText가 두번 Draw되었었다.
    /// 그리고, 한번은 확실하게 다른 화면 뒤에 숨겨졌다.
    /// </summary>
    public void UpdateFPSTextLayer()
    {
        if (fpsTextObj == null)
        {
            return;
        }

        // Picks the enabled GUI camera with the greatest depth below 99: depths 5, 20 and 100
        // select 20, and on a tie the first one found wins.
        Object[] guiScreenObjs = GameObject.FindObjectsOfType(typeof(CGuiScreen));

        float depth = -1000;
        int layer = -1;
        
        for (int i = 0; i < guiScreenObjs.Length; ++i)
        {
            CGuiScreen guiScreen = guiScreenObjs[i] as CGuiScreen;
            if (guiScreen.GuiCamera.enabled == true
                && guiScreen.GuiCamera.depth > depth 
                && guiScreen.GuiCamera.depth < 99)
            {
                layer = guiScreen.Layer;
                depth = guiScreen.GuiCamera.depth;
            }
        }
        

        if (layer > -1)
        {
            this.fpsTextObj.layer = layer;
        }
    }

    protected virtual void TextInit()
    {
        // 텍스트 초기화
        if (fpsTextObj == null && m_bEnableFpsText == true)
        {
            // Built only when the readout is enabled and kept across scene loads; its layer is
            // then matched to the top GUI screen.
            this.fpsTextObj = CGuiCreator.CreateGuiTextBox();
            this.fpsText = this.fpsTextObj.GetComponent<CGuiTextBox>();
            this.fpsTextObj.AddComponent<CDontDestroyOnLoad>();

            this.fpsText.Text = string.Empty;
            this.fpsText.transform.position = new Vector3(512f, 384f, 9.99f);
            this.fpsText.gameObject.layer = (int)CDralaviaUtility.EuiLayer.UI3DSCREEN;
            this.fpsText.name = "FpsText";
            this.fpsText.AlignH = CGuiElement.EAlignH.Right;
			this.fpsText.AlignV = CGuiElement.EAlignV.Top;
            this.fpsText.Size = new Vector2(500, 100);
            this.fpsTextObj.AddComponent<CGuiPositionAdjComponent>();

            this.UpdateFPSTextLayer();
        }

        Renderer fpsTextRenderer = null;

        if (fpsText != null)
        {
            fpsTextRenderer = fpsText.gameObject.GetComponent<Renderer>();

            // fpsText 의 Font 초기화
            if( fpsText.m_TextMesh != null && fpsText.m_TextMesh.font == null 
                && this.fpsText.gameObject != null && fpsTextRenderer != null)
            {
                Object[] fonts = Resources.FindObjectsOfTypeAll(typeof(tk2dFontData));

                if( fonts != null && fonts.Length > 0)
                {
                    foreach (Object item in fonts)
                    {
                        if (item.name.Contains("RionSans"))
                        {
                            tk2dFontData fontData = item as tk2dFontData;

                            if (fontData == null)
                            {
                                CDralaviaDebug.Log("fontData == null");
                            }

                            this.fpsText.m_TextMesh.font = fontData;
                            this.fpsText.m_TextMesh.scale = new Vector3(0.8f, 1, 1);
                            fpsTextRenderer.material = fontData.material;
                            this.fpsText.m_TextMesh.anchor = TextAnchor.UpperRight;
                            this.fpsText.m_TextMesh.Init(true);
                            break;
                        }
                    }
                }
            }           
        }

        // errorText 초기화 (DralaviaDebug::OnUpdateManager에서 처리함)
        if (errorTextObj == null)
        {
            errorTextObj = new GameObject("ErrorText");
            errorText = errorTextObj.AddComponent<GUIText>();
            errorTextObj.AddComponent<CDontDestroyOnLoad>();

            errorText.text = string.Empty;
            errorText.transform.position = new Vector3(0.5f, 0.5f, 0.5f);
        }

        // outputText 초기화 (DralaviaDebug::OnUpdateManager에서 처리함)
        if (outputTextObj == null)
        {
            outputTextObj = new GameObject("OutputText");
            outputText = outputTextObj.AddComponent<GUIText>();
            outputTextObj.AddComponent<CDontDestroyOnLoad>();

            outputText.text = string.Empty;
            outputText.transform.position = new Vector3(0.8f, 0.99f, 0.5f);
        }
    }

    protected virtual void CalcFPS(float aTimeElapsed)
    {
        // fpsText exists here because TextInit ran earlier in the same update.
        if (m_bEnableFpsText && this.GUIActive)
        {
            if (m_TimerIdx >= 60)
                m_TimerIdx = 0;

            m_FrameTimes[m_TimerIdx] = aTimeElapsed;

            float sum = 0.0f;
            for (int i = 0; i < 60; i++)
                sum += m_FrameTimes[i];

            // Average over the window: sixty frames of 0.02 s sum to 1.2, giving 50.0; slots not
            // yet written still hold zero.
            float fFPS = 60f / sum;

            ++m_TimerIdx;

            fpsText.Text = string.Format("{0:F1} {1}", fFPS, m_InfoText);
        }
    }

	public void ShowOutputText(string _outputText)
	{
		// outputText must already exist, so this needs TextInit to have run.
		m_fOutputTimer = m_fOutputTimerDefaultValue;
		outputText.text = _outputText;
	}
}
