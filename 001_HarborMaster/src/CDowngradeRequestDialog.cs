/*
 * A configurable dialog for a downgrade request. The scene, title and message loca ids, button
 * label overrides and a cost list all come from CDowngradeRequestDialogParam. Releasing any button
 * removes the dialog, then calls DialogCallback with the dialog identifier and the button's event
 * identifier, so the caller tells the choices apart by that string.
 */
using System;
using System.Collections.Generic;

using HarborMaster;

using UnityEngine;
using UnityEngine.UI;

public class CDowngradeRequestDialog : CGuiLogicBase
{
    protected CDowngradeRequestDialogParam m_Parameters;
    Text m_TitleTextBox;
    Text m_DescriptionTextBox;


    CCMonoBehaviour.CGuiResourceList m_costResListRC;

    public CDowngradeRequestDialog()
    {

    }

    public override void OnParams(CLogicParams _Params)
    {
        m_Parameters = _Params as CDowngradeRequestDialogParam;
        // Scene comes from the params, with "DowngradeRequest" as the default.
        Scene = m_Parameters.m_Scene;
        base.OnParams(_Params);
    }

    public override void OnStart()
    {
        base.OnStart();

        CDralaviaDebug.Assert(m_Parameters != null);

        // Title
        Text Title = FindElement<Text>("TbTitle", true);
        Title.text = CDralaviaLocaManager.GetInstance().Get(m_Parameters.m_TitleLocaId,  m_Parameters.m_TitleLocaParams);

        //Text
        Text Message = FindElement<Text>("TbMessage", true);
        // The message element is optional, but the title, the cost list and each named button text
        // must exist.
        if (Message != null)
        {
            Message.text = CDralaviaLocaManager.GetInstance().Get(m_Parameters.m_DescLocaId, m_Parameters.m_DescriptionLocaParams);
        }

        //Button Text
        if (m_Parameters.m_ButtonTexts != null)
        {
            for (int i = 0; i < m_Parameters.m_ButtonTexts.Length; ++i)
            {
                // Each key is the name of a Text element, and each value is the loca id applied to
                // it.
                Text ButtonText = FindElement<Text>(m_Parameters.m_ButtonTexts[i].Key);
                ButtonText.LocaId(m_Parameters.m_ButtonTexts[i].Value);
            }
        }

        // Cost res list.
        m_costResListRC = FindElement<CCMonoBehaviour.CGuiResourceList>("CostResListRC", true);
        CDralaviaDebug.Assert(m_costResListRC != null, "CostResListRC not found.");
        
        InitCost(m_Parameters.m_ResourceCost);
    }

    void InitCost(CResourceTable _table)
    {
        // Cleared first, so calling this again replaces the icons instead of adding to them.
        m_costResListRC.ClearResourceList();
        for (int i = 0; i < _table.GetNumRows(); ++i)
        {
            CResourceTable.CTableRow res = _table.GetRow(i);
            m_costResListRC.AddResourceIcon(res);
        }
    }

    public override void OnUGuiButtonReleased(Selectable _Button, string _EventIdentifier)
    {
        base.OnUGuiButtonReleased(_Button, _EventIdentifier);
        
        //close this Dialog
        CLogicManager.Instance.RemoveSingleLogic(this);
        
        // The dialog is removed before the callback, so the callback can open a new dialog.
        if (m_Parameters.DialogCallback != null)
        {
            m_Parameters.DialogCallback.Invoke(m_Parameters.m_Identifier, _EventIdentifier);
        }
    }
}

public class CDowngradeRequestDialogParam : CLogicParams
{
    public string m_Identifier;

    public string    m_Scene = "DowngradeRequest";  //GuiResName

    public int       m_TitleLocaId;
    public int       m_DescLocaId;
    //advanded: more texts in dialog
    public object[]  m_TitleLocaParams = new object[0];
    public object[]  m_DescriptionLocaParams = new object[0];
    
    public KeyValuePair<string, int>[] m_ButtonTexts;  //identifier, localId
    /// <summary>
    /// Empty by default, so InitCost always has a table to iterate.
    /// </summary>
    public CResourceTable m_ResourceCost = new CResourceTable();

    public Action<string, string> DialogCallback;
}
