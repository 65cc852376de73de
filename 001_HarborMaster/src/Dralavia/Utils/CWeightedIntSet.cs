using System.Collections.Generic;

namespace Dralavia.Utils
{
	/// <summary>
	/// Weighted set of whole numbers (global type "IntSet"), e.g. "0:50,1:50".
	/// </summary>
	public class CWeightedIntSet : CWeightedSet<int>
	{
		public static CWeightedIntSet Parse(string _string)
		{
			CWeightedIntSet set = new CWeightedIntSet();
			set.FromString(_string);
			return set;
		}

		protected override int ParseElement(string _string)
		{
			return int.Parse(_string);
		}

		public CWeightedIntSet Duplicate()
		{
			CWeightedIntSet set = new CWeightedIntSet();
			foreach (KeyValuePair<int, float> current in m_elements)
			{
				set.AddElement(current.Key, current.Value);
			}
			return set;
		}

		/// <summary>
		/// Checks that every value lies in [_min, _max].
		/// </summary>
		public bool ValidateKeyRange(int _min, int _max, bool _throwException = false, string _info = "")
		{
			foreach (int key in m_elements.Keys)
			{
				if (key < _min || key > _max)
				{
					return Fail(_throwException, _info + ": value " + key + " is outside [" + _min + ", " + _max + "] (" + ToString() + ")");
				}
			}
			return true;
		}
	}
}
