// Stand-in for tk2d's tk2dSprite: a plain sprite with its mesh.
using UnityEngine;

public class tk2dSprite : tk2dBaseSprite
{
	public Mesh Mesh
	{
		get { return m_Mesh; }
		set { m_Mesh = value; }
	}

	/// <summary>
	/// Gives every vertex of the mesh the sprite's colour.
	/// </summary>
	public void UpdateColors()
	{
		if (m_Mesh == null)
		{
			return;
		}
		Color[] colors = new Color[m_Mesh.vertexCount];
		for (int i = 0; i < colors.Length; ++i)
		{
			colors[i] = color;
		}
		m_Mesh.colors = colors;
	}
}
