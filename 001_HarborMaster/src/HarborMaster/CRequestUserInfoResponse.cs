/*
 * Async response named RequestUserInfoResponse that carries the parsed user info of a request.
 */
namespace HarborMaster
{
using SimpleJSON;

public class CRequestUserInfoResponse : CAsyncResponse
{
	public const string NAME = "RequestUserInfoResponse";

	public CSerializedUserInfo data;

	public
	CRequestUserInfoResponse(CSerializedUserInfo _data)
		: base(NAME)
	{
		data = _data;
	}
}
}
