/*
 * Keeps a bit-flag map and an occupant map for every tile of a tk2d tile map and answers placement
 * questions against them. The constructor sizes both arrays from the tile map and calls Clear.
 * Clear rebuilds the terrain flags (Land, Water, Street) from the tile data on layer 0, keeps the
 * grid-level bits and empties the occupant map. The placement queries read both arrays, and the
 * buildable-area test also reads the player's current grid level from CPlayerManager. Placing and
 * removing entities and streets goes through those entity classes, which receive this grid.
 * Grid-level bits are saved and loaded as one int per tile.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System;
using UnityEngine;

public class CGrid
{
	/// <summary>
	/// Bit index of the first grid-level flag; IsInBuildableArea shifts 1 by the player's level
	/// plus this value, so level 0 maps to GridLevel1 (1 &lt;&lt; 10).
	/// </summary>
	public const int FIRST_GRID_FLAG_IDX = 10;
	public const int NUM_GRID_FLAGS = 1;

	/// <summary>
	/// Bits combine freely per tile; Clear rebuilds only the terrain and level bits, so Building,
	/// Ship, PlacementRestriction and AlwaysWalkable set from outside are dropped by it.
	/// </summary>
	[Flags]
	public enum EMapFlags
	{
		None = 0,
		Land = 1 << 0,
		Water = 1 << 1,

		AlwaysWalkable = 1 << 2, //Can be used with Land or Water
		Building = 1 << 3, //No-Entry for buildable entities

		Ship = 1 << 4, //Defined on place in water where a ship (harbor) can be placed

		PlacementRestriction = 1 << 5, // area for placing building on grid
		Street = 1 << 6, // can only be places on street tile

		/// <summary>
		/// Grid-level bits sit above the terrain bits; they survive Clear and are the only bits
		/// serialized.
		/// </summary>
		GridLevel1 = 1 << (FIRST_GRID_FLAG_IDX + 0),

		/// <summary>
		/// Every bit set (-1 as an int); CGridRenderer starts its last mask at this value and skips
		/// it when walking the enum.
		/// </summary>
		All = ~0, //Anything
	}

	/// <summary>
	/// With NUM_GRID_FLAGS at 1 this is just GridLevel1; Clear, IsInBuildableArea, DrawGizmo and
	/// the serializers use it to separate level bits from terrain bits.
	/// </summary>
	public static EMapFlags GridLevelMask
		{
		get
			{
			return (EMapFlags.GridLevel1);
			}
		}

	private tk2dTileMap m_TileMap;
	/// <summary>
	/// Flags for each tile, indexed [x, y], sized once in the constructor.
	/// </summary>
	private EMapFlags[,] m_Grid;
	/// <summary>
	/// Occupant of each tile, [x, y], or null when free; placement checks accept cells that already
	/// hold the entity being tested.
	/// </summary>
	private CEntityGridObject[,] m_EntityGrid;

	/// <summary>
	/// Read live from the tile map, while the arrays keep the size they had at construction.
	/// </summary>
	public int Width
	{
		get
		{
			return m_TileMap.width;
		}
	}

	public int Height
	{
		get
		{
			return m_TileMap.height;
		}
	}

	/// <summary>
	/// Hands out the live array, so callers can change flags without AddTileFlag or RemoveTileFlag.
	/// </summary>
	public EMapFlags[,] Grid
		{
		get
			{
			return (m_Grid);
			}
		}

	public CEntityGridObject[,] EntityGrid
		{
		get
			{
			return (m_EntityGrid);
			}
		}

	public tk2dTileMap TileMap
		{
		get
			{
			return (m_TileMap);
			}
		set
			{
			m_TileMap = value;
			}
		}

	/// <summary>
	/// Captured once in the constructor, so later moves of the tilemap transform do not reach the
	/// tile position methods.
	/// </summary>
	private Matrix4x4 m_TilemapLocalToWorld;

		/// <summary>
		/// Toggles read by DrawGizmo: level tint, occupant icons and per-tile terrain crosses.
		/// </summary>
		public bool DrawGrid = false;

		public bool DrawEntityGrid = false;

		public bool DrawGridDebugLines = false;


		//Constructor
	public CGrid(tk2dTileMap _TileMap)
	{
		m_TileMap = _TileMap;
		m_TilemapLocalToWorld = _TileMap.transform.localToWorldMatrix;
			m_Grid = new EMapFlags[_TileMap.width, _TileMap.height];
		m_EntityGrid = new CEntityGridObject[_TileMap.width, _TileMap.height];

		CDralaviaDebug.Log("Width:" + _TileMap.width + " Height:" + _TileMap.height);

		// Needs both arrays to exist; the fresh flag array holds None, so the kept level bits
		// start at zero and no tile is buildable until level flags are loaded or added.
		Clear();
	}

	/// <summary>
	/// Clears only the PlacementRestriction bit on every tile; terrain, level and occupant data
	/// stay as they are.
	/// </summary>
	public void ClearPlacementRestrictions()
		{
		for (int y = 0; y < m_TileMap.height; y++)
			{
				for (int x = 0; x < m_TileMap.width; x++)
				{
				m_Grid[x, y] &= ~EMapFlags.PlacementRestriction;
					}
			}
		}

	public void Clear()
	{
		for (int y = 0; y < m_TileMap.height; y++)
		{
				for (int x = 0; x < m_TileMap.width; x++)
				{
					//GetTileFlags_ALLLEVELS
					EMapFlags NewFlags = m_Grid[x, y] & GridLevelMask;

				// Bit 0x1 adds Land, 0x2 adds Water and 0x40 adds Street, so a tile value of 0x41
				// becomes Land | Street plus the kept level bits; a missing tile becomes Water.
				tk2dRuntime.TileMap.TileInfo TileInfo = m_TileMap.GetTileInfoAtPosition(0, x, y);
				if (TileInfo != null)
				{
					if ((TileInfo.intVal & 0x1) != 0)
					{
						NewFlags |= EMapFlags.Land;
					}

					if ((TileInfo.intVal & 0x2) != 0)
					{
						NewFlags |= EMapFlags.Water;
					}

					//Street
					if ((TileInfo.intVal & 0x40) != 0)
					{
						NewFlags |= EMapFlags.Street;
					}
				}
				else
				{
					//Water by default, nobuild
					NewFlags |= EMapFlags.Water;
				}

				//SetTileFlagsForAllLevels
				m_Grid[x, y] = NewFlags;

				// Every occupant reference is dropped, so entities placed before Clear no longer
				// block placement.
				m_EntityGrid[x, y] = null;
			}
		}
	}

	/// <summary>
	/// Out-of-range coordinates give false; any shared bit counts, so mask 3 matches a tile with
	/// Land or Water.
	/// </summary>
	public bool IsAnyFlagSet(int _X, int _Y, int _mapFlagsMask)
	{
		if (_X < 0 || _X >= m_TileMap.width || _Y < 0 || _Y >= m_TileMap.height)
		{
			return (false);
		}

		return ((m_Grid[_X, _Y] & (EMapFlags)_mapFlagsMask) > 0);
	}

	/// <summary>
	/// HasFlag needs every bit of aFlag, so Land | Street is true only on a land tile with a
	/// street, and None is true for any in-range tile.
	/// </summary>
	public bool IsFlagSet(int _X, int _Y, EMapFlags aFlag)
	{
		if (_X < 0 || _X >= m_TileMap.width || _Y < 0 || _Y >= m_TileMap.height)
		{
			return (false);
		}

		return (m_Grid[_X, _Y].HasFlag(aFlag));
	}

	public bool IsWater(int _X, int _Y)
	{
		if (_X < 0 || _X >= m_TileMap.width || _Y < 0 || _Y >= m_TileMap.height)
		{
			return (false);
		}

		return (m_Grid[_X, _Y].HasFlag(EMapFlags.Water));
	}

	public bool IsLand(int _X, int _Y)
	{
		if (_X < 0 || _X >= m_TileMap.width || _Y < 0 || _Y >= m_TileMap.height)
		{
			return (false);
		}

		return ((m_Grid[_X, _Y] & EMapFlags.Land) != 0);
	}

	public bool IsLandAndFree(int _X, int _Y)
	{
		if (_X < 0 || _X >= m_TileMap.width || _Y < 0 || _Y >= m_TileMap.height)
		{
			return (false);
		}

		// True for Land without Building, or for any tile with AlwaysWalkable; Land | Building
		// gives false unless AlwaysWalkable is set.
		return ((m_Grid[_X, _Y] & (EMapFlags.Land | EMapFlags.Building)) == (EMapFlags.Land) ||
			((m_Grid[_X, _Y])& EMapFlags.AlwaysWalkable) != 0);
	}

	public bool IsWaterAndFree(int _X, int _Y)
	{
		if (_X < 0 || _X >= m_TileMap.width || _Y < 0 || _Y >= m_TileMap.height)
		{
			return (false);
		}

		// Same rule as IsLandAndFree, with Water in place of Land.
		return ((m_Grid[_X, _Y] & (EMapFlags.Water | EMapFlags.Building)) == (EMapFlags.Water) ||
			((m_Grid[_X, _Y]) & EMapFlags.AlwaysWalkable) != 0);
	}

	/// <summary>
	/// Every covered cell needs PlacementRestriction; the first one without it, including one
	/// outside the map, logs a warning and returns false.
	/// </summary>
	public bool IsEntityWithinPlacementRestrictions(SGridPos _GridPos, CEntityGridObject _Entity, bool _flipped)
		{
			for (int x = 0; x < _Entity.Size.x; x++)
			{
				for (int y = 0; y < _Entity.Size.y; y++)
				{
					// Flipping swaps the offset to (y, x), so a 3x1 footprint runs down the grid
					// instead of across.
					SGridPos RelativePosition = new SGridPos(x, y);
					if (_flipped)
						{
						int temp = RelativePosition.y;
						RelativePosition.y = RelativePosition.x;
						RelativePosition.x = temp;
					}

					SGridPos GridPos = _GridPos.GetRelativePosition(RelativePosition.x, RelativePosition.y);

					// in restricted area?
					if (!IsFlagSet(GridPos.x, GridPos.y, EMapFlags.PlacementRestriction))
					{
						CDralaviaDebug.LogWarning("Not within placement restrictions: " + GridPos);
						return (false);
					}
				}
			}
			return (true);
		}

		/// <summary>
		/// Runs the same checks as the boolean overload but goes on after a failure, returning one
		/// result per footprint cell plus the combined result in _overallPlaceable.
		/// </summary>
		public bool[] IsEntityPlaceable(out bool _overallPlaceable, SGridPos _GridPos, CEntityGridObject _Entity, bool _flipped, bool _ignoreAllGridFlags)
		{
			_overallPlaceable = true;
			int NumberOfGridCellsToBePlacedOn = (int)_Entity.Size.x * (int)_Entity.Size.y;
			bool[] elementPlaceable = new bool[NumberOfGridCellsToBePlacedOn];
			for (int i = 0; i < NumberOfGridCellsToBePlacedOn; i++)
			{
				elementPlaceable[i] = true;
			}
			for (int x = 0; x < _Entity.Size.x; x++)
			{
				for (int y = 0; y < _Entity.Size.y; y++)
				{
					int entityGridArrayIndex;
					if (_flipped)
					{
						// Index follows the footprint as laid on the grid: for a 3x2 entity, cell
						// (1, 0) is 0 * 3 + 1 = 1 unflipped and 1 * 2 + 0 = 2 flipped.
						entityGridArrayIndex = x * (int)_Entity.Size.y + y;
					}
					else
					{
						entityGridArrayIndex = y * (int)_Entity.Size.x + x;
					}

					SGridPos RelativePosition = new SGridPos(x, y);

					if (_flipped)
					{
                        int temp = RelativePosition.y;
                        RelativePosition.y = RelativePosition.x;
                        RelativePosition.x = temp;
					}

					SGridPos gridPosToBeTested = _GridPos.GetRelativePosition(RelativePosition.x, RelativePosition.y);

					// out of bounds?
					if (gridPosToBeTested.x >= Width || gridPosToBeTested.y >= Height || gridPosToBeTested.x < 0 || gridPosToBeTested.y < 0)
					{
						_overallPlaceable = false;
						elementPlaceable[entityGridArrayIndex] = false;
						// Skips the later checks, which would index the arrays out of range.
						continue;
					}

					// blocked by another Entity at position?
					if (m_EntityGrid[gridPosToBeTested.x, gridPosToBeTested.y] != null && m_EntityGrid[gridPosToBeTested.x, gridPosToBeTested.y] != _Entity)
					{
						// A cell held by this same entity passes, so an entity can be tested over
						// its current spot.
						_overallPlaceable = false;
						elementPlaceable[entityGridArrayIndex] = false;
					}

					// in buildable area?
					if (!_ignoreAllGridFlags && !IsInBuildableArea(new SGridPos(gridPosToBeTested.x, gridPosToBeTested.y)))
					{
						_overallPlaceable = false;
						elementPlaceable[entityGridArrayIndex] = false;
					}

					// ok, if entity is stationary and we have a valid tile grid position, which is right
					if (_Entity is CEntityStationary)
					{
						CEntityStationary EntityStationary = (CEntityStationary)_Entity;
						// Uses the unflipped cell (x, y) with AlwaysWalkable removed; an empty
						// result requires Land (1), so Water | AlwaysWalkable needs Water and
						// AlwaysWalkable alone needs Land.
						int RequiredTileFlagMask = EntityStationary.VisualStationary.GetGridFlags(x, y) & ~(int)EMapFlags.AlwaysWalkable;

						if (RequiredTileFlagMask == 0)
							RequiredTileFlagMask = 1;

						if (!_ignoreAllGridFlags && !IsAnyFlagSet(gridPosToBeTested.x, gridPosToBeTested.y, RequiredTileFlagMask))
						{
							_overallPlaceable = false;
							elementPlaceable[entityGridArrayIndex] = false;
						}

						// [CITY ONLY] test for street
						if (!_ignoreAllGridFlags)
						{
							// Works both ways: a cell whose mask includes Street needs a street
							// tile, and any other cell must not stand on one.
							bool IsStreet = IsFlagSet(gridPosToBeTested.x, gridPosToBeTested.y, EMapFlags.Street);
							if ((RequiredTileFlagMask & (int)EMapFlags.Street) != 0)
							{
								if (!IsStreet)
								{
									_overallPlaceable = false;
									elementPlaceable[entityGridArrayIndex] = false;
								}
							}
							else
							{
								if (IsStreet)
								{
									_overallPlaceable = false;
									elementPlaceable[entityGridArrayIndex] = false;
								}
							}
						}
					}
				}
			}

			return elementPlaceable;
		}

		/// <summary>
		/// Stops at the first failing cell, logging why, with checks in the order bounds, occupant,
		/// buildable area, ground flags, street rule.
		/// </summary>
		public bool IsEntityPlaceable(SGridPos _GridPos, CEntityGridObject _Entity, bool _flipped, bool _ignoreAllGridFlags)
	{
		for (int x = 0; x < _Entity.Size.x; x++)
		{
			for (int y = 0; y < _Entity.Size.y; y++)
			{
				SGridPos RelativePosition = new SGridPos(x, y);
				if (_flipped)
					{
					int temp = RelativePosition.y;
					RelativePosition.y = RelativePosition.x;
					RelativePosition.x = temp;
					}

				SGridPos GridPos = _GridPos.GetRelativePosition(RelativePosition.x, RelativePosition.y);

				// out of bounds?
				if (GridPos.x >= Width || GridPos.y >= Height || GridPos.x < 0 || GridPos.y < 0)
				{
					CDralaviaDebug.LogWarning("Out of bounds: " + GridPos);
					return (false);
				}

				// blocked by another Entity at position?
				if (m_EntityGrid[GridPos.x, GridPos.y] != null && m_EntityGrid[GridPos.x, GridPos.y] != _Entity)
				{
					CDralaviaDebug.LogWarning("Blocked by another entity: " + GridPos);

					return (false);
				}

				// in buildable area?
				if (!_ignoreAllGridFlags && !IsInBuildableArea(new SGridPos(GridPos.x, GridPos.y)))
				{
					CDralaviaDebug.LogWarning("Not in buildable area: " + GridPos);
					return (false);
				}

				//ok, if entity is stationary and we have a valid tile grid position, which is right
				if (_Entity is CEntityStationary)
					{
					CEntityStationary EntityStationary = (CEntityStationary)_Entity;
					int RequiredTileFlagMask = EntityStationary.VisualStationary.GetGridFlags(x, y) & ~(int)EMapFlags.AlwaysWalkable;

					if (RequiredTileFlagMask == 0)
						RequiredTileFlagMask = 1;

					if (!_ignoreAllGridFlags && !IsAnyFlagSet(GridPos.x, GridPos.y, RequiredTileFlagMask))
					{
						CDralaviaDebug.LogWarning("Not the correct ground flag at position: " + GridPos);

						return (false);
					}

					// [CITY ONLY] test for street
					if (!_ignoreAllGridFlags)
						{
						bool IsStreet = IsFlagSet(GridPos.x, GridPos.y, EMapFlags.Street);
						if ((RequiredTileFlagMask & (int)EMapFlags.Street) != 0)
						{
							if (!IsStreet)
							{
								CDralaviaDebug.LogWarning("required Street at position: " + GridPos);
								return (false);
							}
						}
						else
						{
							if (IsStreet)
							{
								CDralaviaDebug.LogWarning("required no Street at position: " + GridPos);
								return (false);
							}
						}
						}
				}
			}
		}

		return (true);
	}

	/// <summary>
	/// Removable only when in range, unoccupied, in the buildable area, on Land (mask 1) and
	/// carrying Street.
	/// </summary>
	public bool IsStreetRemoveable(SGridPos _gridPos)
		{
		SGridPos GridPos = _gridPos;

		// out of bounds?
		if (GridPos.x >= Width || GridPos.y >= Height || GridPos.x < 0 || GridPos.y < 0)
			{
			return (false);
			}

		// blocked by another Entity at position?
		if (m_EntityGrid[GridPos.x, GridPos.y] != null)
			{
			return (false);
			}

		// in buildable area?
		if (!IsInBuildableArea(new SGridPos(GridPos.x, GridPos.y)))
			{
			return (false);
			}

		int RequiredTileFlagMask = 1;

		if (!IsAnyFlagSet(GridPos.x, GridPos.y, RequiredTileFlagMask))
			{
			return (false);
			}

		if (!IsFlagSet(GridPos.x, GridPos.y, EMapFlags.Street))
			{
			return (false);
			}

		return (true);
		}

	/// <summary>
	/// Needs an in-range, unoccupied Land tile; the buildable-area test is skipped when
	/// _ignoreExpansionFlags is true, and an existing Street bit does not block it.
	/// </summary>
	public bool IsStreetPlaceable(SGridPos _gridPos, bool _ignoreExpansionFlags)
		{
		SGridPos GridPos = _gridPos;

		// out of bounds?
		if (GridPos.x >= Width || GridPos.y >= Height || GridPos.x < 0 || GridPos.y < 0)
			{
			return (false);
			}

		// blocked by another Entity at position?
		if (m_EntityGrid[GridPos.x, GridPos.y] != null)
			{
			return (false);
			}

		// in buildable area?
		if (!_ignoreExpansionFlags && !IsInBuildableArea(new SGridPos(GridPos.x, GridPos.y)))
			{
			return (false);
			}
				
		int RequiredTileFlagMask = 1;

		if (!IsAnyFlagSet(GridPos.x, GridPos.y, RequiredTileFlagMask))
			{
			return (false);
			}

			return (true);
		}

		/// <summary>
		/// This overload always applies the buildable-area test.
		/// </summary>
		public bool IsStreetPlaceable(SGridPos _gridPos)
			{
			return (IsStreetPlaceable(_gridPos, false));
			}

	/// <summary>
	/// The grid check comes first; CEntityStreet does the placing and its result is returned.
	/// </summary>
	public bool TryPlaceStreet(SGridPos _gridPos, bool _ignoreGridFlags = false)
		{
			if (!IsStreetPlaceable(_gridPos, _ignoreGridFlags))
			{
				return (false);
			}

			return (CEntityStreet.PlaceOnGrid(this, _gridPos));
		}

		/// <summary>
		/// No grid check here; CEntityStreet.RemoveFromGrid decides the result.
		/// </summary>
		public bool TryRemoveStreet(SGridPos _gridPos)
		{
			return CEntityStreet.RemoveFromGrid(this, _gridPos);
		}

	/// <summary>
	/// Tries eight directions from (x, y) for a rectangle that passes TestRectangle and writes the
	/// hit nearest the start back through x and y. If none is found, x and y get the coordinates of
	/// SGridPos.Invalid.
	/// </summary>
	public void FindBuildableArea(int buildSizeX, int buildSizeY, EMapFlags requiredFlags, bool ignoreGridFlags, ref int x, ref int y)
	{
		SGridPos goalPos = new SGridPos(x, y);
		SGridPos finalPos = SGridPos.Invalid;
		SGridPos desiredPos = goalPos;

		// A later direction replaces the result only when strictly closer, so ties go to the
		// earlier direction; each direction tests the start first, so a valid start wins at
		// distance 0.
		CheckDirection(buildSizeX, buildSizeY, x, y, goalPos, requiredFlags, ignoreGridFlags, ref finalPos, 1, 0);
		CheckDirection(buildSizeX, buildSizeY, x, y, goalPos, requiredFlags, ignoreGridFlags, ref finalPos, 0, 1);
		CheckDirection(buildSizeX, buildSizeY, x, y, goalPos, requiredFlags, ignoreGridFlags, ref finalPos, 1, 1);
		CheckDirection(buildSizeX, buildSizeY, x, y, goalPos, requiredFlags, ignoreGridFlags, ref finalPos, -1, 0);
		CheckDirection(buildSizeX, buildSizeY, x, y, goalPos, requiredFlags, ignoreGridFlags, ref finalPos, 0, -1);
		CheckDirection(buildSizeX, buildSizeY, x, y, goalPos, requiredFlags, ignoreGridFlags, ref finalPos, -1, -1);
		CheckDirection(buildSizeX, buildSizeY, x, y, goalPos, requiredFlags, ignoreGridFlags, ref finalPos, 1, -1);
		CheckDirection(buildSizeX, buildSizeY, x, y, goalPos, requiredFlags, ignoreGridFlags, ref finalPos, -1, 1);

		x = finalPos.x;
		y = finalPos.y;
	}

	/// <summary>
	/// Steps by (xChange, yChange) until a rectangle passes or the position leaves the interior:
	/// from (5, 5) with step (-1, 0), x = 5, 4, 3, 2, 1 are tested and the loop ends once x is 0.
	/// </summary>
	private void CheckDirection(int buildSizeX, int buildSizeY, int x, int y, SGridPos desiredPos, EMapFlags requiredFlags, bool ignoreGridFlags, ref SGridPos finalPos, int xChange, int yChange)
	{
		bool success = true;

		int currentX = x;
		int currentY = y;
		int buildX = Mathf.RoundToInt(buildSizeX);
		int buildY = Mathf.RoundToInt(buildSizeY);
		int maxX = Width;
		int maxY = Height;

		SGridPos TilePos = SGridPos.Invalid;

		do
		{
			TilePos = new SGridPos(currentX, currentY);

			success = TestRectangle(TilePos, buildSizeX, buildSizeY, requiredFlags, ignoreGridFlags);

			if (success)
			{
				// A hit is taken when closer to desiredPos than the current best, or when there is
				// no best yet.
				if ((Distance(desiredPos, TilePos) < Distance(desiredPos, finalPos)) || finalPos == SGridPos.Invalid)
					finalPos = TilePos;
				break;
			}

			currentX += xChange;
			currentY += yChange;
		}
		while (!success && currentY > 0 && currentX > 0 && currentY + buildY < maxY && currentX + buildX < maxX);
	}

	/// <summary>
	/// Manhattan distance: (2, 3) to (5, 1) gives 3 + 2 = 5.
	/// </summary>
	private static int Distance(SGridPos start, SGridPos end)
	{
		int distX = end.x - start.x;
		int distY = end.y - start.y;
		return Math.Abs(distX) + Math.Abs(distY);
	}

	/// <summary>
	/// Each tile GetArea returns must be unoccupied, carry every bit of aTestFlag, and be in the
	/// buildable area unless aIgnoreGridFlags is set; an empty list gives true.
	/// </summary>
	public bool TestRectangle(SGridPos aGridPos, int aTestWidth, int aTestHeight, EMapFlags aTestFlag, bool aIgnoreGridFlags)
		{
		List<tk2dTileMap.GridPos> PositionsWithFlag = new List<tk2dTileMap.GridPos>();

		m_TileMap.GetArea(aGridPos.x, aGridPos.y, aTestWidth, aTestHeight, PositionsWithFlag);

		foreach (tk2dTileMap.GridPos GridPos in PositionsWithFlag)
		{
			int X = GridPos.x;
			int Y = GridPos.y;

			if (m_EntityGrid[X, Y] != null)
			{
				return (false);
			}

			if (!IsFlagSet(X, Y, aTestFlag))
			{
				return (false);
			}

			if (!IsInBuildableArea(new SGridPos(X, Y)) && (!aIgnoreGridFlags))
			{
				return (false);
			}
		}

		return (true);
	}

	public bool IsInBuildableArea(SGridPos _GridPos)
	{
		if (_GridPos.x < 0 || _GridPos.x >= m_TileMap.width || _GridPos.y < 0 || _GridPos.y >= m_TileMap.height)
		{
			return (false);
		}

			// Level 0 gives 1 << 10, GridLevel1; a tile whose masked level value is zero or above
			// this fails.
			EMapFlags CurrentBuildLevelFlag = (EMapFlags)(1 << (CPlayerManager.Instance.GridLevel + FIRST_GRID_FLAG_IDX));

			if (m_Grid[_GridPos.x, _GridPos.y].ApplyMask(GridLevelMask) == 0 ||
				m_Grid[_GridPos.x, _GridPos.y].ApplyMask(GridLevelMask) > CurrentBuildLevelFlag)
			{
				return (false);
			}

			return (true);
	}

	/// <summary>
	/// Check, remove, then place: removing first frees the old cells before PlaceOnGrid writes new
	/// ones, and the check already accepts the entity's own cells, so a move onto overlapping cells
	/// passes.
	/// </summary>
	public bool TryPlaceEntity(SGridPos _GridPos, CEntityGridObject _Entity, bool _flipped, bool _ignoreGridFlags)
	{
		// can place entity at given tile?
		if (!IsEntityPlaceable(_GridPos, _Entity, _flipped, _ignoreGridFlags))
		{
			return (false);
		}

		// remove from old grid
		RemoveEntity(_Entity);

		// place on new tile
		return (_Entity.PlaceOnGrid(this, _GridPos, _flipped));
	}

	/// <summary>
	/// The entity's own RemoveFromGrid does the work, given this grid.
	/// </summary>
	public void RemoveEntity(CEntityGridObject _Entity)
	{
		_Entity.RemoveFromGrid(this);
	}

		/// <summary>
		/// No bounds check here, unlike the queries; coordinates must be in range.
		/// </summary>
		public void AddTileFlag(int _x, int _y, EMapFlags _Flags)
		{
		m_Grid[_x, _y] = m_Grid[_x, _y] | _Flags;
		}

		public void RemoveTileFlag(int _x, int _y, EMapFlags _Flags)
		{
		m_Grid[_x, _y] = m_Grid[_x, _y] & ~_Flags;
		}

	/// <summary>
	/// Null when the entity grid is absent; otherwise there is no bounds check.
	/// </summary>
	public CEntityGridObject GetEntityAtGridPos(SGridPos _gridPos)
	{
		//EditMode may create dummy Grid
		return m_EntityGrid == null ? null : m_EntityGrid[_gridPos.x, _gridPos.y];
	}

		/// <summary>
		/// Tile center from the tile map's local space, mapped to world space with the matrix from
		/// construction.
		/// </summary>
		public Vector3 GetTileCenterPosition(int x, int y)
		{
			return (m_TilemapLocalToWorld.MultiplyPoint(m_TileMap.GetTileCenterPositionLocal(x, y)));
		}

		public Vector3 GetTileCenterPosition(SGridPos _GridPos)
		{
			return (m_TilemapLocalToWorld.MultiplyPoint(m_TileMap.GetTileCenterPositionLocal(_GridPos.x, _GridPos.y)));
			}

		public Vector3 GetTilePosition(SGridPos _GridPos)
		{
			return (m_TilemapLocalToWorld.MultiplyPoint(m_TileMap.GetTileCenterPositionLocal(_GridPos.x, _GridPos.y)));
			}


	/// <summary>
	/// Random.Range with ints excludes the upper bound, so x is 3 to 39 on the fixed row y = 114;
	/// the grid is not consulted.
	/// </summary>
	public SGridPos GetRandomHarborEntranceTile()
	{
		return (new SGridPos(UnityEngine.Random.Range(3, 40), 114));
	}

	/// <summary>
	/// Each section below has its own toggle; Gizmos.color goes back to _Color after each tile and
	/// to its earlier value at the end.
	/// </summary>
	public void DrawGizmo(Color _Color)
	{
		Vector2 TileSize;
		TileSize.x = m_TileMap.data.tileSize.x * m_TileMap.m_SpacingFactor;
		TileSize.y = m_TileMap.data.tileSize.y * m_TileMap.m_SpacingFactor;
		Vector2 HalfTileSize = TileSize * 0.5f;
		// Net half sizes are a quarter of the spaced tile width and half its height: a 1 x 1 tile
		// with spacing 1 gives (0.25, 0.5).
		HalfTileSize.y *= 2;
		HalfTileSize *= 0.5f;
		Color OldColor = Gizmos.color;
		Gizmos.color = _Color;

		for (int Y = 0; Y < m_TileMap.height; Y++)
		{
			for (int X = 0; X < m_TileMap.width; X++)
			{
				if (DrawGridDebugLines)
					{
					Vector3 Center = GetTileCenterPosition(new SGridPos(X, Y));
					// Corners lie in the x/z plane; joining points 0 to 2 and 1 to 3 draws both
					// diagonals, a cross per tile.
					Vector3[] Points = new Vector3[] { Center + new Vector3(HalfTileSize.x, 0, HalfTileSize.y), Center + new Vector3(HalfTileSize.x, 0, -HalfTileSize.y), Center + new Vector3(-HalfTileSize.x, 0, -HalfTileSize.y), Center + new Vector3(-HalfTileSize.x, 0, HalfTileSize.y) };

					// Blue for water, yellow for free land, otherwise _Color; a Ship tile is then
					// drawn over in green.
					if (IsLandAndFree(X, Y) || IsWater(X, Y))
					{
						if (IsWater(X, Y))
						{
							Gizmos.color = new Color(0f, 0f, 1f, 1f);
							Gizmos.DrawLine(Points[0], Points[2]);
							Gizmos.DrawLine(Points[1], Points[3]);
						}
						else
						{
							Gizmos.color = new Color(1f, 1f, 0f);
							Gizmos.DrawLine(Points[0], Points[2]);
							Gizmos.DrawLine(Points[1], Points[3]);
						}
					}
					else
					{
						Gizmos.DrawLine(Points[0], Points[2]);
						Gizmos.DrawLine(Points[1], Points[3]);
					}

					if (m_Grid[X, Y].HasFlag(EMapFlags.Ship))
					{
						Gizmos.color = new Color(0f, 1f, 0f);
						Gizmos.DrawLine(Points[0], Points[2]);
						Gizmos.DrawLine(Points[1], Points[3]);
					}
				}

				// has grid-level-flag at all?
				if (DrawGrid && m_Grid[X, Y].HasFlag(GridLevelMask))
				{
					//Draw grid
					Vector3 TileCenter = m_TileMap.GetTileCenterPosition(X, Y);
					Vector3 BoxSize = new Vector3(TileSize.x / 2, TileSize.y / 2, 3);
					BoxSize = m_TileMap.transform.TransformDirection(BoxSize);
				
					Color UsedColor = new Color();
					int NumNeeded = 0;

					// Averages the colors of the level bits present; with one level the tile is
					// red at alpha 0.7.
					if (m_Grid[X, Y].HasFlag(EMapFlags.GridLevel1))
					{
						UsedColor = UsedColor + new Color(1, 0f, 0f, 0.7f);
						NumNeeded++;
					}

					UsedColor /= NumNeeded;
				
					Gizmos.color = UsedColor;
					Gizmos.DrawCube(TileCenter, BoxSize);
				}

				if (DrawEntityGrid && m_EntityGrid[X, Y] != null)
				{
					Vector3 Center = m_TileMap.GetTileCenterPosition(X, Y);
					Gizmos.DrawIcon(Center, "Light Gizmo.tiff", false);
				}
		
				Gizmos.color = _Color;
			}
		}

		Gizmos.color = OldColor;
	}

	/// <summary>
	/// One int per tile, y outer and x inner, holding only the level bits, so Width * Height ints
	/// are written.
	/// </summary>
	public void SerializeGridLevelFlags(Stream _stream)
		{
		for (int y = 0; y < m_TileMap.height; y++)
			{
				for (int x = 0; x < m_TileMap.width; x++)
				{
				EMapFlags GridLevelFlags = m_Grid[x, y].ApplyMask(GridLevelMask);
					CUtils.WriteToStream(_stream, (int)GridLevelFlags);
				}
			}
		}

		/// <summary>
		/// Reads a stream from SerializeGridLevelFlags for a map of the same size and order; values
		/// are ORed in, so level bits already set remain.
		/// </summary>
		public void DeserializeGridLevelFlags(Stream _stream)
		{
		for (int y = 0; y < m_TileMap.height; y++)
			{
				for (int x = 0; x < m_TileMap.width; x++)
				{
				int GridLevelFlags = CUtils.ReadFromStreamInt(_stream);
					m_Grid[x, y] = (m_Grid[x, y] | (EMapFlags)(GridLevelFlags));
				}
			}
		}
	}
