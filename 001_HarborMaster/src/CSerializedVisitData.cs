/*
 * Wraps a list of help-action records and fills it from a JSON node, parsing the node as complete
 * data.
 */
using SimpleJSON;
using UnityEngine;


public class CSerializedVisitData {

	public CSerializedEntityList helpActions = new CSerializedEntityList(typeof(CSerializedHelpAction));

	public CSerializedVisitData()
    {
    }

	public CSerializedVisitData(JSONNode _node)
    {
        FromJSON(_node);
    }

	public void FromJSON(JSONNode _node){
		helpActions.FromJSON(_node, true);
	}

}
