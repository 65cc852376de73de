/*
 * Holds the parts of a win chance as plain fields: the base chance sums the first two, the bonus
 * is the optional part, and the total adds all four.
 */
namespace HorseFarm.Exhibitions
{
	public class CExhibitionWinChanceData
	{
		public float fChanceReq1 = 0;
		public float fChanceReq2 = 0;
		public float fChanceOpt = 0;
		public float fChanceItems = 0;

		public CExhibitionWinChanceData()
		{
			//empty
		}

		public float GetBaseChance()
		{
			return (fChanceReq1 + fChanceReq2);
		}

		public float GetBonusChance()
		{
			return (fChanceOpt);
		}

		public float GetItemsChance()
		{
			return (fChanceItems);
		}

		public float GetTotalChance()
		{
			return (fChanceReq1 + fChanceReq2 + fChanceOpt + fChanceItems);
		}
	}
}
