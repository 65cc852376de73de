/// <summary>
/// What a quick link arrow points at: an entity in the world or a UI button.
/// </summary>
public enum EQuickLinkArrowTargetType
{
    ENTITY,
    UI_BUTTON
}
