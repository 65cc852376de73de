/*
 * Holds another player's harbor as read from a JSON response. The "g" property fills the entity
 * list container and the "v" property fills the visit data. The empty constructor leaves both
 * containers empty for later filling.
 */
namespace HarborMaster
{
	using SimpleJSON;
	using Dralavia;

	/**
	 * Saved data of CGame / 
	 */
	public class CForeignHarborData
	{
		public CSerializedEntityListContainer game = new CSerializedEntityListContainer();
		public CSerializedVisitData visitData = new CSerializedVisitData();
	}


	public class CForeignHarborResponse : CAsyncResponse
	{
		public const string NAME = "ForeignHarborResponse";
		public CForeignHarborData data = new CForeignHarborData();

		public CForeignHarborResponse() :
			base(NAME)
		{

		}

		public CForeignHarborResponse(JSONNode _node) :
			base(NAME)
		{
			FromJson(_node);
		}


		public void FromJson(JSONNode _node)
		{
			// Fills the existing containers rather than replacing them.
			data.game.FromJSON(_node.GetProp("g"));
			data.visitData.FromJSON(_node.GetProp("v"));
		}
	}
}
