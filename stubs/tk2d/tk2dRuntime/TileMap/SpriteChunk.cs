// Stand-in for tk2d's tk2dRuntime.TileMap.SpriteChunk: the tile ids of one chunk of a layer and its mesh.
using UnityEngine;

namespace tk2dRuntime.TileMap
{
	public class SpriteChunk
	{
		/// <summary>
		/// Tile ids row by row, -1 for an empty tile; null or empty when the chunk holds no tile.
		/// </summary>
		public int[] spriteIds;
		public int[] spriteOrientations;
		/// <summary>
		/// Set when a tile changed since the chunk's mesh was last built.
		/// </summary>
		public bool Dirty;
		public Mesh mesh;
		public GameObject gameObject;

		public bool IsEmpty
		{
			get { return spriteIds == null || spriteIds.Length == 0; }
		}
	}
}
