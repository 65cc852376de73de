// Stand-in for tk2d's tk2dRuntime.TileMap.ColorChunk: the corner colours of one chunk.
using UnityEngine;

namespace tk2dRuntime.TileMap
{
	public class ColorChunk
	{
		/// <summary>
		/// One colour per tile corner, (partitionSizeX + 1) per row; empty for a chunk in the clear
		/// colour.
		/// </summary>
		public Color32[] colors = new Color32[0];
		public bool Dirty;
	}
}
