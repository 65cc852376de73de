/*
 * Reads a keep-alive reply: the server time from "now" and the deliveries from "dlvr", each only
 * when the field is present.
 */
using SimpleJSON;

using Dralavia;

namespace HarborMaster
{
    public class CKeepAliveData
    {
        public int serverTime = -1;
        public CSerializedEntityList deliveries     = new CSerializedEntityList(typeof(CSerializedDelivery));
    }

    public class CKeepAliveResponse : CAsyncResponse
    {
        public const string NAME = "KeepAliveResponse";

        public CKeepAliveData   data                = new CKeepAliveData();

        public CKeepAliveResponse() : 
            base(NAME)
        {}

        public CKeepAliveResponse(JSONNode _node) :
            base(NAME)
        {
            FromJson(_node);
        }

        public void FromJson(JSONNode _node)
        {
            // An absent "now" leaves serverTime at -1, and an absent "dlvr" leaves deliveries as
            // the list created in CKeepAliveData.
            if (_node["now"] != null)
                data.serverTime = _node["now"].AsInt;

            if (_node["dlvr"] != null)
                data.deliveries.FromJSON(_node["dlvr"], true);
        }

    }
}
