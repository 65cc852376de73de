// Stand-in for tk2d's tk2dSlicedSprite: a nine-sliced sprite with its size.
using UnityEngine;

public class tk2dSlicedSprite : tk2dBaseSprite
{
	/// <summary>
	/// Size in pixels; in legacy mode the sprite is sized by its scale instead.
	/// </summary>
	public Vector2 dimensions = new Vector2(50.0f, 50.0f);
	public bool legacyMode;
}
