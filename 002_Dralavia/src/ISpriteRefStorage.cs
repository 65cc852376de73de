using UnityEngine;

/// <summary>
/// Holds sprites by id with a reference count.
/// </summary>
public interface ISpriteRefStorage
{
	Sprite GetSprite(string _SpriteId);
	void AddSprite(string _SpriteId, Sprite _Sprite);
	Sprite RemoveSprite(string _SpriteId);
}
