// Stand-in for tk2d's tk2dRuntime.TileMap.ColorChannel: the vertex colours of a tile map, by chunk.
using UnityEngine;

namespace tk2dRuntime.TileMap
{
	public class ColorChannel
	{
		public Color clearColor = Color.white;
		private ColorChunk[] m_Chunks;
		private int m_NumColumns;

		public ColorChannel(int _Width, int _Height, int _DivX, int _DivY)
		{
			m_NumColumns = (_Width + _DivX - 1) / _DivX;
			m_Chunks = new ColorChunk[m_NumColumns * ((_Height + _DivY - 1) / _DivY)];
			for (int i = 0; i < m_Chunks.Length; ++i)
			{
				m_Chunks[i] = new ColorChunk();
			}
		}

		/// <summary>
		/// True when no chunk holds colours, so the whole map has the clear colour.
		/// </summary>
		public bool IsEmpty
		{
			get
			{
				foreach (ColorChunk chunk in m_Chunks)
				{
					if (chunk.colors.Length > 0)
					{
						return false;
					}
				}
				return true;
			}
		}

		public ColorChunk GetChunk(int _x, int _y)
		{
			return m_Chunks[_y * m_NumColumns + _x];
		}
	}
}
