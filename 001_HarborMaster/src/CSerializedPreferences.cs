/*
 * Player preferences: mute flags for music, sound and ambient audio, a rating flag, a list of shop
 * IDs marked new, and a profile picture id. Reads take only the keys present. Writes always
 * include "u":0 plus each field that differs from _other. The "new" list is compared as a whole
 * and rewritten in full.
 */
using SimpleJSON;

public class CSerializedPreferences : IJsonParseable, IJsonSerializable {
    public bool musicMuted;
    public bool soundMuted;
    public bool ambientMuted;
    public bool disableRating;
    public int[] newShopUnlocks = new int[0];
    public int profilePicId;

    public int uniqueId {
        get { return 0; }
    }

    public bool destroyed {
        get { return false; }
    }

    public CSerializedPreferences() {
    }

    public CSerializedPreferences(JSONNode _node) {
        FromJSON(_node, true);
    }

    /// <summary>
    /// Partial and complete reads act the same: absent keys keep their current values, so a fresh
    /// object stays at false, an empty array and 0.
    /// </summary>
    public void FromJSON(JSONNode _node, bool _bComplete) {
        try {
            if (_node["m"] != null) {
                musicMuted = _node.GetProp("m").AsBool;
            }
            if (_node["s"] != null) {
                soundMuted = _node.GetProp("s").AsBool;
            }
            if (_node["a"] != null) {
                ambientMuted = _node.GetProp("a").AsBool;
            }
            if (_node["r"] != null) {
                disableRating = _node.GetProp("r").AsBool;
            }
            if (_node["new"] != null) {
                JSONArray zonesIDs = _node.GetProp("new").AsArray;
                // Replaces the array, so an empty "new" array clears it.
                newShopUnlocks = new int[zonesIDs.Count];
                for (int i = 0; i < zonesIDs.Count; ++i) {
                    newShopUnlocks[i] = zonesIDs[i].AsInt;
                }
            }
            if (_node["pic"] != null) {
                profilePicId = _node.GetProp("pic").AsInt;
            }
        } catch (JSONException e) {
            throw new JSONException("Error parsing JSON PreferencesData: " + e.Message + " JSON:" + _node.ToString());
        }
    }

    public JSONNode ToJSON() {
        return ToJSONDiff(null);
    }

    public JSONNode ToJSONDiff(IJsonSerializable _other) {
        JSONNode data = new JSONClass();
        data["u"].AsInt = uniqueId;
        CSerializedPreferences other = _other as CSerializedPreferences;

        if (other == null || musicMuted != other.musicMuted) {
            data["m"].AsBool = musicMuted;
        }
        if (other == null || soundMuted != other.soundMuted) {
            data["s"].AsBool = soundMuted;
        }
        if (other == null || ambientMuted != other.ambientMuted) {
            data["a"].AsBool = ambientMuted;
        }
        if (other == null || disableRating != other.disableRating) {
            data["r"].AsBool = disableRating;
        }
        // When ArraysEqual reports a difference, the whole array is sent, not only the added IDs.
        if (other == null || (false == HarborMaster.CMiscUtils.ArraysEqual(newShopUnlocks, other.newShopUnlocks))) {
            JSONArray zonesIDs = new JSONArray();
            foreach (int zone in newShopUnlocks) {
                // In SimpleJSON, index -1 appends, keeping the order.
                zonesIDs[-1].AsInt = zone;
            }
            data["new"] = zonesIDs;
        }
        if (other == null || profilePicId != other.profilePicId) {
            data["pic"].AsInt = profilePicId;
        }
        return data;
    }

    public IJsonSerializable Clone() {
        return new CSerializedPreferences(ToJSON());
    }
}
