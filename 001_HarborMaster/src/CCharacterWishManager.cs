/*
 * Builds and answers lookups on the registry of character wishes, which are integers packed as
 * buildingId * 100 for a building wish and buildingId * 100 + a product offset for a product wish.
 * BuildWishData reads every entity description and the player level to fill the per-audience wish
 * lists, icon, reward and building-type maps. GenerateBuildingLevelList separately records which
 * levels each placed building has. GetRandomWish draws a wish and its level from these tables. The
 * CanRecieve and HasBuidling helpers decode a wish back to a building type and query live entities
 * through the entity manager.
 */
using System;
using System.Collections.Generic;
using Dralavia.Utils;

public class CCharacterWishManager
{
	/// <summary>
	/// Assigned by the constructor, so the most recently constructed manager is the one Instance
	/// returns.
	/// </summary>
	private static CCharacterWishManager m_Instance;

	/// <summary>
	/// Keyed by the station's description id, except that lodges are grouped under 150 and stables
	/// under 100; each list holds the distinct levels seen among placed stations of that key.
	/// </summary>
	private Dictionary<int, List<int>> m_BuildingsLevels = new Dictionary<int, List<int>>(64);

	/// <summary>
	/// Wish id to icon and localization info: the fixed departure and building entries plus one per
	/// registered building or product wish.
	/// </summary>
	private Dictionary<int, CTexNameLocaInfo> m_IconNames = new Dictionary<int, CTexNameLocaInfo>(64);

	/// <summary>
	/// Building description id to entity class id, filled only for descriptions that define a
	/// building wish; GetWishBuildingFactoryTypeIdCore returns -1 for any other building.
	/// </summary>
	private Dictionary<int, int> m_BldIdToTypeId = new Dictionary<int, int>(32);

	/// <summary>
	/// Reward templates per wish id, expanded per building level by GetWishReward.
	/// </summary>
	private Dictionary<int, CResourceTable> m_WishIdToReward = new Dictionary<int, CResourceTable>(64);

	/// <summary>
	/// Human wishes whose required level has been reached, including negative levels; IsWishValid
	/// and IsWishHuman accept these.
	/// </summary>
	private List<int> m_WishListHumanGlobal = new List<int>(64);

	/// <summary>
	/// Subset of the global human list with non-negative level; GetRandomWish draws human wishes
	/// only from here, and the cheat methods prune it.
	/// </summary>
	private List<int> m_WishListHuman = new List<int>(64);

	/// <summary>
	/// HUMANWITHHORSE building wishes with non-negative level, added whether or not the player
	/// level has reached them.
	/// </summary>
	private List<int> m_WishListHumanWithHorse = new List<int>(64);

	/// <summary>
	/// Horse counterpart of the global human list, consulted by IsWishValid and IsWishHorse.
	/// </summary>
	private List<int> m_WishListHorseGlobal = new List<int>(64);

	/// <summary>
	/// Horse wishes with non-negative level that adult horses may draw; it also switches the slot
	/// type to ACTIONHORSE in CanRecieveBuildingWishActionCoreNormal.
	/// </summary>
	private List<int> m_WishListHorse = new List<int>(64);

	/// <summary>
	/// Drawn by foals and pensioneers; only product wishes are ever added here.
	/// </summary>
	private List<int> m_WishListHorseFoal = new List<int>(64);

	/// <summary>
	/// Wishes for which IsWishAutorefreshAllowed returns false, always including the departure
	/// pair.
	/// </summary>
	private List<int> m_WishWithoutAutorefresh = new List<int>(64);

	/// <summary>
	/// Remains -1 until BuildWishData sets it to CalcBuildingWishId(0), which is 0; before then
	/// WishIdDepatured evaluates to 0.
	/// </summary>
	private int m_iHumanDepatureWishId = -1;

	public CCharacterWishManager()
	{
		m_Instance = this;
	}

	public static CCharacterWishManager Instance => m_Instance;

	public int WishIdDepature => m_iHumanDepatureWishId;

	/// <summary>
	/// The departed wish is always the departure id plus one, so with id 0 it is 1, which decodes
	/// as building 0 with product offset 1.
	/// </summary>
	public int WishIdDepatured => m_iHumanDepatureWishId + 1;

	/// <summary>
	/// The wish tables come first, and only then the building levels are sampled from the entities
	/// currently registered with the entity manager.
	/// </summary>
	public void InitializeWishManager()
	{
		CDralaviaStopWatch.Start("HFSTOP:InitializeWishManager");
		BuildWishData();
		GenerateBuildingLevelList();
		CDralaviaStopWatch.Stop("HFSTOP:InitializeWishManager");
	}

	/// <summary>
	/// Empties the tables but leaves the departure id at its last value.
	/// </summary>
	public void Clear()
	{
		m_BuildingsLevels.Clear();
		ClearWishData();
	}

	/// <summary>
	/// Rebuilds from scratch on every call, so levels of removed or upgraded buildings disappear
	/// only when this is called again; OnLevelUp does not call it.
	/// </summary>
	public void GenerateBuildingLevelList()
	{
		m_BuildingsLevels.Clear();
		int stationId = 0;
		CEntityManager.Instance.ForEachEntityOfType<CEntityStationaryWithSlots>(delegate(CEntityStationaryWithSlots _station)
		{
			stationId = _station.DescriptionContainer.Id;
			// The special keys override the description id, so every lodge shares one entry
			// whatever its description. Two stables at level 2 and one at level 3 all land on key
			// 100 with the list [2, 3].
			if (_station is CEntityLodge)
			{
				stationId = 150;
			}
			if (_station is CEntityStable)
			{
				stationId = 100;
			}
			// Contains keeps each level once per key, so the later random draw gives each present
			// level one entry regardless of how many buildings have it.
			if (m_BuildingsLevels.ContainsKey(stationId))
			{
				if (!m_BuildingsLevels[stationId].Contains(_station.Level))
				{
					m_BuildingsLevels[stationId].Add(_station.Level);
				}
			}
			else
			{
				List<int> list = new List<int>();
				list.Add(_station.Level);
				m_BuildingsLevels.Add(stationId, list);
			}
		});
	}

	public void ClearWishData()
	{
		m_IconNames.Clear();
		m_BldIdToTypeId.Clear();
		m_WishIdToReward.Clear();
		m_WishListHumanGlobal.Clear();
		m_WishListHuman.Clear();
		m_WishListHumanWithHorse.Clear();
		m_WishListHorseGlobal.Clear();
		m_WishListHorse.Clear();
		m_WishListHorseFoal.Clear();
		m_WishWithoutAutorefresh.Clear();
	}

	/// <summary>
	/// Recomputes only the wish lists, so wishes whose required level is now reached become
	/// available; building levels are left as they are.
	/// </summary>
	public void OnLevelUp()
	{
		BuildWishData();
	}

	/// <summary>
	/// Starts from empty tables, so every Dictionary.Add below throws if two sources produce the
	/// same wish id, including a description whose building wish collides with one of the fixed
	/// icon entries.
	/// </summary>
	private void BuildWishData()
	{
		ClearWishData();
		// Building id 0 reserves wish id 0 for departure; WishIdDepatured then takes 1.
		m_iHumanDepatureWishId = CalcBuildingWishId(0);
		// Fixed icon entries for wish ids 0, 100, 10100, 10200, 15100 and 15200, added before any
		// description so they exist even without a matching description.
		m_IconNames.Add(CalcBuildingWishId(0), new CTexNameLocaInfo("ICON_ABREISE"));
		m_IconNames.Add(CalcBuildingWishId(1), new CTexNameLocaInfo("ICON_PERSONALGEBAEUDE"));
		m_IconNames.Add(CalcBuildingWishId(101), new CTexNameLocaInfo("ICON_STALL", 601));
		m_IconNames.Add(CalcBuildingWishId(102), new CTexNameLocaInfo("ICON_STALL", 602));
		m_IconNames.Add(CalcBuildingWishId(151), new CTexNameLocaInfo("ICON_LODGE", 651));
		m_IconNames.Add(CalcBuildingWishId(152), new CTexNameLocaInfo("ICON_LODGE", 652));
		// The departure pair is never auto-refreshed; these ids are not put in any human or horse
		// list, so IsWishValid accepts them through its explicit check.
		AddWishWithoutAutorefresh(WishIdDepature);
		AddWishWithoutAutorefresh(WishIdDepatured);
		foreach (KeyValuePair<int, CDescription> description in CDescriptionRegistry.Instance.Descriptions)
		{
			if (!(description.Value is CEntityDescription cEntityDescription))
			{
				continue;
			}
			SEntityWishes wishDefinition = cEntityDescription.WishDefinition;
			int level = CPlayerManager.Instance.Level;
			// A required level above the player level keeps the wish out of every list, but its
			// icon, reward and type mapping are still registered below so lookups work before it
			// unlocks.
			if (wishDefinition.m_BuildingWish.m_Source != CRTypes.EWishSource.NONE)
			{
				int num = -1;
				switch (wishDefinition.m_BuildingWish.m_Source)
				{
				case CRTypes.EWishSource.HORSE:
					num = CalcBuildingWishId(cEntityDescription.m_Id);
					// Negative levels pass this check, and so reach only the global list, not the
					// draw lists.
					if (wishDefinition.m_BuildingWish.m_Level <= level)
					{
						AddWishGlobalHorse(num);
						if (wishDefinition.m_BuildingWish.m_Level >= 0)
						{
							AddWishHorse(num);
						}
						if (!wishDefinition.m_BuildingWish.m_bAutoRefresh)
						{
							AddWishWithoutAutorefresh(num);
						}
					}
					break;
				case CRTypes.EWishSource.HUMAN:
				case CRTypes.EWishSource.HUMANWITHHORSE:
					num = CalcBuildingWishId(cEntityDescription.m_Id);
					if (wishDefinition.m_BuildingWish.m_Level <= level)
					{
						AddWishHumanGlobal(num);
						if (wishDefinition.m_BuildingWish.m_Level >= 0)
						{
							AddWishHuman(num);
						}
						if (!wishDefinition.m_BuildingWish.m_bAutoRefresh)
						{
							AddWishWithoutAutorefresh(num);
						}
					}
					// This membership is outside the level check, so IsWishHuman reports such a
					// wish as human even before the player reaches its level.
					if (wishDefinition.m_BuildingWish.m_Source == CRTypes.EWishSource.HUMANWITHHORSE)
					{
						if (wishDefinition.m_BuildingWish.m_Level >= 0)
						{
							AddWishHumanWithHorse(num);
						}
					}
					break;
				}
				// A source other than HORSE, HUMAN or HUMANWITHHORSE leaves num at -1 and aborts
				// loading with GameConfigException.
				if (num < 0)
				{
					throw new GameConfigException("Invalid wish calculated for building: " + cEntityDescription.m_Id);
				}
				// Add throws on a second building wish for the same description id.
				m_BldIdToTypeId.Add(cEntityDescription.m_Id, cEntityDescription.m_ClassId);
				m_IconNames.Add(num, wishDefinition.m_BuildingWish.m_Info);
				m_WishIdToReward.Add(num, wishDefinition.m_BuildingWish.m_Reward);
			}
			// Index j is the product slot; with a product producer it picks the producer's output
			// table, otherwise it is turned into a resource value directly.
			for (int j = 0; j < wishDefinition.m_ProductWishes.Count; j++)
			{
				SEntityWishes.SProductWishData sProductWishData = wishDefinition.m_ProductWishes[j];
				if (sProductWishData.m_Source == CRTypes.EWishSource.NONE)
				{
					continue;
				}
				CProducerDescription producerDescription = cEntityDescription.GetProducerDescription<CBuildingResourceProductProducerA>();
				if (producerDescription != null)
				{
					// A slot that resolves to no output product is skipped, and no icon or reward
					// is registered for it.
					if (producerDescription.GetNumTableDefinitions() < j)
					{
						continue;
					}
					CRTypes.EResourceType product = producerDescription.GetSaveOutTable(j).GetProduct();
					if (product == CRTypes.EResourceType.NONE)
					{
						continue;
					}
					int num2 = -1;
					switch (sProductWishData.m_Source)
					{
					case CRTypes.EWishSource.HORSE:
						num2 = CalcProductId(cEntityDescription.m_Id, product);
						if (sProductWishData.m_Level <= level)
						{
							AddWishGlobalHorse(num2);
							if (sProductWishData.m_Level >= 0)
							{
								AddWishHorse(num2);
								AddWishHorseFoal(num2);
							}
							if (!sProductWishData.m_bAutoRefresh)
							{
								AddWishWithoutAutorefresh(num2);
							}
						}
						// Rewards for product wishes with a producer are stored even when the
						// level is not yet reached.
						m_WishIdToReward.Add(num2, sProductWishData.m_Reward);
						break;
					case CRTypes.EWishSource.HUMAN:
						num2 = CalcProductId(cEntityDescription.m_Id, product);
						if (sProductWishData.m_Level <= level)
						{
							AddWishHumanGlobal(num2);
							if (sProductWishData.m_Level >= 0)
							{
								AddWishHuman(num2);
							}
							if (!sProductWishData.m_bAutoRefresh)
							{
								AddWishWithoutAutorefresh(num2);
							}
						}
						m_WishIdToReward.Add(num2, sProductWishData.m_Reward);
						break;
					}
					// The icon is keyed by num2, the id computed in the switch above.
					m_IconNames.Add(num2, sProductWishData.m_Info);
				}
				else
				{
					// Without a product producer only slots 0 to 2 with a negative level are
					// registered. The product type is synthesized as 10 + j, so CalcProductId
					// gives buildingId * 100 + j + 1; building 7, slot 2 yields 703.
					if (sProductWishData.m_Level >= 0 || j >= 3)
					{
						continue;
					}
					int num3 = -1;
					switch (sProductWishData.m_Source)
					{
					case CRTypes.EWishSource.HORSE:
						num3 = CalcProductId(cEntityDescription.m_Id, (CRTypes.EResourceType)(10 + j));
						if (sProductWishData.m_Level <= level)
						{
							AddWishGlobalHorse(num3);
							if (sProductWishData.m_Level >= 0)
							{
								AddWishHorse(num3);
								AddWishHorseFoal(num3);
							}
							if (!sProductWishData.m_bAutoRefresh)
							{
								AddWishWithoutAutorefresh(num3);
							}
							// Here the reward is stored only inside the level check, unlike the
							// producer branch above.
							m_WishIdToReward.Add(num3, sProductWishData.m_Reward);
						}
						break;
					case CRTypes.EWishSource.HUMAN:
						num3 = CalcProductId(cEntityDescription.m_Id, (CRTypes.EResourceType)(10 + j));
						if (sProductWishData.m_Level <= level)
						{
							AddWishHumanGlobal(num3);
							if (sProductWishData.m_Level >= 0)
							{
								AddWishHuman(num3);
							}
							if (!sProductWishData.m_bAutoRefresh)
							{
								AddWishWithoutAutorefresh(num3);
							}
							m_WishIdToReward.Add(num3, sProductWishData.m_Reward);
						}
						break;
					}
					m_IconNames.Add(num3, sProductWishData.m_Info);
				}
			}
		}
	}

	/// <summary>
	/// With neither bld nor pro the data is rebuilt and both audiences are affected, which restores
	/// the unfiltered draw lists. Otherwise the matching filters prune the draw lists. In every
	/// case, current wish producers of the affected characters are aborted so new wishes come from
	/// the changed lists.
	/// </summary>
	public void CheatWishData(bool bld, bool pro, int uid, bool bHumans, bool bAnimals)
	{
		// This reset also restores any previous cheat filtering, since BuildWishData starts from
		// empty lists.
		if (!bld && !pro)
		{
			BuildWishData();
			bHumans = true;
			bAnimals = true;
		}
		if (bld)
		{
			if (bHumans)
			{
				CheatWishDataBuildingHuman(uid);
			}
			if (bAnimals)
			{
				CheatWishDataBuildingHorse(uid);
			}
		}
		if (pro)
		{
			if (bHumans)
			{
				CheatWishDataProductHuman(uid);
			}
			if (bAnimals)
			{
				CheatWishDataProductHorse(uid);
			}
		}
		// Every human, or horse below, drops its current wish producer so that its next wish is
		// drawn from the changed lists.
		if (bHumans)
		{
			CCharacterManager.Instance.ForeachCharacter(delegate(CEntityHuman _char)
			{
				_char.AbortCurrentWishProducer(false);
			});
		}
		if (bAnimals)
		{
			CCharacterManager.Instance.ForeachCharacter(delegate(CEntityHorse _char)
			{
				_char.AbortCurrentWishProducer(false);
			});
		}
	}

	/// <summary>
	/// Iterates the global list but removes only from the draw lists. Global membership therefore
	/// stays intact, and IsWishValid still accepts removed wishes.
	/// </summary>
	private void CheatWishDataBuildingHuman(int uid)
	{
		if (uid >= 0)
		{
			CDralaviaDebug.LogError("CHEAT HUMAN: Limit Building wish to uid: " + uid);
		}
		else
		{
			CDralaviaDebug.LogError("CHEAT HUMAN: Remove all Product wishes.");
		}
		foreach (int item in m_WishListHumanGlobal)
		{
			// With uid 7 and global items 700, 703 and 1200, both branches together remove
			// everything except 700, the building wish of building 7.
			if (uid >= 0)
			{
				if (item / 100 != uid)
				{
					m_WishListHuman.Remove(item);
					m_WishListHumanWithHorse.Remove(item);
				}
				else if (item != uid * 100)
				{
					m_WishListHuman.Remove(item);
					m_WishListHumanWithHorse.Remove(item);
				}
			}
			else if (item % 100 != 0)
			{
				m_WishListHuman.Remove(item);
				m_WishListHumanWithHorse.Remove(item);
			}
		}
	}

	/// <summary>
	/// Same filtering as CheatWishDataBuildingHuman, applied to the horse and foal draw lists.
	/// </summary>
	private void CheatWishDataBuildingHorse(int uid)
	{
		if (uid >= 0)
		{
			CDralaviaDebug.LogError("CHEAT HORSE: Limit Building wish to uid: " + uid);
		}
		else
		{
			CDralaviaDebug.LogError("CHEAT HORSE: Remove all Product wishes.");
		}
		foreach (int item in m_WishListHorseGlobal)
		{
			if (uid >= 0)
			{
				if (item / 100 != uid)
				{
					m_WishListHorse.Remove(item);
					m_WishListHorseFoal.Remove(item);
				}
				else if (item != uid * 100)
				{
					m_WishListHorse.Remove(item);
					m_WishListHorseFoal.Remove(item);
				}
			}
			else if (item % 100 != 0)
			{
				m_WishListHorse.Remove(item);
				m_WishListHorseFoal.Remove(item);
			}
		}
	}

	/// <summary>
	/// Mirror image of the building filter: with uid 7 and items 700, 703 and 1200 only 703
	/// survives. A negative uid removes all building wishes. Running both filters with the same uid
	/// therefore empties the draw lists of that building's wishes as well.
	/// </summary>
	private void CheatWishDataProductHuman(int uid)
	{
		if (uid >= 0)
		{
			CDralaviaDebug.LogError("CHEAT HUMAN: Limit Product wish to uid: " + uid);
		}
		else
		{
			CDralaviaDebug.LogError("CHEAT HUMAN: Remove all Building wishes.");
		}
		foreach (int item in m_WishListHumanGlobal)
		{
			if (uid >= 0)
			{
				if (item / 100 != uid)
				{
					m_WishListHuman.Remove(item);
					m_WishListHumanWithHorse.Remove(item);
				}
				else if (item == uid * 100)
				{
					m_WishListHuman.Remove(item);
					m_WishListHumanWithHorse.Remove(item);
				}
			}
			else if (item % 100 == 0)
			{
				m_WishListHuman.Remove(item);
				m_WishListHumanWithHorse.Remove(item);
			}
		}
	}

	/// <summary>
	/// Same product filtering as CheatWishDataProductHuman, applied to the horse and foal draw
	/// lists.
	/// </summary>
	private void CheatWishDataProductHorse(int uid)
	{
		if (uid >= 0)
		{
			CDralaviaDebug.LogError("CHEAT HORSE: Limit Product wish to uid: " + uid);
		}
		else
		{
			CDralaviaDebug.LogError("CHEAT HORSE: Remove all Building wishes.");
		}
		foreach (int item in m_WishListHorseGlobal)
		{
			if (uid >= 0)
			{
				if (item / 100 != uid)
				{
					m_WishListHorse.Remove(item);
					m_WishListHorseFoal.Remove(item);
				}
				else if (item == uid * 100)
				{
					m_WishListHorse.Remove(item);
					m_WishListHorseFoal.Remove(item);
				}
			}
			else if (item % 100 == 0)
			{
				m_WishListHorse.Remove(item);
				m_WishListHorseFoal.Remove(item);
			}
		}
	}

	/// <summary>
	/// The product offset is the resource value minus 9, so resource 11 on building 12 gives 12 *
	/// 100 + 2 = 1202. The split by 100 in the Core decoders relies on offsets staying below 100.
	/// Non-product resources and negative buildings yield -1.
	/// </summary>
	public int CalcProductId(int _buildingId, CRTypes.EResourceType _resType)
	{
		if (!CRTypes.IsProduct(_resType) || _buildingId < 0)
		{
			return -1;
		}
		int num = 1 + (int)_resType - 10;
		return _buildingId * 100 + num;
	}

	/// <summary>
	/// A building wish has remainder 0. Building 0 yields 0, which is the departure wish id.
	/// </summary>
	public int CalcBuildingWishId(int _buildingId)
	{
		if (_buildingId < 0)
		{
			return -1;
		}
		return _buildingId * 100;
	}

	/// <summary>
	/// Integer division drops the product offset, so 1202 and 1200 both yield building 12. The Core
	/// methods decode without checking registration.
	/// </summary>
	public int GetWishBuildingIdCore(int _wishId)
	{
		return _wishId / 100;
	}

	/// <summary>
	/// Goes through m_BldIdToTypeId, so it fails with -1 for buildings that have no building wish,
	/// even when the wish itself is a product wish.
	/// </summary>
	public int GetWishBuildingFactoryTypeIdCore(int _wishId)
	{
		int wishBuildingIdCore = GetWishBuildingIdCore(_wishId);
		if (m_BldIdToTypeId.ContainsKey(wishBuildingIdCore))
		{
			return m_BldIdToTypeId[wishBuildingIdCore];
		}
		CDralaviaDebug.LogError("Cant fetch FactoryTypeId for Building: " + wishBuildingIdCore);
		return -1;
	}

	public int GetWishProductIdCore(int _wishId)
	{
		return _wishId % 100;
	}

	/// <summary>
	/// Reverses CalcProductId: 1202 gives 2 - 1 + 10 = 11, which is accepted only if it is a
	/// defined enum value and CRTypes.IsProduct approves it. Otherwise NONE is returned.
	/// </summary>
	public CRTypes.EResourceType GetWishProductResCore(int _wishId)
	{
		int num = _wishId % 100 - 1 + 10;
		CRTypes.EResourceType result = CRTypes.EResourceType.NONE;
		foreach (CRTypes.EResourceType value in Enum.GetValues(typeof(CRTypes.EResourceType)))
		{
			if ((int)value == num)
			{
				result = value;
			}
		}
		if (!CRTypes.IsProduct(result))
		{
			result = CRTypes.EResourceType.NONE;
		}
		return result;
	}

	/// <summary>
	/// Unregistered ids return the literal placeholder rather than null.
	/// </summary>
	public string GetIconNameCore(int _wishId)
	{
		if (m_IconNames.ContainsKey(_wishId))
		{
			return m_IconNames[_wishId].iconName;
		}
		return "NOT_DEFINED";
	}

	/// <summary>
	/// Purely arithmetic: the departure-related ids 0 and 1 also decode, as a building and a
	/// product wish respectively.
	/// </summary>
	public bool IsWishProductionCore(int _wishId)
	{
		return _wishId % 100 != 0;
	}

	public bool IsWishBuildingCore(int _wishId)
	{
		return _wishId % 100 == 0;
	}

	public bool IsWishDepature(int _wishId)
	{
		if (_wishId == WishIdDepature)
		{
			return true;
		}
		return false;
	}

	public bool IsWishDepatured(int _wishId)
	{
		if (_wishId == WishIdDepatured)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Unlike the Core variant, unregistered ids and wishes above the player level return false.
	/// </summary>
	public bool IsWishProduction(int _wishId)
	{
		if (!IsWishValid(_wishId))
		{
			return false;
		}
		return IsWishProductionCore(_wishId);
	}

	public bool IsWishBuilding(int _wishId)
	{
		if (!IsWishValid(_wishId))
		{
			return false;
		}
		return IsWishBuildingCore(_wishId);
	}

	/// <summary>
	/// Each Add helper rejects negative ids and duplicates with only a warning, so the lists stay
	/// duplicate-free without aborting BuildWishData.
	/// </summary>
	private void AddWishHumanGlobal(int _wishId)
	{
		if (_wishId < 0 || m_WishListHumanGlobal.Contains(_wishId))
		{
			CDralaviaDebug.LogWarning("ADDING GLOBAL HUMAN WISH is invalid or already in list: " + _wishId);
		}
		else
		{
			m_WishListHumanGlobal.Add(_wishId);
		}
	}

	private void AddWishHuman(int _wishId)
	{
		if (_wishId < 0 || m_WishListHuman.Contains(_wishId))
		{
			CDralaviaDebug.LogWarning("ADDING HUMAN WISH is invalid or already in list: " + _wishId);
		}
		else
		{
			m_WishListHuman.Add(_wishId);
		}
	}

	private void AddWishHumanWithHorse(int _wishId)
	{
		if (_wishId < 0 || m_WishListHumanWithHorse.Contains(_wishId))
		{
			CDralaviaDebug.LogWarning("ADDING HUMANWITHHORSE WISH is invalid or already in list: " + _wishId);
		}
		else
		{
			m_WishListHumanWithHorse.Add(_wishId);
		}
	}

	private void AddWishGlobalHorse(int _wishId)
	{
		if (_wishId < 0 || m_WishListHorseGlobal.Contains(_wishId))
		{
			CDralaviaDebug.LogWarning("ADDING GLOBAL HORSE WISH is invalid or already in list: " + _wishId);
		}
		else
		{
			m_WishListHorseGlobal.Add(_wishId);
		}
	}

	private void AddWishHorse(int _wishId)
	{
		if (_wishId < 0 || m_WishListHorse.Contains(_wishId))
		{
			CDralaviaDebug.LogWarning("ADDING HORSE WISH is invalid or already in list: " + _wishId);
		}
		else
		{
			m_WishListHorse.Add(_wishId);
		}
	}

	private void AddWishHorseFoal(int _wishId)
	{
		if (_wishId < 0 || m_WishListHorseFoal.Contains(_wishId))
		{
			CDralaviaDebug.LogWarning("ADDING HORSE_FOAL WISH is invalid or already in list: " + _wishId);
		}
		else
		{
			m_WishListHorseFoal.Add(_wishId);
		}
	}

	private void AddWishWithoutAutorefresh(int _wishId)
	{
		if (_wishId < 0 || m_WishWithoutAutorefresh.Contains(_wishId))
		{
			CDralaviaDebug.LogWarning("ADDING NO_AUTOREFRESH WISH is invalid or already in list: " + _wishId);
		}
		else
		{
			m_WishWithoutAutorefresh.Add(_wishId);
		}
	}

	/// <summary>
	/// Any id not in the no-autorefresh list, including unregistered ones, is allowed.
	/// </summary>
	public bool IsWishAutorefreshAllowed(int _wishId)
	{
		if (m_WishWithoutAutorefresh.Contains(_wishId))
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Stable wishes are accepted through CCharacterWish even when they are in none of the lists
	/// here.
	/// </summary>
	public bool IsWishValid(int _wishId)
	{
		if (WishIdDepature == _wishId || WishIdDepatured == _wishId)
		{
			return true;
		}
		if (CCharacterWish.staticIsStableWish(_wishId))
		{
			return true;
		}
		if (m_WishListHumanGlobal.Contains(_wishId))
		{
			return true;
		}
		if (m_WishListHorseGlobal.Contains(_wishId))
		{
			return true;
		}
		return false;
	}

	public bool IsWishSpecialHumanWithHorse(int _wishId)
	{
		if (m_WishListHumanWithHorse.Contains(_wishId))
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Like IsWishValid, this accepts stable wishes recognized by CCharacterWish in addition to the
	/// global horse list.
	/// </summary>
	public bool IsWishHorse(int _wishId)
	{
		if (m_WishListHorseGlobal.Contains(_wishId))
		{
			return true;
		}
		if (CCharacterWish.staticIsStableWish(_wishId))
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Also true for HUMANWITHHORSE wishes through their separate list, which is filled regardless
	/// of the required level.
	/// </summary>
	public bool IsWishHuman(int _wishId)
	{
		if (m_WishListHumanGlobal.Contains(_wishId))
		{
			return true;
		}
		if (IsWishSpecialHumanWithHorse(_wishId))
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Each drawn id is set with level 1 and then re-initialized with its computed level;
	/// GetRandomGuestWishLevel reads the building part of the first InitWish. A character that is
	/// neither human nor horse keeps the cleared wish.
	/// </summary>
	public void GetRandomWish(ref CCharacterWish _wish)
	{
		_wish.ClearWish(false);
		CEntityHuman cEntityHuman = _wish.Char as CEntityHuman;
		CEntityHorse cEntityHorse = _wish.Char as CEntityHorse;
		if (cEntityHuman != null)
		{
			// Once the wish budget is used up the human can only get the departure wish, or the
			// departed wish once IsWishDepatured is set, both at level 0.
			if (cEntityHuman.WishBudgetLeft <= 0)
			{
				if (cEntityHuman.IsWishDepatured)
				{
					_wish.InitWish(WishIdDepatured, 0, false);
				}
				else
				{
					_wish.InitWish(WishIdDepature, 0, false);
				}
			}
			else
			{
				if (m_WishListHuman.Count > 0)
				{
					// The level table's weighting is filtered down to the human draw list, so
					// weights apply only to wishes currently available to humans.
					CWeightedIntSet cWeightedIntSet = CStaticDataManager.Instance.GetXPLevelTable().GetRandomWishFactors(CPlayerManager.Instance.Level);
					cWeightedIntSet.RemoveAllNotOnWhiteList(m_WishListHuman);
					if (cWeightedIntSet.HasValues())
					{
						_wish.InitWish(cWeightedIntSet.GetRandomValue(), 1, false);
					}
				}
				// Runs even when no weighted value was drawn, re-initializing whatever id the
				// cleared wish holds.
				_wish.InitWish(_wish.WishId, GetRandomGuestWishLevel(ref _wish), false);
			}
		}
		if (cEntityHorse != null)
		{
			CWeightedIntSet cWeightedIntSet2 = CStaticDataManager.Instance.GetXPLevelTable().GetRandomWishFactors(CPlayerManager.Instance.Level);
			// Foals and pensioneers draw from a list that holds product wishes only.
			if (cEntityHorse.CheckPropertyFlag(CRTypes.EHorseProperty.IS_FOAL) || cEntityHorse.CheckPropertyFlag(CRTypes.EHorseProperty.IS_PENSIONEER))
			{
				cWeightedIntSet2.RemoveAllNotOnWhiteList(m_WishListHorseFoal);
			}
			else
			{
				cWeightedIntSet2.RemoveAllNotOnWhiteList(m_WishListHorse);
			}
			if (cWeightedIntSet2.HasValues())
			{
				_wish.InitWish(cWeightedIntSet2.GetRandomValue(), 1, false);
			}
			_wish.InitWish(_wish.WishId, GetRandomGuestWishLevel(ref _wish), false);
		}
	}

	/// <summary>
	/// Product wishes always get level 1. For building wishes the level is picked among the levels
	/// of existing buildings with the same key, then possibly raised by one. Missing table data
	/// falls back to the character's level.
	/// </summary>
	private int GetRandomGuestWishLevel(ref CCharacterWish _wish)
	{
		if (!_wish.IsWishBuildingCore)
		{
			return 1;
		}
		int level = CPlayerManager.Instance.Level;
		int wishBuildingIdCore = GetWishBuildingIdCore(_wish.WishId);
		// The lookup uses the decoded building id, which matches m_BuildingsLevels only when that
		// id equals the station's description id or one of the special keys 100 and 150.
		CLevelTable.CWishBldLevelFactors cWishBldLevelFactors = CStaticDataManager.Instance.GetXPLevelTable().GetWishBldLevelFactorsClone(level, wishBuildingIdCore);
		if (cWishBldLevelFactors != null)
		{
			if (m_BuildingsLevels.ContainsKey(wishBuildingIdCore))
			{
				// Lodge and stable home wishes use the level of the character's own linked
				// building instead of a random one.
				if (_wish.CheckIsSpecialLodgeHomeWish || _wish.CheckIsSpecialStableHomeWish)
				{
					int level2 = _wish.Char.LinkedEntity.Level;
					CDralaviaDebug.LogWarning("Random Level of " + wishBuildingIdCore + " wish: " + _wish.WishId + " is Building Level (SpecialWish): " + level2);
					return level2;
				}
				// Levels outside 1 to MaxSubLevel are left out; each remaining level is added with
				// its own value for both arguments of AddElement.
				CWeightedIntSet cWeightedIntSet = new CWeightedIntSet();
				List<int> list = m_BuildingsLevels[wishBuildingIdCore];
				foreach (int item in list)
				{
					if (item >= 1 && item <= CStaticDataManager.Instance.GetInt("MaxSubLevel"))
					{
						cWeightedIntSet.AddElement(item, item);
					}
				}
				if (cWeightedIntSet.Elements.Count >= 1)
				{
					bool flag = false;
					int num = cWeightedIntSet.GetRandomValue();
					// The raise needs the chance set to draw 1 and the drawn level to be below
					// MaxSubLevel. With MaxSubLevel 3, a drawn 2 can become 3, but a drawn 3 stays
					// 3.
					if (cWishBldLevelFactors.chancheHigherLevel != null && cWishBldLevelFactors.chancheHigherLevel.GetRandomValue() == 1 && num < CStaticDataManager.Instance.GetInt("MaxSubLevel"))
					{
						num++;
						flag = true;
					}
					CDralaviaDebug.LogWarning("Random Level of " + wishBuildingIdCore + " wish: " + _wish.WishId + " is: " + num + " (Factor set:" + cWeightedIntSet.ToString() + ") increased: " + flag + " (hl: " + ((cWishBldLevelFactors.chancheHigherLevel != null) ? cWishBldLevelFactors.chancheHigherLevel.ToString() : "empty") + ")");
					return num;
				}
				CDralaviaDebug.LogWarning("No Building with Id: " + wishBuildingIdCore + " while Level List is empty. Return Level 1.");
				return 1;
			}
			CDralaviaDebug.LogWarning("No Building with Id: " + wishBuildingIdCore + " present. Return Level 1.");
			return 1;
		}
		// Reached when the level table has no factors for this player level and building, in which
		// case the character's own level is used.
		CDralaviaDebug.LogWarning("Cant fetch WishBldLevelFactors for Building: " + wishBuildingIdCore + " ... return Char Level as Default.");
		return _wish.Char.Level;
	}

	/// <summary>
	/// Scans every factory's product slots and recomputes each slot's wish id; the first factory
	/// whose id matches is returned.
	/// </summary>
	public CEntityBuildingFactory GetBuildingFactoryHasProductWishOrNull(int _wishId)
	{
		if (!IsWishProduction(_wishId))
		{
			CDralaviaDebug.LogWarning("Cant Find Entity providing wish cause no product wish (or not registered): " + _wishId);
			return null;
		}
		List<CEntityBuildingFactory> allEntitiesOfType = CEntityManager.Instance.GetAllEntitiesOfType<CEntityBuildingFactory>();
		foreach (CEntityBuildingFactory item in allEntitiesOfType)
		{
			List<CSlotBase> slots = item.GetSlots(CRTypes.ESlotType.PRODUCT);
			foreach (CSlotBase item2 in slots)
			{
				if (!(item2 is CSlotProduct cSlotProduct))
				{
					continue;
				}
				int num = Instance.CalcProductId(item.DescriptionContainer.Id, cSlotProduct.Product);
				if (num == _wishId)
				{
					return item;
				}
			}
		}
		return null;
	}

	/// <summary>
	/// Returns null when the building has no type mapping or the class id is not registered with
	/// the entity factory.
	/// </summary>
	public Type GetBuildingTypeForWish(int _wishId)
	{
		Type result = null;
		int wishBuildingFactoryTypeIdCore = GetWishBuildingFactoryTypeIdCore(_wishId);
		if (wishBuildingFactoryTypeIdCore == -1)
		{
			return result;
		}
		if (CEntityFactory.Instance.RegisteredClasses.ContainsKey(wishBuildingFactoryTypeIdCore))
		{
			result = CEntityFactory.Instance.RegisteredClasses[wishBuildingFactoryTypeIdCore];
		}
		return result;
	}

	/// <summary>
	/// Both outcomes can be true at once: the return value reports a finished building, and the out
	/// flag reports any building of the type under construction or upgrading.
	/// </summary>
	public bool HasBuidlingForWishActionCore(CCharacterWish _wish, out bool _bHasOneInConstruction)
	{
		bool bFound = false;
		bool bInternInConstruction = false;
		_bHasOneInConstruction = false;
		int wishBuildingFactoryTypeIdCore = GetWishBuildingFactoryTypeIdCore(_wish.WishId);
		CDralaviaDebug.Assert(wishBuildingFactoryTypeIdCore != -1);
		if (CEntityFactory.Instance.RegisteredClasses.ContainsKey(wishBuildingFactoryTypeIdCore))
		{
			Type type = CEntityFactory.Instance.RegisteredClasses[wishBuildingFactoryTypeIdCore];
			CEntityManager.Instance.ForEachEntityOfType(type, delegate(CEntity _entity)
			{
				if (!(_entity is CEntityBuilding))
				{
					return;
				}
				// Entities that are not CEntityBuilding are ignored, so they set neither flag.
				if (!(_entity as CEntityBuilding).IsInConstructionOrUpgrading())
				{
					bFound = true;
				}
				else
				{
					bInternInConstruction = true;
				}
			});
		}
		_bHasOneInConstruction = bInternInConstruction;
		return bFound;
	}

	/// <summary>
	/// Prefers a finished building: the last finished one encountered wins. The first one under
	/// construction is kept only while no finished one has been seen. _descId stays -1 when nothing
	/// is found.
	/// </summary>
	public CEntity HasBuidlingOf<TYPE>(out int _descId) where TYPE : CEntity
	{
		_descId = -1;
		CEntity foundEntity = null;
		CEntityManager.Instance.ForEachEntityOfType<TYPE>(delegate(TYPE _t)
		{
			if (_t is CEntityBuilding)
			{
				if (!(_t as CEntityBuilding).IsInConstructionOrUpgrading())
				{
					foundEntity = _t;
				}
				else if (foundEntity == null)
				{
					foundEntity = _t;
				}
			}
		});
		if (foundEntity != null)
		{
			_descId = foundEntity.DescriptionContainer.Description.GetId();
		}
		return foundEntity;
	}

	/// <summary>
	/// Birthday wishes bypass the normal check, succeeding with NOERROR unless the character is
	/// linked to a breedhouse, in which case any stable must be able to take it.
	/// </summary>
	public CIngameError CanRecieveBuildingWishActionCore(CCharacterWish _wish)
	{
		if (_wish.IsVirtualBirthdayWish)
		{
			if (_wish.Char.LinkedEntity is CEntityBreedhouse)
			{
				return CanRecieveBuildingWishActionCoreBirthdayBreedhouse(_wish);
			}
			return new CIngameError(EIngameError.NOERROR, _wish.WishId);
		}
		return CanRecieveBuildingWishActionCoreNormal(_wish);
	}

	/// <summary>
	/// Checks every stable with a temporary wish set to that stable's building wish at the
	/// character's level.
	/// </summary>
	private CIngameError CanRecieveBuildingWishActionCoreBirthdayBreedhouse(CCharacterWish _wish)
	{
		CCharacterWish vWish = new CCharacterWish(_wish.Char);
		// The temporary wish starts with id 10000, which is the id carried by the initial error
		// and the NO_BUILDING_AVAILABLE result.
		vWish.InitWish(10000, _wish.Char.Level, false);
		CIngameError error = new CIngameError(EIngameError.NOERROR, vWish.WishId);
		CIngameError tmpError = CIngameError.NOERROR;
		CRTypes.ESlotType type = CRTypes.ESlotType.HORSE;
		int count = 0;
		CEntityManager.Instance.ForEachEntityOfType(typeof(CEntityStable), delegate(CEntity _entity)
		{
			if (_entity is CEntityStationaryWithSlots)
			{
				vWish.InitWish(CalcBuildingWishId(_entity.DescriptionContainer.Description.GetId()), _wish.Char.Level, false);
				tmpError = (_entity as CEntityStationaryWithSlots).CanRecieveBuildingWishAction(type, vWish);
				// The first stable's result or any success goes through the higher-priority
				// override, and any success sets SUCCESS. Later failures merge with the
				// lower-priority override only while no success has been recorded.
				if (count == 0 || tmpError.IsSuccessed)
				{
					if (tmpError.IsSuccessed)
					{
						error = new CIngameError(EIngameError.SUCCESS);
					}
					else
					{
						error.OverrideByHigherPriority(tmpError);
					}
				}
				else if (!error.IsError(EIngameError.SUCCESS))
				{
					error.OverrideByLowerPriority(tmpError);
				}
				count++;
			}
		});
		// Without a single stable the result is NO_BUILDING_AVAILABLE.
		if (count == 0)
		{
			error = new CIngameError(EIngameError.NO_BUILDING_AVAILABLE, vWish.WishId);
		}
		return error;
	}

	/// <summary>
	/// An unregistered type, or a lodge or stable wish by a character whose linked entity is not of
	/// that kind, leaves the initial NOERROR error carrying the wish id.
	/// </summary>
	private CIngameError CanRecieveBuildingWishActionCoreNormal(CCharacterWish _wish)
	{
		CIngameError error = new CIngameError(EIngameError.NOERROR, _wish.WishId);
		CIngameError tmpError = CIngameError.NOERROR;
		int wishBuildingFactoryTypeIdCore = GetWishBuildingFactoryTypeIdCore(_wish.WishId);
		CDralaviaDebug.Assert(wishBuildingFactoryTypeIdCore != -1);
		CRTypes.ESlotType type = CRTypes.ESlotType.ACTIONHUMAN;
		// Only wishes in the horse draw list use horse action slots; all others, including
		// global-only horse wishes, use human slots.
		if (m_WishListHorse.Contains(_wish.WishId))
		{
			type = CRTypes.ESlotType.ACTIONHORSE;
		}
		if (CEntityFactory.Instance.RegisteredClasses.ContainsKey(wishBuildingFactoryTypeIdCore))
		{
			Type type2 = CEntityFactory.Instance.RegisteredClasses[wishBuildingFactoryTypeIdCore];
			// IsSubclassOf is strict, so only types derived from CEntityLodge take this branch.
			// For them only the character's own lodge is asked, not every lodge.
			if (type2.IsSubclassOf(typeof(CEntityLodge)))
			{
				if (_wish.Char.LinkedEntity is CEntityLodge)
				{
					tmpError = (_wish.Char.LinkedEntity as CEntityLodge).CanRecieveBuildingWishAction(type, _wish);
					if (tmpError.IsSuccessed)
					{
						error = new CIngameError(EIngameError.SUCCESS);
					}
					else
					{
						error.OverrideByHigherPriority(tmpError);
					}
				}
			}
			else if (type2.IsSubclassOf(typeof(CEntityStable)))
			{
				if (_wish.Char.LinkedEntity is CEntityStable)
				{
					tmpError = (_wish.Char.LinkedEntity as CEntityStable).CanRecieveBuildingWishAction(type, _wish);
					if (tmpError.IsSuccessed)
					{
						error = new CIngameError(EIngameError.SUCCESS);
					}
					else
					{
						error.OverrideByHigherPriority(tmpError);
					}
				}
			}
			else
			{
				// Other building types are polled across all instances with the same merge rules
				// as the birthday stable check.
				int count = 0;
				CEntityManager.Instance.ForEachEntityOfType(type2, delegate(CEntity _entity)
				{
					if (_entity is CEntityStationaryWithSlots)
					{
						tmpError = (_entity as CEntityStationaryWithSlots).CanRecieveBuildingWishAction(type, _wish);
						if (count == 0 || tmpError.IsSuccessed)
						{
							if (tmpError.IsSuccessed)
							{
								error = new CIngameError(EIngameError.SUCCESS);
							}
							else
							{
								error.OverrideByHigherPriority(tmpError);
							}
						}
						else if (!error.IsError(EIngameError.SUCCESS))
						{
							error.OverrideByLowerPriority(tmpError);
						}
						count++;
					}
				});
				// No slot-bearing instance of the type means NO_BUILDING_AVAILABLE.
				if (count == 0)
				{
					error = new CIngameError(EIngameError.NO_BUILDING_AVAILABLE, _wish.WishId);
				}
			}
		}
		return error;
	}

	/// <summary>
	/// Requires a registered building wish whose type derives from CEntityLodge; the exact
	/// CEntityLodge type does not count.
	/// </summary>
	public bool CheckIsSpecialLodgeHomeWish(int _wishId)
	{
		if (!IsWishBuilding(_wishId))
		{
			return false;
		}
		int wishBuildingFactoryTypeIdCore = GetWishBuildingFactoryTypeIdCore(_wishId);
		CDralaviaDebug.Assert(wishBuildingFactoryTypeIdCore != -1);
		if (CEntityFactory.Instance.RegisteredClasses.ContainsKey(wishBuildingFactoryTypeIdCore) && CEntityFactory.Instance.RegisteredClasses[wishBuildingFactoryTypeIdCore].IsSubclassOf(typeof(CEntityLodge)))
		{
			return true;
		}
		return false;
	}

	public bool CheckIsSpecialStableHomeWish(int _wishId)
	{
		if (!IsWishBuilding(_wishId))
		{
			return false;
		}
		int wishBuildingFactoryTypeIdCore = GetWishBuildingFactoryTypeIdCore(_wishId);
		CDralaviaDebug.Assert(wishBuildingFactoryTypeIdCore != -1);
		if (CEntityFactory.Instance.RegisteredClasses.ContainsKey(wishBuildingFactoryTypeIdCore) && CEntityFactory.Instance.RegisteredClasses[wishBuildingFactoryTypeIdCore].IsSubclassOf(typeof(CEntityStable)))
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Unlike the lodge and stable checks, the exact registered type also matches here, as well as
	/// any subclass of it.
	/// </summary>
	public bool CheckEntityTypeMatchBuildingWish(int _wishId, CEntity _entity)
	{
		if (!IsWishBuilding(_wishId))
		{
			return false;
		}
		int wishBuildingFactoryTypeIdCore = GetWishBuildingFactoryTypeIdCore(_wishId);
		CDralaviaDebug.Assert(wishBuildingFactoryTypeIdCore != -1);
		if (CEntityFactory.Instance.RegisteredClasses.ContainsKey(wishBuildingFactoryTypeIdCore) && (CEntityFactory.Instance.RegisteredClasses[wishBuildingFactoryTypeIdCore] == _entity.GetType() || _entity.GetType().IsSubclassOf(CEntityFactory.Instance.RegisteredClasses[wishBuildingFactoryTypeIdCore])))
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Looks the icon up by the product wish id that CalcProductId builds; a missing entry yields a
	/// new NOT_DEFINED info.
	/// </summary>
	public CTexNameLocaInfo GetProductInfo(int _bldId, CRTypes.EResourceType _type)
	{
		int key = CalcProductId(_bldId, _type);
		if (m_IconNames.ContainsKey(key))
		{
			return m_IconNames[key];
		}
		return new CTexNameLocaInfo("NOT_DEFINED");
	}

	/// <summary>
	/// The stored template is expanded for the given building level; unknown wishes log a warning
	/// and get an empty table.
	/// </summary>
	public CResourceTable GetWishReward(int _wishId, int _bldLevel)
	{
		if (m_WishIdToReward.ContainsKey(_wishId))
		{
			return m_WishIdToReward[_wishId].GenerateResourceTable(_bldLevel);
		}
		CDralaviaDebug.LogWarning("Cant Find Reward for Wish: " + _wishId);
		return new CResourceTable();
	}

	/// <summary>
	/// The building part must resolve to a stationary description. Building wishes take the action
	/// producer's time; product wishes take the production time of the first output slot producing
	/// the decoded resource. Every failure returns -1.
	/// </summary>
	public int GetWishTime(int _wishId)
	{
		int wishBuildingIdCore = GetWishBuildingIdCore(_wishId);
		CEntityDescriptionStationary cEntityDescriptionStationary = CDescriptionRegistry.Instance.GetDescriptionOrNull(wishBuildingIdCore) as CEntityDescriptionStationary;
		if (cEntityDescriptionStationary == null)
		{
			CDralaviaDebug.LogError("GetWishTime => Cant fetch Buidling Description for wish: " + _wishId);
			return -1;
		}
		if (IsWishBuildingCore(_wishId))
		{
			CProducerDescription producerDescription = cEntityDescriptionStationary.GetProducerDescription<CBuildingActionProducerA>();
			if (producerDescription == null)
			{
				CDralaviaDebug.LogError("GetWishTime => Cant fetch Action Producer Description for wish: " + _wishId);
				return -1;
			}
			return (int)producerDescription.m_Time;
		}
		if (IsWishProductionCore(_wishId))
		{
			CProducerDescription producerDescription2 = cEntityDescriptionStationary.GetProducerDescription<CBuildingResourceProductProducerA>();
			if (producerDescription2 == null)
			{
				CDralaviaDebug.LogError("GetWishTime => Cant fetch Product Producer Description for wish: " + _wishId);
				return -1;
			}
			CRTypes.EResourceType wishProductResCore = GetWishProductResCore(_wishId);
			if (wishProductResCore == CRTypes.EResourceType.NONE)
			{
				CDralaviaDebug.LogError("GetWishTime => Cant fetch Product for wish: " + _wishId);
				return -1;
			}
			// For wish 1202 the decoded resource 11 is searched in the output table, and the first
			// slot producing it supplies the time.
			for (int i = 0; i < producerDescription2.m_outTable.Length; i++)
			{
				if (producerDescription2.m_outTable[i].GetProduct() == wishProductResCore)
				{
					return producerDescription2.GetSaveProductionTime(i);
				}
			}
			CDralaviaDebug.LogError("GetWishTime => Cant fetch Product Description for wish: " + _wishId + "Requested Product: " + wishProductResCore);
			return -1;
		}
		CDralaviaDebug.LogError("GetWishTime => Is not Building or Product Wish for wish: " + _wishId);
		return -1;
	}
}
