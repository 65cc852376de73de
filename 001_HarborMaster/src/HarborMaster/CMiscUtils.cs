using System;
using System.Collections.Generic;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;

using CommonUnity;
using Dralavia.Xml;
using SimpleJSON;
using UnityEngine;

namespace HarborMaster
{
	/// <summary>
	/// Small helpers of the game: data file loading, checksums, logic stack queries and parsing.
	/// Request checksums are MD5(text + Calculate(NAME)) with Calculate as written below, which a
	/// server has to repeat.
	/// </summary>
	public static class CMiscUtils
	{
		/// <summary>
		/// Loads an XML data file (path as the callers write it, e.g.
		/// "Assets/Resources/Data/x.xml") and returns its root element.
		/// </summary>
		public static XmlElement LoadXmlFromFile(string _path)
		{
			XmlDocument doc = CDralaviaFileLoader.Instance.LoadXmlFile(_path);
			return doc.DocumentElement;
		}

		/// <summary>
		/// Loads a JSON data file from the resources and parses it.
		/// </summary>
		public static JSONNode LoadJSONFromFile(string _path)
		{
			TextAsset asset = CDralaviaFileLoader.Instance.LoadFile<TextAsset>(CDralaviaFileLoader.LoadMode.Resources, _path, typeof(TextAsset));
			return JSON.Parse(asset.text);
		}

		/// <summary>
		/// Lower-case hex MD5 of the UTF-8 bytes of the text.
		/// </summary>
		public static string MD5(string _text)
		{
			using (System.Security.Cryptography.MD5 md5 = System.Security.Cryptography.MD5.Create())
			{
				byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(_text));
				StringBuilder builder = new StringBuilder(hash.Length * 2);
				foreach (byte b in hash)
				{
					builder.Append(b.ToString("x2"));
				}
				return builder.ToString();
			}
		}

		/// <summary>
		/// The checksum key of a service, derived from its name: MD5 of the name followed by the
		/// name reversed.
		/// </summary>
		public static string Calculate(string _name)
		{
			char[] reversed = _name.ToCharArray();
			Array.Reverse(reversed);
			return MD5(_name + new string(reversed));
		}

		/// <summary>
		/// The logic directly above _logic on the logic stack, null when it is the top one.
		/// </summary>
		public static CLogic FindChildLogic(CLogic _logic)
		{
			LinkedListNode<CLogic> node = CLogicManager.Instance.LogicList.Find(_logic);
			if (node == null || node.Next == null)
			{
				return null;
			}
			return node.Next.Value;
		}

		/// <summary>
		/// True when a started popup logic stands above the logic whose screen holds _transform
		/// (for an object of no screen: when any popup logic is open).
		/// </summary>
		public static bool IsAnyPopupLogicAbove(Transform _transform)
		{
			LinkedListNode<CLogic> node = CLogicManager.Instance.LogicList.Last;
			for (; node != null; node = node.Previous)
			{
				CLogicUGui logic = node.Value as CLogicUGui;
				if (logic != null && logic.GuiScreens != null)
				{
					bool owner = false;
					foreach (CUGuiScreen screen in logic.GuiScreens)
					{
						if (screen != null && _transform.IsChildOf(screen.transform))
						{
							owner = true;
							break;
						}
					}
					if (owner)
					{
						break;
					}
				}
			}

			LinkedListNode<CLogic> above = node == null ? CLogicManager.Instance.LogicList.First : node.Next;
			for (; above != null; above = above.Next)
			{
				CGuiLogicBase guiLogic = above.Value as CGuiLogicBase;
				if (guiLogic != null && guiLogic.IsPopup && guiLogic.m_bStarted)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Shuffles the list in place (UnityEngine.Random).
		/// </summary>
		public static void Shuffle<T>(List<T> _list)
		{
			for (int i = _list.Count - 1; i > 0; --i)
			{
				int j = UnityEngine.Random.Range(0, i + 1);
				T tmp = _list[i];
				_list[i] = _list[j];
				_list[j] = tmp;
			}
		}

		public static List<T> ToList<T>(IEnumerable<T> _items)
		{
			return new List<T>(_items);
		}

		public static T[] ToArray<T>(IEnumerable<T> _items)
		{
			return new List<T>(_items).ToArray();
		}

		public static bool ArraysEqual<T>(T[] _a, T[] _b)
		{
			if (_a == _b)
			{
				return true;
			}
			if (_a == null || _b == null || _a.Length != _b.Length)
			{
				return false;
			}
			EqualityComparer<T> comparer = EqualityComparer<T>.Default;
			for (int i = 0; i < _a.Length; ++i)
			{
				if (!comparer.Equals(_a[i], _b[i]))
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Replaces every markup tag (&lt;...&gt;) in the text with _replacement.
		/// </summary>
		public static string RemoveXmlMarkup(string _text, string _replacement)
		{
			if (_text == null)
			{
				return null;
			}
			return Regex.Replace(_text, "<[^>]*>", _replacement).Trim();
		}

		/// <summary>
		/// Parses "#RRGGBB" or "#RRGGBBAA" (the '#' may be left out); anything else gives black.
		/// </summary>
		public static Color ParseHTMLColor(string _html)
		{
			string hex = (_html ?? string.Empty).Trim().TrimStart('#');
			uint value;
			if ((hex.Length != 6 && hex.Length != 8) || !uint.TryParse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out value))
			{
				return Color.black;
			}
			if (hex.Length == 6)
			{
				value = (value << 8) | 0xFF;
			}
			return new Color(((value >> 24) & 0xFF) / 255f, ((value >> 16) & 0xFF) / 255f, ((value >> 8) & 0xFF) / 255f, (value & 0xFF) / 255f);
		}

		/// <summary>
		/// Splits a store price such as "€1,99", "1.99 $" or "USD 4.99" into its amount and the
		/// rest (the currency). The last '.' or ',' before two or fewer digits is the decimal
		/// separator.
		/// </summary>
		public static void ParseCurrencyString(string _price, out double _amount, out string _currencySymbol)
		{
			_amount = 0.0;
			_currencySymbol = string.Empty;
			if (string.IsNullOrEmpty(_price))
			{
				return;
			}
			Match match = Regex.Match(_price, @"\d[\d.,\s]*");
			if (!match.Success)
			{
				_currencySymbol = _price.Trim();
				return;
			}
			_currencySymbol = (_price.Substring(0, match.Index) + _price.Substring(match.Index + match.Length)).Trim();

			string number = Regex.Replace(match.Value, @"\s", string.Empty);
			int separator = number.LastIndexOfAny(new char[] { '.', ',' });
			string digits;
			if (separator >= 0 && number.Length - separator - 1 <= 2)
			{
				digits = number.Substring(0, separator).Replace(".", string.Empty).Replace(",", string.Empty) + "." + number.Substring(separator + 1);
			}
			else
			{
				digits = number.Replace(".", string.Empty).Replace(",", string.Empty);
			}
			double.TryParse(digits, NumberStyles.Float, CultureInfo.InvariantCulture, out _amount);
		}
	}
}
