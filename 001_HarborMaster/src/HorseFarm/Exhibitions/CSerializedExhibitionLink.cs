/*
 * Holds exhibition, horse and building UID fields (keys x, h and b), a state and a premium flag,
 * and delegates item ids to a CSerializableUserData under key i. FromJSON overwrites only the
 * fields whose keys are present. ToJSONDiff writes each scalar when it differs from the other
 * snapshot or when there is none, and writes no fields once the object is destroyed.
 */
using System.Runtime;
using Dralavia;
using SimpleJSON;

namespace HorseFarm.Exhibitions
{
	public class CSerializedExhibitionLink : CSerializedCore
	{
		// =========================================================================
		public int exhibitionUID = -1;
		public int horseUID = -1;
		public int buildingUID = -1;
		public int state;
		public bool requirementsPremiumBought;
		public CSerializableUserData m_itemIds = new CSerializableUserData();

		// =========================================================================
		public CSerializedExhibitionLink()
		{
		}

		// -------------------------------------------------------------------------
		public CSerializedExhibitionLink(JSONNode _node)
		{
			FromJSON(_node, true);
		}

		// -------------------------------------------------------------------------
		public override void FromJSON(JSONNode _node, bool _bComplete)
		{
			base.FromJSON(_node, _bComplete);

			if (_node["s"] != null)
			{
				state = _node["s"].AsInt;
			}

			if (_node["x"] != null)
			{
				exhibitionUID = _node["x"].AsInt;
			}

			if (_node["h"] != null)
			{
				horseUID = _node["h"].AsInt;
			}

			if (_node["b"] != null)
			{
				buildingUID = _node["b"].AsInt;
			}

			if (_node["pr"] != null)
			{
				// Only exactly 1 reads as true, unlike the greater-than-zero test used for
				// exhibitions.
				requirementsPremiumBought = _node["pr"].AsInt == 1;
			}

			m_itemIds.FromJSON(_node, "i");
		}

		// -------------------------------------------------------------------------
		public override JSONNode ToJSONDiff(IJsonSerializable _other)
		{
			JSONNode jSelf = base.ToJSONDiff(_other);

			if (!destroyed)
			{
				// The as cast treats any other type like no previous snapshot, so every field is
				// written.
				CSerializedExhibitionLink cOther = _other as CSerializedExhibitionLink;
				if (cOther == null || state != cOther.state)
				{
					jSelf["s"].AsInt = state;
				}

				if (cOther == null || exhibitionUID != cOther.exhibitionUID)
				{
					jSelf["x"].AsInt = exhibitionUID;
				}

				if (cOther == null || horseUID != cOther.horseUID)
				{
					jSelf["h"].AsInt = horseUID;
				}

				if (cOther == null || buildingUID != cOther.buildingUID)
				{
					jSelf["b"].AsInt = buildingUID;
				}

				if (cOther == null || requirementsPremiumBought != cOther.requirementsPremiumBought)
				{
					jSelf["pr"].AsInt = requirementsPremiumBought ? 1 : 0;
				}

				// Passes null as the previous item set when there is no other snapshot.
				m_itemIds.ToJSONDiff(jSelf, "i", cOther == null ? null : cOther.m_itemIds);
			}

			return jSelf;
		}

		public virtual IJsonSerializable Clone()
		{
			return new CSerializedExhibitionLink(ToJSON());
		}
	}
}
