/*
 * Confirmation dialog that lists a resource table as icons under a title and description, and
 * reports the player's choice. Yes gives a result with yesPressed set; No or Exit gives one with
 * it cleared. In both cases the identifier is copied from the parameters, the delegate is invoked
 * if valid, and the dialog removes itself.
 */
using CCMonoBehaviour;
using UnityEngine.UI; // Image, Button, Text, Slider
using UnityEngine.EventSystems;


public class CResourcesYesNoDialog : CGuiLogicBase
{
    protected CResourcesYesNoDialogParams m_Parameters;
    
    private Text m_TitleTextBox;
    private Text m_DescriptionTextBox;
    
    public CResourcesYesNoDialog()
    {
        Scene = "ResourcesYesNoDialog";
    }

    //-------------------------------------------------------------------------------------
    // CGuiLogicBase Implementation
    //-------------------------------------------------------------------------------------
    public override void OnParams(CLogicParams _Params)
    {
        // Params of another type leave this null, which OnStart asserts against.
        m_Parameters = _Params as CResourcesYesNoDialogParams;
        base.OnParams(_Params);
    }

    public override void OnStart()
    {
        PopUp("dialogBG");
        
        base.OnStart();
        CDralaviaDebug.Assert(m_Parameters != null);

        Text title = FindElement("TB_Title") as Text;
        CDralaviaDebug.Assert(title != null);
        title.text = m_Parameters.titleText;

        Text info = FindElement("TB_Info") as Text;
        CDralaviaDebug.Assert(info != null);
        info.text = m_Parameters.descText;
        

        CGuiResourceList resList = FindElement("ResList") as CGuiResourceList;
        CDralaviaDebug.Assert(resList != null);
        // One icon per table row, in table order.
        for (int i = 0; i < m_Parameters.resources.GetNumRows(); i++)
        {
            CResourceTable.CTableRow res = m_Parameters.resources.GetRow(i);
            resList.AddResourceIcon(res);
        }
    }

    /// <summary>
    /// Drops the result listeners when the dialog is removed.
    /// </summary>
    public override CLogicResult OnRemove()
    {
        if (m_Parameters != null && m_Parameters.delegateDialogResult != null)
        {
            m_Parameters.delegateDialogResult.Clear();
        }
        
        return base.OnRemove();
    }
    
    public override void OnUGuiButtonReleased(Selectable _Button, string _EventIdentifier)
    {
        base.OnUGuiButtonReleased(_Button, _EventIdentifier);

        CResourcesYesNoDialogResult result;
        
        // Only Yes, No and Exit produce a result; any other identifier gets just the base
        // handling.
        if (_EventIdentifier == "BtnYes")
        {
            CDralaviaDebug.Log("CResourcesYesNoDialog: Yes pressed.");
            
            result = new CResourcesYesNoDialogResult();
            result.yesPressed = true;
            result.identifier = m_Parameters.m_Identifier;

            Result = result;

            if (m_Parameters.delegateDialogResult != null &&
                m_Parameters.delegateDialogResult.Valid)
            {
                // Invoked before RemoveLogic, so the caller gets the answer while the dialog still
                // exists.
                m_Parameters.delegateDialogResult.Invoke(Result as CResourcesYesNoDialogResult);
            }
            
            CLogicManager.Instance.RemoveLogic(this);
        }
        else if (_EventIdentifier == "BtnNo" ||
                 _EventIdentifier == "BtnExit")
        {
            CDralaviaDebug.Log("CResourcesYesNoDialog: No pressed.");
            
            result = new CResourcesYesNoDialogResult();
            result.yesPressed = false;
            result.identifier = m_Parameters.m_Identifier;

            Result = result;

            if (m_Parameters.delegateDialogResult != null &&
                m_Parameters.delegateDialogResult.Valid)
            {
                m_Parameters.delegateDialogResult.Invoke(Result as CResourcesYesNoDialogResult);
            }
            
            CLogicManager.Instance.RemoveLogic(this);
        }
    }
}
