using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using HorseFarm;

namespace Dralavia.Utils
{
	/// <summary>
	/// A set of values, each with a weight; GetRandomValue draws a value with a chance of its weight
	/// divided by the sum of all weights (UnityEngine.Random, so Random.InitState makes draws
	/// repeatable). Text form, as read from the data: elements separated by ',' or ';', each
	/// "value:weight" or a bare "value" of weight 1, e.g. "60:2,120:4" or "1001,1002".
	/// </summary>
	public abstract class CWeightedSet<T> : IRandomProvider<T>
	{
		/// <summary>
		/// Values in the order they were added, with their weights.
		/// </summary>
		protected Dictionary<T, float> m_elements = new Dictionary<T, float>();

		/// <summary>
		/// Parses one value of the text form.
		/// </summary>
		protected abstract T ParseElement(string _string);

		public ICollection<T> Elements
		{
			get { return m_elements.Keys; }
		}

		public bool HasValues()
		{
			return m_elements.Count > 0;
		}

		/// <summary>
		/// Adds the value with the weight; a value already present gets the weight added to its own.
		/// </summary>
		public void AddElement(T _value, float _weight)
		{
			float weight;
			if (m_elements.TryGetValue(_value, out weight))
			{
				m_elements[_value] = weight + _weight;
			}
			else
			{
				m_elements.Add(_value, _weight);
			}
		}

		public void RemoveElement(T _value)
		{
			m_elements.Remove(_value);
		}

		public bool TryRemoveElement(T _value)
		{
			return m_elements.Remove(_value);
		}

		/// <summary>
		/// The weight of the value, 0 when it is not in the set.
		/// </summary>
		public float GetElementWeight(T _value)
		{
			float weight;
			return m_elements.TryGetValue(_value, out weight) ? weight : 0f;
		}

		public void RemoveWeightsLessOrEqual(float _weight)
		{
			List<T> remove = new List<T>();
			foreach (KeyValuePair<T, float> element in m_elements)
			{
				if (element.Value <= _weight)
				{
					remove.Add(element.Key);
				}
			}
			foreach (T key in remove)
			{
				m_elements.Remove(key);
			}
		}

		/// <summary>
		/// Keeps only the values that the white list holds.
		/// </summary>
		public void RemoveAllNotOnWhiteList(ICollection<T> _whiteList)
		{
			List<T> remove = new List<T>();
			foreach (T key in m_elements.Keys)
			{
				if (!_whiteList.Contains(key))
				{
					remove.Add(key);
				}
			}
			foreach (T key in remove)
			{
				m_elements.Remove(key);
			}
		}

		protected float TotalWeight
		{
			get
			{
				float total = 0f;
				foreach (float weight in m_elements.Values)
				{
					total += weight;
				}
				return total;
			}
		}

		/// <summary>
		/// Draws one value by weight. An empty set, or one without positive weights, throws.
		/// </summary>
		public T GetRandomValue()
		{
			float total = TotalWeight;
			if (m_elements.Count == 0 || total <= 0f)
			{
				throw new InvalidOperationException("CWeightedSet: no value to draw from " + ToString());
			}
			float pick = UnityEngine.Random.value * total;
			T last = default(T);
			foreach (KeyValuePair<T, float> element in m_elements)
			{
				if (element.Value <= 0f)
				{
					continue;
				}
				last = element.Key;
				if (pick < element.Value)
				{
					return element.Key;
				}
				pick -= element.Value;
			}
			// Rounding can leave pick at the very end of the range: that belongs to the last value.
			return last;
		}

		/// <summary>
		/// Checks that the weights add up to _total (to 0.001).
		/// </summary>
		public bool ValidateTotalWidthMatch(float _total, bool _throwException = false, string _info = "")
		{
			float total = TotalWeight;
			if (Math.Abs(total - _total) > 0.001f)
			{
				return Fail(_throwException, _info + ": weights add up to " + total.ToString(CultureInfo.InvariantCulture) + ", not " + _total.ToString(CultureInfo.InvariantCulture) + " (" + ToString() + ")");
			}
			return true;
		}

		/// <summary>
		/// Checks that every value is one of _allowed.
		/// </summary>
		public bool ValidateItems(T[] _allowed, bool _throwException = false, string _info = "")
		{
			foreach (T key in m_elements.Keys)
			{
				if (Array.IndexOf(_allowed, key) < 0)
				{
					return Fail(_throwException, _info + ": value " + key + " is not allowed (" + ToString() + ")");
				}
			}
			return true;
		}

		protected bool Fail(bool _throwException, string _message)
		{
			if (_throwException)
			{
				throw new GameConfigException(_message);
			}
			CDralaviaDebug.LogError(_message);
			return false;
		}

		/// <summary>
		/// Replaces the content with the elements of the text form.
		/// </summary>
		public void FromString(string _string)
		{
			m_elements.Clear();
			if (string.IsNullOrEmpty(_string))
			{
				return;
			}
			foreach (string part in _string.Split(new char[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries))
			{
				string element = part.Trim();
				if (element.Length == 0)
				{
					continue;
				}
				int colon = element.LastIndexOf(':');
				if (colon < 0)
				{
					AddElement(ParseElement(element), 1f);
				}
				else
				{
					AddElement(ParseElement(element.Substring(0, colon).Trim()), float.Parse(element.Substring(colon + 1).Trim(), CultureInfo.InvariantCulture));
				}
			}
		}

		/// <summary>
		/// The text form "value:weight,value:weight", which FromString reads back.
		/// </summary>
		public override string ToString()
		{
			StringBuilder builder = new StringBuilder();
			foreach (KeyValuePair<T, float> element in m_elements)
			{
				if (builder.Length > 0)
				{
					builder.Append(',');
				}
				builder.Append(Convert.ToString(element.Key, CultureInfo.InvariantCulture));
				builder.Append(':');
				builder.Append(element.Value.ToString(CultureInfo.InvariantCulture));
			}
			return builder.ToString();
		}
	}
}
