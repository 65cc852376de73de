/*
 * Serialized exhibition state exchanged as JSON under short keys. FromJSON reads only the keys
 * present, so a partial diff leaves the other fields untouched. ToJSONDiff writes each scalar only
 * when it differs from the other snapshot, or always when there is no other snapshot. The four
 * nested nodes are written whenever they are set. Nested nodes are copied by a string round trip
 * through JSON.Parse, so no node tree is shared with the source.
 */
using System.Runtime;

using Dralavia;
using SimpleJSON;

namespace HorseFarm.Exhibitions
{
	public class CSerializedExhibition : CSerializedCore
	{
		// =========================================================================
		public int state;
		public int category;
		public int titleLocaId;
		public int descLocaId;
		public int duration;
		public int availableBegin;
		public int availableDuration;
		public JSONNode requirements;

		public JSONNode fee;
		public JSONNode reward;
		public JSONNode optReward;
		public bool isNew;

		// =========================================================================
		public CSerializedExhibition()
		{ }

		// -------------------------------------------------------------------------
		public CSerializedExhibition(JSONNode _node)
		{
			FromJSON(_node, true);
		}

		// -------------------------------------------------------------------------
		public override void FromJSON(JSONNode _node, bool _bComplete)
		{
			// Base fields are read first; every key below is optional.
			base.FromJSON(_node, _bComplete);

			// Status
			if (_node["c"] != null)
			{
				category = _node["c"].AsInt;
			}

			if (_node["s"] != null)
			{
				state = _node["s"].AsInt;
			}

			if (_node["tl"] != null)
			{
				titleLocaId = _node["tl"].AsInt;
			}

			if (_node["dl"] != null)
			{
				descLocaId = _node["dl"].AsInt;
			}

			if (_node["d"] != null)
			{
				duration = _node["d"].AsInt;
			}

			if (_node["ab"] != null)
			{
				availableBegin = _node["ab"].AsInt;
			}

			if (_node["ad"] != null)
			{
				availableDuration = _node["ad"].AsInt;
			}

			// Requirements
			if (_node["req"] != null)
			{
				// Serializing and reparsing yields a detached copy of the nested tree.
				requirements = JSON.Parse(_node["req"].ToString());
			}

			// Round
			if (_node["fee"] != null)
			{
				fee = JSON.Parse(_node["fee"].ToString());
			}

			if (_node["rew"] != null)
			{
				reward = JSON.Parse(_node["rew"].ToString());
			}

			if (_node["opt"] != null)
			{
				optReward = JSON.Parse(_node["opt"].ToString());
			}

			if (_node["n"] != null)
			{
				// Any positive value reads as true; 0 or a negative value reads as false.
				isNew = _node["n"].AsInt > 0 ? true : false;
			}
		}

		// -------------------------------------------------------------------------
		public override JSONNode ToJSONDiff(IJsonSerializable _other)
		{
			JSONNode jSelf = base.ToJSONDiff(_other);

			// A destroyed object adds nothing beyond what the base writes.
			if (!destroyed)
			{
				// A direct cast, so a non-null _other of another type throws InvalidCastException.
				CSerializedExhibition cOther = (CSerializedExhibition)_other;

				// Status
				if (cOther == null || category != cOther.category)
				{
					jSelf["c"].AsInt = category;
				}

				if (cOther == null || state != cOther.state)
				{
					jSelf["s"].AsInt = state;
				}

				if (cOther == null || titleLocaId != cOther.titleLocaId)
				{
					jSelf["tl"].AsInt = titleLocaId;
				}

				if (cOther == null || descLocaId != cOther.descLocaId)
				{
					jSelf["dl"].AsInt = descLocaId;
				}

				if (cOther == null || duration != cOther.duration)
				{
					jSelf["d"].AsInt = duration;
				}

				if (cOther == null || availableBegin != cOther.availableBegin)
				{
					jSelf["ab"].AsInt = availableBegin;
				}

				if (cOther == null || availableDuration != cOther.availableDuration)
				{
					jSelf["ad"].AsInt = availableDuration;
				}

				// Requirements
				if (requirements != null)
				{
					// Unlike the scalars, nested nodes are not compared with cOther and go into
					// every diff while non-null.
					jSelf["req"] = JSON.Parse(requirements.ToString());
				}

				// Round
				if (fee != null)
				{
					jSelf["fee"] = JSON.Parse(fee.ToString());
				}

				if (reward != null)
				{
					jSelf["rew"] = JSON.Parse(reward.ToString());
				}

				if (optReward != null)
				{
					jSelf["opt"] = JSON.Parse(optReward.ToString());
				}

				if (cOther == null || isNew != cOther.isNew)
				{
					// Writes 1 or 0, which FromJSON's greater-than-zero test maps back to the same
					// flag.
					jSelf["n"].AsInt = (isNew == false) ? 0 : 1;
				}
			}

			return jSelf;
		}

		public virtual IJsonSerializable Clone()
		{
			// Cloning is a full ToJSON round trip through the JSON constructor.
			return new CSerializedExhibition(ToJSON());
		}
	}
}
