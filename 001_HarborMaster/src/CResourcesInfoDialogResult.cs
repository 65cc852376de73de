/// <summary>
/// Carries the caller's identifier back from the resources info dialog.
/// </summary>
public class CResourcesInfoDialogResult : CLogicResult
{
    public string   identifier;
}
