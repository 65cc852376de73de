using tk2dRuntime.TileMap;

/// <summary>
/// The tile infos of a tk2d tile map. They are kept in the map's data as TileInfo, a type of this
/// part, so the tk2d stand-in that holds them cannot name it; these members read them.
/// </summary>
public static class tk2dTileMapTileInfos
{
	/// <summary>
	/// One info per tile id.
	/// </summary>
	public static TileInfo[] GetTileInfos(this tk2dTileMap _TileMap)
	{
		TileInfo[] infos = new TileInfo[_TileMap.data.tileInfo.Length];
		for (int i = 0; i < infos.Length; ++i)
		{
			infos[i] = (TileInfo)_TileMap.data.tileInfo[i];
		}
		return infos;
	}

	/// <summary>
	/// Null for an id without info, such as -1 for an empty tile.
	/// </summary>
	public static TileInfo GetTileInfoForTileId(this tk2dTileMap _TileMap, int _TileId)
	{
		object[] infos = _TileMap.data.tileInfo;
		return (_TileId >= 0 && _TileId < infos.Length) ? (TileInfo)infos[_TileId] : null;
	}

	public static TileInfo GetTileInfoAtPosition(this tk2dTileMap _TileMap, int _Layer, int _x, int _y)
	{
		return _TileMap.GetTileInfoForTileId(_TileMap.Layers[_Layer].GetTile(_x, _y));
	}
}
