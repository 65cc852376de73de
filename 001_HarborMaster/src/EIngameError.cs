namespace CRDataModel
{
	/// <summary>
	/// Results of the in-game checks (assigning characters, buying, producing). The attribute gives
	/// each a priority, by which CIngameError keeps the more telling of two errors, and the loca id
	/// of the message shown to the player (0: none). Success values have priority 0.
	/// </summary>
	public enum EIngameError
	{
		[CIngameBaseError(0, 0)]		NOERROR,
		[CIngameBaseError(0, 0)]		SUCCESS,
		[CIngameBaseError(5, 11600)]	UNKNOWN,
		[CIngameBaseError(5, 11601)]	FAILED,
		[CIngameBaseError(10, 11602)]	WRONG_BUILDING,
		[CIngameBaseError(10, 11603)]	NO_BUILDING,
		[CIngameBaseError(10, 11604)]	NO_FREE_PRODUCER,
		[CIngameBaseError(10, 11605)]	PRODUCT_NOT_AVAILABLE,
		[CIngameBaseError(10, 11606)]	CANT_PRODUCE_STOCK_FULL,
		[CIngameBaseError(10, 11607)]	NOT_PREFERED_HORSE,
		[CIngameBaseError(10, 11608)]	NO_PREFERED_HORSE_AVAILABLE,
		[CIngameBaseError(10, 11609)]	NO_NORMAL_HORSE_AVAILABLE,
		[CIngameBaseError(10, 11610)]	NO_PONY_STROKE_AVAILABLE,
		[CIngameBaseError(10, 11611)]	LODGE_IS_DIRTY,
		[CIngameBaseError(10, 11612)]	ISHORSEHOME,
		[CIngameBaseError(10, 11613)]	INVALID_NAME,
		// A full building reports its slot and level troubles at the same priority, so the first
		// one found is kept.
		[CIngameBaseError(20, 11614)]	NO_FREE_SLOT,
		[CIngameBaseError(20, 11615)]	BUILDINGLEVEL_LOW,
		[CIngameBaseError(20, 11616)]	HORSELEVEL_LOW,
		[CIngameBaseError(21, 11617)]	NO_BUYABLE_SLOT,
		[CIngameBaseError(21, 11618)]	NOT_BUYABLE_SLOT_LVL,
		[CIngameBaseError(22, 11619)]	NO_BUYABLE_BUILDING,
		[CIngameBaseError(22, 11620)]	NO_BUYABLE_BUILDING_LVL,
		[CIngameBaseError(25, 11621)]	NO_BUILDING_AVAILABLE,
		[CIngameBaseError(30, 11622)]	BLD_IN_CONSTRUCTION,
	}
}
