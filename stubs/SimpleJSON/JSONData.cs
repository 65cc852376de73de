// Stands in for the SimpleJSON library's node classes: a plain value (string, number, true/false or null).
using System.Globalization;
using System.Text;

namespace SimpleJSON
{
	public class JSONData : JSONNode
	{
		private enum EKind
		{
			String,
			Number,
			Bool,
			Null
		}

		private string m_Text;
		private EKind m_Kind;

		public JSONData(string _value)
		{
			// A JSON null reads as the text "null", which is how callers recognise it.
			m_Text = _value ?? "null";
			m_Kind = _value == null ? EKind.Null : EKind.String;
		}

		public JSONData(int _value)
		{
			m_Text = _value.ToString(CultureInfo.InvariantCulture);
			m_Kind = EKind.Number;
		}

		public JSONData(float _value) : this((double)_value, _value.ToString(CultureInfo.InvariantCulture))
		{
		}

		public JSONData(bool _value)
		{
			m_Text = _value ? "true" : "false";
			m_Kind = EKind.Bool;
		}

		private JSONData(double _value, string _text)
		{
			m_Text = _text;
			// NaN and the infinities have no JSON number form; they are kept as text.
			m_Kind = double.IsNaN(_value) || double.IsInfinity(_value) ? EKind.String : EKind.Number;
		}

		internal static JSONData CreateNumber(string _text)
		{
			JSONData data = new JSONData(_text);
			data.m_Kind = EKind.Number;
			return data;
		}

		internal static JSONData CreateNull()
		{
			return new JSONData((string)null);
		}

		public override string Value
		{
			get { return m_Text; }
			set
			{
				m_Text = value ?? "null";
				m_Kind = value == null ? EKind.Null : EKind.String;
			}
		}

		internal override void SetData(JSONData _data)
		{
			m_Text = _data.m_Text;
			m_Kind = _data.m_Kind;
		}

		internal override void Write(StringBuilder _sb)
		{
			switch (m_Kind)
			{
				case EKind.String: WriteString(_sb, m_Text); break;
				case EKind.Null: _sb.Append("null"); break;
				default: _sb.Append(m_Text); break;
			}
		}

		/// <summary>A value's text as a whole number; empty text reads as 0, other text that is no number throws.</summary>
		internal static long ToLong(string _text)
		{
			long result;
			if (long.TryParse(_text, NumberStyles.Integer, CultureInfo.InvariantCulture, out result))
			{
				return result;
			}
			return (long)ToDouble(_text);
		}

		/// <summary>A value's text as a number; empty text reads as 0, other text that is no number throws.</summary>
		internal static double ToDouble(string _text)
		{
			double result;
			if (string.IsNullOrEmpty(_text))
			{
				return 0;
			}
			if (double.TryParse(_text, NumberStyles.Float, CultureInfo.InvariantCulture, out result))
			{
				return result;
			}
			if (_text == "true" || _text == "false")
			{
				return _text == "true" ? 1 : 0;
			}
			throw new JSONException("'" + _text + "' is no number");
		}

		/// <summary>A value's text as true/false; a number is true when not 0, empty text is false.</summary>
		internal static bool ToBool(string _text)
		{
			bool result;
			if (bool.TryParse(_text, out result))
			{
				return result;
			}
			return ToDouble(_text) != 0;
		}
	}
}
