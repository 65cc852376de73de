// Stand-in for tk2d's tk2dBaseSprite: a sprite's collection, id, scale, colour and anchor offset, written into its mesh when asked.
using UnityEngine;

public class tk2dBaseSprite : MonoBehaviour
{
	public tk2dSpriteCollectionData collection;
	public int spriteId;
	public Vector3 scale = Vector3.one;
	public Color color = Color.white;
	public Vector3 AnchorOffset;

	protected Mesh m_Mesh;

	/// <summary>
	/// Writes the sprite definition's positions, scaled and moved by the anchor offset, into the
	/// sprite's mesh.
	/// </summary>
	public virtual void UpdateVertices()
	{
		if (m_Mesh == null || collection == null || spriteId < 0 || spriteId >= collection.spriteDefinitions.Length)
		{
			return;
		}
		Vector3[] positions = collection.spriteDefinitions[spriteId].positions;
		Vector3[] vertices = new Vector3[positions.Length];
		for (int i = 0; i < positions.Length; ++i)
		{
			vertices[i] = Vector3.Scale(positions[i], scale) + AnchorOffset;
		}
		m_Mesh.vertices = vertices;
	}
}
