// Stand-in for tk2d's tk2dRuntime.TileMap.LayerInfo: the settings of one tile map layer.
namespace tk2dRuntime.TileMap
{
	public class LayerInfo
	{
		public bool useColor = true;
		/// <summary>
		/// Outside edit mode the layer's chunks get no mesh.
		/// </summary>
		public bool skipMeshGeneration;
		public int m_RenderQueue = 2000;
	}
}
