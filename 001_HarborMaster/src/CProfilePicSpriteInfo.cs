/*
 * Looks up profile picture sprites by id in a sprite storage whose prefab path is
 * "Images/ProfilePic_Info".
 */
using UnityEngine;

using Dralavia;
using Dralavia.Utils;

public class CProfilePicSpriteInfo : CSingletonSpriteRefStorage <CProfilePicSpriteInfo>
{
	public override string PrefabPath
	{
		get { return "Images/ProfilePic_Info"; }
	}
	
	public Sprite GetProfilePicSprite(int _picId)
	{
		// Pads the id to at least two digits: 7 gives "PIC_07", while 123 stays "PIC_123".
		return GetSpriteByName("PIC_" + string.Format("{0:00}", _picId));
	}
}
