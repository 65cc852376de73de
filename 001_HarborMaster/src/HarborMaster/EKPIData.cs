/*
 * Enumerates KPI event types and the reasons events were raised; both use NONE as -1, so the first
 * real member is 0.
 */
namespace HarborMaster
{
	namespace KPI
	{
		/// <summary>
		/// The possible types of KPI events. These types describe the type of resource/object for which this KPI event was created.
		/// </summary>
		public enum EKPIType
		{
		    NONE = -1,
		    /// <summary>
		    /// Values after RESOURCE follow declaration order, so WISH_ACTION_CLAIMED is 32;
		    /// inserting a member mid-list renumbers every type after it.
		    /// </summary>
		    RESOURCE = 0,
		    LEVELUP,
		    FRIENDSHIP_LEVELUP,
		    HARBOR_LEVELUP,
		    BUILDING_CONSTRUCTED,
		    BUILDING_DESTROYED,
		    BUILDING_UPGRADED,
		    SHIP_CONSTRUCTED,
		    SHIP_DESTROYED,
		    PRODUCER,
		    QUEST_COMPLETED,
		    COLLECTION,
		    TRAVEL,
		    EVB_CLAIMED,
		    TEMPORARY_SHIP_REMOVED,
		    RESOURCE_HARVESTED,
		    SHIP_CONSTRUCTION_COMPLETED,
		    TEMPORARY_SHIP_ADDED,
		    GARAGE_ENTRY_ADDED,
		    GARAGE_ENTRY_CLAIMED,
		    ENTITY_ADDED_FROM_GARAGE,
		    ENTITY_PUT_INTO_GARAGE,
		    DAILY_LOGIN,
		    QUEST_STARTED,
		    ZONE_UNLOCKED,
		    HORSE_SOLD,
		    HORSE_OLD,
		    EXHIBITION_STARTED,
		    EXHIBITION_FINISHED,
		    EXHIBITION_CLAIMED,
		    PREMIUM_PACKAGE_BOUGHT,
		    WISH_ACTION_STARTED,
		    WISH_ACTION_CLAIMED
		}
		
		
		/// <summary>
		/// The possible reasons which describe why an KPI event was created.
		/// </summary>
		public enum EKPIReason
		{
			NONE = -1,
			/// <summary>
			/// REASON_CHEAT takes 0 after NONE, and each reason below counts up by one, so
			/// REASON_TRAINING ends at 31.
			/// </summary>
			REASON_CHEAT,
			REASON_VISIT,
			REASON_QUEST,
			REASON_RESPAWN,
			REASON_PRODUCTION,
			REASON_COLLECTION,
			REASON_UPGRADE,
			REASON_BUILDING_CONSTRUCTION,
			REASON_SHIP_CONSTRUCTION,
			REASON_LEVELUP,
			REASON_SHIP_DEPART,
			REASON_SHORTEN_PRODUCTION,
			REASON_REFILL_ENERGY,
			REASON_TRADE_RC_To_VC,
			REASON_EVB_CLAIMED,
			REASON_ACHIEVEMENT,
			REASON_SELL_BUILDING,
			REASON_SELL_HORSE,
			REASON_WISH,
			REASON_SHORTEN_WISH,
			REASON_EXHIBITION_STARTED,
			REASON_BREEDING,
			REASON_EXHIB_ITEM_BOUGHT,
			REASON_EXHIB_ITEM_CONSUMED,
			REASON_EXHIB_REWARD,
			REASON_PREMIUM_PACKAGE_BOUGHT,
			REASON_FP_LEVELUP,
			REASON_CLAIMED_FROM_GARAGE,
			REASON_PERSONAL_BOUGHT,
			REASON_OFFLINE_CALCULATION,
			REASON_HORSE_REAGE,
			REASON_TRAINING,
			/// <summary>
			/// The explicit 40 leaves 32 to 39 unused. Members added before it take 32 onward, and
			/// adding more than eight would reach 40 and duplicate this value.
			/// </summary>
			REASON_DELIVERY = 40
		}
	}
}
