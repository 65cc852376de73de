// Stands in for the SimpleJSON library's node classes: the base node with its indexers, typed views, GetProp and the parser.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace SimpleJSON
{
	/// <summary>
	/// A JSON value. Indexing a key or position that is not there gives a placeholder that compares
	/// equal to null and, when a value is set on it, adds that value to its parent.
	/// </summary>
	public abstract class JSONNode
	{
		private static readonly Dictionary<string, JSONNode> s_NoMembers = new Dictionary<string, JSONNode>();

		/// <summary>
		/// Reading a key on a plain value gives a placeholder and setting one throws in this stub,
		/// while SimpleJSON's base node returns null and ignores the set.
		/// </summary>
		public virtual JSONNode this[string _key]
		{
			get { return new JSONLazyCreator(this, _key); }
			set { throw new JSONException("Cannot set member '" + _key + "' on " + GetType().Name); }
		}

		public virtual JSONNode this[int _index]
		{
			get { return new JSONLazyCreator(this, null); }
			set { throw new JSONException("Cannot set element " + _index + " on " + GetType().Name); }
		}

		public virtual int Count
		{
			get { return 0; }
		}

		public virtual Dictionary<string, JSONNode>.KeyCollection Keys
		{
			get { return s_NoMembers.Keys; }
		}

		public virtual IEnumerable<KeyValuePair<string, JSONNode>> Kvps
		{
			get { return s_NoMembers; }
		}

		/// <summary>True only for the placeholder of a member that is not there.</summary>
		internal virtual bool IsMissing
		{
			get { return false; }
		}

		/// <summary>
		/// Adding to a plain value throws in this stub, while SimpleJSON's base Add ignores the
		/// item.
		/// </summary>
		public virtual void Add(string _key, JSONNode _item)
		{
			throw new JSONException("Cannot add to " + GetType().Name);
		}

		public void Add(JSONNode _item)
		{
			Add(null, _item);
		}

		/// <summary>The text of a plain value; empty for objects, arrays and missing members.</summary>
		public virtual string Value
		{
			get { return ""; }
			// For an object or array, setting Value reaches SetData and throws in this stub, while
			// SimpleJSON ignores the set.
			set { SetData(new JSONData(value)); }
		}

		/// <summary>Turns this node into the given plain value (or adds it, for a missing member).</summary>
		internal virtual void SetData(JSONData _data)
		{
			throw new JSONException("Cannot set a value on " + GetType().Name);
		}

		/// <summary>
		/// Text that is no number throws in this stub, where SimpleJSON gives 0. Reading a missing
		/// member gives 0 here without adding it, while SimpleJSON's placeholder adds the member
		/// with 0 when read.
		/// </summary>
		public int AsInt
		{
			get { return (int)JSONData.ToLong(Value); }
			set { SetData(new JSONData(value)); }
		}

		public float AsFloat
		{
			get { return (float)JSONData.ToDouble(Value); }
			set { SetData(new JSONData(value)); }
		}

		public bool AsBool
		{
			// Text other than true or false is read as a number in this stub, so "0" is false and
			// other text throws; SimpleJSON treats any non-empty text as true.
			get { return JSONData.ToBool(Value); }
			set { SetData(new JSONData(value)); }
		}

		public JSONArray AsArray
		{
			get { return this as JSONArray; }
		}

		/// <summary>The member _key; throws JSONException when it is not there.</summary>
		public JSONNode GetProp(string _key)
		{
			JSONNode node = this[_key];
			if (node == null)
			{
				throw new JSONException("Missing member '" + _key + "' in " + ToString());
			}
			return node;
		}

		public int GetProp(string _key, int _default)
		{
			JSONNode node = this[_key];
			return node == null ? _default : node.AsInt;
		}

		public float GetProp(string _key, float _default)
		{
			JSONNode node = this[_key];
			return node == null ? _default : node.AsFloat;
		}

		public string GetProp(string _key, string _default)
		{
			JSONNode node = this[_key];
			return node == null ? _default : node.Value;
		}

		/// <summary>Writes the node as compact JSON text.</summary>
		internal abstract void Write(StringBuilder _sb);

		public override string ToString()
		{
			StringBuilder sb = new StringBuilder();
			Write(sb);
			return sb.ToString();
		}

		public static implicit operator JSONNode(string _value)
		{
			return _value == null ? null : new JSONData(_value);
		}

		public static implicit operator string(JSONNode _node)
		{
			return _node == null ? null : _node.Value;
		}

		private static bool IsNullOrMissing(object _o)
		{
			JSONNode node = _o as JSONNode;
			return ReferenceEquals(_o, null) || (!ReferenceEquals(node, null) && node.IsMissing);
		}

		/// <summary>
		/// Against a string this compares the node's text in this stub, while SimpleJSON compares
		/// by reference, apart from a placeholder compared with null.
		/// </summary>
		public static bool operator ==(JSONNode _a, object _b)
		{
			bool aNull = IsNullOrMissing(_a);
			bool bNull = IsNullOrMissing(_b);
			if (aNull || bNull)
			{
				return aNull && bNull;
			}
			string text = _b as string;
			if (text != null)
			{
				return _a.Value == text;
			}
			return ReferenceEquals(_a, _b);
		}

		public static bool operator !=(JSONNode _a, object _b)
		{
			return !(_a == _b);
		}

		public override bool Equals(object _o)
		{
			return this == _o;
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		/// <summary>Parses JSON text; null when the text is empty or is no valid JSON.</summary>
		public static JSONNode Parse(string _json)
		{
			// Malformed text gives null in this stub, while SimpleJSON's parser throws an
			// exception on some malformed text, such as unbalanced quotes.
			if (_json == null)
			{
				return null;
			}
			try
			{
				int pos = 0;
				SkipSpace(_json, ref pos);
				if (pos >= _json.Length)
				{
					return null;
				}
				JSONNode result = ParseValue(_json, ref pos);
				SkipSpace(_json, ref pos);
				return pos == _json.Length ? result : null;
			}
			catch (JSONException)
			{
				return null;
			}
		}

		private static void SkipSpace(string _s, ref int _pos)
		{
			while (_pos < _s.Length && char.IsWhiteSpace(_s[_pos]))
			{
				_pos++;
			}
		}

		private static void Expect(string _s, ref int _pos, char _c)
		{
			SkipSpace(_s, ref _pos);
			if (_pos >= _s.Length || _s[_pos] != _c)
			{
				throw new JSONException("Expected '" + _c + "' at " + _pos);
			}
			_pos++;
		}

		private static JSONNode ParseValue(string _s, ref int _pos)
		{
			SkipSpace(_s, ref _pos);
			if (_pos >= _s.Length)
			{
				throw new JSONException("Unexpected end of JSON");
			}
			char c = _s[_pos];
			if (c == '{')
			{
				JSONClass obj = new JSONClass();
				_pos++;
				SkipSpace(_s, ref _pos);
				if (_pos < _s.Length && _s[_pos] == '}')
				{
					_pos++;
					return obj;
				}
				while (true)
				{
					SkipSpace(_s, ref _pos);
					if (_pos >= _s.Length || _s[_pos] != '"')
					{
						throw new JSONException("Expected a member name at " + _pos);
					}
					string key = ParseString(_s, ref _pos);
					Expect(_s, ref _pos, ':');
					obj[key] = ParseValue(_s, ref _pos);
					SkipSpace(_s, ref _pos);
					if (_pos < _s.Length && _s[_pos] == ',')
					{
						_pos++;
						continue;
					}
					Expect(_s, ref _pos, '}');
					return obj;
				}
			}
			if (c == '[')
			{
				JSONArray arr = new JSONArray();
				_pos++;
				SkipSpace(_s, ref _pos);
				if (_pos < _s.Length && _s[_pos] == ']')
				{
					_pos++;
					return arr;
				}
				while (true)
				{
					arr.Add(ParseValue(_s, ref _pos));
					SkipSpace(_s, ref _pos);
					if (_pos < _s.Length && _s[_pos] == ',')
					{
						_pos++;
						continue;
					}
					Expect(_s, ref _pos, ']');
					return arr;
				}
			}
			if (c == '"')
			{
				return new JSONData(ParseString(_s, ref _pos));
			}
			int start = _pos;
			while (_pos < _s.Length && (char.IsLetterOrDigit(_s[_pos]) || _s[_pos] == '-' || _s[_pos] == '+' || _s[_pos] == '.'))
			{
				_pos++;
			}
			string token = _s.Substring(start, _pos - start);
			if (token == "true" || token == "false")
			{
				return new JSONData(token == "true");
			}
			if (token == "null")
			{
				return JSONData.CreateNull();
			}
			double number;
			if (token.Length > 0 && double.TryParse(token, NumberStyles.Float, CultureInfo.InvariantCulture, out number))
			{
				return JSONData.CreateNumber(token);
			}
			throw new JSONException("Unexpected '" + (token.Length > 0 ? token : c.ToString()) + "' at " + start);
		}

		private static string ParseString(string _s, ref int _pos)
		{
			StringBuilder sb = new StringBuilder();
			_pos++;
			while (_pos < _s.Length)
			{
				char c = _s[_pos++];
				if (c == '"')
				{
					return sb.ToString();
				}
				if (c != '\\')
				{
					sb.Append(c);
					continue;
				}
				if (_pos >= _s.Length)
				{
					break;
				}
				char e = _s[_pos++];
				switch (e)
				{
					case 'b': sb.Append('\b'); break;
					case 'f': sb.Append('\f'); break;
					case 'n': sb.Append('\n'); break;
					case 'r': sb.Append('\r'); break;
					case 't': sb.Append('\t'); break;
					case 'u':
						int code;
						if (_pos + 4 > _s.Length || !int.TryParse(_s.Substring(_pos, 4), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out code))
						{
							throw new JSONException("Bad \\u escape at " + _pos);
						}
						sb.Append((char)code);
						_pos += 4;
						break;
					default: sb.Append(e); break;
				}
			}
			throw new JSONException("Unterminated string");
		}

		internal static void WriteString(StringBuilder _sb, string _text)
		{
			_sb.Append('"');
			foreach (char c in _text)
			{
				switch (c)
				{
					case '"': _sb.Append("\\\""); break;
					case '\\': _sb.Append("\\\\"); break;
					case '\n': _sb.Append("\\n"); break;
					case '\r': _sb.Append("\\r"); break;
					case '\t': _sb.Append("\\t"); break;
					case '\b': _sb.Append("\\b"); break;
					case '\f': _sb.Append("\\f"); break;
					default:
						if (c < ' ')
						{
							_sb.Append("\\u").Append(((int)c).ToString("x4", CultureInfo.InvariantCulture));
						}
						else
						{
							_sb.Append(c);
						}
						break;
				}
			}
			_sb.Append('"');
		}
	}
}
