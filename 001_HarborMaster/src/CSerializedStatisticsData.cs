/*
 * Holds arbitrary string statistics keyed by name and serializes them as one flat JSON object plus
 * a u key fixed at 0. ToJSONDiff writes only entries that are missing from the compared copy or
 * differ from it by ordinal string comparison. Clone round-trips through ToJSON.
 */
using System.Collections.Generic;
using SimpleJSON;

public class CSerializedStatisticsData : IJsonParseable, IJsonSerializable{
    public Dictionary<string,string> data= new Dictionary<string,string>();

    public int uniqueId{
        get{ return 0; }
    }

    public bool destroyed{
        get{ return false; }
    }

    public CSerializedStatisticsData(){ }
    
    public CSerializedStatisticsData(JSONNode _node){
        FromJSON(_node, true);
    }

    public void FromJSON(JSONNode _node, bool _bComplete){
        try{
            // Every key is read, including u, so parsing a ToJSON result also stores u with the
            // value "0". Existing entries not found in the node are kept.
            foreach (string key in _node.Keys){
                if (_node[key] != null || _bComplete){
                    data[key] = _node[key].Value;
                }
            }
        }catch(JSONException e){
            throw new JSONException("Error parsing JSON CSerializedStatisticsData: "+e.Message+" JSON:"+_node.ToString());
        }
    }

    public JSONNode ToJSON(){
        return ToJSONDiff(null);
    }

    public JSONNode ToJSONDiff(IJsonSerializable _other){
        JSONNode _data = new JSONClass();
        _data["u"].AsInt=uniqueId;
        var _statisticData = _other as CSerializedStatisticsData;
        foreach(string _key in data.Keys){
            if(_statisticData == null || !_statisticData.data.ContainsKey(_key) || _statisticData.data[_key] != data[_key]){
                _data[_key]=data[_key];
            }
        }
        return _data;
    }

    public IJsonSerializable Clone(){
        return new CSerializedStatisticsData(ToJSON());
    }
}
