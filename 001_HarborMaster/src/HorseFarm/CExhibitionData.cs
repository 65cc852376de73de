/*
 * Enumerations for horse exhibitions: the exhibition category, the equipment slot an item fills,
 * and the kinds of requirement an entry can carry. Each enum uses -1 for an unset value.
 */
using HarborMaster.Generals;

using Dralavia;
using Dralavia.Logging;


namespace HorseFarm
{
    namespace Exhibitions
    {
        public enum EExhibitionCategory
        {
            UNDEFINED = -1,
            TOURNAMENT = 0,
            RACE,
            SHOW,
            COMPETITION,
            RIDING_GAMES,
            DISTANCE_RACE
        }

        public enum EExhibitionItemEquipSlot
        {
            UNINITIALIZED = -1,
            BRIDLE,
            SADDLE,
            SADDLECLOTH,
            BANDAGES,
            /// <summary>
            /// With UNINITIALIZED at -1 and BRIDLE at 0, this equals 4, the number of real slots.
            /// </summary>
            NUM_ELEMENTS    //keep this last
        }

        public enum EExhibitionRequirement
        {
            UNDEFINED = -1,
            LEVEL = 0,
            AGE,
            RACE,
            GENDER,
            ATTRIB_SPEED,
            ATTRIB_JUMP,
            ATTRIB_ENDURANCE,
            ATTRIB_SKILLS,
            ITEM,
            MAIN_ATTRIB,
            SPECIAL,
        }
	}
}
