/*
 * Wraps a JSON parameter node in an async response tagged with the name RequestParamsResponse.
 */
namespace HarborMaster
{
using SimpleJSON;

public class CRequestParamsResponse : CAsyncResponse
{
	public const string NAME = "RequestParamsResponse";

	public JSONNode jsonParams = new JSONClass();

	public
	CRequestParamsResponse(JSONNode _jsonParams)
		: base(NAME)
	{
		jsonParams = _jsonParams;
	}
}
}
