using UnityEngine;

using Dralavia.Utils;

/// <summary>
/// Portraits of characters (by prefab name) and of quest givers (by quest giver, full size and
/// small).
/// </summary>
public class CPortraitSpriteInfo : CSingletonSpriteRefStorage<CPortraitSpriteInfo>
{
    public override string PrefabPath
    {
        get { return "Images/Portrait_Info"; }
    }

    /// <summary>
    /// Null for a name without a portrait, without asserting or logging.
    /// </summary>
    public Sprite GetSpriteByNameUnsafe(string _name)
    {
        return RefStorage.GetSprite(_name);
    }

    public Sprite GetPortraitSprite(CRTypes.EQuestGiver _questGiver)
    {
        return GetSpriteByName(_questGiver.ToString());
    }

    public Sprite GetSmallPortraitSprite(CRTypes.EQuestGiver _questGiver)
    {
        return GetSpriteByName(_questGiver.ToString() + "_small");
    }
}
