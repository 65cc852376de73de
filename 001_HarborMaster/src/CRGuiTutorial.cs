/*
 * Tutorial screen logic for the "Tut_01" scene. OnStart sets the info text from the localisation
 * id in the params stored by OnParams, and releasing BtnHelp asks CLogicManager to remove this
 * logic.
 */
using UnityEngine;
using UnityEngine.UI;

public class CRGuiTutorial : CGuiLogicBase 
{
    private Text m_TBText;
    public CRGuiTutorial() : base() 
	{
		Scene = "Tut_01";
	}		
	
	private CRTutorialParams m_Params = null;
	
	public override void OnParams(CLogicParams _Params)
	{
		m_Params = (CRTutorialParams) _Params;
	}
	
	public override void OnStart()
	{
        m_TBText = FindElement("TB_infoTxt") as Text;
		// Without params the text box keeps the text the scene already gives it.
		if(m_Params != null)
		{
		    m_TBText.LocaId(m_Params.textLocaID);
		}
	}
	
	public override void OnUGuiButtonReleased(Selectable _Button, string _EventIdentifier)
	{
		if(_EventIdentifier == "BtnHelp")
		{
			CLogicManager.Instance.RemoveLogic(this);
		}
	}
	
	
	public override void OnEnd()
	{
		base.OnEnd();
	}	
}
