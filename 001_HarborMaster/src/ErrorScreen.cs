/*
 * Error screen that blocks the GUI when it loads. It shows an advice text, the details and a line
 * with the user id, build id and service base address. Its texts come from CErrorScreenParams. The
 * exit button unblocks the GUI and quits through the external interface.
 */
using UnityEngine;
using UnityEngine.UI;
using HarborMaster;


class CErrorScreen : CGuiLogicBase
{
    CErrorScreenParams m_Params;

    public CErrorScreen()
    {
        Scene = "ErrorScreen";
    }

    public override void OnParams(CLogicParams _Params)
    {
        base.OnParams(_Params);
        m_Params = _Params as CErrorScreenParams;
    }

    public override void OnLoad()
    {
        base.OnLoad();

        // block GUI
        CLogicManager.Instance.BlockManager(true);
    }

    public override void OnStart()
    {
        base.OnStart();

        // A null advice text falls back to localized text 11201; a null details text adds nothing
        // after the blank line.
        string adviceText = m_Params.adviceText ?? CDralaviaLocaManager.GetInstance().Get(11201);
        string detailsText = m_Params.detailsText;
        string text = adviceText;
        text += "\n\n";
        text += detailsText;

        Text textElem = FindElement("TB_ErrorText", true) as Text;
        textElem.text = text;

        // Also show version
        Text versionText = FindElement("TB_Version", true) as Text;
        versionText.text = "";
        // The user id is shown only when the user info manager exists.
        if (CUserInfoManager.Instance != null)
        {
            versionText.text += " UserId: " + CUserInfoManager.Instance.userId;
        }
        versionText.text += " Build: " + CRGlobals.BUILD_ID;
        versionText.text += " Srv: " + CRGlobals.GAME_SERVICES_BASEURL;
    }

    public override void OnUpdate()
    {
        base.OnUpdate();
        PostUpdate();

        // In the editor, every update pauses play.
        if( CDralaviaAppInfo.IsInEditor() )
        {
            Debug.Break();
        }
    }

    public override void OnUGuiButtonReleased(Selectable _Button, string _EventIdentifier)
    {
        if (_EventIdentifier == "BtnExit")
        {
            // Without an external interface manager the button does nothing and the GUI stays
            // blocked.
            if (CExternalInterfaceManager.Instance != null)
            {
                // unblock GUI
                CLogicManager.Instance.BlockManager(false);
                CExternalInterfaceManager.Instance.ExitGame();
            }
        }
    }
}

// ============================================================================

public class CErrorScreenParams : CLogicParams
{
    public string adviceText;
    public string detailsText;

    public CErrorScreenParams(string _adviceText, string _detailsText)
    {
        adviceText = _adviceText;
        detailsText = _detailsText;
    }
}
