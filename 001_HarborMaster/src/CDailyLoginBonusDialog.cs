/*
 * Daily bonus popup that shows the description text from its params and one icon per row of the
 * params' resource table. The exit, background and finish-quest buttons each just remove the
 * logic; this code grants nothing.
 */
using UnityEngine;
using UnityEngine.UI;

public class CDailyLoginBonusDialog : CGuiLogicBase 
{
	CDailyLoginBonusDialogParams m_Params;

	public CDailyLoginBonusDialog()
	{
		Scene = "DailyBonusDialog";
	}

	public override void OnParams( CLogicParams _Params )
	{
		base.OnParams(_Params);
		
		m_Params = _Params as CDailyLoginBonusDialogParams;
	}

	public override void OnStart()
	{
		PopUp("HarborShopBG");

		base.OnStart();

		Text txtError = FindElement( "TB_MainQuestText" ) as Text;
		CDralaviaDebug.Assert( txtError != null );
		txtError.text = m_Params.DescriptionText;

		CCMonoBehaviour.CGuiResourceList resList = FindElement( "ResListMissing" ) as CCMonoBehaviour.CGuiResourceList;
		CDralaviaDebug.Assert( resList != null );

		// The table comes from the params set in OnParams, so OnParams must run first. An empty
		// table shows no icons.
		for( int i = 0; i < m_Params.resourceTable.GetNumRows(); ++i )
		{
			CResourceTable.CTableRow row = m_Params.resourceTable.GetRow( i );
			resList.AddResourceIcon( row );
		}
	}
	public override void OnUGuiButtonReleased( Selectable _Button, string _EventIdentifier)
	{
		HandleButtonInput(_EventIdentifier);
	}

	public override void OnEnd()
	{
		base.OnEnd();
	}
	
	private void HandleButtonInput(string _EventIdentifier)
	{
		if(_EventIdentifier == "BtnExit" || _EventIdentifier == "BtnBGClose")
		{
			CLogicManager.Instance.RemoveLogic( this );
		}
		else if (_EventIdentifier == "Btn_FinishQuest") {
			CLogicManager.Instance.RemoveLogic( this );
		}
	}
}
