/*
 * Kinds of feature that can be unlocked; NONE is -1, so NEW_BUILDING takes 0 and the others follow
 * in order.
 */
using Dralavia;
using Ms = SimpleJSON;

public enum EUnlockedFeatureType
{
    NONE = -1,
    NEW_BUILDING,
    NEW_STREET,
    NEW_HORSE,
    NEW_BUILDING_STAGE,
    NEW_BUILDING_BUILDLIMIT,
    NEW_EXHIBITION_ITEM,
    NEW_BUILDING_PART
}
