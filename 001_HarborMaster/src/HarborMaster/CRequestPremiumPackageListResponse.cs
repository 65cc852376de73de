/*
 * Carries a JSON package list as an async response named RequestPremiumPackageListResponse.
 */
namespace HarborMaster
{
using SimpleJSON;

public class CRequestPremiumPackageListResponse : CAsyncResponse
{
	public const string NAME = "RequestPremiumPackageListResponse";

	public JSONNode jsonData;

	public
	CRequestPremiumPackageListResponse(JSONNode data)
		: base(NAME)
	{
		jsonData = data;
	}

	public override string ToString()
	{
		// Prefixes the class name to the JSON text; jsonData must not be null here.
		return "CRequestPremiumPackageListResponse: " + jsonData.ToString();
	}
}
}
