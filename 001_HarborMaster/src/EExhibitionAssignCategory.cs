/// <summary>
/// Categories of the exhibition equipment menu. The number is part of the toggle names
/// ("btnCAT_" + value) and of the shop category ids ("ExhibEquip" + value).
/// </summary>
public enum EExhibitionAssignCategory
{
    UNINITIALIZED = -1,
    HORSE = 0,
    BRIDLE = 1,
    SADDLE = 2,
    SADDLECLOTH = 3,
    BANDAGES = 4
}
