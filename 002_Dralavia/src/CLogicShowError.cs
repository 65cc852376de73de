/*
 * Shows an error message full screen on its own GUI camera and waits for a Fire1 press. OnParams
 * takes the message and fatal flag, OnLoad blocks the logic manager, OnStart builds the screen and
 * an empty text box, and OnUpdate fills in the text once the text mesh and a tk2d font are
 * available. A non-fatal error is dismissed by unblocking the manager and removing this logic,
 * while a fatal one quits the application.
 */
using System;
using UnityEngine;

public class CLogicShowError : CLogicGui
{
    private CGuiScreen m_Screen = null;
    private GameObject m_GoScreen = null;
    private GameObject m_GoTextBox = null;
    private CGuiTextBox m_TextBox = null;
    private int m_Layer;

    private string m_ErrorMessage = string.Empty;
    private bool m_IsInitialized = false;
    private bool m_bFatal;
    /// <summary>
    /// Shared by all instances; OnUpdate picks the first loaded font whose name contains this text.
    /// </summary>
    private static string s_FontName = string.Empty;
    public static string FontName { get { return s_FontName; } set { s_FontName = value; } }

    //////////////////////////////////////////////////////////////////////
    public override void OnParams(CLogicParams _Params)
    {
        // Parameters of any other type are ignored, which leaves an empty message and the
        // non-fatal default.
        CLogicShowErrorParams up = _Params as CLogicShowErrorParams;
        if (up != null)
        {
            m_ErrorMessage = up.m_ErrorMessage;
            m_bFatal = up.m_bFatal;
        }
    }

    //////////////////////////////////////////////////////////////////////
    public override void OnLoad()
    {
        base.OnLoad();
        // Stays blocked until a non-fatal error is dismissed in OnUpdate.
        CLogicManager.Instance.BlockManager(true);
    }

    //////////////////////////////////////////////////////////////////////
    public override void OnStart()
    {
        m_GoScreen = CGuiCreator.CreateGuiScreen(null);
        m_Screen = m_GoScreen.GetComponent<CGuiScreen>();
        // Depth 100 makes this camera render after every camera with a lower depth, so the error
        // is drawn over the scene.
        m_GoScreen.GetComponent<Camera>().depth = 100;
        CameraCombinerHandler.RegisterCamera(m_GoScreen.GetComponent<Camera>());

        AddScreen(m_Screen);

        GameObject GoTestThing = CUnityUtils.FindGameObject(m_GoScreen, "GuiNull");

        // The text box is parented under the screen's "GuiNull" child rather than the screen root.
        m_GoTextBox = CGuiCreator.CreateGuiTextBox(GoTestThing);
        m_TextBox = m_GoTextBox.GetComponent<CGuiTextBox>();

        m_TextBox.Size = new Vector3(1024, 768);

        base.OnStart();
    }

    //////////////////////////////////////////////////////////////////////
    public override void OnUpdate()
    {
        // Runs every frame until a font has been applied; if no font is loaded yet or none
        // matches, the search repeats next frame.
        if (m_TextBox != null && m_TextBox.m_TextMesh != null && m_IsInitialized == false)
        {
            UnityEngine.Object[] fonts = Resources.FindObjectsOfTypeAll(typeof(tk2dFontData));
            if (fonts != null && fonts.Length > 0)
            {
                m_Layer = m_Screen.Layer;
                m_GoTextBox.layer = m_Layer;

                m_GoScreen.GetComponent<Camera>().clearFlags = CameraClearFlags.SolidColor;
                m_GoScreen.GetComponent<Camera>().backgroundColor = new Color(0, 0, 1, 0.5f);

                foreach (UnityEngine.Object font in fonts)
                {
                    // With FontName left at its default, the first font returned is used.
                    if (font.name.Contains(s_FontName) || s_FontName == string.Empty)
                    {
                        tk2dFontData myFont = font as tk2dFontData;

                        m_TextBox.m_TextMesh.font = myFont;
                        m_TextBox.m_TextMesh.text = m_ErrorMessage;
                        m_TextBox.m_TextMesh.scale = new Vector3(0.8f, 1, 1);
                        m_GoTextBox.GetComponent<Renderer>().material = myFont.material;
                        m_TextBox.m_TextMesh.anchor = TextAnchor.UpperLeft;
                        m_TextBox.m_TextMesh.Init(true);

                        m_IsInitialized = true;

                        // Play mode is paused in the editor once the message is on screen.
                        if (CDralaviaAppInfo.IsInEditor())
                        {
                            Debug.Break();
                        }
                        break;
                    }
                }
            }
        }

        // This is checked every frame, even before the text is shown, so a press can dismiss the
        // error before it is drawn.
        if (Input.GetButtonDown("Fire1"))
        {
            if (!m_bFatal)
            {
                CLogicManager.Instance.BlockManager(false);
                CLogicManager.Instance.RemoveLogic(this);
            }
            else
            {
                CUnityUtils.ApplicationQuit();
            }
        }

        base.OnUpdate();
    }

    //////////////////////////////////////////////////////////////////////
    public override void OnEnd()
    {
        base.OnEnd();
    }
}
