using HorseFarm;

/// <summary>
/// Kinds of garage (storage) entries. The number is stored in the garage entity's "et" key, as the
/// backend's package items give it: 1 a stationary {i, s}, 2 a horse, 3 an exhibition item {i, c},
/// 4 a resource {a, s, t}, 5 a special character {lvl, lv}. The attribute names the class its data
/// is parsed into and whether the entry is claimed on its own.
/// </summary>
public enum EGarageEntryType
{
    UNDEFINED = 0,
    [GarageEntryType(SerializableType = typeof(CSerializedStationary))]
    STATIONARY = 1,
    [GarageEntryType(SerializableType = typeof(CSerializedCharacter))]
    HORSE = 2,
    [GarageEntryType(SerializableType = typeof(CSerializedInventoryEntry), AutoClaim = true)]
    EXHIBITION_ITEM = 3,
    [GarageEntryType(SerializableType = typeof(CResourceItemData), AutoClaim = true)]
    RESOURCE_ITEM = 4,
    [GarageEntryType(SerializableType = typeof(CSerializedCharacter), AutoClaim = true)]
    CHARACTER_SPECIAL = 5,
    [GarageEntryType(SerializableType = typeof(CSerializedCharacter))]
    PERSONAL = 6,
    [GarageEntryType(SerializableType = typeof(CSerializedInventoryEntry), AutoClaim = true)]
    BUILDING_PART = 7
}
