/// <summary>
/// Slots of CCamera2D.SetInputBlocked (a CBoolOrField of four); slot 0 is the camera fade.
/// </summary>
public static class InputBlockType
{
	/// <summary>
	/// Set while the player may not scroll the farm camera (CHorseFarmCamera.IsScrollAllowed).
	/// </summary>
	public const int ManualScrollingOnly = 1;
}
