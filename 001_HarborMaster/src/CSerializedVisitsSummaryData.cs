/*
 * Collects visitor player ids from a visitors array and gained resources from an r array, parsing
 * each resource element into a CResourceItemData.
 */
using System.Collections.Generic;
using SimpleJSON;

public class CSerializedVisitsSummaryData {

    public List<string> visitorPlayerIds = new List<string>();
    public List<CResourceItemData> gainedResources = new List<CResourceItemData>();

    public CSerializedVisitsSummaryData(){}

    internal void FromJSON(JSONNode _node)
    {
        // Items are appended without clearing, so calling FromJSON twice on one instance keeps
        // both sets. A missing array is simply skipped.
        JSONNode _visitors = _node["visitors"];
        if (_visitors != null)
        {
            for (var _i = 0; _i < _visitors.Count; _i++)
            {
                visitorPlayerIds.Add(_visitors[_i].Value);
            }
        }
        JSONNode _gainedResources = _node["r"];
        if (_gainedResources != null)
        {
            for (var _i = 0; _i < _gainedResources.Count; _i++)
            {
                var _id = new CResourceItemData(_gainedResources[_i]);
                gainedResources.Add(_id);
            }
        }
    }
}
