/*
 * Weighted set of floats parsed from text with the invariant culture, so a value such as 0.5 reads
 * the same under any system locale.
 */
using System.Collections.Generic;
namespace Dralavia.Utils
{
	public class CWeightedFloatSet : CWeightedSet<float>
	{
		public static CWeightedFloatSet Parse(string _string)
		{
			CWeightedFloatSet cWeightedFloatSet = new CWeightedFloatSet();
			cWeightedFloatSet.FromString(_string);
			return cWeightedFloatSet;
		}
		protected override float ParseElement(string _string)
		{
			return float.Parse(_string, System.Globalization.CultureInfo.InvariantCulture);
		}
		/// <summary>
		/// Clone round-trips through ToString and Parse, while Duplicate copies the element pairs
		/// directly without going through text.
		/// </summary>
		public CWeightedFloatSet Clone()
		{
			return CWeightedFloatSet.Parse(this.ToString());
		}
		public CWeightedFloatSet Duplicate()
		{
			CWeightedFloatSet cWeightedFloatSet = new CWeightedFloatSet();
			foreach (KeyValuePair<float, float> current in this.m_elements)
			{
				cWeightedFloatSet.AddElement(current.Key, current.Value);
			}
			return cWeightedFloatSet;
		}
	}
}
