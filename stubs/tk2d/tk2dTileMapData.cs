// Stand-in for tk2d's tk2dTileMapData: the shared settings of a tile map.
using UnityEngine;
using tk2dRuntime.TileMap;

public class tk2dTileMapData
{
	public enum TileType
	{
		Rectangular,
		/// <summary>
		/// Odd rows are shifted by half a tile.
		/// </summary>
		Isometric
	}

	/// <summary>
	/// The corner from which tiles are drawn, so that nearer tiles cover farther ones.
	/// </summary>
	public enum SortMethod
	{
		BottomLeft,
		TopLeft,
		BottomRight,
		TopRight
	}

	public Vector3 tileSize = Vector3.one;
	public TileType tileType = TileType.Rectangular;
	public SortMethod sortMethod = SortMethod.BottomLeft;
	public LayerInfo[] Layers = new LayerInfo[0];
	/// <summary>
	/// Per sprite id, a prefab placed instead of the sprite, or null.
	/// </summary>
	public Object[] tilePrefabs = new Object[0];
	/// <summary>
	/// Per tile id, its tk2dRuntime.TileMap.TileInfo (a type of the part that uses the map).
	/// </summary>
	public object[] tileInfo = new object[0];

	public int NumLayers
	{
		get { return Layers.Length; }
	}

	/// <summary>
	/// The shift of odd rows, in tiles.
	/// </summary>
	public void GetTileOffset(out float _x, out float _y)
	{
		_x = tileType == TileType.Isometric ? 0.5f : 0.0f;
		_y = 0.0f;
	}
}
