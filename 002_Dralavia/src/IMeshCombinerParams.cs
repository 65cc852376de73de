/// <summary>
/// Tells CMeshCombiner which group a child mesh is combined into; a negative group keeps the mesh
/// apart.
/// </summary>
public interface IMeshCombinerParams
{
	int GetCombinerGroup();
}
