/// <summary>
/// An arrow points either at a UI button or at an entity in the world.
/// </summary>
public enum ETutorialArrowTargetType
{
	UI_BUTTON,
	BUTTON = UI_BUTTON,
	ENTITY,
	/// <summary>
	/// A UI button inside a popup: its arrow stays visible while popups are open.
	/// </summary>
	UI_POPUP_BUTTON
}
