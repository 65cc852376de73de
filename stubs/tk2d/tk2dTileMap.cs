// Stand-in for tk2d's tk2dTileMap: the tile grid with its layers, tile ids and position arithmetic.
// A blank map (its scene is not written) answers as the written map would: land on its ground
// layer, and a road sprite the game asks for by name ("034_barkRoad_none") is a street tile (tile
// info type 2, street group 1) that the street manager reads back as a street.
using System.Collections.Generic;
using UnityEngine;
using tk2dRuntime.TileMap;

/// <summary>
/// A map of width x height tiles in the object's local XY plane. Tile (x, y) is centred at
/// ((x + s) * tileSize.x, y * tileSize.y) * m_SpacingFactor, where s is the row stagger of the
/// map's tile type (data.GetTileOffset) on odd rows. Each layer holds tile ids in chunks of
/// partitionSizeX x partitionSizeY tiles.
/// </summary>
public class tk2dTileMap : MonoBehaviour
{
	public struct GridPos
	{
		public int x;
		public int y;

		public GridPos(int _x, int _y)
		{
			x = _x;
			y = _y;
		}
	}

	public int width = 128;
	public int height = 128;
	public int partitionSizeX = 32;
	public int partitionSizeY = 32;
	public float m_SpacingFactor = 1.0f;

	public tk2dTileMapData data;
	public tk2dSpriteCollectionData spriteCollection;
	public Layer[] Layers;
	public ColorChannel ColorChannel;
	public GameObject renderData;
	public bool serializeRenderData;

	private int[] m_SpriteDefinitionRemapping;

	/// <summary>
	/// A map that no scene filled (the blank placeholder of a scene that is not written) is a blank
	/// map of plain land: one tile info, land (intVal bit 0x1), on every tile of the ground layer 0;
	/// empty tiles on the other layers the game draws on (1 streets, 2 the owned-area overlay); a
	/// blank sprite collection (its sprite 0 the land tile) and an empty render data object.
	/// </summary>
	void Awake()
	{
		if (data != null)
		{
			return;
		}
		data = new tk2dTileMapData();
		// The game lays its map in the world's x/z plane (tile y runs along z).
		transform.localRotation = Quaternion.Euler(90.0f, 0.0f, 0.0f);
		data.Layers = new LayerInfo[] { new LayerInfo(), new LayerInfo(), new LayerInfo() };
		Layers = new Layer[data.NumLayers];
		for (int i = 0; i < Layers.Length; ++i)
		{
			Layers[i] = new Layer(width, height, partitionSizeX, partitionSizeY);
		}
		// The tile info is tk2dRuntime.TileMap.TileInfo, a type of the part that uses the map.
		System.Type infoType = null;
		foreach (System.Reflection.Assembly assembly in System.AppDomain.CurrentDomain.GetAssemblies())
		{
			infoType = infoType ?? assembly.GetType("tk2dRuntime.TileMap.TileInfo");
		}
		if (spriteCollection == null)
		{
			// The tile art is missing: a blank collection.
			spriteCollection = new GameObject(name + " sprites").AddComponent<tk2dSpriteCollectionData>();
			spriteCollection.transform.SetParent(transform, false);
		}
		// Tile ids are sprite ids: the land tile 0 is a blank sprite of its own.
		int landSprite = 0;
		GetSpriteIdByName("land", ref landSprite);
		if (infoType != null)
		{
			object land = System.Activator.CreateInstance(infoType);
			infoType.GetField("intVal").SetValue(land, 0x1);
			data.tileInfo = new object[] { land };
			// Tile 1 is the road that the street builder lays, as the default farm's streets have it
			// (Data/CStreetManager_default_*: tile 1), so that they are streets when the farm loads.
			int roadSprite = 0;
			GetSpriteIdByName("034_barkRoad_none", ref roadSprite);
			for (int y = 0; y < height; ++y)
			{
				for (int x = 0; x < width; ++x)
				{
					Layers[0].SetTile(x, y, 0, 0);
				}
			}
		}
		ColorChannel = new ColorChannel(width, height, partitionSizeX, partitionSizeY);
		// As a build makes it: the object that holds the map's chunk meshes, beside the map.
		renderData = new GameObject(name + " render data");
		renderData.transform.SetParent(transform.parent, false);
	}

	/// <summary>
	/// Maps a tile id to the sprite definition drawn for it; tile ids are sprite ids unless set.
	/// </summary>
	public int[] SpriteDefinitionRemapping
	{
		get
		{
			int count = spriteCollection != null && spriteCollection.spriteDefinitions != null ? spriteCollection.spriteDefinitions.Length : 0;
			if (m_SpriteDefinitionRemapping == null || m_SpriteDefinitionRemapping.Length != count)
			{
				m_SpriteDefinitionRemapping = new int[count];
				for (int i = 0; i < count; ++i)
				{
					m_SpriteDefinitionRemapping[i] = i;
				}
			}
			return m_SpriteDefinitionRemapping;
		}
		set { m_SpriteDefinitionRemapping = value; }
	}

	/// <summary>
	/// World offset of one step along the grid's x axis.
	/// </summary>
	public Vector3 TileXDelta
	{
		get { return transform.TransformVector(new Vector3(data.tileSize.x * m_SpacingFactor, 0.0f, 0.0f)); }
	}

	/// <summary>
	/// World offset of one step along the grid's y axis.
	/// </summary>
	public Vector3 TileYDelta
	{
		get { return transform.TransformVector(new Vector3(0.0f, data.tileSize.y * m_SpacingFactor, 0.0f)); }
	}

	public Vector3 GetTileCenterPositionLocal(int _x, int _y)
	{
		float offsetX, offsetY;
		data.GetTileOffset(out offsetX, out offsetY);
		return new Vector3((_x + (_y & 1) * offsetX) * data.tileSize.x, _y * data.tileSize.y, 0.0f) * m_SpacingFactor;
	}

	public Vector3 GetTileCenterPosition(int _x, int _y)
	{
		return transform.TransformPoint(GetTileCenterPositionLocal(_x, _y));
	}

	/// <summary>
	/// The world position of a tile; tiles are placed by their centre.
	/// </summary>
	public Vector3 GetTilePosition(int _x, int _y)
	{
		return GetTileCenterPosition(_x, _y);
	}

	public Vector3 GetTileBottomRightPosition(int _x, int _y)
	{
		Vector3 local = GetTileCenterPositionLocal(_x, _y) + new Vector3(data.tileSize.x, -data.tileSize.y, 0.0f) * (0.5f * m_SpacingFactor);
		return transform.TransformPoint(local);
	}

	/// <summary>
	/// The tile whose cell holds the world position; false when that lies outside the map.
	/// </summary>
	public bool GetTileAtPosition(Vector3 _Position, out int _x, out int _y)
	{
		Vector3 local = transform.InverseTransformPoint(_Position) / m_SpacingFactor;
		float offsetX, offsetY;
		data.GetTileOffset(out offsetX, out offsetY);
		_y = Mathf.RoundToInt(local.y / data.tileSize.y);
		_x = Mathf.RoundToInt(local.x / data.tileSize.x - (_y & 1) * offsetX);
		return _x >= 0 && _x < width && _y >= 0 && _y < height;
	}

	/// <summary>
	/// The tile under a screen position, found where the camera's ray meets the map's plane.
	/// </summary>
	public bool GetTileAtScreenPosition(Camera _Camera, Vector3 _ScreenPosition, out int _x, out int _y)
	{
		Ray ray = _Camera.ScreenPointToRay(_ScreenPosition);
		Plane plane = new Plane(transform.forward, transform.position);
		float distance;
		if (!plane.Raycast(ray, out distance))
		{
			_x = -1;
			_y = -1;
			return false;
		}
		return GetTileAtPosition(ray.GetPoint(distance), out _x, out _y);
	}

	public Vector2 GetViewportPositionOfTile(Camera _Camera, int _x, int _y)
	{
		return _Camera.WorldToViewportPoint(GetTileCenterPosition(_x, _y));
	}

	/// <summary>
	/// Adds every position of the rectangle that lies on the map.
	/// </summary>
	public void GetArea(int _x, int _y, int _width, int _height, List<GridPos> _Positions)
	{
		for (int y = Mathf.Max(_y, 0); y < Mathf.Min(_y + _height, height); ++y)
		{
			for (int x = Mathf.Max(_x, 0); x < Mathf.Min(_x + _width, width); ++x)
			{
				_Positions.Add(new GridPos(x, y));
			}
		}
	}

	/// <summary>
	/// The tile id at a position of a layer, -1 for an empty tile.
	/// </summary>
	public int GetTileIdAtPosition(int _Layer, int _x, int _y)
	{
		return Layers[_Layer].GetTile(_x, _y);
	}

	public bool GetSpriteIdByName(string _Name, ref int _SpriteId)
	{
		int id = spriteCollection.GetSpriteIdByName(_Name);
		if (id < 0)
		{
			return false;
		}
		_SpriteId = id;
		// The map's data holds a prefab slot per sprite of its collection (a blank sprite made for the name too).
		if (data.tilePrefabs.Length < spriteCollection.spriteDefinitions.Length)
		{
			System.Array.Resize(ref data.tilePrefabs, spriteCollection.spriteDefinitions.Length);
		}
		// A blank sprite made for a name gets its tile info: a road ("<kind>Road_<piece>") is a
		// street piece, type 2 (flagVal bits 16-23) with piece mask 0 (the "none" piece, the only one
		// the blank art has), each road kind its own street group from 1 in the order asked (the one
		// Street toggle of the street builder reaches only the bark road: group 1, the "Path" of
		// Data/Streets.bytes, tilemapGrpId 1); any other name a plain tile (type 0).
		if (data.tileInfo.Length == id && id > 0)
		{
			int group = 1;
			foreach (object other in data.tileInfo)
			{
				int flags = (int)other.GetType().GetField("flagVal").GetValue(other);
				group += (flags & 0x00ff0000) == 0x00020000 ? 1 : 0;
			}
			object info = System.Activator.CreateInstance(data.tileInfo[0].GetType());
			info.GetType().GetField("flagVal").SetValue(info, _Name.Contains("Road_") ? 0x00020000 | (group << 8) : 0);
			System.Array.Resize(ref data.tileInfo, id + 1);
			data.tileInfo[id] = info;
		}
		return true;
	}

	public Mesh GetOrCreateMesh()
	{
		return new Mesh();
	}

	/// <summary>
	/// Marks a rebuilt chunk mesh as changed; only the editor keeps track of that.
	/// </summary>
	public void TouchMesh(Mesh _Mesh)
	{
	}
}
