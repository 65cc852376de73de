/// <summary>
/// Data struct to configure dialog result callback method
/// </summary>
public class CPersonalBuyRequestDialogParams : CDialogParams
{
    /// <summary>
    /// Must be set before the dialog starts; OnStart reads its cost and time.
    /// </summary>
    public CPersonalRebuyData m_RebuyData;
    
    public CPersonalBuyRequestDialogParams(string _Identifier) : base(_Identifier)
	{

	}
}
