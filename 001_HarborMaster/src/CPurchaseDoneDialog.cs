/*
 * Dialog for the "PurchaseDoneDialog" scene showing a localized title and message from
 * CPurchaseDoneDialogParams; its "BtnReload" button asks the load-up manager to request user info.
 * OnParams stores the loca ids and relabels the text boxes if they already exist. OnStart finds
 * the boxes and fills them from the stored ids, and it reads the message parameters from m_Params,
 * so OnParams with non-null params must come first.
 */
using UnityEngine;
using UnityEngine.UI;

using Dralavia;

using HarborMaster;

public class CPurchaseDoneDialog : CGuiLogicBase
{
	private int m_OkButtonLocaId;
	
	private Button m_ButtonOK;
	
	private GameObject m_TutorialArrow = null;
	private GameObject m_TutorialArrowTarget = null;
	private CPurchaseDoneDialogParams m_Params;
	
	public Text TitleTextBox { get; private set; }
	public Text DescriptionTextBox { get; private set; }
	
	public int TitleLocaId { get; private set; }
	public int DescLocaId { get; private set; }

	public CPurchaseDoneDialog()
	{
		Scene = "PurchaseDoneDialog";
	}
	
	#region lifecycle	
	public override void OnParams (CLogicParams _Params)
	{
		base.OnParams (_Params);
		
		// Params of another type give null, leaving the earlier ids and boxes unchanged.
		CPurchaseDoneDialogParams parms = _Params as CPurchaseDoneDialogParams;	
		m_Params = parms;
		
		if (parms != null)
		{	
			TitleLocaId = parms.TitleLocaId;
			DescLocaId = parms.DescriptionLocaId;
			
			m_OkButtonLocaId = parms.OkButtonID;

			// The boxes are null until OnStart, so a first OnParams call only stores the ids.
			if (TitleTextBox != null)
			{
				TitleTextBox.LocaId(parms.TitleLocaId);
			}

			if (DescriptionTextBox != null)
			{
				DescriptionTextBox.LocaId(parms.DescriptionLocaId);
			}

		}
	}
	
	public override void OnStart ()
	{
		base.OnStart ();
		
		TitleTextBox = FindElement<Text>("TbTitle");
		TitleTextBox.text = CDralaviaLocaManager.GetInstance().Get(TitleLocaId);
		
		DescriptionTextBox = FindElement<Text>("TbMessage");
		DescriptionTextBox.text = CDralaviaLocaManager.GetInstance().Get(DescLocaId, m_Params.DescriptionLocaParams);
				
		m_ButtonOK	= FindElement("BtnReload") as Button;
	}

	public override void OnUGuiButtonReleased(Selectable _Button, string _EventIdentifier) 
	{
		// Does not call the base handler; only "BtnReload" has an effect.
		HandleButtonInput(_EventIdentifier);
	}
	
	public override void OnEnd()
	{
		base.OnEnd();
	}
	#endregion
	
	private void HandleButtonInput(string _EventIdentifier)
	{
		switch(_EventIdentifier)
		{
		case "BtnReload":
			CLoadupManager.Instance.PerformRequestUserInfo();
			break;
		}
	}
}
