/// <summary>
/// Dialog parameters carrying the cost table that CSellDialog shows.
/// </summary>
public class CSellDialogParams : CDialogParams {

    public CResourceTable   m_CostTable;

	public CSellDialogParams(string _Identifier) 
		: base(_Identifier) 
	{
	}
}
