/// <summary>
/// An arrow points either at a UI button or at an entity in the world.
/// </summary>
public enum ETutorialArrowTargetType
{
	UI_BUTTON,
	ENTITY
}
