/*
 * Modal that asks the player to confirm an RC purchase. OnStart fills the title, message, price
 * and an optional wish icon from CRCBuyRequestDialogParams. Releasing any button builds a
 * CRCBuyRequestDialogResult that echoes the caller's identifier and userData, removes the dialog,
 * and then passes the result to delegateDialogResult if that delegate is set and valid.
 */
using UnityEngine;
using UnityEngine.UI;

public class CRCBuyRequestDialog : CGuiLogicBase
{
    protected CRCBuyRequestDialogParams m_Parameters;

    /// <summary>
    /// The delegate receives the same object that is stored in Result, after the dialog has already
    /// been removed from the logic manager.
    /// </summary>
    public CDralaviaGenericDelegate< System.Action<CRCBuyRequestDialogResult> > delegateDialogResult;

    private Text m_TitleTextBox;
    private Text m_DescriptionTextBox;

    private GameObject m_wishIconGroup;
    private Image m_wishIconImage;

    public CRCBuyRequestDialog()
    {
        Scene = "DialogRCBuyRequest";
    }

    public override void OnParams(CLogicParams _Params)
    {
        m_Parameters = _Params as CRCBuyRequestDialogParams;

        base.OnParams(_Params);
    }

    public override void OnStart()
    {
        // The popup is raised on "DialogRoot" before base.OnStart.
        PopUp("DialogRoot");

        base.OnStart();

        CDralaviaDebug.Assert(m_Parameters != null);

        var temp = FindElement("TbTitle") as Text;
        CDralaviaDebug.Assert(temp != null);
        // The title is localized with TitleLocaParams as format arguments. The message below is
        // skipped quietly when the scene has no "TbMessage" element.
        temp.text = CDralaviaLocaManager.GetInstance().Get(m_Parameters.titleLocaId, m_Parameters.TitleLocaParams);

        temp = FindElement("TbMessage") as Text;
        if (temp != null)
        {
            CDralaviaDebug.Assert(temp != null);
            temp.text = CDralaviaLocaManager.GetInstance().Get(m_Parameters.descLocaId, m_Parameters.DescriptionLocaParams);
        }

        var temp2 = FindTransform("BtnOk").gameObject;
        CDralaviaDebug.Assert(temp2 != null);

        var costElement = FindTransform("CostNew").gameObject;
        CDralaviaDebug.Assert(costElement != null);
        var textElement = CUnityUtils.FindScript<Text>(costElement, "Text", true);
        // The cost label shows the raw RC price, not a localized string.
        textElement.text = m_Parameters.rc.ToString();

        // Attach wish
        m_wishIconGroup = FindTransform("Wish").gameObject;
        m_wishIconImage = CUnityUtils.FindScript<Image>(m_wishIconGroup, "Icon_Wish", true);
        m_wishIconGroup.SetActive(false);
        if (m_wishIconGroup != null)
        {
            // A negative wishId, such as the default -1, hides the wish group. Otherwise the wish
            // manager gives an icon name, which is resolved to a sprite.
            if (m_Parameters.wishId >= 0)
            {
                m_wishIconGroup.SetActive(true);
                string wishIconName = CCharacterWishManager.Instance.GetIconNameCore(m_Parameters.wishId);
                m_wishIconImage.sprite = CWishSpriteInfo.Instance.GetSpriteByName(wishIconName);
            }
            else
            {
                m_wishIconGroup.SetActive(false);
            }
        }
    }

    public override CLogicResult OnRemove()
    {
        return base.OnRemove();          
    }
    
    public override void OnUGuiButtonReleased(Selectable _Button, string _EventIdentifier)
    {
        base.OnUGuiButtonReleased(_Button, _EventIdentifier);

        // Only "BtnOk" counts as yes. Any other released id is treated as no, and in that case
        // rcPrice keeps its default of 0.
        if (_EventIdentifier == "BtnOk")
        {
            CDralaviaDebug.Log("CRCBuyRequestDialog: Yes pressed.");
            var result = new CRCBuyRequestDialogResult();
            result.identifier = m_Parameters.identifier;
            result.yesPressed = true;
            result.rcPrice = m_Parameters.rc;
            result.userData = m_Parameters.userData;
            Result = result;

            // The logic is removed before the delegate runs, so the callback sees the dialog
            // already closed.
            CLogicManager.Instance.RemoveLogic(this);

            if ((delegateDialogResult != null) && delegateDialogResult.Valid)
            {
                delegateDialogResult.Invoke((CRCBuyRequestDialogResult)Result);
            }
        }
        else
        {
            CDralaviaDebug.Log("CRCBuyRequestDialog: No pressed. " + _EventIdentifier);
            var result = new CRCBuyRequestDialogResult();
            result.identifier = m_Parameters.identifier;
            result.yesPressed = false;
            result.userData = m_Parameters.userData;
            Result = result;
            
            CLogicManager.Instance.RemoveLogic(this);

            if ((delegateDialogResult != null) && delegateDialogResult.Valid)
            {
                delegateDialogResult.Invoke((CRCBuyRequestDialogResult)Result);
            }
        }
    }
}
