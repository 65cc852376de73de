using System;
using System.Collections.Generic;

using Dralavia;
using HarborMaster;
using UnityEngine;

/// <summary>
/// Keeps the farm's characters (horses and guests, and the special characters such as staff),
/// the wish links that tie a character and a horse to the building serving their wish, the loca
/// ids of the horse breeds, and where on the grid characters may stand: a cell of free land
/// (CGrid.IsLandAndFree) inside the player's unlocked area.
/// </summary>
public class CCharacterManager : CDralaviaManagerBase
{
	/// <summary>
	/// Random cells tried by GetRandomPoint before it gives up.
	/// </summary>
	private const int RANDOM_POINT_TRIES = 64;

	private static CCharacterManager s_Instance;

	private List<CEntityCharacter> m_Characters = new List<CEntityCharacter>(128);
	private List<CEntityCharacterSpecial> m_CharactersSpecial = new List<CEntityCharacterSpecial>(32);
	private CUIDAllocator<CWishLink> m_WishLinks = new CUIDAllocator<CWishLink>();
	private Dictionary<CRTypes.EHorseType, int> m_HorseTypeLocaIds = new Dictionary<CRTypes.EHorseType, int>();

	/// <summary>
	/// What the special characters earned while the player was away, shown once the game runs.
	/// </summary>
	private CDialogOfflineCalculationParams m_OfflineResult;

	public static CCharacterManager Instance
	{
		get { return s_Instance; }
	}

	protected override void OnAddManager()
	{
		base.OnAddManager();
		s_Instance = this;
	}

	protected override void OnRemoveManager()
	{
		base.OnRemoveManager();
		s_Instance = null;
	}

	public void Clear()
	{
		m_Characters.Clear();
		m_CharactersSpecial.Clear();
		m_WishLinks.Clear();
		m_OfflineResult = null;
	}

	#region characters

	public void AddCharacter(CEntityCharacter _Character)
	{
		if (!m_Characters.Contains(_Character))
		{
			m_Characters.Add(_Character);
		}
	}

	public void RemoveCharacter(CEntityCharacter _Character)
	{
		m_Characters.Remove(_Character);
	}

	public void AddCharacterSpecial(CEntityCharacterSpecial _Character)
	{
		if (!m_CharactersSpecial.Contains(_Character))
		{
			m_CharactersSpecial.Add(_Character);
		}
	}

	public void RemoveCharacterSpecial(CEntityCharacterSpecial _Character)
	{
		m_CharactersSpecial.Remove(_Character);
	}

	public int GetNumCharactersSpecial()
	{
		return m_CharactersSpecial.Count;
	}

	/// <summary>
	/// The horse or guest with the given uid, null when there is none.
	/// </summary>
	public CEntityCharacter GetCharacter(int _uid)
	{
		foreach (CEntityCharacter character in m_Characters)
		{
			if (character.uid == _uid)
			{
				return character;
			}
		}
		return null;
	}

	/// <summary>
	/// A random horse or guest whose wish is active, null when none has one.
	/// </summary>
	public CEntityCharacter GetCharacterWithWish()
	{
		List<CEntityCharacter> candidates = new List<CEntityCharacter>();
		foreach (CEntityCharacter character in m_Characters)
		{
			if (character.WishActive)
			{
				candidates.Add(character);
			}
		}
		return candidates.Count > 0 ? candidates[UnityEngine.Random.Range(0, candidates.Count)] : null;
	}

	/// <summary>
	/// Calls _Action for every horse or guest of type T (on a copy of the list, so the action may
	/// add or remove characters).
	/// </summary>
	public void ForeachCharacter<T>(Action<T> _Action) where T : CEntityCharacter
	{
		foreach (CEntityCharacter character in m_Characters.ToArray())
		{
			T typed = character as T;
			if (typed != null)
			{
				_Action(typed);
			}
		}
	}

	/// <summary>
	/// Calls _Action for every character of type T, special characters included.
	/// </summary>
	public void ForEachEntityOfType<T>(Action<T> _Action) where T : CEntityCharacterCore
	{
		foreach (CEntityCharacter character in m_Characters.ToArray())
		{
			T typed = character as T;
			if (typed != null)
			{
				_Action(typed);
			}
		}
		foreach (CEntityCharacterSpecial character in m_CharactersSpecial.ToArray())
		{
			T typed = character as T;
			if (typed != null)
			{
				_Action(typed);
			}
		}
	}

	#endregion

	#region wish links

	/// <summary>
	/// Gives the link a uid and keeps it; it is saved with the next sync.
	/// </summary>
	public void RegisterWishLink(CWishLink _Link)
	{
		m_WishLinks.AllocateAndRegisterUID(_Link);
		_Link.Dirty = true;
	}

	/// <summary>
	/// Marks the link destroyed; the next sync saves that and drops it.
	/// </summary>
	public void FreeWishLink(CWishLink _Link)
	{
		_Link.Destroyed = true;
		_Link.Dirty = true;
	}

	/// <summary>
	/// The live link of the given uid, null when there is none (or it was freed).
	/// </summary>
	public CWishLink GetWishlinkByUID(int _uid)
	{
		CWishLink link = m_WishLinks.GetObjectByUIDOrNull(_uid);
		return (link != null && !link.Destroyed) ? link : null;
	}

	/// <summary>
	/// Sends the changed links to the game service; freed links are dropped once sent.
	/// </summary>
	public void SyncWishLinksToGamesave()
	{
		List<CWishLink> freed = null;
		foreach (CWishLink link in m_WishLinks.RegisteredObjects)
		{
			if (!link.Dirty)
			{
				continue;
			}
			CGameServiceManager.Instance.SyncData(ESerializedEntityCategory.WISHLINK, link.Serialize());
			link.Dirty = false;
			if (link.Destroyed)
			{
				if (freed == null)
				{
					freed = new List<CWishLink>();
				}
				freed.Add(link);
			}
		}
		if (freed != null)
		{
			foreach (CWishLink link in freed)
			{
				m_WishLinks.FreeUID(link);
			}
		}
	}

	public void SerializeWishLinks(CSerializedEntityListContainer _container)
	{
		foreach (CWishLink link in m_WishLinks.RegisteredObjects)
		{
			if (!link.Destroyed)
			{
				_container.AddEntity(ESerializedEntityCategory.WISHLINK, link.Serialize());
			}
		}
	}

	public void DeserializeWishLinks(CSerializedEntityListContainer _container)
	{
		m_WishLinks.Clear();
		CSerializedEntityList list = _container.GetEntityListOrNull(ESerializedEntityCategory.WISHLINK);
		if (list == null)
		{
			return;
		}
		for (int i = 0; i < list.Count; ++i)
		{
			CSerializedWishLink data = (CSerializedWishLink)list[i];
			if (data.destroyed)
			{
				continue;
			}
			CWishLink link = new CWishLink();
			link.OnDeserialize(data);
			m_WishLinks.AllocateAndRegisterUID(link);
		}
	}

	#endregion

	#region horse breeds

	/// <summary>
	/// Takes each breed's name from the first horse description of that breed.
	/// </summary>
	public void InitHorseTypeLocaTable()
	{
		m_HorseTypeLocaIds.Clear();
		foreach (KeyValuePair<int, CDescription> description in CDescriptionRegistry.Instance.Descriptions)
		{
			CEntityDescriptionHorse horse = description.Value as CEntityDescriptionHorse;
			if (horse != null && horse.m_eHorseType != CRTypes.EHorseType.NONE && !m_HorseTypeLocaIds.ContainsKey(horse.m_eHorseType))
			{
				m_HorseTypeLocaIds.Add(horse.m_eHorseType, horse.m_LocaId);
			}
		}
	}

	/// <summary>
	/// Loca id of the breed's name, -1 for a breed no horse description has.
	/// </summary>
	public int GetLocaIdForHorseType(CRTypes.EHorseType _HorseType)
	{
		int locaId;
		return m_HorseTypeLocaIds.TryGetValue(_HorseType, out locaId) ? locaId : -1;
	}

	#endregion

	#region offline progress

	/// <summary>
	/// Adds up what every character earned in the time since the last login; the result is shown
	/// by OnLoadupAfterSignInComplete.
	/// </summary>
	public void CalculateOfflineProgress(CSignInData _signInData)
	{
		m_OfflineResult = null;
		if (_signInData.timeLastLogin < 0)
		{
			return;
		}
		int offlineTime = SDateTime.Now().Seconds - _signInData.timeLastLogin;
		if (offlineTime <= 0)
		{
			return;
		}
		CResourceTable reward = new CResourceTable();
		ForEachEntityOfType<CEntityCharacterCore>(delegate(CEntityCharacterCore _Char)
		{
			reward = reward + _Char.CalculateOfflineProgress(offlineTime);
		});
		if (reward.HasRows())
		{
			m_OfflineResult = new CDialogOfflineCalculationParams("OfflineCalculation");
			m_OfflineResult.m_OfflineTime = offlineTime;
			m_OfflineResult.m_RewardTable = reward;
		}
	}

	/// <summary>
	/// Shows (queues) the dialog with the offline earnings, which grants them when closed.
	/// </summary>
	public void OnLoadupAfterSignInComplete()
	{
		if (m_OfflineResult != null)
		{
			CLogicQueueManager.Instance.QueueLogic<CDialogOfflineCalculation>(m_OfflineResult);
			m_OfflineResult = null;
		}
	}

	#endregion

	#region grid positions

	private static CGrid CurrentGrid
	{
		get
		{
			CTerrain terrain = CTerrainManager.Instance.Terrain;
			return terrain != null ? terrain.Grid : null;
		}
	}

	private static bool IsValidCharacterPos(CGrid _Grid, SGridPos _Pos)
	{
		return _Grid.IsInBuildableArea(_Pos) && _Grid.IsLandAndFree(_Pos.x, _Pos.y);
	}

	/// <summary>
	/// A random cell where a character may walk to, Invalid when none was found.
	/// </summary>
	public SGridPos GetRandomPoint()
	{
		CGrid grid = CurrentGrid;
		if (grid == null)
		{
			return SGridPos.Invalid;
		}
		for (int i = 0; i < RANDOM_POINT_TRIES; ++i)
		{
			SGridPos pos = new SGridPos(UnityEngine.Random.Range(0, grid.Width), UnityEngine.Random.Range(0, grid.Height));
			if (IsValidCharacterPos(grid, pos))
			{
				return pos;
			}
		}
		return SGridPos.Invalid;
	}

	/// <summary>
	/// _Pos itself when a character may stand there, else the nearest such cell (ring by ring
	/// outwards), Invalid when there is none.
	/// </summary>
	public SGridPos FindNearestValidGridPos(SGridPos _Pos)
	{
		CGrid grid = CurrentGrid;
		if (grid == null || !_Pos.IsValid())
		{
			return SGridPos.Invalid;
		}
		if (IsValidCharacterPos(grid, _Pos))
		{
			return _Pos;
		}
		int maxRadius = Math.Max(grid.Width, grid.Height);
		for (int radius = 1; radius <= maxRadius; ++radius)
		{
			SGridPos best = SGridPos.Invalid;
			int bestDistance = int.MaxValue;
			for (int dy = -radius; dy <= radius; ++dy)
			{
				for (int dx = -radius; dx <= radius; ++dx)
				{
					if (Math.Abs(dx) != radius && Math.Abs(dy) != radius)
					{
						continue;
					}
					SGridPos pos = _Pos.GetRelativePosition(dx, dy);
					int distance = dx * dx + dy * dy;
					if (distance < bestDistance && IsValidCharacterPos(grid, pos))
					{
						best = pos;
						bestDistance = distance;
					}
				}
			}
			if (best.IsValid())
			{
				return best;
			}
		}
		return SGridPos.Invalid;
	}

	/// <summary>
	/// Moves _Pos to the nearest cell where a character may stand; false when there is none.
	/// </summary>
	public bool TestGridValid(ref SGridPos _Pos)
	{
		_Pos = FindNearestValidGridPos(_Pos);
		return _Pos.IsValid();
	}

	/// <summary>
	/// The cell next to the entity's footprint, where a character may stand, that is nearest to
	/// _From; Invalid when there is none.
	/// </summary>
	public SGridPos FindNearestSurroundingPos(SGridPos _From, CEntity _Entity)
	{
		CGrid grid = CurrentGrid;
		CEntityGridObject gridObject = _Entity as CEntityGridObject;
		if (grid == null || gridObject == null || !gridObject.GridPosition.IsValid())
		{
			return SGridPos.Invalid;
		}
		SGridPos origin = gridObject.GridPosition;
		int width = Mathf.Max(1, Mathf.RoundToInt(gridObject.Size.x));
		int height = Mathf.Max(1, Mathf.RoundToInt(gridObject.Size.y));
		if (gridObject.EntityFlipped)
		{
			int tmp = width;
			width = height;
			height = tmp;
		}

		SGridPos best = SGridPos.Invalid;
		int bestDistance = int.MaxValue;
		for (int y = origin.y - 1; y <= origin.y + height; ++y)
		{
			for (int x = origin.x - 1; x <= origin.x + width; ++x)
			{
				bool inside = x >= origin.x && x < origin.x + width && y >= origin.y && y < origin.y + height;
				SGridPos pos = new SGridPos(x, y);
				if (inside || !IsValidCharacterPos(grid, pos))
				{
					continue;
				}
				int distance = (x - _From.x) * (x - _From.x) + (y - _From.y) * (y - _From.y);
				if (distance < bestDistance)
				{
					best = pos;
					bestDistance = distance;
				}
			}
		}
		return best;
	}

	#endregion
}
