/// <summary>
/// Filter masks for CMainGUI.SetMainGuiButtonsInteractable (bit i = i-th HUD panel).
/// </summary>
public static class ButtonBarPriority
{
    /// <summary>
    /// While a skip-time dialog is open only the right main panel stays usable, as for the other
    /// skip dialogs.
    /// </summary>
    public const int SkipTimeDialogs = 2;
}
