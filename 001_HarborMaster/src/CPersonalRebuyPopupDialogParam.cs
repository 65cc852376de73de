/// <summary>
/// Data struct to configure dialog result callback method
/// </summary>
public class CPersonalRebuyPopupDialogParam : CDialogParams
{
    /// <summary>
    /// Only cost and duration are read from this; the cost is cloned before buying.
    /// </summary>
    public CPersonalRebuyData m_RebuyData;
    public CEntityPersonal m_PersonalEntity;

    public CPersonalRebuyPopupDialogParam(string _Identifier) : base(_Identifier)
    {

    }
}
