using HarborMaster;
using UnityEngine;


class CBuyDialog : CDialog
{
    // param member
    private CBuyDialogParams    m_Params;

    // other member
    private CCMonoBehaviour.CGuiResourceList  m_costResList;
    private new CDialogResult Result { get { return (CDialogResult)base.Result; } set { base.Result = value; } }

    //------------------------------------------------------------------
    #region constructor

    public CBuyDialog()
    {
        Scene = "BuyDialog";
        IsPopup = false;
    }

    #endregion

    public override void OnParams(CLogicParams _Params)
    {
        base.OnParams(_Params);

        m_Params = _Params as CBuyDialogParams;
    }

    public override void OnStart()
    {
        base.OnStart();

        GameObject BGCostroot = GameObject.Find("BG_Costs");

        m_costResList = FindElement<CCMonoBehaviour.CGuiResourceList>("CostResList");
        CDralaviaDebug.Assert(m_costResList != null, "CostResList not found.");
        
        if (m_Params.m_CostTable == null)
        {
            throw new GameLogicException("No CostTable defined !");
        }

        InitCost(ref m_Params.m_CostTable);
    }

    private void InitCost(ref CResourceTable _costTable)
    {
        m_costResList.ClearResourceList();
        
        if (_costTable != null)
        {
            for (int i = 0; i < _costTable.GetNumRows(); ++i)
            {
                CResourceTable.CTableRow row = _costTable.GetRow(i);
                m_costResList.AddResourceIcon(row);
            }
        }
    }



    protected override void HandleButtonInput(string _EventIdentifier)
    {

        if( _EventIdentifier == "BtnClose"
            || _EventIdentifier == "BtnExit"
            || _EventIdentifier == "ScreenDarkener")
        {
#if UNITY_EDITOR
            CDralaviaDebug.Log("CBuyDialog 3 buttons", "Yellow");
#endif
            Result = new CDialogResult(m_Params, false);

            // store the delegate here as it will become invalid after increase count -> RemoveLogic()
            CBuyDialogParams storeParams = m_Params;
            
            if (m_Params.m_bAllowExit)
            {
                CLogicManager.Instance.RemoveLogic(this);

                if (storeParams.DelegateDialogResultInternal != null && 
                    storeParams.DelegateDialogResultInternal.Valid)
                {
                    CDialogHelperCallbackParams helperResult = new CDialogHelperCallbackParams();

                    helperResult.inTable = storeParams.m_CostTable;
                    helperResult.outTable = storeParams.m_OutTable;
                    // deal with the other param that was send with the BuyDialog constructor
                    if (m_Params.DelegateDialogResult != null && 
                        m_Params.DelegateDialogResult.Valid)
                    {
                        helperResult.callback = m_Params.DelegateDialogResult.SystemDelegate;
                    }
                    storeParams.DelegateDialogResultInternal.Invoke(Result, helperResult);
                }
                else if (m_Params.DelegateDialogResult != null &&
                         m_Params.DelegateDialogResult.Valid)
                {
                    m_Params.DelegateDialogResult.Invoke(Result);
                }
            }
        }
        else if(_EventIdentifier == "BtnOk")
        {
#if UNITY_EDITOR
            CDralaviaDebug.Log("CBuyDialog button ok", "Magenta");
#endif
            Result = new CDialogResult(m_Params, true);

            // store the delegate here as it will become invalid after increase count -> RemoveLogic()
            CBuyDialogParams storeParams = m_Params;
            
            if (m_Params.m_bCloseOnOk)
            {
                CLogicManager.Instance.RemoveLogic(this);
            }

            if (storeParams.DelegateDialogResultInternal != null && 
                storeParams.DelegateDialogResultInternal.Valid)
            {
                CDialogHelperCallbackParams helperResult = new CDialogHelperCallbackParams();
                
                helperResult.inTable = storeParams.m_CostTable;
                helperResult.outTable = storeParams.m_OutTable;
                // deal with the other param that was send with the BuyDialog constructor
                if (m_Params.DelegateDialogResult != null &&
                    m_Params.DelegateDialogResult.Valid)
                {
                    helperResult.callback = m_Params.DelegateDialogResult.SystemDelegate;
                }
                storeParams.DelegateDialogResultInternal.Invoke(Result, helperResult);
            }
            else if(m_Params.DelegateDialogResult != null && 
                    m_Params.DelegateDialogResult.Valid)
            {
                m_Params.DelegateDialogResult.Invoke(Result);
            }
        }
    }
};

class CBuyDialogAlternative : CDialog
{
    // param member
    private CBuyDialogParams    m_Params;

    // other member
    private CCMonoBehaviour.CGuiResourceList  m_costResListVC;
    private CCMonoBehaviour.CGuiResourceList  m_costResListARC;
    private new CDialogResult Result { get { return (CDialogResult)base.Result; } set { base.Result = value; } }
    private UnityEngine.UI.Button m_BtnVC;
    private UnityEngine.UI.Button m_BtnARC;
    
    private CResourceTable  m_ResVC = new CResourceTable();
    private CResourceTable  m_ResARC = new CResourceTable();
    
    private CResourceTable  m_ResLackARC = new CResourceTable();

    private bool m_bLackVC = false;
    private bool m_bLackRC = false;

    private GameObject  m_GroupLevel;
    private UnityEngine.UI.Text   m_LevelText;
    private bool    m_bDisplayVCLevelLocked = false;

    //------------------------------------------------------------------
    #region constructor

    public CBuyDialogAlternative()
    {
        Scene = "DialogBuyStorage";
        IsPopup = false;
    }
    #endregion

    public override void OnParams(CLogicParams _Params)
    {
        base.OnParams(_Params);

        m_Params = _Params as CBuyDialogParams;

    }

    public override void OnStart()
    {
        base.OnStart();

        GameObject BGCostroot = GameObject.Find("BG_Costs");

        m_costResListVC = FindElement<CCMonoBehaviour.CGuiResourceList>("CostResList");
        CDralaviaDebug.Assert(m_costResListVC != null, "CostResList not found.");

        m_costResListARC = FindElement<CCMonoBehaviour.CGuiResourceList>("CostResListRC");
        CDralaviaDebug.Assert(m_costResListARC != null, "CostResListRC not found.");

        m_BtnVC = FindElement<UnityEngine.UI.Button>("BtnVC");
        m_BtnARC = FindElement<UnityEngine.UI.Button>("BtnRC");
          
        if (m_Params.m_CostTable == null)
        {
            throw new GameLogicException("No CostTable defined !");
        }

        m_bDisplayVCLevelLocked = m_Params.m_Level > CPlayerManager.Instance.Level;
        m_GroupLevel = FindTransform("BG_LVL").gameObject;
        m_GroupLevel.SetActive( m_bDisplayVCLevelLocked );    
        m_LevelText = FindElement<UnityEngine.UI.Text>("txt_LVL");
        m_LevelText.text = m_Params.m_Level.ToString();

        m_BtnVC.interactable = !m_bDisplayVCLevelLocked;

        // prepare the VC and ARC table already
        CResourceTable.CTableRow rowvc = m_Params.m_CostTable.GetRowByType(CRTypes.EResourceType.VC);
        if( rowvc != null)
        {
            m_ResVC.AddRow(new CResourceTable.CTableRow(CRTypes.EResourceType.VC, rowvc.amount) ); 
        }
        else
        {
            throw new GameConfigException("Alternative Buy Cost Table has no VC Definition !!!");
        }
        if( rowvc.alternativeRC > 0)
        {
            m_ResARC.AddRow(new CResourceTable.CTableRow(CRTypes.EResourceType.RC, rowvc.alternativeRC) ); 
        }
        else
        {
            throw new GameConfigException("Alternative Buy Cost Table has no ARC value in VC Definition !!!");
        }
        CResourceTable.CTableRow rowrc = m_Params.m_CostTable.GetRowByType(CRTypes.EResourceType.RC);
        if( rowrc != null)
        {
            throw new GameConfigException("Alternative Buy Cost Table does not have an RC definition !!!");
        }

        InitCost();
    }

    private void InitCost()
    {
        m_costResListVC.ClearResourceList();
        m_costResListARC.ClearResourceList();

        CResourceTable resvc_lack = CPlayerManager.Instance.CheckResources(m_ResVC);
        if(resvc_lack.HasRows())
        {
            CResourceTable.CTableRow row = resvc_lack.GetRowByType(CRTypes.EResourceType.VC);
            if(row != null)
            {
                m_bLackVC = true;
                m_BtnVC.interactable = false;
            }
        }

        m_ResLackARC = CPlayerManager.Instance.CheckResources(m_ResARC);
        if(m_ResLackARC.HasRows())
        {
            CResourceTable.CTableRow row = m_ResLackARC.GetRowByType(CRTypes.EResourceType.RC);
            if(row != null)
            {
                m_bLackRC = true;
            }
        }

        for (int i = 0; i < m_ResVC.GetNumRows(); ++i)
        {
            CResourceTable.CTableRow row = m_ResVC.GetRow(i);
            if( row.type == CRTypes.EResourceType.VC )
            {
                if(m_bLackVC && !m_bDisplayVCLevelLocked)
                {
                    m_costResListVC.AddResourceIcon(row, new CCMonoBehaviour.CGuiResourceList.CIconConstructionParams (Color.red, CCMonoBehaviour.CGuiResourceList.CIconConstructionParams.TextColorProperty.CheckIconValueAndSetOrDefault));
                }
                else
                {
                    m_costResListVC.AddResourceIcon(row);
                }
            }
        }
        for (int i = 0; i < m_ResARC.GetNumRows(); ++i)
        {
            CResourceTable.CTableRow row = m_ResARC.GetRow(i);
            m_costResListARC.AddResourceIcon(row);
        }
    }

    protected override void HandleButtonInput( string _EventIdentifier )
    {
        if( _EventIdentifier == "BtnClose" 
            || _EventIdentifier == "BtnExit" 
            || _EventIdentifier == "ScreenDarkener")
        {
        #if UNITY_EDITOR
            CDralaviaDebug.Log("CBuyDialog 3 buttons", "Yellow");
        #endif
            Result = new CDialogResult(m_Params, false);

            // store the delegate here as it will become invalid after increase count -> RemoveLogic()
            CBuyDialogParams storeParams = m_Params;
            
            if (m_Params.m_bAllowExit)
            {
                CLogicManager.Instance.RemoveLogic(this);
                if (storeParams.DelegateDialogResultInternal != null && 
                    storeParams.DelegateDialogResultInternal.Valid)
                {
                    CDialogHelperCallbackParams helperResult = new CDialogHelperCallbackParams();

                    helperResult.inTable = storeParams.m_CostTable;
                    helperResult.outTable = storeParams.m_OutTable;
                    // deal with the other param that was send with the BuyDialog constructor
                    if (m_Params.DelegateDialogResult != null && 
                        m_Params.DelegateDialogResult.Valid)
                    {
                        helperResult.callback = m_Params.DelegateDialogResult.SystemDelegate;
                    }
                    storeParams.DelegateDialogResultInternal.Invoke(Result, helperResult);
                }
                else if (m_Params.DelegateDialogResult != null &&
                         m_Params.DelegateDialogResult.Valid)
                {
                    m_Params.DelegateDialogResult.Invoke(Result);
                }
            }
        }
        else if(_EventIdentifier == "BtnVC")
        {
        #if UNITY_EDITOR
            CDralaviaDebug.Log("CBuyDialog VC button", "Yellow");
        #endif
            CLogicManager.Instance.RemoveLogic(this);
            Result = new CDialogResult(m_Params, true);

            CBuyDialogParams storeParams = m_Params;
            
            if (storeParams.DelegateDialogResultInternal != null && 
                storeParams.DelegateDialogResultInternal.Valid)
            {
                CDialogHelperCallbackParams helperResult = new CDialogHelperCallbackParams();
                
                helperResult.inTable = m_ResVC;
                helperResult.outTable = storeParams.m_OutTable;

                // deal with the other param that was send with the BuyDialog constructor
                if (m_Params.DelegateDialogResult != null && 
                    m_Params.DelegateDialogResult.Valid)
                {
                    helperResult.callback = m_Params.DelegateDialogResult.SystemDelegate;
                }
                storeParams.DelegateDialogResultInternal.Invoke(Result, helperResult);
            }
            else if(m_Params.DelegateDialogResult != null && 
                    m_Params.DelegateDialogResult.Valid)
            {
                m_Params.DelegateDialogResult.Invoke(Result);
            }
        }
        else if(_EventIdentifier == "BtnRC")
        {
        #if UNITY_EDITOR
            CDralaviaDebug.Log("CBuyDialog RC button", "Yellow");
        #endif
            if( m_bLackRC )
            {
                CLogicManager.Instance.RemoveLogic(this);
                // We need to buy ARC, no delegate against DialogResult
                CExternalInterfaceManager.Instance.OpenPayment();
            }
            else
            {
                CLogicManager.Instance.RemoveLogic(this);
                Result = new CDialogResult(m_Params, true);
                CBuyDialogParams storeParams = m_Params;
            
                if (storeParams.DelegateDialogResultInternal != null && 
                    storeParams.DelegateDialogResultInternal.Valid)
                {
                    CDialogHelperCallbackParams helperResult = new CDialogHelperCallbackParams();
                    
                    helperResult.inTable = m_ResARC;
                    helperResult.outTable = storeParams.m_OutTable;
                    // deal with the other param that was send with the BuyDialog constructor
                    if (m_Params.DelegateDialogResult != null && 
                        m_Params.DelegateDialogResult.Valid)
                    {
                        helperResult.callback = m_Params.DelegateDialogResult.SystemDelegate;
                    }
                    storeParams.DelegateDialogResultInternal.Invoke(Result, helperResult);
                }
                else if(m_Params.DelegateDialogResult != null && 
                        m_Params.DelegateDialogResult.Valid)
                {
                    m_Params.DelegateDialogResult.Invoke(Result);
                }
            }
        }
    }

};
