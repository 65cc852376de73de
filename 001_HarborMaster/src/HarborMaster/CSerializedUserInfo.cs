/*
 * Parses the user record from JSON. The keys id, img and sid are read unconditionally, while
 * portalid, name and payment_items are read only when present.
 */
namespace HarborMaster
{
using SimpleJSON;

public class CSerializedUserInfo
{
	public string userId;
	public string imageUrl;
	public string sessionId;
	public string portalId;
	public string username;
	public CPaymentItemsInfo paymentItems = new CPaymentItemsInfo();

	public
	CSerializedUserInfo()
	{
		// nothing to do here
	}

	public
	CSerializedUserInfo(JSONNode _node)
	{
		FromJSON(_node);
	}

	public
	void FromJSON(JSONNode _node)
	{
		userId = _node.GetProp("id").Value;
		imageUrl = _node.GetProp("img").Value;
		sessionId = _node.GetProp("sid").Value;
		// Without portalid, portalId stays null, which CUserInfo.IsAnonymous later treats as
		// anonymous.
		if (_node["portalid"] != null)
		{
			portalId = _node.GetProp("portalid").Value;
		}
		if (_node["name"] != null)
		{
			username = _node.GetProp("name").Value;
		}
		if(_node["payment_items"] != null)
		{
			paymentItems.FromJSON(_node["payment_items"]);
		}
	}
}
}
