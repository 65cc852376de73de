/*
 * A subclass of the stationary record that adds no fields. Its overrides only delegate, and Clone
 * rebuilds this same subtype from ToJSON so the copy keeps the type.
 */
using SimpleJSON;
using UnityEngine;

public class CSerializedStationaryWithSlots : CSerializedStationary 
{
  public CSerializedStationaryWithSlots() : base() {}
  public CSerializedStationaryWithSlots(JSONNode _node) : base() 
  {
    FromJSON(_node, true);
  }
  
  public override void FromJSON (JSONNode _node, bool _bComplete)
  {
    base.FromJSON(_node, _bComplete);
  }

  public override JSONNode ToJSONDiff (IJsonSerializable _other)
  {
    JSONNode _n = base.ToJSONDiff(_other);
    return _n;
  }

  public override IJsonSerializable Clone ()
  {
    return new CSerializedStationaryWithSlots(ToJSON());
  }
}
