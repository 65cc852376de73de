using UnityEngine;

using Dralavia.Utils;

/// <summary>
/// Pictures of buildings, streets and decorations, named after their prefab (e.g. "Vis_Stall") or,
/// as a fallback, after their description id.
/// </summary>
public class CEntitySpriteInfo : CSingletonSpriteRefStorage<CEntitySpriteInfo>
{
    public override string PrefabPath
    {
        get { return "Images/Entity_Info"; }
    }

    /// <summary>
    /// Null when there is no picture of that name.
    /// </summary>
    public Sprite GetBuildingSprite(string _name)
    {
        return RefStorage.GetSprite(_name);
    }

    /// <summary>
    /// Null when there is no picture for that description id.
    /// </summary>
    public Sprite GetBuildingSprite(int _descriptionId)
    {
        return RefStorage.GetSprite(_descriptionId.ToString());
    }

    /// <summary>
    /// The picture of the building itself, i.e. of its first built stage (stage 1; stage 0 when
    /// it has only one), falling back to the picture for its id.
    /// </summary>
    public Sprite GetBuildingGeneralSprite(int _descriptionId)
    {
        Sprite sprite = null;
        CEntityDescriptionStationary desc = CDescriptionRegistry.Instance.GetStationaryDescription(_descriptionId);
        if (desc != null && desc.m_Stages != null && desc.m_Stages.Length > 0)
        {
            int stage = desc.m_Stages.Length > 1 ? 1 : 0;
            sprite = GetBuildingSprite(desc.m_Stages[stage].m_PrefabName);
        }
        if (sprite == null)
        {
            sprite = GetBuildingSprite(_descriptionId);
        }
        return sprite;
    }
}
