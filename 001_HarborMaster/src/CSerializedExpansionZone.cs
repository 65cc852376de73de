/*
 * Expansion-zone record adding no fields to CSerializedCore; Clone copies it by round-tripping
 * through JSON.
 */
using SimpleJSON;

public class CSerializedExpansionZone : CSerializedCore {
    public CSerializedExpansionZone() {
    }

    public CSerializedExpansionZone(JSONNode _node) {
        FromJSON(_node, true);
    }

    public override IJsonSerializable Clone() {
        return new CSerializedExpansionZone(ToJSON());
    }
}
