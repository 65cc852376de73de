using UnityEngine;
using Dralavia.VSL;

/// <summary>
/// Names a sprite that a VSL graph's behaviour stores; the graph's nodes hand it on by value.
/// </summary>
public class SpriteId
{
	private string m_Id;

	public SpriteId(string _Id)
	{
		m_Id = _Id;
	}

	/// <summary>
	/// The sprite of this id in the sprite storage of the node's graph, or null when the id is
	/// empty or the graph has no storage.
	/// </summary>
	public Sprite GetSprite(CVSLNode _Node)
	{
		if (string.IsNullOrEmpty(m_Id) || _Node.ParentContainer == null || _Node.ParentContainer.VslBehaviour == null)
		{
			return null;
		}
		return _Node.ParentContainer.VslBehaviour.GetSprite(m_Id);
	}

	public override string ToString()
	{
		return m_Id;
	}
}
