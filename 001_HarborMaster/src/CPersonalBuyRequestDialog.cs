/*
 * Shows a non-popup buy request for a personal rebuy. OnParams stores the typed parameters.
 * OnStart then fills the cost list from the rebuy cost table and the duration text from the rebuy
 * time. Button input either closes the dialog or confirms it, and reports a CDialogResult through
 * the parameters' delegate.
 */
using UnityEngine.UI;
internal class CPersonalBuyRequestDialog : CDialog
{
	private CCMonoBehaviour.CGuiResourceList m_costResList;
	private CPersonalBuyRequestDialogParams m_Params = null;
    public CPersonalBuyRequestDialog() : base()
	{
		Scene = "DialogPersonalBuyRequest";
		IsPopup = false;
	}

	public override void OnParams(CLogicParams _Params)
	{
		base.OnParams(_Params);
		m_Params = _Params as CPersonalBuyRequestDialogParams;
	}

	public override void OnStart()
	{
		base.OnStart();


		m_costResList = FindElement<CCMonoBehaviour.CGuiResourceList>("CostResList", true);		

        CDralaviaDebug.Assert(m_costResList != null, "CostResList not found.");
        // A missing cost table stops the dialog with a GameLogicException before any icon is
        // added.
        if (m_Params.m_RebuyData.m_Cost == null) throw new HarborMaster.GameLogicException("No CostTable defined !");
        InitCost(ref m_Params.m_RebuyData.m_Cost);

		UnityEngine.UI.Text txt = FindElement<UnityEngine.UI.Text>("Duration", true);
        txt.text = m_Params.m_RebuyData.m_Time.GetTimeString();
	}

    private void InitCost(ref CResourceTable _costTable)
    {
        // Clearing first keeps icons from an earlier fill from stacking up; a null table leaves
        // the list empty.
        m_costResList.ClearResourceList();

        if (_costTable != null)
        {
            for (int i = 0; i < _costTable.GetNumRows(); i++)
            {
                CResourceTable.CTableRow costPart = _costTable.GetRow(i);

                m_costResList.AddResourceIcon(costPart);
            }
        }
    }
	
	protected override void HandleButtonInput(string _EventIdentifier)
	{
        if (_EventIdentifier == "BtnClose" || _EventIdentifier == "BtnExit" || _EventIdentifier == "ScreenDarkener")
        {
			// When exit is not allowed, close, exit and darkener clicks are ignored and the dialog
			// stays open.
			if (m_Params.m_bAllowExit) 
			{
				Result = new CDialogResult(m_Params, false);
        		CLogicManager.Instance.RemoveLogic(this);

				if (m_Params.DelegateDialogResult != null && m_Params.DelegateDialogResult.Valid)
				{
					m_Params.DelegateDialogResult.Invoke((CDialogResult)Result);
				}     
			}       
		}
		else if (_EventIdentifier == "BtnOk") 
		{
			Result = new CDialogResult(m_Params, true);
			// With m_bCloseOnOk false the dialog stays open after OK, but the delegate still
			// receives the positive result.
			if (m_Params.m_bCloseOnOk == true)
			{
				CLogicManager.Instance.RemoveLogic(this);
			}
			if (m_Params.DelegateDialogResult != null && m_Params.DelegateDialogResult.Valid)
			{
				m_Params.DelegateDialogResult.Invoke((CDialogResult)Result);
			}
			
		}
    }
}
