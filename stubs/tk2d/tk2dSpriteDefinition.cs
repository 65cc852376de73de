// Stand-in for tk2d's tk2dSpriteDefinition: the geometry of one sprite of a collection (art data, held as given).
using UnityEngine;

public class tk2dSpriteDefinition
{
	public string name = string.Empty;
	public Vector3[] positions = new Vector3[0];
	public Vector2[] uvs = new Vector2[0];
	public int[] indices = new int[0];
	/// <summary>
	/// Centre and size of the sprite before trimming.
	/// </summary>
	public Vector3[] untrimmedBoundsData = new Vector3[] { Vector3.zero, Vector3.one };
	public int materialId;
}
