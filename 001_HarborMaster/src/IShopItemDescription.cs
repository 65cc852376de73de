/*
 * Shop item contract: an id, a category, and the features unlocked at a level or a friend level.
 */
using UnityEngine;

public interface IShopItemDescription
{
	int GetShopId();
	string GetShopCategory();
	
	CUnlockedFeatureInfo GetNewFeatureAtLevel(int _level);
	CUnlockedFeatureInfo GetNewFeatureAtFriendLevel(int _level);
}
