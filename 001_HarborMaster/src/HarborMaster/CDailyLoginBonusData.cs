namespace HarborMaster
{
	public class CDailyLoginBonusData
	{
		public bool bonusAvailable;
		public int numDaysOmitted;
		/// <summary>
		/// -1 until a level is assigned, so it is not a valid index.
		/// </summary>
		public int currentBonusLevel = -1;	// the level is the index in the CDailyLoginBonusLevelDescription list

		public CDailyLoginBonusData()
		{
		}
	}
}
