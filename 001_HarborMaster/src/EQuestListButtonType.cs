/// <summary>
/// Kinds of quest list buttons. Buttons are found with HasFlag(filter), which matches when every
/// bit of the filter is set; ALL has no bits, so it matches every button.
/// </summary>
[System.Flags]
public enum EQuestListButtonType
{
    ALL = 0,
    MAIN_QUEST = 1 << 0,
    TUTORIAL_DIALOG = 1 << 1
}
