// Stands in for the SimpleJSON library's node classes: a JSON object, members kept in the order they were added.
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace SimpleJSON
{
	public class JSONClass : JSONNode
	{
		private Dictionary<string, JSONNode> m_Members = new Dictionary<string, JSONNode>();

		public override JSONNode this[string _key]
		{
			get
			{
				JSONNode node;
				return m_Members.TryGetValue(_key, out node) ? node : new JSONLazyCreator(this, _key);
			}
			set { m_Members[_key] = value ?? JSONData.CreateNull(); }
		}

		public override JSONNode this[int _index]
		{
			get
			{
				if (_index < 0 || _index >= m_Members.Count)
				{
					return new JSONLazyCreator(this, null);
				}
				return m_Members.ElementAt(_index).Value;
			}
			set
			{
				// An index past the end throws in this stub, while SimpleJSON's JSONClass silently
				// ignores the set.
				if (_index < 0 || _index >= m_Members.Count)
				{
					throw new JSONException("No member at " + _index);
				}
				m_Members[m_Members.ElementAt(_index).Key] = value ?? JSONData.CreateNull();
			}
		}

		public override int Count
		{
			get { return m_Members.Count; }
		}

		public override Dictionary<string, JSONNode>.KeyCollection Keys
		{
			get { return m_Members.Keys; }
		}

		public override IEnumerable<KeyValuePair<string, JSONNode>> Kvps
		{
			get { return m_Members; }
		}

		public override void Add(string _key, JSONNode _item)
		{
			// A null key throws in this stub, while SimpleJSON's JSONClass stores the item under a
			// generated key.
			if (_key == null)
			{
				throw new JSONException("A member of a JSON object needs a key");
			}
			this[_key] = _item;
		}

		internal override void Write(StringBuilder _sb)
		{
			_sb.Append('{');
			bool first = true;
			foreach (KeyValuePair<string, JSONNode> kvp in m_Members)
			{
				if (!first)
				{
					_sb.Append(',');
				}
				first = false;
				WriteString(_sb, kvp.Key);
				_sb.Append(':');
				kvp.Value.Write(_sb);
			}
			_sb.Append('}');
		}
	}
}
