namespace Dralavia.Utils
{
	/// <summary>
	/// Weighted set of names (global type "StringSet"), e.g. "REWARD_XP:50,REWARD_RC:50".
	/// </summary>
	public class CWeightedStringSet : CWeightedSet<string>
	{
		public static CWeightedStringSet Parse(string _string)
		{
			CWeightedStringSet set = new CWeightedStringSet();
			set.FromString(_string);
			return set;
		}

		protected override string ParseElement(string _string)
		{
			return _string;
		}

		public CWeightedStringSet Clone()
		{
			return CWeightedStringSet.Parse(this.ToString());
		}
	}
}
