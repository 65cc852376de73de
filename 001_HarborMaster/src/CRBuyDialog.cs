/*
 * Confirm dialog shown in the "UpgradeInfo" scene. It displays the VC cost and the localized
 * description taken from BuyParameters. Releasing any button closes it: "BtnBuy" yields a
 * successful BuyResult and every other id yields an unsuccessful one.
 */
using UnityEngine;
using UnityEngine.UI;

public class CRBuyDialog : CGuiLogicBase
{
    protected BuyParameters m_Parameters;
    
    private Text m_CostTextBox;
    private Text m_DescriptionTextBox;

    public bool m_bBuySuccessfull;
    public CRBuyDialog()
    {
        Scene = "UpgradeInfo";
    }

    public override void OnParams(CLogicParams _Params)
    {
        // Parameters of any other type become null here, and OnStart then leaves both text boxes
        // unfilled.
        m_Parameters = _Params as BuyParameters;

        base.OnParams(_Params);
    }

    public override void OnStart()
    {
        base.OnStart();
        m_CostTextBox = FindElement("TB_Costs") as Text;
        m_DescriptionTextBox = FindElement("TB_UpgradeDescription") as Text;
        if (m_Parameters != null)
        {
            m_CostTextBox.text = m_Parameters.VCCosts.ToString();
            m_DescriptionTextBox.LocaId(m_Parameters.descriptionLocaId);
        }
    }
    public override void OnUGuiButtonReleased(Selectable _Button, string _EventIdentifier)
    {
        base.OnUGuiButtonReleased(_Button, _EventIdentifier);

        if (_EventIdentifier == "BtnBuy")
        {

            BuyResult result = new BuyResult();
            result.m_Successfull = true;
            Result = result;
            
            // Subclasses get this hook after Result is set and before the dialog is removed.
            PrepareResult(true);            

            CLogicManager.Instance.RemoveLogic(this);
        }
        else
        {
            BuyResult result = new BuyResult();
            result.m_Successfull = false;
            Result = result;

            PrepareResult(false);
            
            CLogicManager.Instance.RemoveLogic(this);
        }
    }

    protected virtual void PrepareResult(bool _bSuccess)
    {
    }
}
