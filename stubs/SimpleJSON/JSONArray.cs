// Stands in for the SimpleJSON library's node classes: a JSON array; setting or adding past the end appends.
using System.Collections.Generic;
using System.Text;

namespace SimpleJSON
{
	public class JSONArray : JSONNode
	{
		private List<JSONNode> m_Items = new List<JSONNode>();

		public override JSONNode this[int _index]
		{
			get
			{
				if (_index < 0 || _index >= m_Items.Count)
				{
					return new JSONLazyCreator(this, null);
				}
				return m_Items[_index];
			}
			set
			{
				if (_index < 0 || _index >= m_Items.Count)
				{
					Add(value);
				}
				else
				{
					m_Items[_index] = value ?? JSONData.CreateNull();
				}
			}
		}

		public override int Count
		{
			get { return m_Items.Count; }
		}

		public override void Add(string _key, JSONNode _item)
		{
			m_Items.Add(_item ?? JSONData.CreateNull());
		}

		internal override void Write(StringBuilder _sb)
		{
			_sb.Append('[');
			for (int i = 0; i < m_Items.Count; ++i)
			{
				if (i > 0)
				{
					_sb.Append(',');
				}
				m_Items[i].Write(_sb);
			}
			_sb.Append(']');
		}
	}
}
