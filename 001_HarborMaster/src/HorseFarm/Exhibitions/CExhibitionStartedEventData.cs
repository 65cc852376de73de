namespace HorseFarm.Exhibitions
{
	/// <summary>
	/// Event data carrying the link that was just started.
	/// </summary>
	public class CExhibitionStartedEventData : CEventNodeBase.IEventData
	{
		//exhibition started event data
		public CExhibitionLink ExhibLink;
	}
}
