/*
 * Enumerates the visual parts of a horse's look: main colour, mane style, mane colour, coat
 * pattern, pattern colour and size.
 */
using UnityEngine;
using CCMonoBehaviour;


#region HORSE_CHARACTER

public enum VisualHorseMainColor
{
	/// <summary>
	/// Every enum here uses -1 as EMPTY for no value, so 0 is a real choice, such as BLACK here,
	/// not a default.
	/// </summary>
	EMPTY = -1,
    BLACK = 0,
    GREY = 1,
    BROWN = 2,
    REDBROWN = 3,
    WHITE = 4,
    DARKBROWN = 5,
    FAWN = 6,
    GREY_LONGHAIR = 7,
};

public enum VisualHorseMane
{
	EMPTY = -1,
    IRO = 0,
    MIDDLE = 1,
    SPIKES = 2,
    PONYHAIR = 3
};

public enum VisualHorseManeColor
{
	EMPTY = -1,
    BLACK = 0,
    BROWN = 1,
    WHITE = 2,
    BLOND = 3
};

public enum VisualHorsePattern
{
	EMPTY = -1,
    /// <summary>
    /// NONE is a chosen plain coat with value 0, distinct from EMPTY, which means no pattern value
    /// at all.
    /// </summary>
    NONE = 0,
    ARABER = 1,
    ANDALUSIER = 2,
    APPALOOSA = 3,
    HANNOVERANER = 4,
    KNABSTRUPPER = 5,
    LIPIZZANER = 6,
    CLYDESDALE = 7,
    SELLE_FRANCAIS = 8,
    NORIKER = 9,
    SHETLAND_PONY = 10,
    QUATER_HORSE = 11,
    DARTMOOR_PONY = 12
};

public enum VisualHorsePatternColor
{
	EMPTY = -1,
    WHITE = 0,
    DARKGREY = 1,
    GRAY = 2,
    BLACK = 3
};

public enum VisualHorseSize
{
	EMPTY = -1,
    PONY = 0,
    SMALL = 1,
    MEDIUM = 2,
    LARGE = 3
};
#endregion
