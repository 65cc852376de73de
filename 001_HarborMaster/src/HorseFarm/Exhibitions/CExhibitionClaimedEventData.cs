/*
 * Carries a claimed link's outcome, its main reward and whether the optional reward was gained.
 */
using UnityEngine;

namespace HorseFarm.Exhibitions
{
	public class CExhibitionClaimedEventData : CEventNodeBase.IEventData
	{
		public CExhibitionLink ExhibLink;
		public bool bWon;
		public CResourceTable Reward = new CResourceTable();
		public bool bOptionalRewardGained;
	}
}
