using System;

namespace Dralavia.Utils
{
	/// <summary>
	/// Whole numbers from min to maxInclusive; a draw picks each with equal chance
	/// (UnityEngine.Random). Text form (global type "IntRange" and amount attributes): "5" or
	/// "3-7"; a leading '-' is a sign, so "-5--2" is -5 to -2.
	/// </summary>
	public class IntRange : IRandomProvider<int>
	{
		public static readonly IntRange ZERO = new IntRange(0, 0);
		public static readonly IntRange ONE = new IntRange(1, 1);

		public readonly int min;
		public readonly int maxInclusive;

		public IntRange(int _min, int _maxInclusive)
		{
			min = _min;
			maxInclusive = _maxInclusive;
		}

		public int GetRandomValue()
		{
			return UnityEngine.Random.Range(min, maxInclusive + 1);
		}

		public static IntRange Parse(string _string)
		{
			string text = _string.Trim();
			int separator = text.Length > 1 ? text.IndexOf('-', 1) : -1;
			if (separator < 0)
			{
				int value = int.Parse(text);
				return new IntRange(value, value);
			}
			int low = int.Parse(text.Substring(0, separator).Trim());
			int high = int.Parse(text.Substring(separator + 1).Trim());
			if (high < low)
			{
				throw new FormatException("IntRange: maximum below minimum in '" + _string + "'");
			}
			return new IntRange(low, high);
		}

		/// <summary>
		/// The text form that Parse reads back.
		/// </summary>
		public string ToParseableString()
		{
			return min == maxInclusive ? min.ToString() : min + "-" + maxInclusive;
		}
	}
}
