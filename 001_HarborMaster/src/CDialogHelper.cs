/*
 * Runs the purchase flow shared by buy actions and offers shortcuts for the game's other standard
 * dialogs. HandleBuyChain checks the level, picks how to ask the player, and compares the cost
 * table with the player's resources. It can hand off to a buy dialog, an alternative-buy dialog, a
 * lacking-resources cost dialog or the external payment screen. Each dialog carries a
 * CDialogHelperCallbackParams, so its static result handler can resume the chain. Every branch
 * that completes ends in OnHandleBuyChainFinished, which closes any cost dialog and reports the
 * result and tables to the caller's callback. The info and requester helpers queue their dialogs
 * and skip any that are already queued or active.
 */
using System;
using UnityEngine;

using HarborMaster;
using HarborMaster.KPI;

using UnityEngine.UI;

public class CDialogHelper
{    
    public static void HandleBuyChain( CDialogHelper.eBUYCHAIN_PREASK_METHOD method, int TitleLocaId, int Level, CResourceTable inTable, CResourceTable outTable, System.Action<CDialogResult> _callback )
    {
        // Passing false means the player level check stays on.
        HandleBuyChain(method, TitleLocaId, Level, inTable, outTable, _callback, false);
    }

    public static void HandleBuyChain(CDialogHelper.eBUYCHAIN_PREASK_METHOD method, int TitleLocaId, int Level, CResourceTable inTable, CResourceTable outTable, System.Action<CDialogResult> _callback, bool bIgnoreLevelTest)
    {
        // The buy chain itself consumes nothing. Callers get back the final cost table in
        // CBuyDialogParams.m_CostTable and consume it themselves, as CDialogOldHorse does.
        CDralaviaDebug.Log("Handle BUY CHAIN - Ignore Level Test: " + bIgnoreLevelTest);
       
        // A negative Level turns the check off, which is how OnDialogPreRCBuyResult re-enters with
        // -1. Example: Level 12 with the player at 10 shows LevelTooLow, and the callback gets
        // false.
        if ( bIgnoreLevelTest == false && Level >= 0 && Level > CPlayerManager.Instance.Level )
        {
            CLogicManager.Instance.AddLogic<CDialog>(new CDialogParams("LevelTooLow", 10000, 10004));
            OnHandleBuyChainFinished( false, new CDialogHelperCallbackParams(TitleLocaId, inTable, outTable, _callback) );
            return ;
        }
            
        
        // The VC row decides the ask method over the caller's choice.
        CResourceTable.CTableRow tableRowVc;
        tableRowVc = inTable.GetRowByType(CRTypes.EResourceType.VC);
        if ( tableRowVc != null )
        {
            // A VC row with alternativeRC above 0 always forces ALTERNATIVE. Without a VC row
            // there is nothing to offer an alternative for, so ALTERNATIVE falls back to RC_ASK.
            if ( tableRowVc.alternativeRC > 0 )
            {
                method = CDialogHelper.eBUYCHAIN_PREASK_METHOD.ALTERNATIVE;
            }
        } 
        else 
        {
            if (method == CDialogHelper.eBUYCHAIN_PREASK_METHOD.ALTERNATIVE)
            {
                method = CDialogHelper.eBUYCHAIN_PREASK_METHOD.RC_ASK;
            }
        }
        
          
        // Configuration rules for alternative buys. Both throw instead of showing a dialog.
        if ( method == CDialogHelper.eBUYCHAIN_PREASK_METHOD.ALTERNATIVE )
        {

            // Table should not contain RC
            CResourceTable.CTableRow tableRowRc;
            tableRowRc = inTable.GetRowByType(CRTypes.EResourceType.RC);
            if ( tableRowRc != null )
            {
                throw new GameConfigException("Alternative buy with RC not allowed !!!");
            }

            // VC must define an alternative RC value
            if (tableRowVc != null && tableRowVc.alternativeRC <= 0 )
            {
                throw new GameConfigException("Alternative buy must define an ARC value for VC !!!");
            }
        }
        

        // init flags
        // ========
        bool allwaysAsk = false;
        bool rcAsk = false;

        // NO_ASK leaves both flags false and goes straight to the resource check.
        switch ( method )
        {
            case CDialogHelper.eBUYCHAIN_PREASK_METHOD.ALLWAYS_ASK:
                allwaysAsk = true;
                break;

            case CDialogHelper.eBUYCHAIN_PREASK_METHOD.RC_ASK:
                rcAsk = true;
                break;
            
            case CDialogHelper.eBUYCHAIN_PREASK_METHOD.ALTERNATIVE:
                // The alternative dialog is the whole chain here. Its OK flag is passed on
                // unchanged through OnHandleBuyChainAlternativeFinished.
                ShowBuyAlternativeDialog( new CDialogHelperCallbackParams(TitleLocaId, Level, inTable, outTable, _callback), TitleLocaId, OnHandleBuyChainAlternativeFinished );
                return;
        }

        // ask via dialog
        // ========
        if ( allwaysAsk || (inTable.GetRowByType(CRTypes.EResourceType.RC) != null && rcAsk) )
        {
            // RC_ASK only asks when the cost actually contains RC. ALLWAYS_ASK asks every time.
            // Confirming the dialog re-enters the chain as NO_ASK.
            ShowBuyDialog( new CDialogHelperCallbackParams(TitleLocaId, inTable, outTable, _callback)  , TitleLocaId, OnDialogPreRCBuyResult);
            return;
        }
        else
        {
            // ask via CPlayerManager.CheckResources
            // ========
            CResourceTable origRes;
            // The table CheckResources returns is treated as the shortfall: any row in it means
            // the player cannot pay the cost as given.
            origRes = CPlayerManager.Instance.CheckResources( inTable);


            if (origRes.HasRows() == true)
            {

                // When RC is among the missing resources, the dialog is offered for an all-RC
                // version of the cost instead of the raw shortfall.
                CResourceTable.CTableRow rowRc = origRes.GetRowByType( CRTypes.EResourceType.RC );
                if ( rowRc != null && rowRc.amount > 0 )
                {
                    // The conversion works on the table Clone returns, so inTable is left as
                    // passed. The instant RC value is computed while the VC row is still in the
                    // table. Example: cost {VC 200, RC 3} where the formula yields 10 becomes {RC
                    // 13}.
                    CResourceTable newCostTable = inTable.Clone();
                    

                    CResourceTable.CTableRow vcRow = newCostTable.GetRowByType( CRTypes.EResourceType.VC );

                    int instantRCready =0 ;
                    if ( vcRow != null ){
                        instantRCready = HarborMaster.CFormulas.GetBuyInstantRCValueFromTable( newCostTable );
                    }

                    newCostTable.RemoveRow(vcRow);

                    vcRow = newCostTable.GetRowByType( CRTypes.EResourceType.RC);
                    if ( vcRow != null ){        
                        vcRow.amount += instantRCready;
                    }else 
                    {
                        // With no RC row in the cost, the converted amount becomes a new RC row.
                        newCostTable.AddRow(new CResourceTable.CTableRow(CRTypes.EResourceType.RC, instantRCready));
                    }
                    
 
                    // The converted table serves both as the lacking table shown and as the cost
                    // carried on, so a later finish reports the RC cost.
                    ShowLackingResourcesDialog( newCostTable, new CDialogHelperCallbackParams(TitleLocaId, newCostTable, outTable, _callback)  , OnLackResourceDialogResult);
                } else
                {
                    ShowLackingResourcesDialog( origRes, new CDialogHelperCallbackParams(TitleLocaId, inTable, outTable, _callback)  , OnLackResourceDialogResult);
                }


                // The chain continues in OnLackResourceDialogResult or the payment screen. Nothing
                // is reported to the callback yet.
                return;
            }

            // Nothing is lacking, so the purchase succeeds with the unchanged cost table.
            OnHandleBuyChainFinished(true, new CDialogHelperCallbackParams(TitleLocaId, inTable, outTable, _callback) );
            return;
        }

    }

    /// <summary>
    /// Handles the pre-ask buy dialog. On OK it restarts the chain with NO_ASK and level -1, so
    /// neither the level check nor the pre-ask runs again.
    /// </summary>
    static private void OnDialogPreRCBuyResult( CDialogResult result, CDialogHelperCallbackParams _params )
    {
        if ( result.m_bOk == true )
        {
            HandleBuyChain( CDialogHelper.eBUYCHAIN_PREASK_METHOD.NO_ASK, _params.iTitleId, -1, _params.inTable, _params.outTable, _params.callback );
        } else
        {
            OnHandleBuyChainFinished(false, _params);
        }

    }

    /// <summary>
    /// Handles the cost dialog. Only the BUY_WITH_RC choice of a CCostDialogResult continues the
    /// purchase. A plain refusal, or a result of another type, ends the chain with false.
    /// </summary>
    static private void OnLackResourceDialogResult( CDialogResult result, CDialogHelperCallbackParams _params )
    {

        if ( result.m_bOk == true )
        {
            CCostDialogResult _CostDialogResult = result as CCostDialogResult;
            if (_CostDialogResult != null)
            {

                if ( _CostDialogResult.res == CCostDialogResult.eRESULT.BUY_WITH_RC )
                {

                    // Repeats the VC-to-RC conversion from HandleBuyChain on the table the dialog
                    // was opened with, then checks the player's resources again.
                    CResourceTable newCostTable = _params.inTable.Clone();
                    CResourceTable.CTableRow vcRow = newCostTable.GetRowByType( CRTypes.EResourceType.VC );

                    int instantRCready =0 ;
                    if ( vcRow != null ){
                        instantRCready = HarborMaster.CFormulas.GetBuyInstantRCValueFromTable( newCostTable );
                    }

                    newCostTable.RemoveRow(vcRow);


                    vcRow = newCostTable.GetRowByType( CRTypes.EResourceType.RC);
                    if ( vcRow != null ){
                            vcRow.amount += instantRCready;
                    }else 
                    {
                        newCostTable.AddRow(new CResourceTable.CTableRow(CRTypes.EResourceType.RC, instantRCready));
                    }
                    

                    CResourceTable origRes;
                    origRes = CPlayerManager.Instance.CheckResources( newCostTable );

                    if ( origRes.HasRows() )
                    {

                        // If only RC is still short, the cost dialog is closed and the payment
                        // screen opens. Otherwise the open cost dialog is re-filled with the new
                        // shortfall and cost, and the chain stays open.
                        if (CheckOpenPaymentDirect(origRes))
                        {

                            CCostDialog.TryCloseCostDialog();
                            HarborMaster.CExternalInterfaceManager.Instance.OpenPayment();
                        } else
                        {
                            /// re-init the current cost dialog with the new tables
                            CCostDialog costdialog = CLogicManager.Instance.GetLogic<CCostDialog>();

                            costdialog.ReInit(origRes, newCostTable);
                       
                        }


                    } else
                    {
                        // The converted RC table replaces the original cost, so the callback
                        // reports the RC cost as the one to consume.
                        _params.inTable = newCostTable;
                        OnHandleBuyChainFinished(true, _params);
                    }
                }

            } else
            {
                OnHandleBuyChainFinished(false, _params);
            }
        } 
        else
        {
            OnHandleBuyChainFinished(false, _params);
        }
    }

    static private void OnHandleBuyChainAlternativeFinished( CDialogResult result, CDialogHelperCallbackParams _params )
    {
        OnHandleBuyChainFinished(result.m_bOk, _params);
    }

    /// <summary>
    /// Closes any cost dialog first, so no branch leaves one open. It then wraps the outcome in
    /// fresh CBuyDialogParams and passes it to the caller. Without a callback the result is
    /// dropped.
    /// </summary>
    static private void OnHandleBuyChainFinished( bool result, CDialogHelperCallbackParams _params )
    {

        CCostDialog.TryCloseCostDialog();

        if(_params.callback != null) {
            CBuyDialogParams buyparams = new CBuyDialogParams("BuySomething");
            buyparams.m_CostTable = _params.inTable;
            buyparams.m_OutTable = _params.outTable;
            _params.callback(new CDialogResult(buyparams, result));
        }
    }

    /// <summary>
    /// The caller's callback and the internal chain handler are both attached to the dialog.
    /// AddLogicExclusive is used for each buy-related dialog here.
    /// </summary>
    internal static void ShowBuyDialog(CDialogHelperCallbackParams _params, int _titleLocaId, Action<CDialogResult, CDialogHelperCallbackParams> _OnDialogResultInternal) {
        CBuyDialogParams buyparams = new CBuyDialogParams("BuySomething");
        buyparams.m_CostTable = _params.inTable;
        buyparams.m_OutTable = _params.outTable;
        buyparams.m_bAllowExit = true;
        buyparams.m_bCloseOnOk = true;

        buyparams.TitleLocaId = _titleLocaId;

        if(_params.callback != null) {
            buyparams.DelegateDialogResult += _params.callback;
        }
        if (_OnDialogResultInternal != null)
        {
            buyparams.DelegateDialogResultInternal += _OnDialogResultInternal;
        }
        
        CLogicManager.Instance.AddLogicExclusive<CBuyDialog>( buyparams );
    }
    

    /// <summary>
    /// The same as ShowBuyDialog, but it opens CBuyDialogAlternative with the required level and no
    /// OK button.
    /// </summary>
    internal static void ShowBuyAlternativeDialog(CDialogHelperCallbackParams _params, int _titleLocaId, Action<CDialogResult, CDialogHelperCallbackParams> _OnDialogResultInternal)
    {
        CBuyDialogParams buyparams = new CBuyDialogParams("BuySomething");
        buyparams.m_CostTable = _params.inTable;
        buyparams.m_OutTable = _params.outTable;
        buyparams.m_Level = _params.iLevel;
        buyparams.m_bHasOkButton = false;
        buyparams.m_bAllowExit = true;
        buyparams.m_bCloseOnOk = true;
        buyparams.TitleLocaId = _titleLocaId;

        if (_params.callback != null)
        {
            buyparams.DelegateDialogResult += _params.callback;
        }
        if (_OnDialogResultInternal != null)
        {
            buyparams.DelegateDialogResultInternal += _OnDialogResultInternal;
        }

        CLogicManager.Instance.AddLogicExclusive<CBuyDialogAlternative>(buyparams);

    }


    /// <summary>
    /// Used inside the chain. When only RC is missing, it opens the payment screen and returns
    /// without creating a dialog or attaching either handler.
    /// </summary>
    internal static void ShowLackingResourcesDialog(CResourceTable _LackingResources, CDialogHelperCallbackParams _params, Action<CDialogResult, CDialogHelperCallbackParams> _OnDialogResultInternal) {
        CDralaviaDebug.Log("NotEnoughResources" + CheckOpenPaymentDirect(_LackingResources));

        if (CheckOpenPaymentDirect(_LackingResources))
        {
            CDralaviaDebug.Log("Open Payment");
            HarborMaster.CExternalInterfaceManager.Instance.OpenPayment();
            return;
        }

        CCostDialogParams dialogParams = new CCostDialogParams("NotEnoughResources");
        dialogParams.m_LackingTable = _LackingResources;
        dialogParams.m_OrigTable = _params.inTable;
        dialogParams.m_OutTable = _params.outTable;



        if(_params.callback != null) {
            dialogParams.DelegateDialogResult += _params.callback;
        }
        if (_OnDialogResultInternal != null)
        {
            dialogParams.DelegateDialogResultInternal += _OnDialogResultInternal;
        }


        CLogicManager.Instance.AddLogicExclusive<CCostDialog>( dialogParams );
    }
    
    
    

    /// <summary>
    /// The order of ask modes used by HandleBuyChain. ALTERNATIVE is also forced or cleared there
    /// depending on the VC row.
    /// </summary>
    public enum eBUYCHAIN_PREASK_METHOD
    {
        NO_ASK,
        RC_ASK,
        ALLWAYS_ASK,
        ALTERNATIVE
    }  
   
    public static void ShowCannotConstructDialog(CanConstructResultInfo _resultInfo)
    {
        ShowCannotConstructDialog(_resultInfo, null);
    }

    /// <summary>
    /// Maps each CanConstructResult to a dialog. A result with no case here throws
    /// ArgumentOutOfRangeException.
    /// </summary>
    public static void ShowCannotConstructDialog(CanConstructResultInfo _resultInfo, Action<CDialogResult> _OnDialogResult)
    {
        switch (_resultInfo.result)
        {
            case CanConstructResult.NotEnoughResources:

                if (_resultInfo.lackingResources != null) {
                    // A known shortfall goes through the public lacking-resources overload, which
                    // may open payment instead of a dialog.
                    ShowLackingResourcesDialog(_resultInfo.lackingResources, _resultInfo.origResources, _OnDialogResult);
                } else {
                    // The two numbers are passed as title and description loca ids.
                    CLogicManager.Instance.AddLogic<CDialog>(new CDialogParams("NotEnoughResources", 10000, 10005));
                }

                

                break;
            case CanConstructResult.LevelTooLow:
                CLogicManager.Instance.AddLogic<CDialog>(new CDialogParams("LevelTooLow", 10000, 10004));
                break;
            case CanConstructResult.FriendshipLevelTooLow:
                CLogicManager.Instance.AddLogic<CDialog>(new CDialogParams("FriendshipLevelTooLow", 10000, 11011));
                break;
            case CanConstructResult.MissingRequiredBuilding:
                CLogicManager.Instance.AddLogic<CDialog>(new CDialogParams("MissingRequiredBuilding", 10000, 10003));
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }
    }

    /// <summary>
    /// The loca ids are resolved to text here. The dialog is queued, so it is dropped while the UI
    /// is locked or while one is already queued or showing.
    /// </summary>
    public static void ShowPaymentResultDialog(int _LocaIdTitle, int _LocaIdMessage, Action<CDialogResult> _OnDone = null)
    {
        CDialogParams _params = new CDialogParams("BuildTrackDialog");
        _params.DelegateDialogResult += _OnDone;
        _params.m_bHasOkButton = false;

        _params.TitleText = CDralaviaLocaManager.GetInstance().Get(_LocaIdTitle);
        _params.DescriptionText = CDralaviaLocaManager.GetInstance().Get(_LocaIdMessage);

        QueueDialogIfNotQueued<CAlvarioBuyRCDialog>(_params);
    }    

    //build dialog dynamically
    public static void ShowInfoDialog(int _LocaIdTitle, int _LocaIdMessage, Action<CDialogResult> _OnDone = null)
    {
        CDialogParams _params = new CDialogParams("BuildTrackDialog");
        _params.DelegateDialogResult += _OnDone;
        _params.m_bHasOkButton = false;

        _params.TitleText = CDralaviaLocaManager.GetInstance().Get(_LocaIdTitle);
        _params.DescriptionText = CDralaviaLocaManager.GetInstance().Get(_LocaIdMessage);

        QueueDialogIfNotQueued<CDialogInfo>(_params);
    }

    public static void ShowInfoDialog(string _Title, string _Message, Action<CDialogResult> _OnDone)
    {
        ShowInfoDialog(_Title, _Message, _OnDone, null);
    }

    /// <summary>
    /// The title and message are used as plain text, with no lookup. _UserData travels on the
    /// params for the result handler.
    /// </summary>
    public static void ShowInfoDialog(string _Title, string _Message, Action<CDialogResult> _OnDone, object _UserData)
    {
        CDialogParams _params = new CDialogParams("BuildTrackDialog");
        _params.DelegateDialogResult += _OnDone;
        _params.m_bHasOkButton = false;

        _params.TitleText = _Title;
        _params.DescriptionText = _Message;
        _params.m_UserData = _UserData;

        QueueDialogIfNotQueued<CDialogInfo>(_params);
    }

    //actually shows a YesNoDialog
    public static void ShowRequester(int _Title, int _Message, Action<CYesNoDialogResult> _OnDone, object _UserData)
    {
        // Resolves both loca ids to text and delegates to the string overload.
        ShowRequester(CDralaviaLocaManager.GetInstance().Get(_Title), CDralaviaLocaManager.GetInstance().Get(_Message), _OnDone, _UserData);
    }

    public static void ShowRequester(string _Title, string _Message, Action<CYesNoDialogResult> _OnDone, object _UserData)
    {
        CYesNoDialogParams _params = new CYesNoDialogParams();
        _params.DelegateDialogResult += _OnDone;

        _params.TitleText = _Title;
        _params.DescriptionText = _Message;
        _params.m_UserData = _UserData;

        QueueDialogIfNotQueued<CYesNoDialog>(_params);
    }

    /// <summary>
    /// The public counterpart of the internal overload. It takes the original cost table directly,
    /// has no internal handler and does not continue the buy chain.
    /// </summary>
    public static void ShowLackingResourcesDialog(CResourceTable _LackingResources, CResourceTable _origResources, Action<CDialogResult> _OnDialogResult = null)
    {
        CDralaviaDebug.Log("NotEnoughResources" + CheckOpenPaymentDirect(_LackingResources));

        // If only RC is missing, the payment screen opens and no dialog or callback follows.
        if (CheckOpenPaymentDirect(_LackingResources))
        {
            CDralaviaDebug.Log("Open Payment");
            HarborMaster.CExternalInterfaceManager.Instance.OpenPayment();

        } else
        {

            CCostDialogParams _params = new CCostDialogParams("NotEnoughResources");
            _params.m_LackingTable = _LackingResources;
            _params.m_OrigTable = _origResources;

            if (_OnDialogResult != null)
            {
                _params.DelegateDialogResult += _OnDialogResult;
            }

            CLogicManager.Instance.AddLogicExclusive<CCostDialog>(_params);
        }
    }

    /// <summary>
    /// Opens the sell dialog exclusively with the given table as its cost table. The callback is
    /// attached only when it is given.
    /// </summary>
    public static void ShowSellDialog(CResourceTable _Resources, Action<CDialogResult> _OnDialogResult)
    {
        CSellDialogParams sellDialogParams = new CSellDialogParams("SellSomething");
        sellDialogParams.m_CostTable = _Resources;

        if (_OnDialogResult != null)
        {
            sellDialogParams.DelegateDialogResult += _OnDialogResult;
        }

        CLogicManager.Instance.AddLogicExclusive<CSellDialog>(sellDialogParams);
    }
    
    /// <summary>
    /// Silently discards the request, with its callback, while any button filter is set or a dialog
    /// of type T is queued or active.
    /// </summary>
    private static void QueueDialogIfNotQueued<T>(CLogicParams param) where T : CLogic
    {
        //do not queue if UI is locked
        if(CGuiButton.GetNumButtonFilters() > 0) {
            return;
        }
        
        if (!CLogicQueueManager.Instance.IsLogicQueuedOrActive<T>())
        {
            CLogicQueueManager.Instance.QueueLogic<T>(param);
        }
    }

    public static void ShowNoHelpActionLeftDialog()
    {
        CDialogParams _params = new CDialogParams("NoHelpActionLeft", 10000, 10020);
        // The visited player's name fills the description text's format parameters.
        _params.DescriptionLocaParams = new object[] { CVisitManager.Instance.visitedPlayer.Name };

        QueueDialogIfNotQueued<CHelpFriendDialog>(_params);
    }

    /// <summary>
    /// Added directly, without the queue check, so it is shown even when another dialog is present.
    /// </summary>
    public static void ShowLimitInfoDialog(string _ident, int _TitleId, string _text)
    {

        CDialogParams _params = new CDialogParams(_ident);
        _params.DescriptionText = _text;
        _params.TitleLocaId = _TitleId;
        CLogicManager.Instance.AddLogic<CDialog>(_params);
    }

    /// <summary>
    /// Decides whether the shortfall can only be settled with RC. needAdditionalRC is set only when
    /// VC is missing, so the result is true exactly when no VC is missing and RC is. Example: {RC
    /// 5} gives true, {VC 100, RC 5} gives false.
    /// </summary>
    static private bool CheckOpenPaymentDirect(CResourceTable _LackingResources)
    {
        int vcMissing = 0;
        int rcMissing = 0;
        int needAdditionalRC = 0;

        for (int i = 0; i < _LackingResources.GetNumRows(); i++)
        {
            CResourceTable.CTableRow row = _LackingResources.GetRow(i);
            if (row.type == CRTypes.EResourceType.VC)
            {
                vcMissing = row.amount;
            } else if (row.type == CRTypes.EResourceType.RC)
            {
                rcMissing = row.amount;
                CDralaviaDebug.Log( rcMissing );
            }

        }


        if (vcMissing > 0)
        {
            needAdditionalRC = HarborMaster.CFormulas.GetBuyInstantRCValueFromTable( _LackingResources ) + rcMissing;
        }
            

        if ( vcMissing <= 0 && (rcMissing > 0 || needAdditionalRC > 0) )
        {
            return true;
        } 
        
        return false;
    }

}

/// <summary>
/// Carries the chain's state through the asynchronous dialog callbacks. The handlers may replace
/// inTable with a converted cost before finishing.
/// </summary>
public class CDialogHelperCallbackParams {
    public CResourceTable inTable;
    public CResourceTable outTable;
    public Action<CDialogResult> callback;
    public int iTitleId = -1;
    /// <summary>
    /// A level of -1 tells HandleBuyChain to skip the level check.
    /// </summary>
    public int iLevel = -1;
    

    public CDialogHelperCallbackParams() { }
    public CDialogHelperCallbackParams( int _iTitleId, CResourceTable _in, CResourceTable _out, Action<CDialogResult>_callback ) {

        inTable = _in;
        outTable = _out;
        callback = _callback;
        iTitleId = _iTitleId;
        iLevel = -1;
    }
    public CDialogHelperCallbackParams(int _iTitleId, int _iLevel, CResourceTable _in, CResourceTable _out, Action<CDialogResult> _callback)
    {

        inTable = _in;
        outTable = _out;
        callback = _callback;
        iTitleId = _iTitleId;
        iLevel = _iLevel;
    }
}
