/// <summary>
/// Daily bonus dialog input: description text and a resource table that starts empty.
/// </summary>
public class CDailyLoginBonusDialogParams : CLogicParams
{
	public CResourceTable resourceTable = new CResourceTable();
	
	public string DescriptionText
	{
		get;
		set;
	}
}
