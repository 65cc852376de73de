/*
 * Dialog that lists a cost table and the resources still lacking. It offers buying with RC when
 * virtual currency is part of the cost, and otherwise sends the player to the RC store. OnStart
 * needs params with both tables set; Init then resets all state and fills the list, and
 * InitLackingCost adds red icons for what is lacking. ReInit repeats this for new tables. Close
 * and OK report a result to the internal delegate, which also receives the tables and the outer
 * callback, or else to the plain result delegate.
 */
using UnityEngine;
using UnityEngine.UI;

internal class CCostDialog : CDialog
{
	// init params from CCostDialogParams
	private CCostDialogParams m_Params;
	private bool m_bHasMoney = false;
	private bool m_bHasRC = false;
	private bool m_bHasLackingRC = false;
	// ui handles
	private int m_iCostVC = 0;
	private int m_iCostRC = 0;
	// buy with rc button
	private int m_iCostRCNew = 0;
	private CCMonoBehaviour.CGuiResourceList m_costResList;
	private GameObject m_grpBuyWithRC;
	private GameObject m_grpNotEnoughRC;
	private Text m_BuyRCValue;
	private GameObject m_grpBuyRC;

	public CCostDialog()
	{
		Scene = "CostsDialog";
		IsPopup = false;
	}

	public override void OnParams( CLogicParams _Params )
	{
		base.OnParams(_Params);

		// OnStart reads both tables from m_Params, so the params passed here must be a
		// CCostDialogParams.
		m_Params = _Params as CCostDialogParams;
	}

	public override void OnStart()
	{
		base.OnStart();

		GameObject bgCosts = GameObject.Find("BG_Costs");

		m_costResList = FindElement<CCMonoBehaviour.CGuiResourceList>("CostResList", true);
		CDralaviaDebug.Assert(m_costResList != null, "CostResList not found.");

		m_grpNotEnoughRC = GameObject.Find("Icon_RCShop");
		CDralaviaDebug.Assert(m_grpNotEnoughRC != null, "Icon_RCShop not found.");
		// The store hint starts hidden and is shown only when the lacking table has an RC row.
		m_grpNotEnoughRC.SetActive(false);

		m_grpBuyWithRC = GameObject.Find("GRP_CostsNew");
		CDralaviaDebug.Assert(m_grpBuyWithRC != null, "GRP_CostsNew not found.");
		m_BuyRCValue = FindElement<Text>("tb_AMOUNTNEW");
		CDralaviaDebug.Assert(m_BuyRCValue != null, "tb_AMOUNTNEW not found.");

		// This group has no assert; Init checks it for null before toggling it.
		m_grpBuyRC = GameObject.Find("GRP_BuyRC");

		if (m_Params.m_OrigTable == null){
			throw new HarborMaster.GameLogicException("No OrigCostTable defined !");
		}
		if (m_Params.m_LackingTable == null){
			throw new HarborMaster.GameLogicException("No LackingCostTable defined !");
		}

		// Init must run before InitLackingCost because Init clears the resource list and resets
		// m_bHasLackingRC.
		Init( ref m_Params.m_OrigTable );
		InitLackingCost( ref m_Params.m_LackingTable );
	}

	public void ReInit( CResourceTable _lackingTable, CResourceTable _origTable )
	{
		Init(ref _origTable);
		InitLackingCost( ref _lackingTable );
		// Only the original table is stored back; the params keep their earlier lacking table.
		m_Params.m_OrigTable = _origTable;
	}
	
	private void InitLackingCost( ref CResourceTable _lackingTable )
	{
		if( _lackingTable != null )
		{
			int numRows = _lackingTable.GetNumRows();
			for( int i = 0; i < numRows; i++ )
			{
				CResourceTable.CTableRow row = _lackingTable.GetRow( i );
				m_costResList.AddResourceIcon( row, new CCMonoBehaviour.CGuiResourceList.CIconConstructionParams( Color.red, CCMonoBehaviour.CGuiResourceList.CIconConstructionParams.TextColorProperty.CheckIconValueAndSetOrDefault ) );
				if (row.type == CRTypes.EResourceType.RC)
					m_bHasLackingRC = true;
			}
		}

		if (m_bHasLackingRC && m_grpNotEnoughRC != null)
			m_grpNotEnoughRC.SetActive(true);
	}
	
	private void Init( ref CResourceTable _CostsTable )
	{
		if( _CostsTable == null )
		{
			throw new HarborMaster.GameLogicException("No Cost Table defined !");
		}

		m_costResList.ClearResourceList();

		m_bHasMoney = false;
		m_bHasRC = false;
		m_bHasLackingRC = false;
		m_iCostVC = 0;
		m_iCostRC = 0;
		m_iCostRCNew = 0;
		
		{
			int numRows = _CostsTable.GetNumRows();
			for( int i = 0; i < numRows; i++ )
			{
				CResourceTable.CTableRow row = _CostsTable.GetRow( i );
				
			    // If a type appears in several rows, the amount from the last row wins.
			    if ( row.type == CRTypes.EResourceType.VC)
				{
					m_iCostVC = row.amount;
					
					if( m_iCostVC > 0 )
						m_bHasMoney = true;
				}
				else if(row.type == CRTypes.EResourceType.RC)
				{
					m_iCostRC = row.amount;
					
					if( m_iCostRC > 0 ) 
						m_bHasRC = true;
				}
			}
		}
		
		// A non-zero time span adds a time icon showing its formatted string.
		if (m_Params.m_TimeSpan != STimeSpan.Zero)
		{
			string delay = m_Params.m_TimeSpan.GetTimeString();
			m_costResList.AddResourceIcon( new CRTypes.SResourceInfo( CRTypes.EResourceType.TIME ), delay );
		}
		
		m_grpBuyWithRC.SetActive( m_bHasMoney );
		if( m_bHasMoney == true )
		{
			// calc new cost rc
			m_iCostRCNew = HarborMaster.CFormulas.GetBuyInstantRCValueFromTable( _CostsTable ) + m_iCostRC;
			m_BuyRCValue.text = m_iCostRCNew.ToString();
		}
		// The RC purchase group is shown exactly when the buy-with-RC group is hidden.
		if (m_grpBuyRC != null)
			m_grpBuyRC.SetActive( !m_bHasMoney );
	}

	protected override void HandleButtonInput( string _EventIdentifier )
	{ 
		// Close acts only when m_bAllowExit is true; otherwise the result is set but the dialog
		// stays open.
		if( _EventIdentifier == "BtnClose" || _EventIdentifier == "BtnExit" || _EventIdentifier == "ScreenDarkener")
		{
			Result = new CDialogResult( m_Params, false );

			if (m_Params.m_bAllowExit == true)
			{
				CLogicManager.Instance.RemoveLogic( this );

				CCostDialogParams dP = m_Params;
				if( dP.DelegateDialogResultInternal != null && dP.DelegateDialogResultInternal.Valid == true )
				{
					CDialogHelperCallbackParams outgoingParams = new CDialogHelperCallbackParams();
					outgoingParams.inTable = dP.m_OrigTable;
					outgoingParams.outTable = dP.m_OutTable;
					if( m_Params.DelegateDialogResult != null && m_Params.DelegateDialogResult.Valid == true)
						outgoingParams.callback = m_Params.DelegateDialogResult.SystemDelegate;
					dP.DelegateDialogResultInternal.Invoke( (CDialogResult)Result, outgoingParams );
				}
				else if( m_Params.DelegateDialogResult != null && m_Params.DelegateDialogResult.Valid == true )
				{
					m_Params.DelegateDialogResult.Invoke( (CDialogResult)Result );
				}
			}
		}
		else if(_EventIdentifier == "BtnOk")
		{
			HandleOKButton();
		}
	}
	
	private void HandleOKButton()
	{
		// With no VC in the cost, any RC cost leads to the store. With VC, the player buys with
		// RC. With neither, the dialog throws.
		if(!m_bHasMoney && (m_bHasRC || m_iCostRCNew > 0))
		{
			DoOkClose(CCostDialogResult.eRESULT.OPEN_RC_STORE);
		}
		else if(m_bHasMoney)
		{
			DoOkClose(CCostDialogResult.eRESULT.BUY_WITH_RC);
		}
		else
		{
			throw new HarborMaster.GameLogicException("Buy with 0 cost is invalid!");
		}
	}
	
	private void DoOkClose(CCostDialogResult.eRESULT res)
	{
		// Only BUY_WITH_RC marks the result as finished.
		bool bFinish = false;
		switch(res)
		{
		case CCostDialogResult.eRESULT.BUY_WITH_RC:
		    {
		        bFinish = true;
		        break;
		    }
		}

		CCostDialogResult res2 = new CCostDialogResult( m_Params, bFinish );
		res2.res = res;
		res2.iNewCostRC = m_iCostRCNew;

		// The store case removes the dialog before opening payment; the buy case does not remove
		// it here.
		if (res == CCostDialogResult.eRESULT.OPEN_RC_STORE)
		{
			CLogicManager.Instance.RemoveLogic(this);
			HarborMaster.CExternalInterfaceManager.Instance.OpenPayment();
		}

		CCostDialogParams dP = m_Params;
		if( dP.DelegateDialogResultInternal != null && dP.DelegateDialogResultInternal.Valid == true )
		{
			CDialogHelperCallbackParams outgoingParams = new CDialogHelperCallbackParams();
			outgoingParams.inTable = dP.m_OrigTable;
			outgoingParams.outTable = dP.m_OutTable;
			if( m_Params.DelegateDialogResult != null && m_Params.DelegateDialogResult.Valid == true)
				outgoingParams.callback = m_Params.DelegateDialogResult.SystemDelegate;
			dP.DelegateDialogResultInternal.Invoke( res2, outgoingParams );
		}
		else if( m_Params.DelegateDialogResult != null && m_Params.DelegateDialogResult.Valid == true )
		{
			m_Params.DelegateDialogResult.Invoke( res2 );
		}
	}

	/// <summary>
	/// Removes the running cost dialog if one exists, and does nothing otherwise.
	/// </summary>
	public static void TryCloseCostDialog()
	{
		CCostDialog logic = CLogicManager.Instance.GetLogic<CCostDialog>();
		if (logic != null)
			CLogicManager.Instance.RemoveLogic(logic);
	}
}
