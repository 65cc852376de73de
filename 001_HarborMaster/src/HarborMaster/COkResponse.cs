/*
 * Success response named "OkResponse" that adds no fields of its own.
 */
namespace HarborMaster
{
	////////////
	/// OK RESPONSES
	////////////

	public class COkResponse : CAsyncResponse
	{
		public const string NAME = "OkResponse";
		
		public COkResponse() : base(NAME) {}
	}

}
