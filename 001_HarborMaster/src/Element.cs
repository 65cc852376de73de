using HorseFarm.Exhibitions;

/// <summary>
/// Panel ids of the exhibition requirement element. The element shows the panel whose id equals
/// its requirement's type, so each id is that type's number.
/// </summary>
public static class Element
{
    public static class ePanelStates
    {
        public const int ePanelLevel = (int)EExhibitionRequirement.LEVEL;
        public const int ePanelAge = (int)EExhibitionRequirement.AGE;
        public const int ePanelRace = (int)EExhibitionRequirement.RACE;
        public const int ePanelGender = (int)EExhibitionRequirement.GENDER;
        public const int ePanelAttribSpeed = (int)EExhibitionRequirement.ATTRIB_SPEED;
        public const int ePanelAttribJump = (int)EExhibitionRequirement.ATTRIB_JUMP;
        public const int ePanelAttribEndurance = (int)EExhibitionRequirement.ATTRIB_ENDURANCE;
        public const int ePanelAttribSkills = (int)EExhibitionRequirement.ATTRIB_SKILLS;
        public const int ePanelItems = (int)EExhibitionRequirement.ITEM;
        public const int ePanelMainAttribute = (int)EExhibitionRequirement.MAIN_ATTRIB;
        public const int ePanelSpecial = (int)EExhibitionRequirement.SPECIAL;
    }
}
