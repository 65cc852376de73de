/// <summary>
/// Carries the inputs of both buy dialogs: cost and output tables, a required level, and an
/// optional internal result delegate.
/// </summary>
public class CBuyDialogParams : CDialogParams
{
    // private member
    CDralaviaGenericDelegate<System.Action<CDialogResult, CDialogHelperCallbackParams>> m_DelegateResultInternal = null;    // In the case of the CResourceProducer e.g.
    
    // public member
    public CResourceTable m_CostTable;
    public CResourceTable m_OutTable;
    /// <summary>
    /// The alternative dialog locks its VC button only while this exceeds the player's level.
    /// </summary>
    public int  m_Level = -1;

    public CBuyDialogParams(string _Identifier) : base(_Identifier)
    {   
    }

    public CDralaviaGenericDelegate<System.Action<CDialogResult, CDialogHelperCallbackParams>> DelegateDialogResultInternal
    {
        get
        {
            return m_DelegateResultInternal;
        }
        set
        {
            m_DelegateResultInternal = value;
        }
    }
};
