using UnityEngine;

using Dralavia.Utils;

/// <summary>
/// Sprites of building parts (modules), by part name, e.g. "door_03_01" or "door_03_base".
/// </summary>
public class CModuleSpriteInfo : CSingletonSpriteRefStorage<CModuleSpriteInfo>
{
    public override string PrefabPath
    {
        get { return "Images/Module_Info"; }
    }

    /// <summary>
    /// Like TryGetSpriteByName; with _bLogMissing false a missing sprite is not logged, for
    /// lookups that try several names in turn.
    /// </summary>
    public Sprite TryGetSpriteByName(string _name, bool _bLogMissing)
    {
        if (_bLogMissing)
        {
            return TryGetSpriteByName(_name);
        }
        return RefStorage.GetSprite(_name);
    }
}
