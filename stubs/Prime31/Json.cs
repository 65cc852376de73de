// Stands in for Prime31's Json helper: encode writes an object as JSON text (dictionaries, lists, strings, numbers, and other objects by their public fields).
using System;
using System.Collections;
using System.Globalization;
using System.Reflection;
using System.Text;

namespace Prime31
{
	public static class Json
	{
		public static string encode(object _obj)
		{
			StringBuilder sb = new StringBuilder();
			Write(sb, _obj);
			return sb.ToString();
		}

		private static void Write(StringBuilder _sb, object _obj)
		{
			if (_obj == null)
			{
				_sb.Append("null");
			}
			else if (_obj is string || _obj is char || _obj is Enum)
			{
				WriteString(_sb, _obj.ToString());
			}
			else if (_obj is bool)
			{
				_sb.Append((bool)_obj ? "true" : "false");
			}
			else if (_obj is IConvertible)
			{
				_sb.Append(Convert.ToString(_obj, CultureInfo.InvariantCulture));
			}
			else if (_obj is IDictionary)
			{
				IDictionary dict = (IDictionary)_obj;
				_sb.Append('{');
				bool first = true;
				foreach (DictionaryEntry entry in dict)
				{
					if (!first)
						_sb.Append(',');
					first = false;
					WriteString(_sb, entry.Key.ToString());
					_sb.Append(':');
					Write(_sb, entry.Value);
				}
				_sb.Append('}');
			}
			else if (_obj is IEnumerable)
			{
				_sb.Append('[');
				bool first = true;
				foreach (object item in (IEnumerable)_obj)
				{
					if (!first)
						_sb.Append(',');
					first = false;
					Write(_sb, item);
				}
				_sb.Append(']');
			}
			else
			{
				_sb.Append('{');
				bool first = true;
				foreach (FieldInfo field in _obj.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
				{
					if (!first)
						_sb.Append(',');
					first = false;
					WriteString(_sb, field.Name);
					_sb.Append(':');
					Write(_sb, field.GetValue(_obj));
				}
				_sb.Append('}');
			}
		}

		private static void WriteString(StringBuilder _sb, string _text)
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
					default:
						if (c < ' ')
							_sb.Append("\\u").Append(((int)c).ToString("x4", CultureInfo.InvariantCulture));
						else
							_sb.Append(c);
						break;
				}
			}
			_sb.Append('"');
		}
	}
}
