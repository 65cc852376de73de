/*
 * Holds portal login credentials and converts them to and from a JSON object with the keys "user"
 * and "pass". Serialize and DeSerialize handle only the username and password.
 */
using SimpleJSON;

namespace HarborMaster
{
	public class CLoginData
	{
		public string portalUsername = string.Empty;
		public string portalPassword = string.Empty;
		public string portalEmail = string.Empty;

		public CLoginData()
		{
		}

		public void Clear()
		{
			portalUsername = string.Empty;
			portalPassword = string.Empty;
			portalEmail = string.Empty;
		}

		public JSONNode Serialize()
		{
			// Empty or null values are left out, so an empty login yields an empty object.
			JSONNode json = new JSONClass();
			if(string.IsNullOrEmpty(portalUsername)==false)
			{
				json["user"] = portalUsername;
			}
			if(string.IsNullOrEmpty(portalPassword)==false)
			{
				json["pass"] = portalPassword;
			}
			return json;
		}

		public void DeSerialize(JSONNode _node)
		{
			// Keys missing from the node keep the current field values.
			if(_node["user"]!=null)
			{
				portalUsername = _node["user"].Value;
			}
			if(_node["pass"]!=null)
			{
				portalPassword = _node["pass"].Value;
			}
		}
	}
}
