using System;
using UnityEngine;

namespace Dralavia.Xml
{
	/// <summary>
	/// Reads typed attribute values of XML nodes and writes attributes. Each Parse method returns
	/// false, and gives the type's default, when the attribute is missing or does not parse; a
	/// missing attribute is logged unless _bOptional is set.
	/// </summary>
	public static class XmlHelper
	{
		public static XmlDocument LoadXml(string _Path)
		{
			XmlDocument doc = new XmlDocument();
			doc.Load(_Path);
			return doc;
		}

		public static void AddAttribute(XmlNode _Node, string _Name, string _Value)
		{
			XmlAttribute attribute = new XmlAttribute(_Node);
			attribute.Name = _Name;
			attribute.InnerText = _Value;
			_Node.AddAttribute(attribute);
		}

		public static bool ParseString(XmlNode _Node, string _Name, out string _Value)
		{
			return ParseString(_Node, _Name, out _Value, false);
		}

		public static bool ParseString(XmlNode _Node, string _Name, out string _Value, bool _bOptional)
		{
			XmlAttribute attribute = _Node.Attributes[_Name];
			if (attribute == null)
			{
				if (!_bOptional)
				{
					CDralaviaDebug.LogWarning("XmlHelper: attribute '" + _Name + "' missing on node '" + _Node.Name + "'");
				}
				_Value = null;
				return false;
			}
			_Value = attribute.InnerText;
			return true;
		}

		public static bool ParseInt(XmlNode _Node, string _Name, out int _Value)
		{
			string text;
			_Value = 0;
			return ParseString(_Node, _Name, out text) && CNumberParser.TryParseInt(text, out _Value);
		}

		public static bool ParseFloat(XmlNode _Node, string _Name, out float _Value)
		{
			string text;
			_Value = 0.0f;
			return ParseString(_Node, _Name, out text) && CNumberParser.TryParseFloat(text, out _Value);
		}

		/// <summary>
		/// Reads "True"/"False" in any case, and "1"/"0".
		/// </summary>
		public static bool ParseBool(XmlNode _Node, string _Name, out bool _Value)
		{
			string text;
			_Value = false;
			if (!ParseString(_Node, _Name, out text))
			{
				return false;
			}
			if (text == "1" || text == "0")
			{
				_Value = text == "1";
				return true;
			}
			return bool.TryParse(text, out _Value);
		}

		public static bool ParseEnum<T>(XmlNode _Node, string _Name, out T _Value) where T : struct
		{
			string text;
			_Value = default(T);
			return ParseString(_Node, _Name, out text) && Enum.TryParse<T>(text, out _Value);
		}

		/// <summary>
		/// Reads the form Vector3.ToString writes, "(x, y, z)".
		/// </summary>
		public static bool ParseVector3(XmlNode _Node, string _Name, out Vector3 _Value)
		{
			float[] parts;
			_Value = Vector3.zero;
			if (!ParseFloats(_Node, _Name, 3, out parts))
			{
				return false;
			}
			_Value = new Vector3(parts[0], parts[1], parts[2]);
			return true;
		}

		/// <summary>
		/// Reads the form Vector2.ToString writes, "(x, y)".
		/// </summary>
		public static bool ParseVector2(XmlNode _Node, string _Name, out Vector2 _Value)
		{
			float[] parts;
			_Value = Vector2.zero;
			if (!ParseFloats(_Node, _Name, 2, out parts))
			{
				return false;
			}
			_Value = new Vector2(parts[0], parts[1]);
			return true;
		}

		private static bool ParseFloats(XmlNode _Node, string _Name, int _Count, out float[] _Values)
		{
			string text;
			_Values = null;
			if (!ParseString(_Node, _Name, out text))
			{
				return false;
			}
			string[] parts = text.Trim().TrimStart('(').TrimEnd(')').Split(',');
			if (parts.Length != _Count)
			{
				return false;
			}
			_Values = new float[_Count];
			for (int i = 0; i < _Count; ++i)
			{
				if (!CNumberParser.TryParseFloat(parts[i], out _Values[i]))
				{
					return false;
				}
			}
			return true;
		}
	}
}
