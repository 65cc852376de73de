/*
 * Lists each category of serialized entity. The SerializedEntityCategory attribute tags each one
 * with a short key string and the class that holds its serialized data. The keys shown are all
 * distinct, but one class can serve more than one category, so the key, not the class, tells
 * categories apart.
 */
using System.Security.Cryptography;

using HarborMaster;
using HarborMaster.Generals;

using Dralavia;
using Dralavia.Logging;
using Dralavia.Utils;

using SimpleJSON;

using Ms = SimpleJSON;


/// <summary>
/// Members have no explicit values, so each takes its position starting from 0; inserting or
/// reordering members renumbers every member after it.
/// </summary>
public enum ESerializedEntityCategory {
	[SerializedEntityCategory("d", typeof(CSerializedPlayer))]
	PLAYER,
	[SerializedEntityCategory("str", typeof(CSerializedStreet))]
	STREETS,
	[SerializedEntityCategory("wlk", typeof(CSerializedWishLink))]
	WISHLINK,
	[SerializedEntityCategory("h", typeof(CSerializedHomeTownData))]
	HOMETOWN,
	[SerializedEntityCategory("x", typeof(CSerializedPreferences))]
	PREFERENCES,
	[SerializedEntityCategory("st", typeof(CSerializedStatisticsData))]
	STATISTICS,
	[SerializedEntityCategory("b", typeof(CSerializedStationary))]
	STATIONARY,
	[SerializedEntityCategory("z", typeof(CSerializedExpansionZone))]
	EXPANSION_ZONE,
	[SerializedEntityCategory("cha", typeof(CSerializedCharacter))]
	CHARACTER,
	[SerializedEntityCategory("p", typeof(CSerializedProducer))]
	PRODUCER,
	[SerializedEntityCategory("q", typeof(CSerializedQuest))]
	QUEST,
	[SerializedEntityCategory("a", typeof(HarborMaster.CSerializedAchievement))]
	ACHIEVEMENT,
	[SerializedEntityCategory("i", typeof(CSerializedInventoryEntry))]
	INVENTORY,
	[SerializedEntityCategory("v", typeof(CSerializedHelpAction))]
	HELP_ACTION,
	[SerializedEntityCategory("k", typeof(CSerializedKPI))]
	KPI,
	[SerializedEntityCategory("qt", typeof(CSerializedQuestTriggers))]
	QUESTTRIGGER,
	[SerializedEntityCategory("g", typeof(HarborMaster.CSerializedGarageEntity))]
	GARAGE_ENTITY,
	[SerializedEntityCategory("exh", typeof(HorseFarm.Exhibitions.CSerializedExhibition))]
	EXHIBITION,
	[SerializedEntityCategory("exl", typeof(HorseFarm.Exhibitions.CSerializedExhibitionLink))]
	EXHIBITION_LINK,
	/// <summary>
	/// Uses the same CSerializedInventoryEntry class as INVENTORY; only the key, "exi" rather than
	/// "i", separates the two categories.
	/// </summary>
	[SerializedEntityCategory("exi", typeof(CSerializedInventoryEntry))]
	EXHIBITION_INVENTORY,
	[SerializedEntityCategory("oho", typeof(CSerializedOldHorse))]
	OLDHORSE,
	[SerializedEntityCategory("dlvr", typeof(CSerializedDelivery))]
	DELIVERY
}
