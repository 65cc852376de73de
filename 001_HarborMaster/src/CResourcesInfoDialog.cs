/*
 * Modal dialog that shows a title, a description and resource icons from its parameters, and
 * reports back through the result delegate when closed. With bAnimateClaimIcons set, closing sends
 * a claim icon out from each listed icon, and the result is delivered only after all those
 * animations finish. Otherwise the result is sent and the dialog is removed at once.
 */
using System.Collections.Generic;
using CCMonoBehaviour;
using HarborMaster.Gui;
using UnityEngine;
using UnityEngine.UI;

public class CResourcesInfoDialog : CGuiLogicBase
{
    protected CResourcesInfoDialogParams m_Parameters;
    
    private Text m_TitleTextBox;
    private Text m_DescriptionTextBox;
    /// <summary>
    /// Pairs of each shown item with its icon, filled in OnStart in parameter order.
    /// </summary>
    private List<KeyValuePair<CResourceItemData, CGuiResourceIcon>> m_ResourceIcons = new List<KeyValuePair<CResourceItemData, CGuiResourceIcon>>();
    
    public CResourcesInfoDialog()
    {
        Scene = "ResourcesInfoDialog";
    }

    //-------------------------------------------------------------------------------------
    // CGuiLogicBase Implementation
    //-------------------------------------------------------------------------------------
    public override void OnParams(CLogicParams _Params)
    {
        // A params object of another type leaves this null, which OnStart asserts against.
        m_Parameters = _Params as CResourcesInfoDialogParams;
        base.OnParams(_Params);
    }

    public override void OnStart()
    {
        PopUp("dialogBG");
        
        base.OnStart();
        CDralaviaDebug.Assert(m_Parameters != null);

        RootElementClaimIcons = FindTransform("ClaimIconRoot", false);

        Text title = FindElement("TB_Title") as Text;
        CDralaviaDebug.Assert(title != null);
        title.text = m_Parameters.titleText;

        Text info = FindElement("TB_Info") as Text;
        CDralaviaDebug.Assert(info != null);
        info.text = m_Parameters.descText;

        CGuiResourceList resList = FindElement("ResList") as CGuiResourceList;
        CDralaviaDebug.Assert(resList != null);
        
        // Each icon is stored with its data so CreateResourceClaimItems can start a claim
        // animation at that icon's position.
        for (int i = 0; i < m_Parameters.resourceItems.Count; i++)
        {
            CResourceItemData itemData = m_Parameters.resourceItems[i];
            CGuiResourceIcon icon = resList.AddResourceIcon(itemData);
            // remember them to animate when dialog is removed:
            m_ResourceIcons.Add(new KeyValuePair<CResourceItemData, CGuiResourceIcon>(itemData, icon));
        }
    }

    public override CLogicResult OnRemove()
    {
        // Drops the result listeners when the dialog is removed.
        if (m_Parameters != null && m_Parameters.delegateDialogResult != null)
        {
            m_Parameters.delegateDialogResult.Clear();
        }
        
        return base.OnRemove();
    }
    
    public override void OnUGuiButtonReleased(Selectable _Button, string _EventIdentifier)
    {
        base.OnUGuiButtonReleased(_Button, _EventIdentifier);
        
        // Exit, background close and Yes all close the dialog the same way; the result carries
        // only the identifier, not which button was pressed.
        if (_EventIdentifier == "BtnExit" || 
            _EventIdentifier == "BtnBGClose" || 
            _EventIdentifier == "BtnYes")
        {
            if (m_Parameters.bAnimateClaimIcons)
            {
                CreateResourceClaimItems();
                RemoveAfterClaimIconsFinished(); // this will trigger result delegate after all claim-icon-animations are finished
                PopOut("dialogBG");
                UnDim("background");
            }
            else
            {
                // Without animation, the result is delivered before the dialog is removed.
                InvokeResultDelegate();
                CLogicManager.Instance.RemoveLogic(this);
            }
        }
    }
    
// calls the result delegate after all claim icon animations are finished
    protected override void OnAllClaimIconAnimationsFinished()
    {
        InvokeResultDelegate();
    }
    
    /// <summary>
    /// Stores the result in Result, and passes it to the delegate only when one is set and valid.
    /// </summary>
    private void InvokeResultDelegate()
    {
        CResourcesInfoDialogResult result = new CResourcesInfoDialogResult();
        result.identifier = m_Parameters.m_Identifier;
        
        Result = result;

        if (m_Parameters.delegateDialogResult != null &&
            m_Parameters.delegateDialogResult.Valid)
        {
            m_Parameters.delegateDialogResult.Invoke(Result as CResourcesInfoDialogResult);
        }
    }

    private void CreateResourceClaimItems()
    {
        for (int i = 0; i < m_ResourceIcons.Count; i++)
        {            
            CResourceItemData itemData = m_ResourceIcons[i].Key;
            Vector3 position = m_ResourceIcons[i].Value.transform.position;
            SpawnClaimIcon(itemData, position, CGuiHelper.GuiClaimIconAnimation);
        }
    }
}
