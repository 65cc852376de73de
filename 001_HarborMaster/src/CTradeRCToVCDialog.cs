/*
 * Runs a popup that converts the player's RC resource into VC at an exchange rate read from static
 * data. OnStart loads the rate, fills the info text and connects a digits-only text input to the
 * RC box. Every frame, OnUpdate then re-reads that box, clamps the amount to the RC the player
 * owns, recomputes VC and shows the accept button only while VC is positive. Accepting credits VC
 * and debits RC directly, while closing reports a result with yesPressed false through
 * delegateDialogResult. Both paths remove the dialog through CLogicManager.
 */
using UnityEngine;
using System;
using Dralavia;
using HarborMaster.KPI;
using UnityEngine.UI;

public class CTradeRCToVCDialog : CGuiLogicBase
{
	/// <summary>
	/// Receives the dialog result, and is invoked only while Valid. OnRemove clears it so it cannot
	/// fire after removal.
	/// </summary>
	public CDralaviaGenericDelegate <System.Action <CTradeRCToVCDialogResult> > delegateDialogResult;

	protected CLogicParams m_Parameters;

	Text m_TBRC;
	Text m_TBVC;
	GameObject acceptBtn;
	GameObject tradeInfo;

	/// <summary>
	/// VC amounts are this factor times the RC amount, truncated toward zero by the int cast.
	/// </summary>
	float m_fExchangeRate;
	int m_iRcAmount;
	int m_iVcAmount;
	
	int inputCheck = 0;

	/// <summary>
	/// Set in OnRemove, and once true, OnUpdate skips the base update and the Return-key check.
	/// </summary>
	private bool m_Closed = false;

	CGuiTextInput m_textRCAmountInput;

	public CTradeRCToVCDialog()
	{
		Scene = "TradeRCforVCDialog";
	}

	public override void OnParams(CLogicParams _Params)
	{
		m_Parameters = _Params;
		base.OnParams(_Params);
	}
	
	public override void OnStart()
	{
		PopUp("dialogBG");  // Pop up screen

		base.OnStart();

		CStaticDataManager.Instance.GetRCExchangeRate(CRTypes.EResourceType.VC, out m_fExchangeRate);

		Text infoText = FindElement("TB_Info") as Text;
		CDralaviaDebug.Assert(infoText != null);
		infoText.text = CDralaviaLocaManager.GetInstance().Get(10155, (int)m_fExchangeRate);

		m_TBRC = FindElement("GuiTextBoxRC") as Text;
		m_TBVC = FindElement("GuiTextBoxVC") as Text;
		
		acceptBtn = FindTransform("BtnAccept",true).gameObject;
		acceptBtn.SetActive(false);
		
		tradeInfo = FindTransform("TradeInfo",true).gameObject;
		tradeInfo.SetActive(true);

		// m_iRcAmount still holds its default of zero here, so both boxes start at 0 and accept
		// stays hidden.
		m_TBRC.text = m_iRcAmount.ToString();	
		
		m_iVcAmount = (int)(m_fExchangeRate * m_iRcAmount);
		
		m_TBVC.text = m_iVcAmount.ToString();
		
		GameObject oInputText = FindTransform("BtnImg_InputField",true).gameObject;
		// Re-points m_TBRC to the Text under the input field, which is the box the text input
		// writes and OnUpdate parses.
		m_TBRC = CUnityUtils.FindScript<Text>(oInputText, "GuiTextBoxRC", true);

		CGuiTextInputForm inputText = new CGuiTextInputForm(m_TBRC);
		inputText.m_allowedChars = new char[] { '0','1','2','3','4','5','6','7','8','9'};
		m_textRCAmountInput = new CGuiTextInput(inputText, false);
		m_textRCAmountInput.SetInputText(m_TBRC, string.Empty);
	}
	
	public override void OnUpdate()
	{	
		// Any exception in this block, for example int.Parse overflowing on a long digit string,
		// is swallowed, and the previous frame's amounts and button state stay in place.
		try
		{
			m_textRCAmountInput.Update();

			// Example: rate 2.5, input "7", owned RC 5, so RC becomes min(7, 5) = 5 and VC becomes
			// (int)12.5 = 12.
			if (m_TBRC.text.Length > 0){
				m_iRcAmount = Mathf.Min(int.Parse(m_TBRC.text), CPlayerManager.Instance.GetResourceAmount(CRTypes.EResourceType.RC));
			}else{
				m_iRcAmount = Mathf.Min(0, CPlayerManager.Instance.GetResourceAmount(CRTypes.EResourceType.RC));
			}
			
			m_iVcAmount = (int)(m_fExchangeRate * m_iRcAmount);
			
			m_TBVC.text = m_iVcAmount.ToString();
			
			if (m_iVcAmount > 0){
				acceptBtn.SetActive(true);
				tradeInfo.SetActive(false);
			}else{
				acceptBtn.SetActive(false);
				tradeInfo.SetActive(true);
			}	
			
		}catch{
		}
		if(m_Closed)
		{
			return;
		}
		base.OnUpdate();
		if (Input.GetKeyDown(KeyCode.Return)) {
			acceptInput();
		}
	}
	
	public override CLogicResult OnRemove()
	{
		if (delegateDialogResult != null) {
			delegateDialogResult.Clear ();
		}
		
		this.m_Closed = true;
		
		return base.OnRemove();
	}
	
	public override void OnUGuiButtonReleased(Selectable _Button, string _EventIdentifier)
	{	
		base.OnUGuiButtonReleased(_Button, _EventIdentifier);
		
		if(_EventIdentifier == "BtnAccept")
		{
			// VC is credited before RC is debited, and both adjustments carry the same trade KPI
			// reason.
			CDralaviaDebug.Log("OnTradeRCToVCDialogResult YesPressed: " + m_iRcAmount + "->" + m_iVcAmount);
			CPlayerManager.Instance.AdjustResourceAmount(CRTypes.EResourceType.VC, m_iVcAmount, true,
				new CResourceKPI(EKPIReason.REASON_TRADE_RC_To_VC));
			CPlayerManager.Instance.AdjustResourceAmount(CRTypes.EResourceType.RC, -m_iRcAmount, true,
				new CResourceKPI(EKPIReason.REASON_TRADE_RC_To_VC));
			CLogicManager.Instance.RemoveLogic(this);
		}
		else if(_EventIdentifier == "BtnClose" || _EventIdentifier == "BtnBGClose")
		{
			CDralaviaDebug.Log("CRCBuyRequestDialog: No pressed.");	
			// Only yesPressed is set, so identifier and amounts keep their defaults, null and 0.
			CTradeRCToVCDialogResult TradeRCToVCDialogResult = new CTradeRCToVCDialogResult();
			TradeRCToVCDialogResult.yesPressed = false;
			Result = TradeRCToVCDialogResult;
			if(delegateDialogResult != null && delegateDialogResult.Valid)
			{
				delegateDialogResult.Invoke((CTradeRCToVCDialogResult)Result);
			}
			CLogicManager.Instance.RemoveLogic(this);
		}
		else if(_EventIdentifier == "InputButton")
		{
			m_textRCAmountInput.ChangeInputObject(m_TBRC);
		}
	}
	
	/// <summary>
	/// On OK, clamps the keyboard amount to the owned RC and refreshes both boxes with the same
	/// truncating conversion as OnUpdate.
	/// </summary>
	private void OnKeyboardClosed(CKeyboardInputLogicResult Result)
	{
		if (Result.OkPressed)
		{
			m_iRcAmount = Mathf.Min(Result.Amount, CPlayerManager.Instance.GetResourceAmount(CRTypes.EResourceType.RC));
			m_TBRC.text = m_iRcAmount.ToString();
			
			m_iVcAmount = (int)(m_fExchangeRate * m_iRcAmount);
			m_TBVC.text = m_iVcAmount.ToString();
		}
	}
	
	/// <summary>
	/// On OK, fills a yesPressed result with the parameter identifier and current amounts, notifies
	/// the delegate and removes the dialog. A non-OK result changes nothing.
	/// </summary>
	private void OnTradeRequesterDialogResult(CDialogResult _result)
	{
		if(_result.m_bOk)
		{
			CDralaviaDebug.Log("CTradeRCToVCDialog: Yes pressed.");	
			CTradeRCToVCDialogResult TradeRCToVCDialogResult = new CTradeRCToVCDialogResult();
			TradeRCToVCDialogResult.identifier = m_Parameters.m_Identifier;
			TradeRCToVCDialogResult.yesPressed = true;
			TradeRCToVCDialogResult.rcAmount = m_iRcAmount;
			TradeRCToVCDialogResult.vcAmount = m_iVcAmount;
			Result = TradeRCToVCDialogResult;
			if(delegateDialogResult != null && delegateDialogResult.Valid)
			{
				delegateDialogResult.Invoke((CTradeRCToVCDialogResult)Result);
			}
			CLogicManager.Instance.RemoveLogic(this);
		}
	}

	private void acceptInput()
	{
		Button button = FindElement("GuiButton_Trade") as Button;
		// Return simulates a press with identifier "BtnAccept", which the button handler matches only
		// against its listed identifiers.
		if (button != null)
			OnUGuiButtonReleased (button, "BtnAccept");
	}

}
