// Stand-in for tk2d's tk2dRuntime.TileMap.BuilderUtil: the chunk objects of a tile map and the order tiles are drawn in.
using UnityEngine;

namespace tk2dRuntime.TileMap
{
	public static class BuilderUtil
	{
		/// <summary>
		/// Loop bounds over a chunk of w x h tiles that start at the sort method's corner; each end
		/// is exclusive.
		/// </summary>
		public static void GetLoopOrder(tk2dTileMapData.SortMethod _Sort, int _w, int _h,
			out int _XStart, out int _XEnd, out int _XIncr, out int _YStart, out int _YEnd, out int _YIncr)
		{
			bool fromRight = _Sort == tk2dTileMapData.SortMethod.BottomRight || _Sort == tk2dTileMapData.SortMethod.TopRight;
			bool fromTop = _Sort == tk2dTileMapData.SortMethod.TopLeft || _Sort == tk2dTileMapData.SortMethod.TopRight;
			_XStart = fromRight ? _w - 1 : 0;
			_XEnd = fromRight ? -1 : _w;
			_XIncr = fromRight ? -1 : 1;
			_YStart = fromTop ? _h - 1 : 0;
			_YEnd = fromTop ? -1 : _h;
			_YIncr = fromTop ? -1 : 1;
		}

		/// <summary>
		/// Makes the render data object of the map and, below it, one object with a mesh for each
		/// chunk that holds tiles, placed at the chunk's first tile; chunks that became empty lose
		/// theirs.
		/// </summary>
		public static void CreateRenderData(tk2dTileMap _TileMap, bool _EditMode)
		{
			if (_TileMap.renderData == null)
			{
				_TileMap.renderData = new GameObject(_TileMap.name + " render data");
				_TileMap.renderData.transform.SetParent(_TileMap.transform, false);
			}
			for (int layer = 0; layer < _TileMap.Layers.Length; ++layer)
			{
				Layer currLayer = _TileMap.Layers[layer];
				for (int j = 0; j < currLayer.numRows; ++j)
				{
					for (int i = 0; i < currLayer.numColumns; ++i)
					{
						SpriteChunk chunk = currLayer.GetChunk(i, j);
						if (chunk.IsEmpty)
						{
							if (chunk.gameObject != null)
							{
								Object.Destroy(chunk.gameObject);
								chunk.gameObject = null;
								chunk.mesh = null;
							}
						}
						else if (chunk.gameObject == null)
						{
							chunk.gameObject = new GameObject("Chunk " + layer + " " + i + " " + j);
							chunk.gameObject.transform.SetParent(_TileMap.renderData.transform, false);
							chunk.gameObject.transform.localPosition = new Vector3(i * currLayer.divX * _TileMap.data.tileSize.x, j * currLayer.divY * _TileMap.data.tileSize.y, 0.0f) * _TileMap.m_SpacingFactor;
							chunk.gameObject.AddComponent<MeshFilter>();
							chunk.gameObject.AddComponent<MeshRenderer>();
						}
					}
				}
			}
		}
	}
}
