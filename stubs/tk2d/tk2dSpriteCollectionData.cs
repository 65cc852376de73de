// Stand-in for tk2d's tk2dSpriteCollectionData: a collection's sprite definitions and materials (art data, held as given;
// a sprite asked for by name that the missing art lacks is a blank one, of a blank material).
using UnityEngine;

public class tk2dSpriteCollectionData : MonoBehaviour
{
	public tk2dSpriteDefinition[] spriteDefinitions = new tk2dSpriteDefinition[0];
	public Material[] materials = new Material[0];

	/// <summary>
	/// The id of the sprite of that name. The art is missing (nothing fills a collection), so a name
	/// the collection lacks gets a blank sprite of that name, made once and kept.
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
		if (materials.Length == 0)
		{
			materials = new Material[] { new Material((Shader)null) };
		}
		System.Array.Resize(ref spriteDefinitions, spriteDefinitions.Length + 1);
		spriteDefinitions[spriteDefinitions.Length - 1] = new tk2dSpriteDefinition { name = _Name };
		return spriteDefinitions.Length - 1;
	}
}
