// Stands in for the SimpleJSON library's node classes: the placeholder for a member that is not there (reads as null, a set adds it).
using System.Collections.Generic;
using System.Text;

namespace SimpleJSON
{
	internal sealed class JSONLazyCreator : JSONNode
	{
		private readonly JSONNode m_Parent;
		// null: the placeholder stands for a new element at the end of an array.
		private readonly string m_Key;
		private JSONNode m_Created;

		internal JSONLazyCreator(JSONNode _parent, string _key)
		{
			m_Parent = _parent;
			m_Key = _key;
		}

		internal override bool IsMissing
		{
			get { return ReferenceEquals(m_Created, null); }
		}

		private void Create(JSONNode _node)
		{
			if (m_Key == null)
			{
				m_Parent.Add(_node);
			}
			else
			{
				m_Parent[m_Key] = _node;
			}
			m_Created = _node;
		}

		public override JSONNode this[string _key]
		{
			get { return !ReferenceEquals(m_Created, null) ? m_Created[_key] : new JSONLazyCreator(this, _key); }
			set
			{
				if (ReferenceEquals(m_Created, null))
				{
					Create(new JSONClass());
				}
				m_Created[_key] = value;
			}
		}

		public override JSONNode this[int _index]
		{
			get { return !ReferenceEquals(m_Created, null) ? m_Created[_index] : new JSONLazyCreator(this, null); }
			set
			{
				if (ReferenceEquals(m_Created, null))
				{
					Create(new JSONArray());
				}
				m_Created[_index] = value;
			}
		}

		public override void Add(string _key, JSONNode _item)
		{
			if (ReferenceEquals(m_Created, null))
			{
				Create(_key == null ? (JSONNode)new JSONArray() : new JSONClass());
			}
			m_Created.Add(_key, _item);
		}

		public override int Count
		{
			get { return !ReferenceEquals(m_Created, null) ? m_Created.Count : 0; }
		}

		public override Dictionary<string, JSONNode>.KeyCollection Keys
		{
			get { return !ReferenceEquals(m_Created, null) ? m_Created.Keys : base.Keys; }
		}

		public override IEnumerable<KeyValuePair<string, JSONNode>> Kvps
		{
			get { return !ReferenceEquals(m_Created, null) ? m_Created.Kvps : base.Kvps; }
		}

		public override string Value
		{
			get { return !ReferenceEquals(m_Created, null) ? m_Created.Value : ""; }
			set { SetData(new JSONData(value)); }
		}

		internal override void SetData(JSONData _data)
		{
			if (ReferenceEquals(m_Created, null))
			{
				Create(_data);
			}
			else
			{
				m_Created.SetData(_data);
			}
		}

		internal override void Write(StringBuilder _sb)
		{
			if (!ReferenceEquals(m_Created, null))
			{
				m_Created.Write(_sb);
			}
			else
			{
				_sb.Append("null");
			}
		}
	}
}
