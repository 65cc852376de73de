// Stand-in for tk2d's tk2dRuntime.TileMap.Layer: the tile ids of one layer, kept in chunks.
namespace tk2dRuntime.TileMap
{
	/// <summary>
	/// A width x height layer cut into chunks of divX x divY tiles, numColumns x numRows of them.
	/// </summary>
	public class Layer
	{
		public int width;
		public int height;
		public int divX;
		public int divY;
		public int numColumns;
		public int numRows;
		private SpriteChunk[] m_Chunks;

		public Layer(int _Width, int _Height, int _DivX, int _DivY)
		{
			width = _Width;
			height = _Height;
			divX = _DivX;
			divY = _DivY;
			numColumns = (_Width + _DivX - 1) / _DivX;
			numRows = (_Height + _DivY - 1) / _DivY;
			m_Chunks = new SpriteChunk[numColumns * numRows];
			for (int i = 0; i < m_Chunks.Length; ++i)
			{
				m_Chunks[i] = new SpriteChunk();
			}
		}

		public bool IsEmpty
		{
			get
			{
				foreach (SpriteChunk chunk in m_Chunks)
				{
					if (!chunk.IsEmpty)
					{
						return false;
					}
				}
				return true;
			}
		}

		public SpriteChunk GetChunk(int _x, int _y)
		{
			return m_Chunks[_y * numColumns + _x];
		}

		/// <summary>
		/// The chunk holding tile (x, y) and the tile's index within that chunk.
		/// </summary>
		public SpriteChunk FindChunkAndCoordinate(int _x, int _y, out int _Index)
		{
			_Index = (_y % divY) * divX + (_x % divX);
			return GetChunk(_x / divX, _y / divY);
		}

		/// <summary>
		/// The tile id at (x, y); -1 for an empty tile or a position off the layer.
		/// </summary>
		public int GetTile(int _x, int _y)
		{
			if (_x < 0 || _x >= width || _y < 0 || _y >= height)
			{
				return -1;
			}
			int index;
			SpriteChunk chunk = FindChunkAndCoordinate(_x, _y, out index);
			return chunk.IsEmpty ? -1 : chunk.spriteIds[index];
		}

		/// <summary>
		/// Sets a tile and marks its chunk dirty; an empty chunk gets its arrays first. Positions off
		/// the layer are ignored.
		/// </summary>
		public void SetTile(int _x, int _y, int _SpriteId, int _Orientation)
		{
			if (_x < 0 || _x >= width || _y < 0 || _y >= height)
			{
				return;
			}
			int index;
			SpriteChunk chunk = FindChunkAndCoordinate(_x, _y, out index);
			if (chunk.IsEmpty)
			{
				chunk.spriteIds = new int[divX * divY];
				chunk.spriteOrientations = new int[divX * divY];
				for (int i = 0; i < chunk.spriteIds.Length; ++i)
				{
					chunk.spriteIds[i] = -1;
				}
			}
			chunk.spriteIds[index] = _SpriteId;
			chunk.spriteOrientations[index] = _Orientation;
			chunk.Dirty = true;
		}

		/// <summary>
		/// Frees the arrays of chunks whose tiles are all empty.
		/// </summary>
		public void Optimize()
		{
			foreach (SpriteChunk chunk in m_Chunks)
			{
				if (chunk.IsEmpty)
				{
					continue;
				}
				bool empty = true;
				foreach (int id in chunk.spriteIds)
				{
					if (id != -1)
					{
						empty = false;
						break;
					}
				}
				if (empty)
				{
					chunk.spriteIds = new int[0];
					chunk.spriteOrientations = new int[0];
					chunk.Dirty = true;
				}
			}
		}
	}
}
