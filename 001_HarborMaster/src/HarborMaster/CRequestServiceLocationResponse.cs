/*
 * Async response named RequestServiceLocationResponse that carries a service URL and a flag saying
 * whether it is overridden.
 */
namespace HarborMaster
{
using SimpleJSON;

public class CRequestServiceLocationResponse : CAsyncResponse
{
	public const string NAME = "RequestServiceLocationResponse";

	public bool bIsOverridden;
    public string              url;

	public
	CRequestServiceLocationResponse(bool _bIsOverridden, string _url)
		:base(NAME)
	{
		bIsOverridden   = _bIsOverridden;
        url             = _url;
	}
}
}
