/*
 * Generic localized choice dialog configured by CMultiChoiceDialogParams, whose scene name is
 * taken in OnParams. OnStart fills the title, the message text if that element is found, and each
 * listed button label by element name. Any button release closes the dialog and passes the params
 * identifier and the button's event name to the callback.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class CMultiChoiceDialog : CGuiLogicBase{
  protected CMultiChoiceDialogParams m_Parameters;

  private Text m_TitleTextBox;
  private Text m_DescriptionTextBox;

  public CMultiChoiceDialog() {
      
  }

	//-----------------------------------
	public override void OnParams(CLogicParams _Params) {
			m_Parameters = _Params as CMultiChoiceDialogParams;
			this.Scene = m_Parameters.m_Scene;
			base.OnParams(_Params);
	}

  //-----------------------------------
  public override void OnStart(){
    base.OnStart();

		CDralaviaDebug.Assert(m_Parameters != null);

    Text title28 = FindElement<Text>("TbTitle", true);
    title28.text = CDralaviaLocaManager.GetInstance().Get(m_Parameters.m_TitleLocaId, m_Parameters.m_TitleLocaParams);

    Text infoText = FindElement<Text>("TbMessage", true);
		if(infoText != null) {
			infoText.text = CDralaviaLocaManager.GetInstance().Get(m_Parameters.m_DescLocaId, m_Parameters.m_DescriptionLocaParams);
		}

    if(m_Parameters.m_ButtonTexts != null) {
      for(int i = 0; i < m_Parameters.m_ButtonTexts.Length; ++i) {
        Text btnText = FindElement<Text>(m_Parameters.m_ButtonTexts[i].Key);
        btnText.LocaId(m_Parameters.m_ButtonTexts[i].Value);
      }
    }
  }

  public override void OnUGuiButtonReleased(Selectable _Button, string _EventIdentifier) {
    base.OnUGuiButtonReleased(_Button, _EventIdentifier);
    
    // The dialog is removed before the callback runs, whichever button was released.
    CLogicManager.Instance.RemoveSingleLogic(this);

    if(m_Parameters.DialogCallback != null) {
      m_Parameters.DialogCallback(m_Parameters.m_Identifier, _EventIdentifier);
    }
  }
}
