// Stand-in for tk2d's tk2dSpriteCollectionData: a collection's sprite definitions and materials (art data, held as given).
using UnityEngine;

public class tk2dSpriteCollectionData : MonoBehaviour
{
	public tk2dSpriteDefinition[] spriteDefinitions = new tk2dSpriteDefinition[0];
	public Material[] materials = new Material[0];

	/// <summary>
	/// The id of the sprite of that name, or -1.
	/// </summary>
	public int GetSpriteIdByName(string _Name)
	{
		for (int i = 0; i < spriteDefinitions.Length; ++i)
		{
			if (spriteDefinitions[i].name == _Name)
			{
				return i;
			}
		}
		return -1;
	}
}
